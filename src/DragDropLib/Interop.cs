/*
 * Declares the shell drag-image COM interface and the sequential structs it marshals. Managed code
 * uses them to hand a bitmap or a window, plus an IDataObject, to the native drag source helper.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DragDropLib
{
    /// <summary>
    /// Size 1044 is the 4-byte type plus two 260-character UTF-16 buffers of 520 bytes each, so
    /// both strings marshal inline as fixed arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1044, CharSet = CharSet.Unicode)]
    public struct DropDescription
    {
        public Int32 type;       // DROPIMAGETYPE
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String szMessage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String szInsert;
    }

    [Guid("DE5BF786-477A-11D2-839D-00C04FD918D0"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IDragSourceHelper
    {
        void InitializeFromBitmap([MarshalAs(UnmanagedType.Struct), In] ref ShDragImage dragImage,
         [MarshalAs(UnmanagedType.Interface), In] System.Runtime.InteropServices.ComTypes.IDataObject dataObject);

        void InitializeFromWindow([In] IntPtr hwnd, [In] ref Win32Point pt, [MarshalAs(UnmanagedType.Interface), In] System.Runtime.InteropServices.ComTypes.IDataObject dataObject);
    }

    public struct ShDragImage
    {
        public Win32Size sizeDragImage;
        public Win32Point ptOffset;
        public IntPtr hbmpDragImage;
        public int crColorKey;
    }

    public struct Win32Point
    {
        public Int32 x;
        public Int32 y;
    }

    public struct Win32Size
    {
        public Int32 cx;
        public Int32 cy;
    }
}
