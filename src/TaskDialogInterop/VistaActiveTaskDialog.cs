using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Security;

namespace TaskDialogInterop {
    /// <summary>
    /// Wraps the window handle of a task dialog that is already showing. Every member acts by
    /// sending a message or setting text on this one handle, and none of them checks whether the
    /// dialog is still open.
    /// </summary>
    public class VistaActiveTaskDialog : IActiveTaskDialog {
        private IntPtr handle;

        /// <summary>
        /// A zero handle is rejected here, so every instance holds a nonzero handle. The exception
        /// type is ArgumentNullException even though the value is a zero IntPtr.
        /// </summary>
        internal VistaActiveTaskDialog(IntPtr handle) {
            if (handle == IntPtr.Zero) {
                throw new ArgumentNullException("handle");
            }
            this.handle = handle;
        }

        /// <summary>
        /// The window handle of the task dialog.
        /// </summary>
        public IntPtr Handle {
            get { return handle; }
        }

        #region Interface

        /// <summary>
        /// Trigger the button with the given ID, as if it was clicked by the user.
        /// </summary>
        /// <remarks>This method has no effect if the specified button is hidden.</remarks>
        public bool ClickButton(int buttonId) {
            // A nonzero reply from the dialog counts as success. The same test is used by every
            // bool-returning message wrapper below.
            return VistaUnsafeNativeMethods.SendMessage(handle, (uint)PublicTaskDialogInteropMsg.ClickButton, new IntPtr(buttonId), IntPtr.Zero) != IntPtr.Zero;
        }

        /// <summary>
        /// Changes the display of a progress bar from an inactive “blocks” that indicate progress to a “marquee” that indicates motion, 
        /// or back. The marquee is shown when the task dialog is created by setting the ShowMarqueeProgressBar field of the Config models.
        /// </summary>
        /// <param name="marquee">Specify true to enable the marquee; false to disable it.</param>
        /// <returns>True if successful.</returns>
        public bool SetMarqueeProgressBar(bool marquee) {
            // The marquee flag travels in wParam as 1 or 0, and lParam is unused.
            return VistaUnsafeNativeMethods.SendMessage(handle, (uint)PublicTaskDialogInteropMsg.SetMarqueeProgressBar, marquee ? new IntPtr(1) : IntPtr.Zero, IntPtr.Zero) != IntPtr.Zero;
        }

        /// <summary>
        /// Changes the state of the progress bar to a normal state (in green), an error state (in red), or a paused state (in yellow).
        /// </summary>
        public bool SetProgressBarState(VistaProgressBarState newState) {
            return VistaUnsafeNativeMethods.SendMessage(handle, (uint)PublicTaskDialogInteropMsg.SetProgressBarState, new IntPtr((int)newState), IntPtr.Zero) != IntPtr.Zero;
        }

        /// <summary>
        /// Changes the range of a progress bar. The progress bar limits its progress to this range. Note that the range 
        /// can be reset only when the marquee is stopped; otherwise the wParam message will have no effect.
        /// </summary>
        /// <param name="minRange">The minimum value of the progress bar range. The maximum value of this range is 65,535.</param>
        /// <param name="maxRange">The maximum value of the progress bar range. The maximum value of this range is 65,535.</param>
        /// <returns>True if successful.</returns>
        public bool SetProgressBarRange(short minRange, short maxRange) {
            // Packs both limits into one lParam, with the minimum in the low 16 bits and the
            // maximum in the high 16 bits. Masking with 0xFFFF keeps a negative short's sign bits
            // out of the other half. For example, min 0 and max 100 give 100 << 16 = 6553600
            // (0x00640000).
            IntPtr range = new IntPtr((minRange & 0xFFFF) | ((maxRange & 0xFFFF) << 16));
            // For this message wParam stays zero and the whole range goes in lParam.
            return VistaUnsafeNativeMethods.SendMessage(this.handle, (uint)PublicTaskDialogInteropMsg.SetProgressBarRange, IntPtr.Zero, range) != IntPtr.Zero;
        }

        /// <summary>
        /// Changes the current position for a progress bar.
        /// </summary>
        /// <param name="newPosition">New position.</param>
        /// <returns>The previous position.</returns>
        public int SetProgressBarPosition(int newPosition) {
            // The message's reply is the previous position, so this returns it instead of a
            // success flag.
            return (int)VistaUnsafeNativeMethods.SendMessage(handle,
                (uint)PublicTaskDialogInteropMsg.SetProgressBarPosition, new IntPtr(newPosition), IntPtr.Zero);
        }

        /// <summary>
        /// Changes the speed of the marquee in the progress bar of a task dialog by the specified amount.
        /// </summary>
        /// <param name="startMarquee">True if the marquee is running.</param>
        /// <param name="speed">Speed.</param>
        public void SetProgressBarMarquee(bool startMarquee, uint speed) {
            // The reply is discarded, so callers get no indication of failure. The run flag goes
            // in wParam and the speed in lParam.
            VistaUnsafeNativeMethods.SendMessage(handle,
                (uint)PublicTaskDialogInteropMsg.SetProgressBarMarquee, startMarquee ? new IntPtr(1) : IntPtr.Zero, new IntPtr(speed));
        }

