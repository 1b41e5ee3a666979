/*
 * Shows the conversation around one status in its own window, and holds the value converters that
 * the timeline templates bind through. On load, the window gives its timeline control the main
 * window and its settings and starts a one-second timer. It then fetches the conversation on a
 * background task with the current account, and moves back onto the dispatcher to fill the list or
 * show a failure message. The converters turn accounts, statuses, dates and enum values into
 * images, text, inline links and booleans. Most of them are one-way: their ConvertBack throws or
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace Soarer
{
    /// <summary>
    /// ConversationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ConversationWindow : Window, IMainWindow
    {
        /// <summary>
        /// The status this window was opened for. Its Body.Id picks the conversation fetched in
        /// Window_Loaded.
        /// </summary>
        private Twitter.Status Status;
        public MainWindow MainWindow { get; set; }

        public ConversationWindow(MainWindow MainWindow, Twitter.Status status)
        {
            InitializeComponent();
            this.MainWindow = MainWindow;
            // The width is copied once, at construction. The title changes only when the status
            // carries a user.
            this.Width = MainWindow.Width;
            if (status.Body.User != null)
            {
                this.Title = "会話: @" + status.Body.User.ScreenName;
            }
            this.Status = status;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The list needs Settings, probably for its templates. The background uses a resource
            // reference, so it follows theme resource changes.
            this.TimelineControl.MainWindow = this.MainWindow;
            this.TimelineControl.ListBox.Settings = this.MainWindow.Settings;
            this.TimelineControl.ListBox.SetResourceReference(ListBox.BackgroundProperty, "ControlBackground");
            ScrollViewer.SetVerticalScrollBarVisibility(this.TimelineControl.ListBox, ScrollBarVisibility.Auto);
            // Ticks every second at DataBind priority and runs RefreshTime, so the relative times
            // in the list get recomputed, until the window is closed.
            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.DataBind);
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(RefreshTime);
            timer.Start();
            this.Closed += (_sender, _e) => timer.Stop();

            // The fetch runs off the UI thread. The continuation posts its work through
            // BeginInvoke because LoadingTextBlock and the ListBox can only be touched on the
            // dispatcher thread.
            Task.Factory.StartNew(() =>
            {
                return Twitter.ServiceExtensions.ListConversation(this.MainWindow.Accounts.CurrentItem.Official, Status.Body.Id);
            }).ContinueWith(task =>
            {
                this.Dispatcher.BeginInvoke(new Action(()=>
                {
                    // A null ContentEntity means nothing came back. The loading text becomes an
                    // error message and the list stays empty.
                    if (task.Result.ContentEntity == null)
                    {
                        LoadingTextBlock.Text = "取得できません";
                        return;
                    }
                    // Each raw entity goes through MainWindow.ParseTwitterStatus. The finished
                    // list is set as ItemsSource once, so there is no further loading after this
                    // point.
                    List<Twitter.Status> result = new List<Twitter.Status>();
                    foreach (var s in task.Result.ContentEntity)
                    {
                        result.Add(this.MainWindow.ParseTwitterStatus(s));
                    }
                    LoadingTextBlock.Visibility = Visibility.Collapsed;
                    this.TimelineControl.ListBox.ItemsSource = result;
                }));
            });
        }

        /// <summary>
        /// Nudges every listed status's CreatedDate by +1 ms on even seconds and -1 ms on odd
        /// seconds, so the value keeps changing and anything bound to it can recompute. Ticks about
        /// a second apart usually land on seconds of opposite parity. For example, a tick at second
        /// 10 adds 1 ms and the tick at second 11 takes it back, so the date keeps swinging within
        /// about a millisecond of its real value.
        /// </summary>
        private void RefreshTime(object sender, EventArgs e)
        {
            int offset = DateTime.Now.Second % 2 == 0 ? 1 : -1;
            foreach (var status in this.TimelineControl.ListBox.Items)
            {
                (status as Twitter.Status).Body.CreatedDate = (status as Twitter.Status).Body.CreatedDate.AddMilliseconds(offset);
            }
        }
    }

    /// <summary>
    /// Picks the image shown for an account. The None and Registering states share one placeholder,
    /// Processing and Failed each have their own image, and any other state shows the account's own
    /// Image. A null or non-account value gives null.
    /// </summary>
    public class AccountImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Twitter.Account account = value as Twitter.Account;
            if (account == null)
            {
                return null;
            }
            switch (account.Status)
            {
                case Twitter.LogInStatus.None:
                case Twitter.LogInStatus.Registering:
                    return ResourceHelper.GetResource("login_none.png");
                case Twitter.LogInStatus.Processing:
                    return ResourceHelper.GetResource( "login_processing.png");
                case Twitter.LogInStatus.Failed:
                    return ResourceHelper.GetResource( "login_error.png");
                default:
                    return account.Image;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Builds a row of 24×24 rounded profile-image links, one for each source user of the status's
    /// event (values[0]). Each link runs EventUserLinkCommand with its user. A status with no
    /// event, or an event of type None, gives null.
    /// </summary>
    public class ActivityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Twitter.Status status = values[0] as Twitter.Status;
            if (status.Event == null || status.Event.Type == Twitter.EventType.None)
            {
                return null;
            }

            TextBlock layoutParent = new TextBlock();
            foreach (var user in status.Event.Sources)
            {
                // Tooltip example: a user with name "A" and screen name "a" gets "A", a line
                // break, then "@a". With a blank name the tooltip is just "@a".
                string tip = String.IsNullOrWhiteSpace(user.Name) ? "@" + user.ScreenName : user.Name + "\n@" + user.ScreenName;
                Border imageBorder = new Border()
                {
                    Width = 24,
                    Height = 24,
                    Margin = new Thickness(0, 3, 3, 0),
                    CornerRadius = new CornerRadius(3),
                    Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri(user.ProfileImageUrlHttps)) },
                    Style = System.Windows.Application.Current.FindResource("UserImage") as Style
                };

                Hyperlink hyperlink = new Hyperlink()
                {
                    Command = TimelineControl.EventUserLinkCommand,
                    CommandParameter = user,
                    ToolTip = tip,
                    TextDecorations = null,
                    FocusVisualStyle = null
                };
                hyperlink.SetResourceReference(Hyperlink.ForegroundProperty, "TimelineActionLinkForeground");
                hyperlink.Inlines.Add(imageBorder);

                layoutParent.Inlines.Add(hyperlink);
            }
            // The inlines are built inside a throwaway TextBlock, and the caller gets that
            // TextBlock's InlineCollection rather than the TextBlock.
            return layoutParent.Inlines;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Formats a timestamp as absolute or relative text. The multi-value form takes the time in
    /// values[0] and a DateTimeType in values[1]; the single-value form takes the type's name as
    /// the parameter. The time is converted with ToLocalTime before formatting.
    /// </summary>
    public class DateTimeConverter : IMultiValueConverter, IValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue)
                return null;

            DateTime time = ((DateTime)values[0]).ToLocalTime();
            Settings.DateTimeType type = (Settings.DateTimeType)values[1];

            if (type == Settings.DateTimeType.AbsoluteTime)
            {
                return time.ToShortDateString() + " " + time.ToShortTimeString();
            }
            else
            {
                // Relative buckets, checked in order. A time in the future, such as one caused by
                // clock skew, gives "0秒". More than 365 days gives the short date. More than 7
                // days gives month and day, for example "5月3日". At least a day gives whole days.
                // After that come hours, then minutes, then seconds; for example, 3 h 20 m ago
                // gives "3時間".
                TimeSpan elapsed = DateTime.Now - time;
                if (elapsed.TotalSeconds < 0)
                    return "0秒";
                else if (elapsed.TotalDays > 365)
                    return time.ToShortDateString();
                else if (elapsed.TotalDays > 7)
                    return string.Format("{0}月{1}日", time.Month, time.Day);
                else if (elapsed.TotalDays >= 1)
                    return string.Format("{0}日", elapsed.Days);
                else if (elapsed.TotalHours >= 1)
                    return string.Format("{0}時間", elapsed.Hours);
                else if (elapsed.TotalMinutes >= 1)
                    return string.Format("{0}分", elapsed.Minutes);
                else
                    return string.Format("{0}秒", elapsed.Seconds);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #region IValueConverter メンバー

        /// <summary>
        /// The parameter must be the name of a DateTimeType member. Enum.Parse throws on a null or
        /// unknown name. The parsed type and the value are passed to the multi-value Convert.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Settings.DateTimeType type = (Settings.DateTimeType)Enum.Parse(typeof(Settings.DateTimeType), (string)parameter);
            return Convert(new object[] { value, type }, targetType, null, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Gives a boolean for enabling controls. A string is true when it is not blank. An int is true
    /// when it is 0 or more, so -1 gives false and 0 gives true. Any other value, including null,
    /// gives false.
    /// </summary>
    public class EnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                return !string.IsNullOrWhiteSpace(value as string);
            }
            else if (value is int)
            {
                return (int)value >= 0;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Converts an enum to its underlying int, and converts an int back into a member of the
    /// binding's target enum type. For example, a member whose value is 2 becomes 2, and 2 becomes
    /// that member again.
    /// </summary>
    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Enum.ToObject(targetType, value);
        }
    }

    public class EventSourcesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Twitter.Status status = values[0] as Twitter.Status;
            if (status.Event == null || status.Event.Type == Twitter.EventType.None)
            {
                return null;
            }

            string eventUserName = String.IsNullOrWhiteSpace(status.Event.Sources[0].Name) ? status.Event.Sources[0].ScreenName : String.Format("{0} (@{1})", status.Event.Sources[0].Name, status.Event.Sources[0].ScreenName);

            Hyperlink hyperlink = new Hyperlink()
            {
                Command = TimelineControl.EventUserLinkCommand,
                CommandParameter = status.Event.Sources[0],
                FocusVisualStyle = null
            };
            hyperlink.SetResourceReference(Hyperlink.ForegroundProperty, "TimelineActionLinkForeground");
            
            TextBlock layoutParent = new TextBlock();
            if (status.Event.Sources.Count > 1)
            {
                layoutParent.Inlines.Add(status.Event.Sources.Count.ToString() + "人: ");
            }
            hyperlink.Inlines.Add(new Run(eventUserName));
            layoutParent.Inlines.Add(hyperlink);
            if (status.Event.Sources.Count > 1)
            {
                layoutParent.Inlines.Add(" など");
            }
            return layoutParent.Inlines;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Maps a width to twice the value plus 10; for example, 24 becomes 58. The value must be a
    /// boxed double, or the cast throws.
    /// </summary>
    public class GridWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value * 2 + 10;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gives a display name. For an Account, login states other than the listed ones fall through
    /// to User.Name. For a TweetSharp TwitterUser, a blank Name falls back to ScreenName. Any other
    /// value, including null, gives null.
    /// </summary>
    public class NameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Twitter.Account) // MainWindow のアカウント情報
            {
                Twitter.Account account = value as Twitter.Account;
                if (account == null)
                {
                    return null;
                }
                switch (account.Status)
                {
                    case Twitter.LogInStatus.None:
                        return "新規アカウント";
                    case Twitter.LogInStatus.Processing:
                        return "ログイン中...";
                    case Twitter.LogInStatus.Failed:
                        return "ログイン失敗";
                    case Twitter.LogInStatus.Registering:
                        return "アカウント追加中...";
                    default:
                        return account.User.Name;
                }
            }
            else // TweetSharpのユーザー
            {
                TweetSharp.TwitterUser user = value as TweetSharp.TwitterUser;
                if (user == null)
                {
                    return null;
                }
                if (String.IsNullOrWhiteSpace(user.Name))
                {
                    return user.ScreenName;
                }
                return user.Name;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Checks a radio button when the bound enum value equals the member named by the parameter.
    /// For example, a value of B with parameter "B" gives true, and with parameter "A" gives false.
    /// A value that is not a defined member of its enum gives true.
    /// </summary>
    public class RadioButtonConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!Enum.IsDefined(value.GetType(), value)) return true;
            object paramvalue = Enum.Parse(value.GetType(), parameter as string);

            return value.Equals(paramvalue);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The checked button stores the member named by the parameter; the button its group
            // unchecks stores nothing, so it doesn't overwrite that choice.
            return true.Equals(value) ? Enum.Parse(targetType, parameter as string) : Binding.DoNothing;
        }
    }

    /// <summary>
    /// Gives the secondary account line. When the account's user has a screen name, it returns "@"
    /// plus that name. Otherwise it returns hint text for the login state, and null for any state
    /// not listed.
    /// </summary>
    public class ScreenNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Twitter.Account account = value as Twitter.Account;
            if (account == null)
            {
                return null;
            }
            if (!String.IsNullOrEmpty(account.User.ScreenName))
            {
                return "@" + account.User.ScreenName;
            }
            switch (account.Status)
            {
                case Twitter.LogInStatus.None:
                    return "アカウントを追加してください";
                case Twitter.LogInStatus.Processing:
                    return "しばらくお待ちください...";
                case Twitter.LogInStatus.Registering:
                    return "処理中も続けて追加できます";
                case Twitter.LogInStatus.Failed:
                    return "再ログインしてください";
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
