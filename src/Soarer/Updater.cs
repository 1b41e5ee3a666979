/*
 * Checks for and installs application updates. CheckForUpdate downloads a JSON reply on a worker
 * task, and if the reply names a newer version or carries a message, it passes the reply to Update
 * on the main window's dispatcher. Update either shows the message or offers an update. If the
 * user accepts, it downloads a zip to update.zip while a progress dialog polls a percentage and a
 * cancel flag that it shares with the WebClient handlers. On completion the files in Files are
 * moved into old_version and the zip is extracted; if extraction fails the moved files are copied
 * back, and if it succeeds a restart is offered.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Ionic.Zip;

using Newtonsoft.Json;

using Soarer.Properties;
using Soarer.Settings;

using TaskDialogInterop;

namespace Soarer
{
    public class Updater
    {
        /// <summary>
        /// These are the files moved into old_version before extraction and copied back from there
        /// if extraction fails.
        /// </summary>
        static string[] Files = { "Soarer.exe" };

        /// <summary>
        /// Any exception, whether from reading the archive or from extracting it, is returned as
        /// false instead of being thrown.
        /// </summary>
        public static bool Unzip(string path)
        {
            try
            {
                using (var zipFile = ZipFile.Read(path))
                {
                    // Files already present are left as they are, and the archive's copies of them
                    // are skipped.
                    zipFile.ExtractExistingFile = ExtractExistingFileAction.DoNotOverwrite;
                    zipFile.ExtractAll(Utilities.StartupPath);
                }
                return true;
            }
            catch { return false; }
        }

        public static void CheckForUpdate(MainWindow MainWindow)
        {
            // The continuation fills this variable, and the dispatcher call passes it on.
            UpdateInfo info = null;
            Task.Factory.StartNew(() =>
                {
                    using (var wc = new WebClient())
                    {
                        wc.Encoding = Encoding.UTF8;
                        try
                        {
                            // The query reports the running version and the OS major.minor
                            // version, for example ?v=1.5&os=6.1.
                            var url = Resources.SoarerUpdateCheckUrl + "?v=" + Utilities.ApplicationVersion + "&os=" + Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor;
                            // Any download error becomes null, which the continuation treats as no
                            // update.
                            return wc.DownloadString(url);
                        }
                        catch { return null; }
                    }
                }).ContinueWith((task) =>
                    {
                        if (task.Result == null) return;
                        try
                        {
                            info = JsonConvert.DeserializeObject<UpdateInfo>(task.Result);
                            // Versions are compared as decimals, so a reply version of 2.1 against
                            // a running 2.0 opens Update. A non-empty message opens it whatever
                            // the version. Parse errors fall into the empty catch and are ignored.
                            if (double.Parse(info.Version) > double.Parse(Utilities.ApplicationVersion) || !string.IsNullOrEmpty(info.Message))
                                MainWindow.Dispatcher.BeginInvoke((Action)(() => { Update(MainWindow, info); }));
                        }
                        catch { }
                    });
        }

        public static void Update(MainWindow MainWindow, UpdateInfo info)
        {
            SystemSounds.Asterisk.Play();

            // A message takes precedence: it is shown on its own and no update is offered.
            if (!string.IsNullOrEmpty(info.Message))
            {
                TaskDialog.Show(new TaskDialogOptions
                {
                    Title = "Soarer for Windows",
                    CommonButtons = TaskDialogCommonButtons.Close,
                    MainInstruction = "Soarer for Windows について",
                    CustomMainIcon = Resources.Soarer,
                    Content = info.Message,
                });
            }
            else
            {
                // Each change log line is indented with an ideographic space so that it lines up
                // under the name.
                var ok = TaskDialog.Show(new TaskDialogOptions()
                {
                    Title = "アップデート",
                    CustomButtons = new[] { "アップデート", "キャンセル" },
                    MainInstruction = "Soarer のアップデートが利用できます",
                    CustomMainIcon = Resources.Soarer,
                    Content = "アップデートは Soarer の再起動後に適用されます。\n\n"
                            + info.Name
                            + "\n\u3000" + info.ChangeLog.Replace("\n", "\n\u3000")
                }).CustomButtonResult;

                // Result 1 is the second custom button, the cancel one, and any other result goes
                // ahead with the update.
                if (ok != 1)
                {
                    var cancel = false;
                    var percentage = 0;

                    // Leftovers from an earlier attempt are removed, because File.Move later fails
                    // if old_version already holds the file.
                    if (File.Exists("update.zip")) File.Delete("update.zip");
                    if (Directory.Exists("old_version")) Directory.Delete("old_version", true);

                    // One options object serves the progress dialog and, after its fields are
                    // changed, the result dialogs as well.
                    var options = new TaskDialogOptions
                    {
                        AllowDialogCancellation = true,
                        Callback = (dialog, args, callbackData) =>
                        {
                            // A button click only sets the cancel flag, and the progress handler
                            // is what actually stops the download.
                            if (args.Notification == VistaTaskDialogNotification.ButtonClicked)
                            {
                                cancel = true;
                                return false;
                            }
                            // On each timer tick the bar and text follow the percentage written by
                            // the download handler. At 100 the first button is clicked in code to
                            // close the dialog, whichever dialog implementation is in use.
                            if (args.Notification == VistaTaskDialogNotification.Timer)
                            {
                                if (percentage < 100)
                                {
                                    dialog.SetProgressBarPosition(percentage);
                                    dialog.SetContent(string.Format("ダウンロードしています... ({0}%)", percentage));
                                }
                                else
                                {
                                    if (dialog is VistaActiveTaskDialog)
                                        ((VistaActiveTaskDialog)dialog).ClickButton(0);
                                    else if (dialog is TaskDialogViewModel)
                                        (dialog as TaskDialogViewModel).NormalButtons[0].Command.Execute(null);
                                }
                                return false;
                            }
                            return true;
                        },
                        Content = "しばらくお待ちください...",
                        CustomButtons = new[] { "キャンセル" },
                        CustomMainIcon = Resources.Soarer,
                        EnableCallbackTimer = true,
                        MainInstruction = "Soarer をアップデートしています",
                        ShowProgressBar = true,
                        Title = "アップデート",
                    };

                    var wc = new WebClient();
                    // Progress events store the percentage for the timer to show, and once cancel
                    // is set they stop the download.
                    wc.DownloadProgressChanged += (sender, e) =>
                    {
                        percentage = e.ProgressPercentage;
                        if (cancel)
                            wc.CancelAsync();
                    };
                    // Runs after success, failure or cancellation, and a cancelled download shows
                    // nothing more.
                    wc.DownloadFileCompleted += (sender, e) =>
                    {
                        wc.Dispose();
                        if (!e.Cancelled && e.Error == null)
                        {
                            // The current files are moved rather than copied, so that old_version
                            // keeps them as the source for a restore.
                            Directory.CreateDirectory("old_version");
                            foreach (var file in Files)
                            {
                                File.Move(file, "old_version\\" + file);                            }
                            var extracted = Unzip("update.zip");
                            // The zip is deleted whether or not extraction succeeded.
                            File.Delete("update.zip");
                            // When extraction fails, the moved files are put back and the failure is shown.
                            if (!extracted)
                            {
                                foreach (var file in Files)
                                {
                                    File.Copy("old_version\\" + file, file, true);
                                }
                                // The callback is cleared so that the reused options no longer run
                                // the timer logic.
                                options.Callback = null;
                                options.Content = "アップデートファイルを展開できませんでした。";
                                options.CustomButtons = new[] { "キャンセル" };
                                options.MainIcon = VistaTaskDialogIcon.Error;
                                options.MainInstruction = "アップデートに失敗しました";
                                options.ShowProgressBar = false;
                                TaskDialog.Show(options);
                                return;
                            }

                            options.Callback = null;
                            options.Content = "アップデートは Soarer の再起動後に適用されます。";
                            options.CustomButtons = new[] { "再起動(&R)", "完了(&D)" };
                            options.MainIcon = VistaTaskDialogIcon.Information;
                            options.MainInstruction = "Soarer は正常にアップデートされました";
                            options.ShowProgressBar = false;
                            // If a new-tweet window is open, a line is added warning that tweets
                            // being edited will be discarded.
                            if (MainWindow.NewTweetWindow != null)
                                options.Content += "\n編集中のツイートはすべて破棄されます。";

                            // Button 0 is restart: the application shuts down and the executable
                            // in the startup folder is launched.
                            if (TaskDialog.Show(options).CustomButtonResult == 0)
                            {
                                Application.Current.Shutdown();
                                Process.Start(Utilities.StartupPath + "\\Soarer.exe");
                            }
                        }
                        else if (!e.Cancelled)
                        {
                            options.Callback = null;
                            // On a download error, the error's message becomes the dialog text.
                            options.Content = e.Error.Message;
                            options.CustomButtons = new[] { "キャンセル" };
                            options.MainIcon = VistaTaskDialogIcon.Error;
                            options.MainInstruction = "アップデートに失敗しました";
                            options.ShowProgressBar = false;
                            TaskDialog.Show(options);
                        }
                    };
                    wc.DownloadFileAsync(new Uri(info.Uri), "update.zip");
                    // Show blocks while the download runs, so the progress dialog and the download
                    // handlers communicate only through the shared percentage and cancel
                    // variables.
                    TaskDialog.Show(options);
                }
            }
        }
    }
}
