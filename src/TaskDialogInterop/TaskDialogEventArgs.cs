/*
 * Event data holding a dialog's options as it opens and its result once closed.
 */
using System;

namespace TaskDialogInterop {
    public class TaskDialogShowingEventArgs : EventArgs {
        public TaskDialogOptions ConfigurationOptions { get; set; }
    }

    public class TaskDialogClosedEventArgs : EventArgs {
        public TaskDialogResult Result { get; set; }
    }
}
