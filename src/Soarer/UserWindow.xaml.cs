/*
 * Shows one Twitter user's profile in its own window and lets the signed-in account follow,
 * unfollow, block, unblock, report as spam, mention, message or mute that user. The window is
 * built from either a ready User or just a screen name; in both cases Window_Loaded calls
 * GetUserProfile, which fetches the profile, the followed users who follow this user, and (for
 * other accounts) the friendship on a background task. It then goes back to the Dispatcher to
 * rebuild the view through Initialize, ParseEntities and ParseFollowingUsers. User, Friendship and
 * FollowingFollowersOf are shared between those worker tasks and the UI thread. Each action
 * handler likewise blocks on the client call inside a task, then marshals the result to the
 * Dispatcher, updates the cached flags and resets FollowButton.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using TweetSharp;
using System.ComponentModel;
using System.Threading.Tasks;
using Soarer.Twitter;
using System.Windows.Shell;
using System.Text.RegularExpressions;
using Hammock;

namespace Soarer
{
    /// <summary>
    /// UserWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class UserWindow : Window, IMainWindow
    {
        /// <summary>
        /// Owner window; every request goes through its current account
        /// (MainWindow.Accounts.CurrentItem), so the account in use is whichever is current when
        /// the call runs.
        /// </summary>
        public MainWindow MainWindow { get; set; }
        /// <summary>
        /// Profile being shown; null until loaded when the window was opened by screen name, and
        /// replaced by a fresh object each time GetUserProfile succeeds.
        /// </summary>
        Soarer.Twitter.User User;
        private string ScreenName;
        /// <summary>
        /// Created in Window_Loaded, and the GetUserProfile continuation turns it off, so it must
        /// exist before that call.
        /// </summary>
        private AeroBusyHelper AeroBusy;
        /// <summary>
        /// Followed users who also follow this user, written by the GetUserProfile worker task and
        /// read on the UI thread afterwards.
        /// </summary>
        private TwitterFollowingFollowersOf FollowingFollowersOf;
        /// <summary>
        /// Relationship between the current account and this user; stays null for the user's own
        /// profile or until loading finishes, and every reader checks for that.
        /// </summary>
        private TwitterFriendship Friendship;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="user">ユーザ</param>
        public UserWindow(Soarer.Twitter.User user, MainWindow MainWindow)
        {
            // Builds the window from an already loaded user, so Window_Loaded can draw it at once
            // before refreshing.
            InitializeComponent();

            this.User = user;
            // Bindings read the user straight away; GetUserProfile later swaps in a freshly
            // fetched copy.
            this.DataContext = User;

            this.MainWindow = MainWindow;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="screenName">スクリーン名</param>
        public UserWindow(string screenName, MainWindow MainWindow)
        {
            // Builds the window from a screen name only; User stays null and Window_Loaded shows a
            // loading placeholder.
            InitializeComponent();

            this.MainWindow = MainWindow;
            this.ScreenName = screenName;
        }

        /// <summary>
        /// プロフィールを取得する
        /// </summary>
        /// <param name="screenName"></param>
        private void GetUserProfile(string screenName = null)
        {
            // With no argument, the name of the currently shown user is reloaded, which requires
            // User to be set.
            if (screenName == null)
                screenName = User.Body.ScreenName;

            var worker = new BackgroundWorker();
            RestResponse<TwitterUser> response = null;
            // Everything below runs on a thread-pool thread and blocks on the async handle, so the
            // UI stays responsive; results are only handed back through the captured locals and
            // fields.
            Task.Factory.StartNew(() =>
            {
                var result = MainWindow.Accounts.CurrentItem.Soarer.Client.BeginGetUserProfileFor(new GetUserProfileForOptions { ScreenName = screenName });
                result.AsyncWaitHandle.WaitOne();
                // The client leaves the finished response in AsyncState; the as-cast yields null
                // if it is some other type.
                response = result.AsyncState as RestResponse<TwitterUser>;

                if (response.ContentEntity != null)
                {
                    // Only fetched after the profile succeeded; a failed list leaves the previous
                    // FollowingFollowersOf in place.
                    var followers = MainWindow.Accounts.CurrentItem.Official.ListFollowingFollowersOf(screenName);

                    if (followers.ContentEntity != null)
                        this.FollowingFollowersOf = followers.ContentEntity;

                    // Friendship is skipped for the signed-in account itself, which keeps
                    // Friendship null and the followed-by box hidden.
                    if (MainWindow.Accounts.CurrentItem.User.ScreenName != screenName)
                        Friendship = MainWindow.Accounts.CurrentItem.Soarer.Client.GetFriendshipInfo(new GetFriendshipInfoOptions { SourceScreenName = MainWindow.Accounts.CurrentItem.User.ScreenName, TargetScreenName = screenName });
                }
            })
            .ContinueWith(task =>
            {
                // ContinueWith runs whether or not the task faulted, and on a pool thread, so all
                // UI work is posted to the Dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AeroBusy.IsAeroBusy = false;
                    // Busy indicator goes off before the result is checked, so it also stops on
                    // failure.
                    LoadingImage.Visibility = System.Windows.Visibility.Hidden;

                    // response stays null when the request threw before it was assigned.
                    if (response != null && response.ContentEntity != null)
                    {
                        this.User = new Soarer.Twitter.User() { Body = response.ContentEntity };
                    }
                    else
                    {
                        var error = response == null ? null : response.ErrorContentEntity as TwitterError;
                        TwitterErrorResolver.ShowErrorMessage(error, "エラー", "プロフィールを取得できませんでした", MainWindow, this);
                        // On failure the placeholder or previously shown user stays on screen.
                        return;
                    }

                    // Newlines are removed so the name fits on one title line.
                    User.Body.Name = User.Body.Name.Replace("\n", "");
                    // Swaps the _normal size suffix of the avatar URL for _bigger to load a larger
                    // picture; this Image also becomes the window icon in Initialize.
                    User.Image = new BitmapImage(new Uri((User.Body.ProfileImageUrlHttps.Replace("_normal", "_bigger"))));
                    this.DataContext = User;

                    // Order matters: Initialize and ParseEntities read the new User, and the
                    // follower list uses the field written by the worker task.
                    Initialize();
                    ParseEntities();
                    ParseFollowingUsers(FollowingFollowersOf);

                    // Friendship is null for one's own profile or when its request did not run, so
                    // the followed-by box is shown only when there is data for it.
                    if (Friendship != null)
                    {
                        RefreshFollowedByTextBlock();
                        FollowedByBorder.Visibility = System.Windows.Visibility.Visible;
                    }
                }));
            });
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// フォローしているユーザーを解析する
        /// </summary>
        /// <param name="followers"></param>
        private void ParseFollowingUsers(TwitterFollowingFollowersOf followers)
        {
            // Any of null, no user list or an empty list shows the fixed "does not follow" wording
            // instead of links.
            if (followers == null || followers.Users == null || followers.Users.Count() == 0)
            {
                FollowStatusTextBlock.Text = "あなたのフォローしているユーザーは、";
                FollowDescriptionTextBlock.Text = "このユーザーをフォローしていません。";
                FollowDescriptionTextBlock.Visibility = Visibility.Visible;
                return;
            }

            // Clearing first lets a later reload replace the list instead of appending to it.
            FollowStatusTextBlock.Inlines.Clear();
            int count = 0;
            foreach (var f in followers.Users)
            {
                // Separator goes before every link but the first, so users a and b render as "@a,
                // @b".
                if (count > 0)
                    FollowStatusTextBlock.Inlines.Add(", ");

                var link = new Hyperlink(new Run("@" + f.ScreenName));
                // Tag carries the screen name that UserLink_Click opens in a new window.
                link.Tag = f.ScreenName;
                link.ToolTip = f.Name + "\n@" + f.ScreenName;
                link.Click += new RoutedEventHandler(UserLink_Click);
                FollowStatusTextBlock.Inlines.Add(link);

                count++;
            }

            FollowDescriptionTextBlock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// フォローされているテキストブロックを更新
        /// </summary>
        private void RefreshFollowedByTextBlock()
        {
            // Callers check Friendship for null first; this method dereferences it directly.
            if (Friendship.Relationship.Source.FollowedBy)
            {
                // Format has no arguments here and simply returns the literal text.
                FollowedByTextBlock.Text = string.Format("フォローされています");
            }
            else
            {
                FollowedByTextBlock.Text = string.Format("フォローされていません");
            }
        }

        /// <summary>
        /// ウィンドウがロードされた時に実行される
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must be created before GetUserProfile, whose continuation switches it off.
            AeroBusy = new AeroBusyHelper(LoadingImage);
            AeroBusy.IsAeroBusy = true;

            if (User == null)
            {
                // Placeholder user with a loading name and the known screen name so bindings show
                // something while the request runs.
                this.DataContext = new Soarer.Twitter.User() { Body = new TweetSharp.TwitterUser() { Name = "読み込み中...", ScreenName = ScreenName } };
                this.Title = string.Format("読み込み中... (@{0})", ScreenName);
                GetUserProfile(ScreenName);
                
                // Viewing one's own account: follow controls and the followed-by box are hidden.
                if (MainWindow.Accounts.CurrentItem.User.ScreenName == ScreenName)
                {
                    FollowedByBorder.Visibility = Visibility.Hidden;
                    FollowButton.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // A user handed in by the constructor is drawn immediately, then refreshed from
                // the server.
                Initialize();
                ParseEntities();
                GetUserProfile(User.Body.ScreenName);
                
                if (MainWindow.Accounts.CurrentItem.User.ScreenName == User.Body.ScreenName)
                {
                    FollowedByBorder.Visibility = Visibility.Hidden;
                    FollowButton.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        private void Initialize()
        {
            // Guards the screen-name path, where User is still null until loading completes.
            if (User == null)
                return;

            // Blank banner first, so a reload for a user without a banner clears any earlier one.
            BannerImage.Source = new BitmapImage(new Uri("pack://application:,,,/Soarer;component/Resources/blank_banner.png"));

            if (!string.IsNullOrEmpty(User.Body.ProfileBannerUrl))
            {
                // The banner URL gets the "/web" size suffix appended before loading.
                BannerImage.Source = new BitmapImage(new Uri(User.Body.ProfileBannerUrl + "/web"));
            }
            else
            {
                // Without a banner, the last item of both context menus is disabled; this assumes
                // each resource exists and its last item is a MenuItem.
                var resource = FindResource("ContextMenu") as ContextMenu;
                var imageResource = FindResource("ImageContextMenu") as ContextMenu;
                (resource.Items[resource.Items.Count - 1] as MenuItem).IsEnabled = false;
                (imageResource.Items[imageResource.Items.Count - 1] as MenuItem).IsEnabled = false;
            }
            
            ProfileImage.ImageSource = User.Image;
            // Title is "Name (@screen_name)", or just the screen name when the name is empty.
            this.Title = string.Format("{0} (@{1})", User.Body.Name, User.Body.ScreenName);
            if (string.IsNullOrEmpty(User.Body.Name))
                this.Title = User.Body.ScreenName;
            this.Icon = User.Image;

            // Icon is User.Image, so the guard keeps the attached-property call off a null target.
            if(User.Image != null)
                RenderOptions.SetBitmapScalingMode(Icon, BitmapScalingMode.HighQuality);

            FollowButton.IsEnabled = true;
            // Setting UnsetValue clears the local content, so whatever the button's style supplies
            // returns in place of the "処理中..." text set during requests.
            FollowButton.Content = DependencyProperty.UnsetValue;
            UserButton.IsEnabled = true;
        }

        /// <summary>
        /// 各要素を解析する
        /// </summary>
        private void ParseEntities()
        {
            // Missing entity containers are created so the code below can add to them without null
            // checks.
            if (User.Body.Entities == null)
                User.Body.Entities = new TwitterUserEntities();

            if(User.Body.Entities.Description == null) {
                User.Body.Entities.Description = new TwitterEntities();
            }

            // With no description there is nothing to link; the inlines are then left as they were
            // and location is not shown.
            if(string.IsNullOrEmpty(User.Body.Description))
                return ;

            #region ハッシュタグ
            if (User.Body.Entities.Description.HashTags.Count == 0)
            {
                var hashTagMatch = Regex.Matches(User.Body.Description, @"[#＃]([^#\b\s\/\.]+)");
                foreach (Match m in hashTagMatch)
                {
                    User.Body.Entities.Description.HashTags.Add(new TwitterHashTag { EntityType = TwitterEntityType.HashTag, Indices = new int[] { m.Index, m.Index + m.Length }, Text = m.Groups[1].Captures[0].Value });
                }
            }
            #endregion

            #region メンション
            // Mentions are likewise parsed locally only when absent: 1 to 15 letters, digits or
            // underscores after a half- or full-width @. In the same example "@bob" gives Indices
            // [17, 21] and ScreenName "bob".
            if (User.Body.Entities.Description.Mentions.Count == 0)
            {
                var mentionMatch = Regex.Matches(User.Body.Description, @"[@＠]([a-zA-Z0-9_]{1,15})");
                foreach (Match m in mentionMatch)
                {
                    User.Body.Entities.Description.Mentions.Add(new TwitterMention { EntityType = TwitterEntityType.Mention, Indices = new int[] { m.Index, m.Index + m.Length }, ScreenName = m.Groups[1].Captures[0].Value });
                }
            }
            #endregion

            #region リンクURL
            foreach (TwitterUrl url in User.Body.Entities.Url)
            {
                this.ProfileUrl.Text = url.ExpandedValue.Replace("http://", "").Replace("https://", "");
            }
            #endregion

            // Cursor into the description; text before each entity is emitted as plain text and
            // the cursor moves past the entity. Since each search starts at the cursor, repeated
            // entities link successive occurrences.
            var lastIndex = 0;

            string text;
            DescriptionTextBlock.Inlines.Clear();
            foreach (var entity in User.Body.Entities.Description)
            {
                if (entity is TwitterUrl)
                {
                    var url = entity as TwitterUrl;
                    // The URL is located by searching its literal value from the cursor, so the
                    // plain text before it is everything between the cursor and that position.
                    text = User.Body.Description.Substring(lastIndex, User.Body.Description.IndexOf(url.Value, lastIndex) - lastIndex);
                    DescriptionTextBlock.Inlines.Add(text);

                    // The link shows the short display form while the tooltip carries the expanded
                    // address.
                    text = url.DisplayUrl;
                    var hyperlink = new Hyperlink(new Run(text))
                    {
                        Foreground = Brushes.White,
                        NavigateUri = new Uri(url.Value),
                        ToolTip = url.ExpandedValue,
                        ContextMenu = Application.Current.FindResource("LinkContextMenu") as ContextMenu
                    };
                    hyperlink.Click += new RoutedEventHandler(Hyperlink_Click);
                    DescriptionTextBlock.Inlines.Add(hyperlink);

                    // Searches again from the same cursor, so this lands on the occurrence just
                    // used and moves the cursor past it.
                    lastIndex = User.Body.Description.IndexOf(url.Value, lastIndex) + url.Value.Length;
                }
                else if (entity is TwitterHashTag)
                {
                    var hashTag = entity as TwitterHashTag;
                    var match = (new Regex("[#＃]" + Regex.Escape(hashTag.Text))).Match(User.Body.Description, lastIndex);
                    int index = match.Index;

                    text = User.Body.Description.Substring(lastIndex, index - lastIndex);
                    DescriptionTextBlock.Inlines.Add(text);
                    
                    // Link text is taken from the description itself, so a full-width ＃ is kept as
                    // typed; the length is that of "#" plus the tag.
                    text = User.Body.Description.Substring(index, ("#" + hashTag.Text).Length);

                    var hyperlink = new Hyperlink(new Run(text))
                    {
                        Foreground = Brushes.White,
                        NavigateUri = new Uri("https://twitter.com/search?q=%23" + hashTag.Text)
                    };
                    hyperlink.Click += new RoutedEventHandler(Hyperlink_Click);
                    DescriptionTextBlock.Inlines.Add(hyperlink);

                    // Cursor moves to just past the tag; 7 + 5 = 12 in the example.
                    lastIndex = index + ("#" + hashTag.Text).Length;
                }
                else if (entity is TwitterMention)
                {
                    var mention = entity as TwitterMention;
                    // Case-insensitive so "@Bob" in the text matches an entity named "bob". In the
                    // example, searching from 12 finds index 17, emits " and ", links "@bob", and
                    // the cursor ends at 21.
                    var match = (new Regex("[@＠]" + mention.ScreenName, RegexOptions.IgnoreCase)).Match(User.Body.Description, lastIndex);
                    int index = match.Index;

                    text = User.Body.Description.Substring(lastIndex, index - lastIndex);
                    DescriptionTextBlock.Inlines.Add(text);

                    text = User.Body.Description.Substring(index, ("@" + mention.ScreenName).Length);
                    var hyperlink = new Hyperlink(new Run(text))
                    {
                        Foreground = Brushes.White,
                        NavigateUri = new Uri("https://twitter.com/" + mention.ScreenName),
                        Tag = mention.ScreenName
                    };
                    hyperlink.Click += new RoutedEventHandler(UserLink_Click);
                    DescriptionTextBlock.Inlines.Add(hyperlink);

                    lastIndex = index + ("@" + mention.ScreenName).Length;
                }
            }

            // Text after the last entity is emitted; in the example the cursor equals the length
            // 21, so nothing is added.
            if (lastIndex < User.Body.Description.Length)
            {
                text = User.Body.Description.Substring(lastIndex);
                DescriptionTextBlock.Inlines.Add(text);
            }

            // Location is appended on its own line under the description.
            if(!string.IsNullOrEmpty(User.Body.Location))
            {
                DescriptionTextBlock.Inlines.Add(new LineBreak());
                DescriptionTextBlock.Inlines.Add(User.Body.Location);
            }
        }

        /// <summary>
        /// リンクをクリックした時に発生する イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生時の引数</param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Hands the link's address to the shell, which opens it in the default handler.
            Process.Start((sender as Hyperlink).NavigateUri.ToString());
        }

        /// <summary>
        /// リンクをクリックした時に発生する イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生時の引数</param>
        private void UserLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens a new non-modal window by screen name; it loads itself through the screen-name
            // path of Window_Loaded.
            var window = new UserWindow((sender as Hyperlink).Tag.ToString(), MainWindow);
            window.Show();
        }
        
        /// <summary>
        /// メニューアイテムをクリックした時に実行される イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生時の引数</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // Shared by several menus; the menu item must be a direct child of a ContextMenu.
            var contextMenu = menuItem.Parent as ContextMenu;

            // The menu may be attached either to a TextBlock or to a ScrollViewer wrapping one;
            // both cases copy the TextBlock's text.
            var textBlock = contextMenu.PlacementTarget as TextBlock;
            if (textBlock == null)
            {
                var scrollViewer = contextMenu.PlacementTarget as ScrollViewer;
                textBlock = scrollViewer.Content as TextBlock;
            }

            Clipboard.SetText(textBlock.Text);
        }

        /// <summary>
        /// コンテキストメニューが開かれた時に実行される イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生時の引数</param>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;

            var textBlock = contextMenu.PlacementTarget as TextBlock;
            if (textBlock == null)
            {
                var scrollViewer = contextMenu.PlacementTarget as ScrollViewer;
                textBlock = scrollViewer.Content as TextBlock;
            }

            // Closes the menu immediately when the target text is empty, so there is nothing to
            // copy.
            if (textBlock.Text.Length == 0)
            {
                contextMenu.IsOpen = false;
                return;
            }
        }

        /// <summary>
        /// プロフィール画像を左クリックアップした時に発生する イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生時の引数</param>
        private void ProfileImage_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            if (User == null)
                return;

            // Dropping the "_normal" suffix asks for the avatar at its full stored size.
            var url = User.Body.ProfileImageUrlHttps.Replace("_normal", "");
            // The window title and user id are passed along with the image for the preview window
            // to use.
            var data = new ImagePreviewData(User.Image, url, url, Title, User.Body.Id.ToString());
            var imagePreviewWindow = new ImagePreviewWindow(data);
            imagePreviewWindow.Owner = this;
            imagePreviewWindow.ShowDialog();
        }

        /// <summary>
        /// プロフィールバナーを開くメニュー項目をクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileBannerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (User == null)
                return;

            // Banner URL with a size suffix appended; a fixed preview size is passed alongside it.
            var url = User.Body.ProfileBannerUrl + "/ipad_retina";
            var data = new ImagePreviewData(User.Image, url, url, Title, User.Body.Id.ToString(), new Size(1252, 626));
            var imagePreviewWindow = new ImagePreviewWindow(data);
            imagePreviewWindow.Owner = this;
            imagePreviewWindow.ShowDialog();
        }

        /// <summary>
        /// ユーザーボタンをクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserButton_Click(object sender, RoutedEventArgs e)
        {
            var togglebutton = sender as ToggleButton;
            ContextMenu menu = null;

            // The signed-in account gets its own menu; any other user gets the menu with a block
            // item.
            if (MainWindow.Accounts.CurrentItem.User.Id == User.Body.Id)
            {
                menu = FindResource("ProfileMenuForMe") as ContextMenu;
            }
            else
            {
                menu = FindResource("ProfileMenu") as ContextMenu;
                // Item at index 3 of ProfileMenu is treated as the block/unblock item; its header
                // text flips with the cached blocking state.
                var mbMenuItem = menu.Items[3] as MenuItem;
                var mbTextBlock = mbMenuItem.Header as TextBlock;

                // Before Friendship has loaded, the header keeps whatever text it last had.
                if (Friendship != null)
                {
                    var blocking = Friendship.Relationship.Source.IsBlocking;
                    if (blocking != null && (bool)blocking == true)
                    {
                        mbTextBlock.Text = string.Format("@{0} さんのブロックを解除", User.Body.ScreenName);
                    }
                    else
                    {
                        mbTextBlock.Text = string.Format("@{0} さんをブロック", User.Body.ScreenName);
                    }
                }
            }
            
            menu.Placement = PlacementMode.Relative;
            menu.PlacementTarget = togglebutton;
            // Opens just below the toggle button, one unit under its bottom edge.
            menu.VerticalOffset = togglebutton.ActualHeight + 1;
            menu.IsOpen = true;
        }

        /// <summary>
        /// コンテキストメニューが閉じられた時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Unchecks the toggle button so it does not stay pressed after the menu closes.
            UserButton.IsChecked = false;
        }

        /// <summary>
        /// メニュー項目をクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the user's profile page on the Twitter website in the default browser.
            Process.Start("https://twitter.com/" + User.Body.ScreenName);
        }

        /// <summary>
        /// メニュー項目をクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WhotwiMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens a third-party page for this screen name in the default browser.
            Process.Start("http://whotwi.com/w/search?screen_name=" + User.Body.ScreenName);
        }

        /// <summary>
        /// フォローボタンをクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FollowButton_Click(object sender, RoutedEventArgs e)
        {
            // Shared completion for follow and unfollow; a null response means the task faulted.
            // message is a format string taking the screen name.
            Action<RestResponse<TwitterUser>, string> action = (response, message) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A request that threw gives a null response, shown as an unknown error.
                    if (response != null && response.ContentEntity != null)
                    {
                        // Success flips the cached follow flag; with a nullable flag, a null value
                        // stays null.
                        User.Body.IsFollowing = !User.Body.IsFollowing;
                        // Clears the cached blocking flag so the block menu offers blocking next
                        // time.
                        if (Friendship != null)
                            Friendship.Relationship.Source.IsBlocking = false;
                    }
                    else if(response == null || response.ErrorContentEntity is TwitterError)
                    {
                        TwitterErrorResolver.ShowErrorMessage(response == null ? null : response.ErrorContentEntity as TwitterError, "エラー", string.Format(message, User.Body.ScreenName), MainWindow, this);
                    }

                    FollowButton.Content = DependencyProperty.UnsetValue;
                    FollowButton.IsEnabled = true;
                }));
            };

            MessageBoxResult result;
            // Only a true flag counts as following; null or false takes the follow branch.
            if (User.Body.IsFollowing != null && (bool)User.Body.IsFollowing)
            {
                result = MessageBoxHelper.Show(this, "フォロー解除", string.Format("@{0} さんへのフォローを解除しますか?", User.Body.ScreenName), null, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                // Declining returns before any request, leaving the button enabled.
                if (result == MessageBoxResult.No)
                    return;

                Task.Factory.StartNew(() =>
                {
                    var result1 = MainWindow.Accounts.CurrentItem.Soarer.Client.BeginUnfollowUser(new UnfollowUserOptions { UserId = User.Body.Id });
                    result1.AsyncWaitHandle.WaitOne();
                    return result1.AsyncState as RestResponse<TwitterUser>;
                })
                .ContinueWith(task =>
                {
                    action(task.IsFaulted ? null : task.Result, "@{0} さんのフォローを解除できません。");
                });
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    var result1 = MainWindow.Accounts.CurrentItem.Soarer.Client.BeginFollowUser(new FollowUserOptions { UserId = User.Body.Id });
                    result1.AsyncWaitHandle.WaitOne();
                    return result1.AsyncState as RestResponse<TwitterUser>;
                })
                .ContinueWith(task =>
                {
                    action(task.IsFaulted ? null : task.Result, "@{0} さんをフォローできません。");
                });
            }

            // Runs right after the task starts and before its result, so the button is disabled
            // for the whole request.
            FollowButton.Content = "処理中...";
            FollowButton.IsEnabled = false;
        }

        /// <summary>
        /// ブロックメニューをクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlockMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Shared completion for block and unblock; message is used on success and errorMessage
            // on failure, both formatted with the screen name.
            Action<RestResponse<TwitterUser>, string, string> action = (response, message, errorMessage) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (response != null && response.ContentEntity != null)
                    {
                        // Success flips the cached blocking flag; a null flag stays null.
                        if (Friendship != null)
                            Friendship.Relationship.Source.IsBlocking = !Friendship.Relationship.Source.IsBlocking;

                        MessageBoxHelper.Show(this, this.Title, string.Format(message, User.Body.ScreenName), null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (response == null || response.ErrorContentEntity is TwitterError)
                    {
                        TwitterErrorResolver.ShowErrorMessage(response == null ? null : response.ErrorContentEntity as TwitterError, "エラー", string.Format(errorMessage, User.Body.ScreenName), MainWindow, this);
                    }

                    // Once blocked, follow state both ways is cleared locally and the followed-by
                    // text refreshed; Friendship is known non-null here because blocking was read
                    // from it.
                    var blocking = Friendship == null ? null : Friendship.Relationship.Source.IsBlocking;
                    if (blocking != null && (bool)blocking)
                    {
                        User.Body.IsFollowing = false;
                        Friendship.Relationship.Source.FollowedBy = false;
                        RefreshFollowedByTextBlock();
                    }

                    FollowButton.Content = DependencyProperty.UnsetValue;
                    FollowButton.IsEnabled = true;
                }));
            };

            // Before the friendship has loaded, the menu offers blocking, and so does this.
            var blocking = Friendship == null ? null : Friendship.Relationship.Source.IsBlocking;
            // Unblocking runs without confirmation; blocking asks first.
            if (blocking != null && (bool)blocking)
            {
                Task.Factory.StartNew(() =>
                {
                    var result1 = MainWindow.Accounts.CurrentItem.Soarer.Client.BeginUnblockUser(new UnblockUserOptions { UserId = User.Body.Id });
                    result1.AsyncWaitHandle.WaitOne();
                    return result1.AsyncState as RestResponse<TwitterUser>;
                })
                .ContinueWith(task =>
                {
                    action(task.IsFaulted ? null : task.Result, "@{0} さんへのブロックを解除しました", "@{0} さんへのブロックを解除できません");
                });
            }
            else
            {
                var result = MessageBoxHelper.Show(this, "ブロック", string.Format("@{0} さんをブロックしますか?", User.Body.ScreenName), null, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                if (result == MessageBoxResult.No)
                    return;

                Task.Factory.StartNew(() =>
                {
                    var result1 = MainWindow.Accounts.CurrentItem.Soarer.Client.BeginBlockUser(new BlockUserOptions { UserId = User.Body.Id });
                    result1.AsyncWaitHandle.WaitOne();
                    return result1.AsyncState as RestResponse<TwitterUser>;
                })
                .ContinueWith(task =>
                {
                    action(task.IsFaulted ? null : task.Result, "@{0} さんをブロックしました", "@{0} さんをブロックできません");
                });
            }

            // Button stays disabled until the shared completion re-enables it.
            FollowButton.Content = "処理中...";
            FollowButton.IsEnabled = false;
        }

        /// <summary>
        /// スパムとして報告するメニューをクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportAsSpamMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Reporting always asks for confirmation first; No ends the handler before any
            // request.
            var result = MessageBoxHelper.Show(this, "スパムとして報告", string.Format("@{0} さんをスパムとして報告しますか?", User.Body.ScreenName), null, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            if (result == MessageBoxResult.No)
                return;

            Task.Factory.StartNew(() =>
            {
                var result1 = MainWindow.Accounts.CurrentItem.Soarer.Client.BeginReportSpam(new ReportSpamOptions { UserId = User.Body.Id });
                result1.AsyncWaitHandle.WaitOne();
                return result1.AsyncState as RestResponse<TwitterUser>;
            })
            .ContinueWith(task =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A faulted task is tested before Result is read.
                    if (!task.IsFaulted && task.Result.ContentEntity != null)
                    {
                        // Success is treated as also blocking the user, so follow state both ways
                        // is cleared locally.
                        User.Body.IsFollowing = false;
                        if (Friendship != null)
                        {
                            Friendship.Relationship.Source.IsBlocking = true;
                            Friendship.Relationship.Source.FollowedBy = false;
                            RefreshFollowedByTextBlock();
                        }
                        MessageBoxHelper.Show(this, this.Title, string.Format("@{0} さんをスパムとして報告しました", User.Body.ScreenName), null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else if (task.IsFaulted || task.Result.ErrorContentEntity is TwitterError)
                    {
                        TwitterErrorResolver.ShowErrorMessage(task.IsFaulted ? null : task.Result.ErrorContentEntity as TwitterError, "エラー", string.Format("@{0} さんをスパムとして報告できません", User.Body.ScreenName), MainWindow, this);
                    }

                    // The button is re-enabled in every outcome, including failures shown above.
                    FollowButton.Content = DependencyProperty.UnsetValue;
                    FollowButton.IsEnabled = true;
                }));
            });
            
            FollowButton.Content = "処理中...";
            FollowButton.IsEnabled = false;
        }

        /// <summary>
        /// メンションメニュー項目をクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MentionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Before loading finishes, User is null and the screen name from the constructor is
            // used instead.
            if (User == null)
            {
                // Opens the tweet window with "@name " prefilled so the user can type a reply
                // after it.
                MainWindow.OpenTweetWindow(string.Format("@{0} ", ScreenName));
            }
            else
            {
                MainWindow.OpenTweetWindow(string.Format("@{0} ", User.Body.ScreenName));
            }
        }

        /// <summary>
        /// DMメニュー項目をクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DMMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (User == null)
            {
                // The "D name " prefix makes the composed text a direct message to this user.
                MainWindow.OpenTweetWindow(string.Format("D {0} ", ScreenName));
            }
            else
            {
                MainWindow.OpenTweetWindow(string.Format("D {0} ", User.Body.ScreenName));
            }
        }

        /// <summary>
        /// ミュートメニュー項目をクリックした時に発生する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MuteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Muting needs a loaded user, so the item does nothing before the profile arrives.
            if (User == null || User.Body == null)
                return;

            // Opens the settings window on its mute category as a modal child of this window.
            var settingWindow = new SettingWindow(MainWindow, SettingWindow.Category.Mute, null);
            settingWindow.Owner = this;
            settingWindow.UserMuteTextBox.AppendText("@" + User.Body.ScreenName);
            // Selection length covers "@" plus the name, e.g. 4 for "@bob".
            settingWindow.UserMuteTextBox.SelectionLength = User.Body.ScreenName.Length + 1;
            settingWindow.UserMuteTextBox.Focus();
            settingWindow.ShowDialog();
        }
    }
}