        /// <summary>
        /// Changes the title text of the task dialog, overriding the value of Config.WindowTitle at runtime.
        /// </summary>
        /// <param name="title">The new title.</param>
        public bool SetWindowTitle(string title) {
            // The title is changed through the window's own text, not through a task dialog
            // message. The result is the API's success flag, not a message reply.
            return VistaUnsafeNativeMethods.SetWindowText(handle, title);
        }

        /// <summary>
        /// Changes the content text, overriding the value of Config.Content at runtime.
        /// </summary>
        public bool SetContent(string content) {
            // The element to change is chosen by wParam, and the new text is passed in lParam. The
            // Set*Text methods report success, while the Update* variants below return nothing.
            return VistaUnsafeNativeMethods.SendMessageWithString(handle,
                (uint)PublicTaskDialogInteropMsg.SetElementText, new IntPtr((int)TaskDialogElements.Content), content) != IntPtr.Zero;
        }

        /// <summary>
        /// Changes the expanded information text, overriding the value of Config.ExpandedInformation at runtime.
        /// </summary>
        public bool SetExpandedInformation(string expandedInformation) {
            return VistaUnsafeNativeMethods.SendMessageWithString(handle,
                (uint)PublicTaskDialogInteropMsg.SetElementText, new IntPtr((int)TaskDialogElements.ExpandedInformation), expandedInformation) != IntPtr.Zero;
        }

        /// <summary>
        /// Changes the footer text of the task dialog, overriding the value of Config.Footer at runtime.
        /// </summary>
        public bool SetFooter(string footer) {
            return VistaUnsafeNativeMethods.SendMessageWithString(handle,
                (uint)PublicTaskDialogInteropMsg.SetElementText, new IntPtr((int)TaskDialogElements.Footer), footer) != IntPtr.Zero;
        }

        /// <summary>
        /// Changes the main instruction text of the task dialog, overriding the value of Config.MainInstruction at runtime.
        /// </summary>
        public bool SetMainInstruction(string mainInstruction) {
            return VistaUnsafeNativeMethods.SendMessageWithString(handle,
                (uint)PublicTaskDialogInteropMsg.SetElementText, new IntPtr((int)TaskDialogElements.MainInstruction), mainInstruction) != IntPtr.Zero;
        }

        /// <summary>
        /// Sets the radio button with the given ID to the checked state, as if it was selected by the user.
        /// </summary>
        /// <remarks>This method has no effect if the specified button is hidden.</remarks>
        public void ClickRadioButton(int buttonId) {
            // No result is returned, so a hidden or unknown button ID fails silently.
            VistaUnsafeNativeMethods.SendMessage(handle, (uint)PublicTaskDialogInteropMsg.ClickRadioButton, new IntPtr(buttonId), IntPtr.Zero);
        }

        /// <summary>
        /// Enables or disables the button with the given ID, but does not change its visual state (e.g. a shield icon might still be visible). 
        /// When a button is disabled, the user cannot select it, even via keyboard shortcuts.
        /// </summary>
        /// <param name="enable">True to enable the button; False to disable it.</param>
        /// <remarks>If a button is initially disabled, it must have been specified in the Config.Buttons collection for it to be properly displayed when enabled.</remarks>
        public void EnableButton(int buttonId, bool enable) {
            // The button ID goes in wParam and the enabled state goes in lParam as 1 or 0.
            VistaUnsafeNativeMethods.SendMessage(handle, (uint)PublicTaskDialogInteropMsg.EnableButton, new IntPtr(buttonId), new IntPtr(enable ? 1 : 0));
        }

        /// <summary>
        /// Enables or disables the radio button with the given ID.
        /// </summary>
        public void EnableRadioButton(int buttonId, bool enable) {
            VistaUnsafeNativeMethods.SendMessage(this.handle, (uint)PublicTaskDialogInteropMsg.EnableRadioButton, new IntPtr(buttonId), new IntPtr(enable ? 1 : 0));
        }

        /// <summary>
        /// Sets the checked state of the verification checkbox.
        /// </summary>
        /// <param name="checkedState">Checked state.</param>
        /// <param name="setKeyboardFocusToCheckBox">Keyboard focus.</param>
        /// <remarks>
        /// This message has no effect if the checkbox is hidden or if the specified value is the same as the current value.
        /// If the verification checkbox gets focus, it has an appropriate surrounding focus rectangle.
        /// </remarks>
        public void ClickVerification(bool checkedState, bool setKeyboardFocusToCheckBox) {
            // The checked state goes in wParam and the focus request goes in lParam, each as 1 or
            // 0.
            VistaUnsafeNativeMethods.SendMessage(handle,
                (uint)PublicTaskDialogInteropMsg.ClickVerification, checkedState ? new IntPtr(1) : IntPtr.Zero,
                setKeyboardFocusToCheckBox ? new IntPtr(1) : IntPtr.Zero);
        }

