/*
 * Login dialog that collects a user name and password and closes with DialogResult true only when
 * both are non-blank after trimming; Cancel closes it without setting a result. Pressing Return in
 * either box moves focus to whichever field is still empty, beeping when that is an error, and
 * clicks the login button once both are filled. Hyperlinks in the window open their target through
 * the shell.
 */
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Hammock;
using Hammock.Authentication.OAuth;
using Hammock.Web;
using Soarer.Properties;
using Soarer.Settings;
using Application = System.Windows.Application;

namespace Soarer
{
    /// <summary>
    /// AccountWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AccountWindow : Window
    {
        #region  Constructor
        /// <summary>
        /// A non-blank userName fills in the name box and puts the cursor in the password box;
        /// otherwise focus starts on the empty name box.
        /// </summary>
        public AccountWindow(string userName = null)
        {
            this.InitializeComponent();
            if (!String.IsNullOrWhiteSpace(userName))
            {
                this.UserNameTextBox.Text = userName;
                this.PasswordBox.Focus();
            }
            else
            {
                this.UserNameTextBox.Focus();
            }
        }
        #endregion

        /// <summary>
        /// Runs once the native window exists, which is the point at which the helper can remove
        /// the window's icon.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            ApplicationHelper.RemoveIcon(this);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the link's target with the default handler for that URI; the sender is expected to
        /// be a Hyperlink.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            if (hyperlink.NavigateUri != null)
            {
                System.Diagnostics.Process.Start(hyperlink.NavigateUri.ToString());
            }
        }


        private void LogInButton_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty, matching the IsNullOrWhiteSpace checks in the
            // key handler; on failure the dialog stays open.
            if(this.UserNameTextBox.Text.Trim().Length == 0 || this.PasswordBox.Password.Trim().Length == 0)
            {
                MessageBoxHelper.Show(this, this.Title, "ユーザー名、またはパスワードが無効です.", null, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Setting DialogResult to true is what a ShowDialog caller sees as a successful login.
            this.DialogResult = true;
            this.Close();
        }


        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return is handled here; every other key goes on to normal text input.
            if(e.Key == Key.Return)
            {
                // In the name box, a blank name beeps and selects its text, and a filled name with
                // an empty password moves focus to the password box. With both fields filled,
                // nothing happens.
                if (sender == this.UserNameTextBox)
                {
                    if(String.IsNullOrWhiteSpace(this.UserNameTextBox.Text))
                    {
                        SystemSounds.Beep.Play();
                        this.UserNameTextBox.SelectAll();
                    }
                    else if(String.IsNullOrWhiteSpace(this.PasswordBox.Password))
                    {
                        this.PasswordBox.Focus();
                    }
                }
                else
                {
                    // Any other sender is treated as the password box. Focus goes back to the
                    // first blank field with a beep, or the login button is clicked when both
                    // fields are filled.
                    if (String.IsNullOrWhiteSpace(this.UserNameTextBox.Text))
                    {
                        SystemSounds.Beep.Play();
                        this.UserNameTextBox.Focus();
                        this.UserNameTextBox.SelectAll();
                    }
                    else if (String.IsNullOrWhiteSpace(this.PasswordBox.Password))
                    {
                        SystemSounds.Beep.Play();
                        this.PasswordBox.Focus();
                        this.PasswordBox.SelectAll();
                    }
                    else
                    {
                        // Raising ClickEvent runs LogInButton_Click through the normal routed
                        // path, so its trimmed-length check still applies.
                        this.LogInButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    }

                }
                // Marking Return as handled for either box stops the key from routing any further.
                e.Handled = true;
            }
        }
    }
}
