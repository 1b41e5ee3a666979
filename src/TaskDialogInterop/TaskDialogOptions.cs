using System.Drawing;
using System.Windows;

namespace TaskDialogInterop {
    /// <summary>
    /// What a task dialog shows. TaskDialog.Show reads the options once, when the dialog opens, so
    /// the same instance can be changed and shown again.
    /// </summary>
    public class TaskDialogOptions {
        /// <summary>
        /// The window the dialog is modal to, or null for none.
        /// </summary>
        public Window Owner { get; set; }
        public string Title { get; set; }
        public string MainInstruction { get; set; }
        public string Content { get; set; }
        public string ExpandedInfo { get; set; }
        /// <summary>
        /// Shows the expanded information below the footer instead of below the content.
        /// </summary>
        public bool ExpandToFooter { get; set; }
        public string VerificationText { get; set; }
        public string FooterText { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        /// <summary>
        /// Push buttons; button i has the ID i.
        /// </summary>
        public string[] CustomButtons { get; set; }
        /// <summary>
        /// Command links; button i has the ID i. The native dialog shows either kind, not both, so
        /// these take the place of CustomButtons when both are given.
        /// </summary>
        public string[] CommandButtons { get; set; }
        public VistaTaskDialogIcon MainIcon { get; set; }
        /// <summary>
        /// Shown instead of MainIcon when set.
        /// </summary>
        public Icon CustomMainIcon { get; set; }
        public VistaTaskDialogIcon FooterIcon { get; set; }
        /// <summary>
        /// Lets Esc, Alt+F4 and the close box close the dialog, which then returns Cancel.
        /// </summary>
        public bool AllowDialogCancellation { get; set; }
        public TaskDialogCallback Callback { get; set; }
        /// <summary>
        /// Sends the callback a Timer notification about every 200 milliseconds.
        /// </summary>
        public bool EnableCallbackTimer { get; set; }
        public bool ShowProgressBar { get; set; }
    }
}
