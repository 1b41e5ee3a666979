using System;
using System.Runtime.InteropServices;

namespace TaskDialogInterop {
    /// <summary>
    /// The TDN_* notifications the native dialog sends its callback.
    /// </summary>
    public enum VistaTaskDialogNotification {
        Created = 0,
        Navigated = 1,
        ButtonClicked = 2,
        HyperlinkClicked = 3,
        Timer = 4,
        Destroyed = 5,
        RadioButtonClicked = 6,
        DialogConstructed = 7,
        VerificationClicked = 8,
        Help = 9,
        ExpandoButtonClicked = 10,
    }

    public class VistaTaskDialogNotificationArgs {
        public VistaTaskDialogNotification Notification { get; internal set; }
        /// <summary>
        /// The ID of the button that was clicked, for ButtonClicked.
        /// </summary>
        public int ButtonId { get; internal set; }
        /// <summary>
        /// Milliseconds since the dialog was created or the callback last returned true, for Timer.
        /// </summary>
        public uint TimerTickCount { get; internal set; }
    }

    /// <summary>
    /// The native task dialog of comctl32 version 6.
    /// </summary>
    public static class VistaTaskDialog {
        // TaskDialogCommonButtons is sequential, so its values index the TDCBF_* flags they stand
        // for: OK 1, YES 2, NO 4, CANCEL 8, RETRY 0x10, CLOSE 0x20.
        static readonly int[] CommonButtonFlags = { 0, 0x20, 0x02 | 0x04, 0x02 | 0x04 | 0x08, 0x01 | 0x08, 0x10 | 0x08 };

        /// <summary>
        /// True on Windows Vista or later when comctl32 version 6 is loaded, which the program's
        /// manifest asks for; version 5 has no task dialog.
        /// </summary>
        public static bool IsAvailableOnThisOS {
            get {
                return Environment.OSVersion.Version.Major >= 6
                    && VistaUnsafeNativeMethods.GetProcAddress(VistaUnsafeNativeMethods.LoadLibrary("comctl32.dll"), "TaskDialogIndirect") != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Shows the dialog modal to the owner handle (zero for none) and waits until it closes.
        /// The options are read here once, so a callback that changes them does not change this
        /// dialog.
        /// </summary>
        internal static TaskDialogResult Show(TaskDialogOptions options, IntPtr owner) {
            var commandLinks = options.CommandButtons != null;
            var buttons = options.CommandButtons ?? options.CustomButtons;
            var icon = options.CustomMainIcon;
            var callback = options.Callback;
            TaskDialogCallbackProc proc = (hwnd, msg, wParam, lParam, refData) => {
                if (callback == null) {
                    return 0;
                }
                var args = new VistaTaskDialogNotificationArgs { Notification = (VistaTaskDialogNotification)msg };
                if (args.Notification == VistaTaskDialogNotification.ButtonClicked) {
                    args.ButtonId = (int)wParam.ToInt64();
                } else if (args.Notification == VistaTaskDialogNotification.Timer) {
                    args.TimerTickCount = (uint)wParam.ToInt64();
                }
                // True answers S_FALSE: after a click the dialog stays open, and the timer's count
                // starts again. No caller sets callback data, so none is passed.
                return callback(new VistaActiveTaskDialog(hwnd), args, null) ? 1 : 0;
            };

            var config = new TaskDialogConfig {
                cbSize = (uint)Marshal.SizeOf(typeof(TaskDialogConfig)),
                hwndParent = owner,
                dwFlags = (icon != null ? 0x0002 : 0)                       // TDF_USE_HICON_MAIN
                    | (options.AllowDialogCancellation ? 0x0008 : 0)         // TDF_ALLOW_DIALOG_CANCELLATION
                    | (commandLinks ? 0x0010 : 0)                            // TDF_USE_COMMAND_LINKS
                    | (options.ExpandToFooter ? 0x0040 : 0)                  // TDF_EXPAND_FOOTER_AREA
                    | (options.ShowProgressBar ? 0x0200 : 0)                 // TDF_SHOW_PROGRESS_BAR
                    | (options.EnableCallbackTimer ? 0x0800 : 0),            // TDF_CALLBACK_TIMER
                dwCommonButtons = CommonButtonFlags[(int)options.CommonButtons],
                pszWindowTitle = options.Title,
                hMainIcon = icon != null ? icon.Handle : new IntPtr((int)options.MainIcon),
                pszMainInstruction = options.MainInstruction,
                pszContent = options.Content,
                pszVerificationText = options.VerificationText,
                pszExpandedInformation = options.ExpandedInfo,
                hFooterIcon = new IntPtr((int)options.FooterIcon),
                pszFooter = options.FooterText,
                pfCallback = proc,
            };

            // TASKDIALOG_BUTTON is packed like the config: a 4-byte ID, then the text pointer.
            // Button i gets the ID i, so that IActiveTaskDialog.ClickButton(i) clicks it.
            var size = 4 + IntPtr.Size;
            if (buttons != null) {
                config.cButtons = (uint)buttons.Length;
                config.pButtons = Marshal.AllocHGlobal(size * buttons.Length);
                for (var i = 0; i < buttons.Length; i++) {
                    Marshal.WriteInt32(config.pButtons, i * size, i);
                    Marshal.WriteIntPtr(config.pButtons, i * size + 4, Marshal.StringToHGlobalUni(buttons[i]));
                }
            }

            int button, radioButton;
            bool verificationChecked;
            try {
                VistaUnsafeNativeMethods.TaskDialogIndirect(ref config, out button, out radioButton, out verificationChecked);
            } finally {
                for (var i = 0; i < config.cButtons; i++) {
                    Marshal.FreeHGlobal(Marshal.ReadIntPtr(config.pButtons, i * size + 4));
                }
                Marshal.FreeHGlobal(config.pButtons);
                GC.KeepAlive(proc);
                GC.KeepAlive(icon);
            }

            // The caller's button IDs 0 and up overlap the common buttons' (IDOK 1 to IDCLOSE 8),
            // so an ID within the caller's buttons is read as one of them. No caller mixes the two
            // kinds, or lets Esc (IDCANCEL 2) close a dialog that has three or more buttons.
            var result = new TaskDialogResult { Result = (TaskDialogSimpleResult)button };
            if (buttons != null && button >= 0 && button < buttons.Length) {
                if (commandLinks) {
                    result.Result = TaskDialogSimpleResult.Command;
                    result.CommandButtonResult = button;
                } else {
                    result.Result = TaskDialogSimpleResult.Custom;
                    result.CustomButtonResult = button;
                }
            }
            return result;
        }
    }
}
