/*
 * Captures an exception's type, message, first inner exception, stack trace, OS and application
 * version, and uploads them as form fields. ReportUnhandledException unwraps one wrapper
 * exception, saves the record through Utilities.SaveSettings, and shows a task dialog with two
 * command buttons. ReportError posts a record on a background task. It deletes the file named by
 * LastExceptionFileName plus ".json" only when the upload succeeds.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Reflection;
using Soarer.Settings;
using Soarer.Properties;

namespace Soarer
{
    public class ReportException : ISettings
    {
        public string OS { get; set; }
        public string Version { get; set; }
        public string Exception { get; set; }
        public string Message { get; set; }
        public string InnerException { get; set; }
        public string StackTrace { get; set; }

        public static void ReportError(ReportException exception)
        {
            Task.Factory.StartNew( () =>
            {
                // A null inner exception is replaced with an empty string before it is added to
                // the form.
                exception.InnerException = (exception.InnerException != null ? exception.InnerException : "");
                using (WebClient webClient = new WebClient())
                {
                    var queries = new NameValueCollection();
                    queries.Add("type", "report_exception");
                    queries.Add("os", exception.OS);
                    queries.Add("version", exception.Version);
                    queries.Add("exception", exception.Exception);
                    queries.Add("message", exception.Message);
                    queries.Add("inner_exception", exception.InnerException);
                    queries.Add("stack_trace", exception.StackTrace);
                    try
                    {
                        // UploadValues sends the collection as a form-encoded POST to the feedback
                        // URL. A WebException makes the task result false, and the file is then
                        // kept.
                        webClient.UploadValues(Resources.SoarerFeedbackUrl, queries);
                    }
                    catch (WebException)
                    {
                        return false;
                    }
                    return true;
                }
            }).ContinueWith(task =>
            {
                // Only WebException is turned into false; any other exception faults the task, and
                // reading Result inside this continuation rethrows it.
                if (task.Result && File.Exists(Resources.LastExceptionFileName + ".json"))
                {
                    File.Delete(Resources.LastExceptionFileName + ".json");
                }
            });
        }

        public static void ReportUnhandledException(Exception ex)
        {
            // Unwraps one layer of TargetInvocationException or AggregateException so the report
            // shows the wrapped exception. For an AggregateException this is its first inner
            // exception.
            if(ex is TargetInvocationException || ex is AggregateException)
            {
                ex = ex.InnerException;
            }

            var inner = "";
            // Only the first level of the inner chain is recorded, as the type name and message on
            // two lines.
            if (ex.InnerException != null)
            {
                inner = ex.InnerException.GetType().FullName + "\n" + ex.InnerException.Message;
            }

            var exception = new ReportException()
            {
                OS = Soarer.Settings.Utilities.GetOperatingSystemVersion(),
                Version = Soarer.Settings.Utilities.ApplicationVersion,
                Exception = ex.GetType().FullName,
                InnerException = inner,
                Message = ex.Message,
                StackTrace = ex.StackTrace,
            };

            // The record is written before the dialog appears, so it is already on disk whatever
            // the user chooses next.
            Utilities.SaveSettings(exception, false, Resources.LastExceptionFileName);

            var options = new TaskDialogInterop.TaskDialogOptions()
            {
                Title = "Soarer for Windows",
                MainInstruction = "Soarer は動作を停止しました",
                CustomMainIcon = Soarer.Properties.Resources.Soarer,
                Content = "問題が発生したため、プログラムが正しく動作しなくなりました。\nご不便をおかけして申し訳ありません。\nこの問題は、次回起動時に自動的に報告されます。",
                CommandButtons = new[] { "プログラムを再起動します", "プログラムを終了します" },
                ExpandedInfo = "種類：\n　　" + ex.GetType().FullName + "\n詳細：\n　　" + ex.Message,
                ExpandToFooter = true,
            };

            var result = TaskDialogInterop.TaskDialog.Show(options);

            // CommandButtonResult is the index of the chosen command button. Index 0, the first
            // entry in CommandButtons, launches a new Soarer.exe from the startup path; index 1 or
            // a null result starts nothing.
            if (result.CommandButtonResult != null && result.CommandButtonResult == 0)
            {
                System.Diagnostics.Process.Start(Soarer.Settings.Utilities.StartupPath + "\\Soarer.exe");
            }
        }
    }

}
