using System.Windows.Interop;
using DragDropLib;
using ComIDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace System.Windows
{
    /// <summary>
    /// Shows the shell's drag image, and its drop description, over a WPF drop target. Call it
    /// from the target's drag events with the position from DragEventArgs.GetPosition(target).
    /// </summary>
    public static class DropTargetHelper
    {
        static readonly IDropTargetHelper helper = (IDropTargetHelper)new DragDropHelper();

        // The element of the last DragEnter, which the later calls' points are relative to.
        static UIElement target;

        public static void DragEnter(UIElement targetElement, IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
            target = targetElement;
            var pt = ToScreen(cursorOffset);
            var hwnd = ((HwndSource)PresentationSource.FromVisual(targetElement)).Handle;
            helper.DragEnter(hwnd, (ComIDataObject)data, ref pt, (int)effect);
        }

        /// <summary>
        /// Also sets the drop description: the message, in which %1 stands for the insert, with
        /// the icon of the effect.
        /// </summary>
        public static void DragEnter(UIElement targetElement, IDataObject data, Point cursorOffset, DragDropEffects effect, string descriptionMessage, string descriptionInsert)
        {
            ((ComIDataObject)data).SetDropDescription(ToImageType(effect), descriptionMessage, descriptionInsert);
            DragEnter(targetElement, data, cursorOffset, effect);
        }

        public static void DragOver(Point cursorOffset, DragDropEffects effect)
        {
            var pt = ToScreen(cursorOffset);
            helper.DragOver(ref pt, (int)effect);
        }

        /// <summary>
        /// Hides the drag image and clears the drop description that DragEnter set.
        /// </summary>
        public static void DragLeave(IDataObject data)
        {
            ((ComIDataObject)data).SetDropDescription(DropImageType.Invalid, null, null);
            helper.DragLeave();
        }

        public static void Drop(IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
            var pt = ToScreen(cursorOffset);
            helper.Drop((ComIDataObject)data, ref pt, (int)effect);
        }

        // DragDropEffects has the DROPEFFECT values, so effects pass as they are; points go from
        // the target's device-independent units to screen pixels.
        static Win32Point ToScreen(Point point)
        {
            var screen = target.PointToScreen(point);
            return new Win32Point { x = (int)screen.X, y = (int)screen.Y };
        }

        static DropImageType ToImageType(DragDropEffects effect)
        {
            if ((effect & DragDropEffects.Copy) != 0) return DropImageType.Copy;
            if ((effect & DragDropEffects.Move) != 0) return DropImageType.Move;
            if ((effect & DragDropEffects.Link) != 0) return DropImageType.Link;
            return DropImageType.None;
        }
    }
}
