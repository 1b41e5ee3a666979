/*
 * Hosts a timeline list (ListBox) and handles its routed commands by calling static actions that
 * work on MainWindow and the current account's Twitter client. Scrolling reaches the list's
 * ScrollViewer through its template (Border, then ScrollViewer) and uses an automation scroll
 * provider created on Loaded. Keyboard scrolls are animated through
 * TimelineTreeView.VerticalScrollOffsetProperty. ListBox_ScrollChanged either holds the visible
 * content in place while IsAllowedScrolling is false, or asks MainWindow for older home tweets
 * once the bottom is reached. Retweet and Favorite update the local flag before the server answers
 * and undo it in the callback on error.
 */
namespace Soarer {
	using Soarer.Settings;
	using Soarer.Twitter;
	using System;
	using System.Linq;
	using System.Web;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Automation.Provider;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	using TweetSharp;

	public partial class TimelineControl : UserControl {

		public TimelineControl() {
			InitializeComponent();
		}

		public MainWindow MainWindow { get; set; }

		private IScrollProvider _scrollProvider;
		private AutomationPeer _peer;

		private ScrollViewer _scrollViewer;
		public ScrollViewer ScrollViewer {
			get {
				// Only a found viewer is cached. If the template is not applied yet, GetChild
				// throws and null is returned, so a later call tries again.
				if (_scrollViewer != null) return _scrollViewer;
				try {
					_scrollViewer = VisualTreeHelper.GetChild(this.border, 0) as ScrollViewer; // 注: 直下の要素型が決まっている
					return _scrollViewer;
				}
				catch { return null; }
			}
		}

		private Border _border;
		private Border border {
			get {
				if (_border != null) return _border;
				try {
					_border = VisualTreeHelper.GetChild(this.ListBox, 0) as Border;
					return _border;
				}
				catch { return null; }
			}
		}



		/// <summary>
		/// Handlers below receive the clicked Status or TwitterUser as the command parameter.
		/// </summary>
		public static readonly RoutedCommand EventUserLinkCommand = new RoutedCommand("EventUserLink", typeof(TimelineControl));
		public static readonly RoutedCommand UserLinkCommand = new RoutedCommand("UserLink", typeof(TimelineControl));
		public static readonly RoutedCommand PermanentLinkCommand = new RoutedCommand("PermanentLink", typeof(TimelineControl));
		public static readonly RoutedCommand RetweetLinkCommand = new RoutedCommand("RetweetLink", typeof(TimelineControl));
		
		public static readonly RoutedCommand ReplyCommand = new RoutedCommand("Reply", typeof(TimelineControl));
		public static readonly RoutedCommand FavoriteCommand = new RoutedCommand("Favorite", typeof(TimelineControl));
		public static readonly RoutedCommand RetweetCommand = new RoutedCommand("Retweet", typeof(TimelineControl));
		public static readonly RoutedCommand ConversationCommand = new RoutedCommand("Conversation", typeof(TimelineControl));



		/// <summary>
		/// ListBox_ScrollChanged returns early until this runs, because it needs the scroll
		/// provider.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			this._peer = UIElementAutomationPeer.CreatePeerForElement(this.ListBox);
			this._scrollProvider = this._peer.GetPattern(PatternInterface.Scroll) as IScrollProvider;
		}

		private void UserControl_KeyDown(object sender, KeyEventArgs e) {
			var border = VisualTreeHelper.GetChild(this.ListBox, 0) as Border;
			var scrollViewer = VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
			var currentVerticalOffset = scrollViewer.VerticalOffset;
			// One page is the timeline font size times 30, e.g. size 12 gives 360 units.
			var distance = this.MainWindow.Settings.View.Timeline.Font.Size * 30;

			var mod = Keyboard.Modifiers;
			var key = e.ImeProcessedKey == Key.None ? e.Key : e.ImeProcessedKey;

			// スペースキーもしくはシフト+スペースキーを押すとスクロールする
			if (key == Key.Space && (mod & ModifierKeys.Shift) != 0) {
				// Clamps at the top, e.g. offset 200 minus 360 is below 0, so the scroll goes to
				// 0.
				if (currentVerticalOffset - distance >= 0) {
					this.BeginAnimatedScroll(null, currentVerticalOffset - distance, 220);
				}
				else {
					this.BeginAnimatedScroll(null, 0, 220);
				}
			}
			else if (key == Key.Space) {
				// Clamps at ScrollableHeight in the same way when scrolling down.
				if (currentVerticalOffset + distance <= scrollViewer.ScrollableHeight) {
					this.BeginAnimatedScroll(null, currentVerticalOffset + distance, 220);
				}
				else {
					this.BeginAnimatedScroll(null, scrollViewer.ScrollableHeight, 220);
				}
			}
		}



