/*
 * Shows the about window: once loaded it fills the version text from the application settings, the
 * web button opens the site address held in the resources, and the close button closes the window,
 * after the icon is removed at source initialization.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Soarer
{
    /// <summary>
    /// コピーライトウィンドウ
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }

        /// <summary>
        /// アイコン非表示
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the native window source exists, which is after the handle is created and
            // before the window is first shown.
            ApplicationHelper.RemoveIcon(this);
        }

        /// <summary>
        /// 表示直後の処理
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            VersionTextBlock.Text = "ver " + Settings.Utilities.ApplicationVersion;
        }

        /// <summary>
        /// SoarerSite
        /// </summary>
        private void WebButton_Click(object sender, RoutedEventArgs e)
        {
            // Passing an address to Process.Start lets the shell open it with the default handler,
            // normally the browser.
            System.Diagnostics.Process.Start(Properties.Resources.SoarerUrl);
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
