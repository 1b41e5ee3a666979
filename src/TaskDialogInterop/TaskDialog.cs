using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace TaskDialogInterop {
	#region public static class TaskDialog
	/// <summary>
	/// Shows task dialogs with the native TaskDialogIndirect of comctl32 version 6.
	/// </summary>
	public static class TaskDialog {
		/// <summary>
		/// Shows the dialog and waits until it closes. Called on a thread that is not STA, such as
		/// a thread-pool thread, it shows the dialog on an STA thread of its own.
		/// </summary>
		public static TaskDialogResult Show(TaskDialogOptions options) {
			var owner = options.Owner == null ? IntPtr.Zero : new WindowInteropHelper(options.Owner).Handle;
			if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA) {
				return VistaTaskDialog.Show(options, owner);
			}
			TaskDialogResult result = null;
			var thread = new Thread(() => result = VistaTaskDialog.Show(options, owner));
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			return result;
		}

		/// <summary>
		/// Shows a message with common buttons and stock icons, and returns the button that closed it.
		/// </summary>
		public static TaskDialogSimpleResult ShowMessage(Window owner, string title, string mainInstruction, string content, string expandedInfo, string verificationText, string footerText, TaskDialogCommonButtons commonButtons, VistaTaskDialogIcon mainIcon, VistaTaskDialogIcon footerIcon) {
			return Show(new TaskDialogOptions {
				Owner = owner,
				Title = title,
				MainInstruction = mainInstruction,
				Content = content,
				ExpandedInfo = expandedInfo,
				VerificationText = verificationText,
				FooterText = footerText,
				CommonButtons = commonButtons,
				MainIcon = mainIcon,
				FooterIcon = footerIcon,
			}).Result;
		}
	}
	#endregion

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