		/// <summary>
		/// Opens the user window by screen name only. UserLink_Click instead builds a User from the
		/// status so the window gets the profile body and image directly.
		/// </summary>
		private void EventUserLink_Click(object sender, ExecutedRoutedEventArgs e) {
			var userInfo = e.Parameter as TwitterUser;
			var userWindow = new UserWindow(userInfo.ScreenName, this.MainWindow);
			userWindow.Show();
		}

		// ユーザー名を押したとき
		private void UserLink_Click(object sender, ExecutedRoutedEventArgs e) {
			var status = e.Parameter as Status;
			var user = new User() { Body = status.Body.User, Image = status.Image };
			var userWindow = new UserWindow(user, this.MainWindow);
			userWindow.Show();
		}

		// クライアント名を押したとき
		private void ClientLink_Click(object sender, RoutedEventArgs e) {
			var uri = ((Hyperlink)sender).NavigateUri;
			if (uri != null) {
				// Opens the client's link with the system's default handler.
				System.Diagnostics.Process.Start(uri.ToString());
			}
		}

		// パーマリンクを押したとき
		private void PermanentLink_Click(object sender, ExecutedRoutedEventArgs e) {
			var status = e.Parameter as Status;
			// Builds the web permalink from the author's screen name and the status id.
			System.Diagnostics.Process.Start(string.Format("https://twitter.com/{0}/status/{1}", status.Body.User.ScreenName, status.Body.Id));
		}

		private void RetweetLink_Click(object sender, ExecutedRoutedEventArgs e) {
			var userInfo = e.Parameter as TwitterUser;
			var userWindow = new UserWindow(userInfo.ScreenName, this.MainWindow);
			userWindow.Show();
		}



