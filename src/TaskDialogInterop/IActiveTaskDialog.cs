/*
 * Declares what a callback can do to a task dialog while it is open: press buttons, drive the
 * progress bar, change its texts and swap its icons. The main and footer icon methods come in
 * pairs, taking either a stock VistaTaskDialogIcon or a System.Drawing Icon, which is why
 * System.Drawing is imported here.
 */
using System.Drawing;

namespace TaskDialogInterop {
    /// <summary>
    /// A task dialog that is showing, as handed to the callback. VistaActiveTaskDialog implements
    /// it over the native dialog's window handle.
    /// </summary>
    public interface IActiveTaskDialog {
        bool ClickButton(int buttonId);
        bool SetMarqueeProgressBar(bool marquee);
        bool SetProgressBarState(VistaProgressBarState newState);
        /// <summary>
        /// Both bounds are short, so each end of the range lies between -32768 and 32767.
        /// </summary>
        bool SetProgressBarRange(short minRange, short maxRange);
        int SetProgressBarPosition(int newPosition);
        void SetProgressBarMarquee(bool startMarquee, uint speed);
        bool SetWindowTitle(string title);
        bool SetContent(string content);
        bool SetExpandedInformation(string expandedInformation);
        bool SetFooter(string footer);
        bool SetMainInstruction(string mainInstruction);
        void ClickRadioButton(int buttonId);
        void EnableButton(int buttonId, bool enable);
        void EnableRadioButton(int buttonId, bool enable);
        void ClickVerification(bool checkedState, bool setKeyboardFocusToCheckBox);
        void UpdateContent(string content);
        void UpdateExpandedInformation(string expandedInformation);
        void UpdateFooter(string footer);
        void UpdateMainInstruction(string mainInstruction);
        void SetButtonElevationRequiredState(int buttonId, bool elevationRequired);
        void UpdateMainIcon(VistaTaskDialogIcon icon);
        void UpdateMainIcon(Icon icon);
        void UpdateFooterIcon(VistaTaskDialogIcon icon);
        void UpdateFooterIcon(Icon icon);
    }
}
