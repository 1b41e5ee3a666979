namespace TaskDialogInterop {
	#region public delegate bool TaskDialogCallback(IActiveTaskDialog dialog, VistaTaskDialogNotificationArgs args, object callbackData)
	public delegate bool TaskDialogCallback(IActiveTaskDialog dialog, VistaTaskDialogNotificationArgs args, object callbackData);
	#endregion

	#region public delegate void TaskDialogShowingEventHandler(object sender, TaskDialogShowingEventArgs e)
	public delegate void TaskDialogShowingEventHandler(object sender, TaskDialogShowingEventArgs e);
	#endregion

	#region public delegate void TaskDialogClosedEventHandler(object sender, TaskDialogClosedEventArgs e)
	public delegate void TaskDialogClosedEventHandler(object sender, TaskDialogClosedEventArgs e);
	#endregion

	#region public enum VistaTaskDialogIcon : uint
	/// <summary>
	/// Values are fixed, not sequential; never renumber, since they are passed through as exact
	/// uint values.
	/// </summary>
	public enum VistaTaskDialogIcon : uint {
		None = 0x0000,
		Warning = 0xFFFF,
		Error = 0xFFFE,
		Information = 0xFFFD,
		Shield = 0xFFFC,
	}
	#endregion

	#region public enum TaskDialogCommonButtons
	/// <summary>
	/// Values are sequential, not bit flags, so they cannot be combined: YesNo | OKCancel gives 6,
	/// which is not a member.
	/// </summary>
	public enum TaskDialogCommonButtons {
		None = 0x0000,
		Close = 0x0001,
		YesNo = 0x0002,
		YesNoCancel = 0x0003,
		OKCancel = 0x0004,
		RetryCancel = 0x0005,
	}
	#endregion

	#region public enum VistaProgressBarState
	/// <summary>
	/// Numbering starts at 1, so default(VistaProgressBarState) is 0, which matches no named
	/// member.
	/// </summary>
	public enum VistaProgressBarState {
		Normal = 1,
		Error = 2,
		Paused = 3,
	}
	#endregion
}