		// スクロール
		private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e) {
			// Marking the request handled stops the list from scrolling to an item when it is
			// selected or focused.
			e.Handled = true; // 自動スクロールを無効にする
		}



		/// <summary>
		/// Each MainWindow has at most one NewTweetWindow. The Closed handler clears the reference
		/// so the next call creates a fresh one, while an open window is retargeted with
		/// SetReply(status, true).
		/// </summary>
		public static void Reply(MainWindow MainWindow, Status status) {
			if (MainWindow.NewTweetWindow == null) {
				MainWindow.NewTweetWindow = new NewTweetWindow(MainWindow, status);
				MainWindow.NewTweetWindow.Closed += (_sender, _e) => MainWindow.NewTweetWindow = null;
				MainWindow.NewTweetWindow.Show();
			}
			else {
				MainWindow.NewTweetWindow.SetReply(status, true);
			}
			// The window is restored from minimized, then focus goes to the window and its text
			// box so the user can type at once.
			if (MainWindow.NewTweetWindow.WindowState == WindowState.Minimized) {
				MainWindow.NewTweetWindow.WindowState = WindowState.Normal;
			}
			MainWindow.NewTweetWindow.Focus();
			MainWindow.NewTweetWindow.TweetTextBox.Focus();
		}

		public static void Retweet(MainWindow MainWindow, Status status) {
			var service = MainWindow.Accounts.CurrentItem.Soarer.Client;
			var retweetOptions = new RetweetOptions();
			retweetOptions.Id = status.Body.Id;

			// The request is asynchronous, so the flag set just after the call shows the retweet
			// immediately, and the callback resets it to false on error.
			service.Retweet(retweetOptions, (result, response) => {
				if (response.Error != null) {
					TwitterErrorResolver.ShowErrorMessage(response.Error, "Soarer for Windows", "ツイートをリツイートできません", MainWindow);
					status.Body.IsRetweeted = false;
				}
			});

			status.Body.IsRetweeted = true;
		}

		public static void QuoteRetweet(MainWindow MainWindow, Status status) {
			string preTweetText;
			PositionType position;
			// For author "a" and text "hi": RTWithComments gives "RT @a: hi" with position Start,
			// ViaUser gives "hi (via @a) " with End, and Quotes or any other value gives "“@a:
			// hi”" with End.
			switch (MainWindow.Settings.Format.QuoteRT) {
				case QuoteRTType.RTWithComments:
					preTweetText = string.Format("RT @{0}: {1}", status.Body.User.ScreenName, status.FullText);
					position = PositionType.Start;
					break;
				case QuoteRTType.ViaUser:
					preTweetText = string.Format("{0} (via @{1}) ", status.FullText, status.Body.User.ScreenName);
					position = PositionType.End;
					break;
				case QuoteRTType.Quotes:
				default:
					preTweetText = string.Format("“@{0}: {1}”", status.Body.User.ScreenName, status.FullText);
					position = PositionType.End;
					break;
			}

			if (MainWindow.NewTweetWindow == null) {
				// ないなら作る
				MainWindow.NewTweetWindow = new NewTweetWindow(MainWindow, preTweetText, position, status);
				MainWindow.NewTweetWindow.Closed += (_sender, _e) => MainWindow.NewTweetWindow = null;
				MainWindow.NewTweetWindow.Show();
			}
			else {
				// あるなら書き換える
				MainWindow.NewTweetWindow.SetTweetText(preTweetText, position);
				// An open window gets both the text and the status, with false where Reply passes
				// true.
				MainWindow.NewTweetWindow.SetReply(status, false);
			}
			if (MainWindow.NewTweetWindow.WindowState == WindowState.Minimized) {
				MainWindow.NewTweetWindow.WindowState = WindowState.Normal;
			}
			MainWindow.NewTweetWindow.Focus();
			MainWindow.NewTweetWindow.TweetTextBox.Focus();
		}

		public static void Favorite(MainWindow MainWindow, Status status) {
			// An "already favorited" error is ignored, so the flag keeps its new value. Any other
			// error shows a message and inverts the flag back, and success takes the value the
			// server returned.
			var callback = new Action<TwitterStatus, TwitterResponse>((result, response) => {
				if (response.Error != null) {
					// すでにお気に入りに登録されていた時は無視し、それ以外のエラーのときは各種表示
					if (response.Error.Code == (int)TwitterErrorResolver.ErrorCodes.AlreadyFavoritedThisStatus) {
						return;
					}
					TwitterErrorResolver.ShowErrorMessage(response.Error, "Soarer for Windows", "ツイートをお気に入りに登録または解除できません", MainWindow);
					status.Body.IsFavorited = !status.Body.IsFavorited;
					return;
				}
				status.Body.IsFavorited = result.IsFavorited;
			});
			// The call is chosen from the flag before it is toggled: not favorited sends a
			// favorite, otherwise an unfavorite.
			if (status.Body.IsFavorited == false) {
				MainWindow.Accounts.CurrentItem.Soarer.Client.FavoriteTweet(new FavoriteTweetOptions() { Id = status.Body.Id }, callback);
			}
			else {
				MainWindow.Accounts.CurrentItem.Soarer.Client.UnfavoriteTweet(new UnfavoriteTweetOptions() { Id = status.Body.Id }, callback);
			}
			status.Body.IsFavorited = !status.Body.IsFavorited;
		}

		public static void Conversation(MainWindow MainWindow, Status status) {
			var conversationWindow = new ConversationWindow(MainWindow, status);
			conversationWindow.Show();
		}

		public static void DeleteStatus(MainWindow MainWindow, Status status) {
			// Deletion uses whichever logged-in account wrote the tweet, not the current account,
			// and silently does nothing if no such account exists.
			var account = MainWindow.Accounts.FirstOrDefault(x => x.User != null && x.Status == LogInStatus.Succeeded && x.User.Id == status.Body.User.Id);
			if (account == null) return;
			var service = account.Soarer.Client;

			var deleteOptions = new DeleteTweetOptions();
			deleteOptions.Id = status.Body.Id;

			service.DeleteTweet(deleteOptions, (result, response) => {
				if (response.Error != null) {
					TwitterErrorResolver.ShowErrorMessage(response.Error, "Soarer for Windows", "ツイートを削除できません", MainWindow);
				}
			});
		}

		// HomeWindowTimeline 内のボタンを押したとき
		private void Reply_Click(object sender, ExecutedRoutedEventArgs e) {
			Reply(this.MainWindow, e.Parameter as Status);
		}

		private void Retweet_Click(object sender, ExecutedRoutedEventArgs e) {
			// Expects the command source to be a Hyperlink whose first inline holds an Image; the
			// menu opens 1 unit below that image.
			var image = ((InlineUIContainer)((Hyperlink)e.OriginalSource).Inlines.FirstInline).Child as Image;
			var status = e.Parameter as Status;

			var RetweetContextMenu = Application.Current.FindResource("RetweetContextMenu") as ContextMenu;
			RetweetContextMenu.Placement = PlacementMode.Relative;
			RetweetContextMenu.PlacementTarget = image;
			RetweetContextMenu.VerticalOffset = image.ActualHeight + 1;

			// The first menu item is retweeting. It is disabled for the user's own tweets and for
			// protected authors.
			var retweeting = (MenuItem)RetweetContextMenu.Items[0];
			if (this.MainWindow.Accounts.CurrentItem.User.ScreenName == status.Body.User.ScreenName) {
				retweeting.IsEnabled = false;
			}
			else {
				if (status.Body.User.IsProtected == true) {
					retweeting.IsEnabled = false;
				}
				else {
					retweeting.IsEnabled = true;
				}
			}
			RetweetContextMenu.IsOpen = true;
		}

		private void Favorite_Click(object sender, ExecutedRoutedEventArgs e) {
			Favorite(this.MainWindow, e.Parameter as Status);
		}

		private void Conversation_Click(object sender, ExecutedRoutedEventArgs e) {
			Conversation(this.MainWindow, e.Parameter as Status);
		}



		/// <summary>
		/// A null from starts at the current offset, and speed is the duration in milliseconds.
		/// QuarticEase applies only from 400 up, so the 220 ms keyboard scrolls run linearly.
		/// Compose makes a new animation start from the value of any running one.
		/// </summary>
		public void BeginAnimatedScroll(double? from, double to, double speed = 400.0) {
			var beginOffset = this.ScrollViewer.VerticalOffset;
			from = from ?? beginOffset;
			var duration = TimeSpan.FromMilliseconds(speed);
			var animation = new System.Windows.Media.Animation.DoubleAnimation((double)from, to, duration);

			if (speed >= 400) {
				animation.EasingFunction = new System.Windows.Media.Animation.QuarticEase();
			}

			this.ListBox.BeginAnimation(
				TimelineTreeView.VerticalScrollOffsetProperty,
				animation,
				System.Windows.Media.Animation.HandoffBehavior.Compose);
		}

		private double _lastVerticalOffset;

		private bool _isAllowedScrolling = true;
		public bool IsAllowedScrolling {
			get {
				return this._isAllowedScrolling;
			}
			set {
				this._isAllowedScrolling = value;
			}
		}

		// スクロールが変化したとき
		private void ListBox_ScrollChanged(object sender, ScrollChangedEventArgs e) {
			// The offset is saved before the early return, so it stays current even before Loaded.
			_lastVerticalOffset = e.VerticalOffset;
			if (_scrollProvider == null) {
				return;
			}

			if (!IsAllowedScrolling) {
				// スクロールを強制的に制御する
				// スクロール前のスクロールの垂直方向の位置を取得しておく
				double oldScrollPercentage = _scrollProvider.VerticalScrollPercent;
				// Shifts the offset by the extent change, so content added above keeps the view
				// still, e.g. offset 500 with 120 added becomes 620.
				this.ScrollViewer.ScrollToVerticalOffset(_lastVerticalOffset + e.ExtentHeightChange);


				// If the view was at the very top, it then animates from the adjusted offset back
				// to 0 over 400 ms.
				if (oldScrollPercentage == 0) // マウスホイールの上方向のスクロールでタイムラインの上に行ったときにアニメーションを出すようにしている
					this.BeginAnimatedScroll(_lastVerticalOffset + e.ExtentHeightChange, 0.0, 400.0);
			}
			else {
				// More tweets are requested only for a non-empty Timeline-type list scrolled
				// exactly to 100%. The last item's id is passed to GetHomeTimeline.
				if (ListBox.Items.Count == 0
					|| ListBox.Type != TimelineTreeView.TimelineType.Timeline
					|| _scrollProvider.VerticalScrollPercent != 100.0)
					return;
				Status lastStatus = ListBox.Items[ListBox.Items.Count - 1] as Status;
				MainWindow.GetHomeTimeline(lastStatus.Body.Id);
			}
		}



		#region Settings

		/// <summary>
		/// A dependency property so the settings can be bound from XAML; it defaults to null.
		/// </summary>
		public Soarer.Settings.Settings Settings {
			get { return (Soarer.Settings.Settings)GetValue(SettingsProperty); }
			set { SetValue(SettingsProperty, value); }
		}
		public static readonly DependencyProperty SettingsProperty =
			DependencyProperty.Register("Settings", typeof(Soarer.Settings.Settings), typeof(TimelineControl), new UIPropertyMetadata(null));

		#endregion

	}
}
