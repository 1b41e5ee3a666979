using System.Collections.Generic;
using System.Windows.Input;

namespace TaskDialogInterop {
    /// <summary>
    /// The view model of an emulated (non-native) task dialog. Every Windows that runs .NET 4.8
    /// has the native task dialog, so no emulated window is made and no callback ever receives
    /// this type; it exists for callers that test for it.
    /// </summary>
    public class TaskDialogViewModel {
        public IList<TaskDialogButtonData> NormalButtons { get; } = new List<TaskDialogButtonData>();
    }

    public class TaskDialogButtonData {
        public ICommand Command { get; set; }
    }
}
