/*
 * Shows a message box, using a task dialog where the OS supports it and the classic MessageBox
 * otherwise, and translates buttons, icon and result between the two APIs. Both paths show the
 * dialog through Application.Current.Dispatcher.Invoke, so it appears on the UI thread and the
 * caller blocks until it closes.
 */
using System.Windows;
using TaskDialogInterop;

namespace Soarer
{
    public static class MessageBoxHelper
    {
        public static MessageBoxResult Show(Window owner, string title, string mainInstruction, string content, MessageBoxButton button, MessageBoxImage image)
        {
            if (VistaTaskDialog.IsAvailableOnThisOS)
            {
                TaskDialogCommonButtons buttons;
                switch (button)
                {
                    case MessageBoxButton.OK:
                        // A lone OK becomes a single Close button; the Close result is mapped back
                        // to OK below, so callers get the same result as from the classic box.
                        buttons = TaskDialogCommonButtons.Close;
                        break;

                    case MessageBoxButton.OKCancel:
                        buttons = TaskDialogCommonButtons.OKCancel;
                        break;

                    case MessageBoxButton.YesNo:
                        buttons = TaskDialogCommonButtons.YesNo;
                        break;

                    case MessageBoxButton.YesNoCancel:
                        buttons = TaskDialogCommonButtons.YesNoCancel;
                        break;

                    default:
                        // Any other value gets no common buttons.
                        buttons = TaskDialogCommonButtons.None;
                        break;
                };

                VistaTaskDialogIcon icon;
                switch (image)
                {
                    // MessageBoxImage.Error and Stop share Hand's value, and Information and
                    // Warning share those of Asterisk and Exclamation, so they map the same way.
                    case MessageBoxImage.Hand:
                        icon = VistaTaskDialogIcon.Error;
                        break;

                    case MessageBoxImage.Asterisk:
                        icon = VistaTaskDialogIcon.Information;
                        break;

                    case MessageBoxImage.Question:
                        icon = VistaTaskDialogIcon.Shield;
                        break;

                    case MessageBoxImage.Exclamation:
                        icon = VistaTaskDialogIcon.Warning;
                        break;

                    default:
                        icon = VistaTaskDialogIcon.None;
                        break;
                }

                var result = (TaskDialogSimpleResult)Application.Current.Dispatcher.Invoke(new System.Func<TaskDialogSimpleResult>(() => TaskDialog.ShowMessage(owner, title, mainInstruction, content, null, null, null, buttons, icon, VistaTaskDialogIcon.None)));
                switch (result)
                {
                    case TaskDialogSimpleResult.None: return MessageBoxResult.None;
                    case TaskDialogSimpleResult.Ok: return MessageBoxResult.OK;
                    case TaskDialogSimpleResult.Cancel: return MessageBoxResult.Cancel;
                    case TaskDialogSimpleResult.Close: return MessageBoxResult.OK;
                    case TaskDialogSimpleResult.Yes: return MessageBoxResult.Yes;
                    case TaskDialogSimpleResult.No: return MessageBoxResult.No;
                    default: return MessageBoxResult.None;
                };
            }
            else
            {
                // The classic box has no separate instruction area, so content follows after a
                // blank line; for example "Failed" and "Timeout" become "Failed\n\nTimeout".
                if (string.IsNullOrEmpty(content) == false)
                    mainInstruction = mainInstruction + "\n\n" + content;
                // A null owner selects the overload that takes no owner window.
                return (MessageBoxResult)Application.Current.Dispatcher.Invoke(new System.Func<MessageBoxResult>(() => owner != null ? MessageBox.Show(owner, mainInstruction, title, button, image) : MessageBox.Show(mainInstruction, title, button, image))); ;
            }
        }
    }
}
