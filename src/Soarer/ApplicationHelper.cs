/*
 * Static helpers for Win32 window styles, monitor work areas, dispatcher pumping and visual-tree
 * searches. The window helpers take the HWND from WindowInteropHelper, so the window's handle must
 * already exist. FindAncestor and GetCurrentPosition are used by the account list's drag code to
 * place the drag ghost.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Soarer
{
    public static class ApplicationHelper
    {
        public static void RemoveIcon(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var extendedStyle = NativeMethods.GetWindowLong(hwnd, GWL.EXSTYLE);
            // Adding the modal-dialog-frame extended style and clearing both the small (0) and big
            // (1) icons removes the caption icon; SetWindowPos with FRAMECHANGED then redraws the
            // frame without moving, resizing or reordering the window.
            NativeMethods.SetWindowLong(hwnd, GWL.EXSTYLE, extendedStyle | (int)WS_EX.DLGMODALFRAME);
            NativeMethods.SendMessage(hwnd, WM.SETICON, IntPtr.Zero, IntPtr.Zero);
            NativeMethods.SendMessage(hwnd, WM.SETICON, (IntPtr)1, IntPtr.Zero);
            NativeMethods.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP.NOSIZE | SWP.NOMOVE | SWP.NOZORDER | SWP.FRAMECHANGED);
        }

        public static void DisableMaximizeButton(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var style = NativeMethods.GetWindowLong(hwnd, GWL.STYLE);
            // Clears only the maximize-box bit and leaves every other style bit as it was.
            NativeMethods.SetWindowLong(hwnd, GWL.STYLE, style & ~(int)WS.MAXIMIZEBOX);
        }

        public static Rect GetWorkArea(Window window)
        {
            var mi = new MONITORINFOEX();
            var hwnd = new WindowInteropHelper(window).Handle;
            var monitor = NativeMethods.MonitorFromWindow(hwnd, MONITOR.DEFAULTTONEAREST);
            NativeMethods.GetMonitorInfo(monitor, mi);

            // The work area excludes the taskbar and is returned in the monitor's raw pixel
            // coordinates, with no conversion to WPF device-independent units.
            return new Rect(new Point(mi.WorkArea.left, mi.WorkArea.top),
                            new Point(mi.WorkArea.right, mi.WorkArea.bottom));
        }

        /// <summary>
        /// Pushes a nested frame and queues ExitFrames at Background priority; because that
        /// priority is lower than input and render, the nested loop first processes pending
        /// higher-priority work, then the callback ends the frame.
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of type T in child order, never
        /// depObj itself, or null when no descendant matches.
        /// </summary>
        public static T FindChild<T>(this DependencyObject depObj) where T : class
        {
            T ret = default(T);
            var qty = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < qty; i++)
            {
                var child = (Visual)VisualTreeHelper.GetChild(depObj, i);
                ret = child as T;
                if (ret == null)
                    ret = FindChild<T>(child);
                if (ret != null)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// The search begins at the parent, so depObj itself is never returned; it yields null once
        /// the visual root is passed with no match.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject depObj) where T : class
        {
            var parent = depObj;
            do
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            while (parent != null && !(parent is T));
            return parent as T;
        }

        public static Point GetCurrentPosition(Visual visual)
        {
            POINT p;
            NativeMethods.GetCursorPos(out p);
            var presentationSource = PresentationSource.FromVisual(visual) as HwndSource;
            var hWnd = presentationSource.Handle;
            NativeMethods.ScreenToClient(hWnd, ref p);
            // The result is the cursor position in client pixels of the HWND that hosts the
            // visual.
            return (Point)p;
        }
    }
}
