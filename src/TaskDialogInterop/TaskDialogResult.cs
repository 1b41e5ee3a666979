namespace TaskDialogInterop {
    /// <summary>
    /// The button that closed a task dialog. The values are the native button IDs (IDOK and so
    /// on), with Custom and Command for the caller's own buttons.
    /// </summary>
    public enum TaskDialogSimpleResult {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Retry = 4,
        Yes = 6,
        No = 7,
        Close = 8,
        Custom = 9,
        Command = 10,
    }

    public class TaskDialogResult {
        public TaskDialogSimpleResult Result { get; internal set; }
        /// <summary>
        /// The 0-based index into CustomButtons of the button that closed the dialog, or null when
        /// another button closed it.
        /// </summary>
        public int? CustomButtonResult { get; internal set; }
        /// <summary>
        /// The 0-based index into CommandButtons of the command link that closed the dialog, or
        /// null when another button closed it.
        /// </summary>
        public int? CommandButtonResult { get; internal set; }
    }
}