        /// <summary>
        /// Changes the content shown in a task dialog. This ordinarily changes the same text as SetContent, but SetContent takes priority when it is used.
        /// </summary>
        /// <param name="content">The new content.</param>
        public void UpdateContent(string content) {
            // Uses the update message rather than the set message and ignores the reply.
            VistaUnsafeNativeMethods.SendMessageWithString(handle,
                (uint)PublicTaskDialogInteropMsg.UpdateElementText, new IntPtr((int)TaskDialogElements.Content), content);
        }

        /// <summary>
        /// Changes the expanded information shown in a task dialog. This ordinarily changes the same text as SetExpandedInformation, but SetExpandedInformation takes priority when it is used.
        /// </summary>
        /// <param name="expandedInformation">Expanded information to show.</param>
        public void UpdateExpandedInformation(string expandedInformation) {
            VistaUnsafeNativeMethods.SendMessageWithString(handle,
                (uint)PublicTaskDialogInteropMsg.UpdateElementText, new IntPtr((int)TaskDialogElements.ExpandedInformation), expandedInformation);
        }

        /// <summary>
        /// Changes the footer text shown in a task dialog. This ordinarily changes the same text as SetFooter, but SetFooter takes priority when it is used.
        /// </summary>
        /// <param name="footer">The new footer text.</param>
        public void UpdateFooter(string footer) {
            VistaUnsafeNativeMethods.SendMessageWithString(handle,
                (uint)PublicTaskDialogInteropMsg.UpdateElementText, new IntPtr((int)TaskDialogElements.Footer), footer);
        }

        /// <summary>
        /// Changes the main instruction text shown in a task dialog. This ordinarily changes the same text as SetMainInstruction, but SetMainInstruction takes priority when it is used.
        /// </summary>
        /// <param name="mainInstruction">The new text.</param>
        public void UpdateMainInstruction(string mainInstruction) {
            VistaUnsafeNativeMethods.SendMessageWithString(handle,
                (uint)PublicTaskDialogInteropMsg.UpdateElementText, new IntPtr((int)TaskDialogElements.MainInstruction), mainInstruction);
        }

        /// <summary>
        /// Sets whether a given command button or similar control has a shield icon associated with it.
        /// </summary>
        public void SetButtonElevationRequiredState(int buttonId, bool elevationRequired) {
            // The shield flag goes in lParam as 1 or 0, and no result is returned.
            VistaUnsafeNativeMethods.SendMessage(handle,
                (uint)PublicTaskDialogInteropMsg.SetButtonElevationRequiredState, new IntPtr(buttonId), elevationRequired ? new IntPtr(1) : IntPtr.Zero);
        }

        /// <summary>
        /// Changes the main icon. This icon is displayed alongside the main instruction text.
        /// </summary>
        /// <param name="icon">The new icon to display. Specify 0 to remove the icon.</param>
        public void UpdateMainIcon(VistaTaskDialogIcon icon) {
            // The stock icon value is sent as a number. The Icon overloads send a handle instead.
            VistaUnsafeNativeMethods.SendMessage(handle,
                (uint)PublicTaskDialogInteropMsg.UpdateIcon, new IntPtr((int)TaskDialogIconElement.Main), new IntPtr((uint)icon));
        }

        /// <summary>
        /// Changes the main icon.
        /// </summary>
        public void UpdateMainIcon(Icon icon) {
            // Only the raw icon handle is passed, so the caller keeps ownership of the Icon, which
            // must outlive its use by the dialog. A null icon sends zero.
            VistaUnsafeNativeMethods.SendMessage(handle,
                (uint)PublicTaskDialogInteropMsg.UpdateIcon, new IntPtr((int)TaskDialogIconElement.Main), icon == null ? IntPtr.Zero : icon.Handle);
        }

        /// <summary>
        /// Changes the footer icon. This icon is displayed alongside the footer text.
        /// </summary>
        /// <param name="icon">The new icon to display. Specify 0 to remove the icon.</param>
        public void UpdateFooterIcon(VistaTaskDialogIcon icon) {
            // The same UpdateIcon message as the main icon is used, with the footer element
            // selected in wParam.
            VistaUnsafeNativeMethods.SendMessage(handle,
                (uint)PublicTaskDialogInteropMsg.UpdateIcon, new IntPtr((int)TaskDialogIconElement.Footer), new IntPtr((uint)icon));
        }

        /// <summary>
        /// Changes the footer icon. This icon is displayed alongside the footer text.
        /// </summary>
        /// <param name="icon">The new icon to display. Specify 0 to remove the icon.</param>
        public void UpdateFooterIcon(Icon icon) {
            VistaUnsafeNativeMethods.SendMessage(handle,
                (uint)PublicTaskDialogInteropMsg.UpdateIcon, new IntPtr((int)TaskDialogIconElement.Footer), icon == null ? IntPtr.Zero : icon.Handle);
        }

        #endregion
    }
}
