using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DragDropLib
{
    /// <summary>
    /// The shell's drag-image helper (CLSID_DragDropHelper). Create it with new and cast it to
    /// IDropTargetHelper.
    /// </summary>
    [ComImport, Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
    public class DragDropHelper
    {
    }

    /// <summary>
    /// Lets a drop target show the drag image. The methods are called by position in the COM
    /// vtable, so their order must stay as it is. Points are in screen pixels; effects are
    /// DROPEFFECT values.
    /// </summary>
    [Guid("4657278B-411B-11D2-839A-00C04FD918D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IDropTargetHelper
    {
        void DragEnter([In] IntPtr hwndTarget, [MarshalAs(UnmanagedType.Interface), In] IDataObject dataObject, [In] ref Win32Point pt, [In] int effect);

        void DragLeave();

        void DragOver([In] ref Win32Point pt, [In] int effect);

        void Drop([MarshalAs(UnmanagedType.Interface), In] IDataObject dataObject, [In] ref Win32Point pt, [In] int effect);

        void Show([MarshalAs(UnmanagedType.Bool), In] bool show);
    }

    /// <summary>
    /// DROPIMAGETYPE: the icon of a drop description. Copy, Move and Link equal their DROPEFFECT
    /// values.
    /// </summary>
    public enum DropImageType
    {
        Invalid = -1,
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
        Label = 6,
        Warning = 7,
        NoImage = 8,
    }

    public static class DataObjectExtensions
    {
        /// <summary>
        /// Puts a "DropDescription" on the data object, which the drag image shows under the
        /// dragged item; %1 in the message stands for the insert. DropImageType.Invalid clears it,
        /// so the default image is shown again.
        /// </summary>
        public static void SetDropDescription(this IDataObject dataObject, DropImageType type, string message, string insert)
        {
            var format = new FORMATETC
            {
                cfFormat = (short)System.Windows.DataFormats.GetDataFormat("DropDescription").Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                tymed = TYMED.TYMED_HGLOBAL,
            };
            var description = new DropDescription { type = (int)type, szMessage = message, szInsert = insert };
            var medium = new STGMEDIUM { tymed = TYMED.TYMED_HGLOBAL, unionmember = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DropDescription))) };
            Marshal.StructureToPtr(description, medium.unionmember, false);
            try
            {
                // With fRelease true the data object owns the memory once it accepts it.
                dataObject.SetData(ref format, ref medium, true);
            }
            catch (Exception)
            {
                // A data object may refuse formats it does not know; the drag goes on without the
                // description.
                Marshal.FreeHGlobal(medium.unionmember);
            }
        }
    }
}
