using System;
using System.Runtime.InteropServices;

namespace TaskDialogInterop {
    /// <summary>
    /// The TDM_* messages a showing task dialog understands, from WM_USER (0x400) on.
    /// </summary>
    public enum PublicTaskDialogInteropMsg {
        ClickButton = 0x400 + 102,
        SetMarqueeProgressBar = 0x400 + 103,
        SetProgressBarState = 0x400 + 104,
        SetProgressBarRange = 0x400 + 105,
        SetProgressBarPosition = 0x400 + 106,
        SetProgressBarMarquee = 0x400 + 107,
        SetElementText = 0x400 + 108,
        ClickRadioButton = 0x400 + 110,
        EnableButton = 0x400 + 111,
        EnableRadioButton = 0x400 + 112,
        ClickVerification = 0x400 + 113,
        UpdateElementText = 0x400 + 114,
        SetButtonElevationRequiredState = 0x400 + 115,
        UpdateIcon = 0x400 + 116,
    }

    /// <summary>
    /// The TDE_* text elements, sent in wParam of SetElementText and UpdateElementText.
    /// </summary>
    internal enum TaskDialogElements {
        Content = 0,
        ExpandedInformation = 1,
        Footer = 2,
        MainInstruction = 3,
    }

    /// <summary>
    /// The TDIE_* icons, sent in wParam of UpdateIcon.
    /// </summary>
    internal enum TaskDialogIconElement {
        Main = 0,
        Footer = 1,
    }

    /// <summary>
    /// The native TASKDIALOGCONFIG. commctrl.h declares it under 1-byte packing, so the fields
    /// must not be aligned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    internal struct TaskDialogConfig {
        public uint cbSize;
        public IntPtr hwndParent;
        public IntPtr hInstance;
        public int dwFlags;
        public int dwCommonButtons;
        public string pszWindowTitle;
        public IntPtr hMainIcon;    // or a stock icon ID (pszMainIcon)
        public string pszMainInstruction;
        public string pszContent;
        public uint cButtons;
        public IntPtr pButtons;     // TASKDIALOG_BUTTON[]: int nButtonID, PCWSTR pszButtonText, packed
        public int nDefaultButton;
        public uint cRadioButtons;
        public IntPtr pRadioButtons;
        public int nDefaultRadioButton;
        public string pszVerificationText;
        public string pszExpandedInformation;
        public string pszExpandedControlText;
        public string pszCollapsedControlText;
        public IntPtr hFooterIcon;  // or a stock icon ID (pszFooterIcon)
        public string pszFooter;
        public TaskDialogCallbackProc pfCallback;
        public IntPtr lpCallbackData;
        public uint cxWidth;
    }

    /// <summary>
    /// The native callback. Its HRESULT is S_OK (0) or S_FALSE (1).
    /// </summary>
    internal delegate int TaskDialogCallbackProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, IntPtr refData);

    internal static class VistaUnsafeNativeMethods {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
        internal static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
        internal static extern IntPtr SendMessageWithString(IntPtr hWnd, uint msg, IntPtr wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetWindowText(IntPtr hWnd, string lpString);

        /// <summary>
        /// Exists only in comctl32 version 6, which the program's manifest must ask for.
        /// </summary>
        [DllImport("comctl32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        internal static extern void TaskDialogIndirect([In] ref TaskDialogConfig pTaskConfig, out int pnButton, out int pnRadioButton, [MarshalAs(UnmanagedType.Bool)] out bool pfVerificationFlagChecked);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
    }
}
