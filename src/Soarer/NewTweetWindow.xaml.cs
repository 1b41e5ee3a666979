/*
 * Composes and sends a tweet from a chosen account, optionally replying to or quoting a Status,
 * with image attachments. Every text, image, template or account change goes through
 * CountTweetLength, which recomputes the remaining-character counter and enables or disables the
 * send button. Images come from the open dialog, the clipboard, drag and drop or NowPlaying
 * artwork; they are decoded off the UI thread into ImagesListBox. SendTweet clears the form,
 * applies the template and posts on a background task, then restores the input if the post fails.
 * The window's Height and Top change whenever the reply view or image strip appears or disappears,
 * so it grows and shrinks around its vertical center, and the cleanup actions in TemporaryImages
 * run when images are sent, removed or the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Hammock;
using Microsoft.Win32;
using Soarer.NowPlaying;
using Soarer.Settings;
using Soarer.Twitter;
using TweetSharp;

namespace Soarer
{
	public partial class NewTweetWindow : Window, IAccount, IMainWindow
	{
		/// <summary>
		/// Source of accounts, settings and the shared account menu; every constructor sets it
		/// before Initialize, which reads its Settings.
		/// </summary>
		public MainWindow MainWindow { get; set; }

		/// <summary>
		/// Status shown in the reply view; whenever it is non-null at send time, its Id is sent as
		/// the in-reply-to id, for quotes as well as replies.
		/// </summary>
		Status Status;

		/// <summary>
		/// Index into MainWindow.Accounts of the sending account; it can point past the end while
		/// accounts are still loading, so readers compare it with Accounts.Count first.
		/// </summary>
		int CurrentAccountIndex;

		/// <summary>
		/// Busy indicator drawn over AccountImage; created in Initialize before anything reads it.
		/// </summary>
		AeroBusyHelper AeroBusy;

		/// <summary>
		/// Backing count of in-flight sends.
		/// </summary>
		int _BusyTasksCount;
		/// <summary>
		/// Clamped at zero, so an extra decrement leaves 0; reaching 0 clears the busy state and
		/// puts the current account's image back, and any positive value shows busy.
		/// </summary>
		public int BusyTasksCount {
			get {
				return _BusyTasksCount;
			}
			set {
				_BusyTasksCount = Math.Max(0, value);
				if (_BusyTasksCount == 0) {
					AeroBusy.IsAeroBusy = false;
					// 読み込み時と復帰時、WrapPanel を使用した幅指定の擬似スクロールバーレイアウトが崩れるため、
					AccountImage.Stretch = Stretch.Uniform;
					AccountImage.Source = MainWindow.Accounts[CurrentAccountIndex].Image;
				} else {
					AeroBusy.IsAeroBusy = true;
				}
			}
		}
		/// <summary>
		/// Maps an image path to the action that releases it (deleting a temp file or disposing
		/// NowPlaying media); keyed by path so the action can be found again when that image is
		/// sent or removed.
		/// </summary>
		Dictionary<string, Action> TemporaryImages = new Dictionary<string, Action>();
		/// <summary>
		/// The same object is assigned to TaskbarItemInfo in Initialize, so progress set through
		/// either name shows on the taskbar button.
		/// </summary>
		System.Windows.Shell.TaskbarItemInfo TaskbarItem = new System.Windows.Shell.TaskbarItemInfo();
		
		// MainWindowから
		public NewTweetWindow(MainWindow MainWindow)
		{
			// Assigned before Initialize, which reads MainWindow.Settings.
			this.MainWindow = MainWindow;
			Initialize();
		}
		
		// MainWindowから、通常
		public NewTweetWindow(MainWindow MainWindow, string text, PositionType position)
		{
			this.MainWindow = MainWindow;
			Initialize();
			// Runs after Initialize because TweetTextBox only exists once InitializeComponent has
			// run.
			SetTweetText(text, position);
		}
		
		// TimelineWindowから、返信
		public NewTweetWindow(MainWindow MainWindow, Status status)
		{
			this.MainWindow = MainWindow;
			Status = status;
			Initialize();
			// reply = true prefixes the author and the other mentioned users to the text.
			SetReply(Status, true);
		}
		
		// TimelineWindowから、引用ツイート
		public NewTweetWindow(MainWindow MainWindow, string text, PositionType position, Status status)
		{
			this.MainWindow = MainWindow;
			Status = status;
			Initialize();
			SetTweetText(text, position);
			// reply = false keeps the quote text as set and only shows the quoted status above it.
			SetReply(Status, false);
		}

		void Initialize()
		{
			// Creates the named controls used by every following line, so it must come first.
			InitializeComponent();
			TaskbarItemInfo = TaskbarItem;
			ReplyViewControl.MainWindow = MainWindow;
			AeroBusy = new AeroBusyHelper(AccountImage);
			// XAML bindings resolve against the settings object.
			DataContext = MainWindow.Settings;
			ReplyViewControl.ListBox.Settings = MainWindow.Settings;
			ReplyViewControl.ListBox.IsActionHidden = true;
			// Hides the scrollbar of the one-item reply list.
			ScrollViewer.SetVerticalScrollBarVisibility(ReplyViewControl.ListBox, ScrollBarVisibility.Hidden);
		}

		/// <summary>
		/// Restores the saved placement once the native handle exists, which is the earliest point
		/// a window handle can be passed to SetWindowPlacement.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			var wpl = MainWindow.Settings.View.NewTweet.WindowPlacement;
			var hWnd = new WindowInteropHelper(this).Handle;

			// SetWindowPlacement requires length to equal the structure size.
			wpl.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
			wpl.flags = 0;
			// A window saved while minimized reopens in its normal state instead of minimized.
			wpl.showCmd = wpl.showCmd == SW.SHOWMINIMIZED ? SW.SHOWNORMAL : wpl.showCmd;
			// Before the first close nothing was stored (showCmd 0), and WPF's own size stays.
			if (wpl.showCmd != SW.HIDE) {
				NativeMethods.SetWindowPlacement(hWnd, ref wpl);
			}
			ApplicationHelper.DisableMaximizeButton(this);
		}

		/// <summary>
		/// When not busy, shows the current account's image and asks MainWindow to rebuild the
		/// account menu for this window; while busy the image is left unstretched. The count is
		/// redone in every case.
		/// </summary>
		public void RefreshAccountMenu(Window window = null, int? current = null)
		{
			if (!AeroBusy.IsAeroBusy) {		
				// 読み込み時と復帰時、WrapPanel を使用した幅指定の擬似スクロールバーレイアウトが崩れる
				AccountImage.Stretch = Stretch.Uniform;
				// Skips the image and menu while the index is beyond the loaded accounts.
				if (MainWindow.Accounts.Count > CurrentAccountIndex) {
					AccountImage.Source = MainWindow.Accounts[CurrentAccountIndex].Image;

					MainWindow.RefreshAccountMenu(this, CurrentAccountIndex);
				}
			} else {
				AccountImage.Stretch = Stretch.None;
			}
			CountTweetLength();
		}

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// 起動時にアカウント情報が読み込まれていなかったら、更新まで待つ
			CurrentAccountIndex = MainWindow.Accounts.Index;
			// Busy while any account is still logging in or the chosen index is not loaded yet;
			// for example index 2 with 2 accounts gives 2 < 3, so it stays busy.
			NotifyCollectionChangedEventHandler react = (_sender, _e) => {
				RefreshAccountMenu();
				if (MainWindow.Accounts.Any(x => x.Status == LogInStatus.Processing) || MainWindow.Accounts.Count < CurrentAccountIndex + 1) {
					AeroBusy.IsAeroBusy = true;
				} else {
					AeroBusy.IsAeroBusy = false;
					// 読み込み時と復帰時、WrapPanel を使用した幅指定の擬似スクロールバーレイアウトが崩れるため、
					AccountImage.Source = MainWindow.Accounts[CurrentAccountIndex].Image;
				}
			};
			// The handler is detached from the same collection when the window closes, so a closed
			// window is not kept reachable from it.
			var accounts = MainWindow.Accounts;
			accounts.CollectionChanged += react;
			this.Closed += (_sender, _e) => accounts.CollectionChanged -= react;
			// Called once directly with Reset so the current state applies before any collection
			// change.
			react(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			TweetTextBox.Focus();
		}

		/// <summary>
		/// Runs each cleanup action, ignoring failures so one file that can't be deleted doesn't
		/// stop the rest or the close.
		/// </summary>
		void Window_Closing(object sender, CancelEventArgs e)
		{
			// TemporaryImages クリーンアップ
			foreach (var kvp in TemporaryImages) {
				try {
					kvp.Value();
				} catch {
				}
			}

			// The image strip's full scroll extent is used when its template is built, instead of
			// the visible height.
			var actualHeight = ImagesListBox.ActualHeight;
			if (VisualTreeHelper.GetChildrenCount(ImagesListBox) > 0) {
				var ic = VisualTreeHelper.GetChild(ImagesListBox, 0);
				var svh = VisualTreeHelper.GetChild(ic, 0) as ScrollViewer;
				actualHeight = svh.ExtentHeight;
			}
			// Removes the image strip and reply view heights so the stored placement has the bare
			// editor's size.
			Height -= actualHeight + ReplyViewControl.ActualHeight;

			var wpl = new WINDOWPLACEMENT();
			var hWnd = new WindowInteropHelper(this).Handle;

			// Read after the height change so the shrunken size is what gets stored.
			NativeMethods.GetWindowPlacement(hWnd, out wpl);
			MainWindow.Settings.View.NewTweet.WindowPlacement = wpl;

			// When the main window has already closed, settings are written here so the placement
			// just stored is persisted.
			if (MainWindow.IsClosed) {
				Settings.Utilities.SaveSettings(MainWindow.Settings);
			}
		}

		public void SetReply(Status status, bool reply)
		{
			Status = status;
			// Height before the new content, compared after layout to find how much the window
			// must grow.
			var _height = ReplyViewControl.ActualHeight;
			ReplyViewControl.ListBox.Items.Clear();
			ReplyViewControl.ListBox.Items.Add(status);
			ReplyViewControl.Visibility = Visibility.Visible;

			if (reply) {
				string mention = "";
				// Builds " @a @b" from the status's mentions, leaving out the screen name of
				// MainWindow.Accounts.CurrentItem, not of CurrentAccountIndex.
				if (Status.Body.Entities != null) {
					foreach (TwitterMention m in Status.Body.Entities.Mentions) {
						if (m.ScreenName != MainWindow.Accounts.CurrentItem.User.ScreenName) {
							mention += " @" + m.ScreenName;
						}
					}
				}
				// Author alice mentioning bob, with an empty box, gives "@alice @bob ".
				TweetTextBox.Text = string.Format("@{0}{1} {2}", status.Body.User.ScreenName, mention, TweetTextBox.Text);
				// In that example the text has 12 characters and mention has 5, so the selection
				// starts at 7 and covers "@bob "; existing text moves the selection toward the end
				// of the box.
				TweetTextBox.SelectionStart = TweetTextBox.Text.Length - mention.Length;
				TweetTextBox.SelectionLength = mention.Length;
			}
			TweetTextBox.Focus();

			// Deferred to Loaded priority so ActualHeight includes the new item; growing from 0 to
			// 120 adds 120 to Height and moves Top up 60, keeping the window centered.
			Dispatcher.BeginInvoke(new Action(() => {
				var height = ReplyViewControl.ActualHeight;
				Height += height - _height;
				Top -= (height - _height) / 2;
			}), DispatcherPriority.Loaded);
		}

		public void SetTweetText(string text, PositionType position)
		{
			TweetTextBox.Text = text;
			// Start puts the caret at 0 and End after the last character; None leaves the caret
			// where it is.
			switch (position) {
			case PositionType.Start:
				TweetTextBox.SelectionStart = 0;
				break;
			case PositionType.End:
				TweetTextBox.SelectionStart = TweetTextBox.Text.Length;
				break;
			}
			TweetTextBox.Focus();
		}

		void AccountButton_Click(object sender, RoutedEventArgs e)
		{
			// With no accounts, the account management item's Click is raised instead of opening
			// the menu.
			if (MainWindow.Accounts.Count == 0) {
				MenuItem accountSettingMenuItem = this.FindResource("AccountManagementMenuItem") as MenuItem;
				accountSettingMenuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
				return;
			}

			// Keeps the button highlighted until AccountMenu_Closed clears it.
			AccountButton.IsActive = true;
			var button = sender as Button;
			var menu = this.FindResource("AccountMenu") as ContextMenu;
			menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
			menu.PlacementTarget = button;
			// Relative placement with this offset puts the menu one pixel below the button.
			menu.VerticalOffset = button.ActualHeight + 1;
			menu.IsOpen = true;
		}

		void AddButton_Click(object sender, RoutedEventArgs e)
		{
			// Same pattern as the account button, for the add menu.
			AddButton.IsActive = true;
			var button = sender as Button;
			var menu = this.FindResource("AddMenu") as ContextMenu;
			menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
			menu.PlacementTarget = button;
			menu.VerticalOffset = button.ActualHeight + 1;
			menu.IsOpen = true;
		}
	
		void OptionButton_Click(object sender, RoutedEventArgs e) 
		{
			// Same pattern, for the option menu.
			OptionButton.IsActive = true;
			var button = sender as Button;
			var menu = this.FindResource("OptionMenu") as ContextMenu;
			menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
			menu.PlacementTarget = button;
			menu.VerticalOffset = button.ActualHeight + 1;
			menu.IsOpen = true;
		}

		void AccountMenu_Closed(object sender, RoutedEventArgs e)
		{
			// Each Closed handler clears the highlight set when its menu opened.
			AccountButton.IsActive = false;
		}

		void AddMenu_Closed(object sender, RoutedEventArgs e)
		{
			AddButton.IsActive = false;
		}

		void OptionMenu_Closed(object sender, RoutedEventArgs e)
		{
			OptionButton.IsActive = false;
		}

		void AccountManagementMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Opens the settings dialog on the Account page for the current account, modal to this
			// window.
			var settingWindow = new SettingWindow(MainWindow, SettingWindow.Category.Account, CurrentAccountIndex) {
				Owner = this
			};
			settingWindow.ShowDialog();
		}

		public void SwitchAccount(int index, bool forceStream)
		{
			// RefreshAccountMenu then shows the new account's image and rebuilds the menu with the
			// new index.
			CurrentAccountIndex = index;
			AccountImage.Source = MainWindow.Accounts[CurrentAccountIndex].Image;
			RefreshAccountMenu();

			TweetTextBox.Focus();
		}

		public void CountTweetLength()
		{
			// Dropping CR makes a CRLF line break count as one character.
			string s = TweetTextBox.Text.Replace("\r", ""); // 改行をCRLFにしておいた場合の処理
			// The template's text is counted, plus one character for any separator, including a
			// line break.
			if (MainWindow.Settings.General.Template.Position != PositionType.None) {
				if (MainWindow.Settings.General.Template.Separator != SeparatorType.None) {
					s += " ";
				}
				s += MainWindow.Settings.General.Template.Text;
			}
			// Every match of the URL pattern counts as the 22-character placeholder.
			s = Regex.Replace(s, Properties.Resources.TwitterUrlPattern, "http://t.co/XXXXXXXXXX", RegexOptions.IgnoreCase);
			// Counting text elements makes a surrogate pair or combining sequence count as one.
			var si = new StringInfo(s);
			int remaining = 140 - si.LengthInTextElements;
			// Each attached image costs 23; "hello" with no template and one image gives 140 - 5 -
			// 23 = 112.
			remaining -= ("http://t.co/XXXXXXXXXX".Length + 1) * ImagesListBox.Items.Count; // 画像の枚数分カウント削る
			CounterTextBlock.Text = remaining.ToString();
			// Below 0, below 20 and below 40 each get a darker red; otherwise the themed text
			// color is used.
			if (remaining < 0) {
				CounterTextBlock.Foreground = Brushes.Firebrick;
			} else if (remaining < 20) {
				CounterTextBlock.Foreground = Brushes.DarkRed;
			} else if (remaining < 40) {
				CounterTextBlock.Foreground = new SolidColorBrush(Color.FromRgb(0x69, 0x1E, 0x1E));  // CounterTextBlock は背景画像があり、ダークモードに対応できないので、個別に設定
			} else {
				CounterTextBlock.SetResourceReference(TextBlock.ForegroundProperty, "TextBoxForeground");
			}
			// 140 left means nothing counted; an image alone gives 140 - 23n, so it still enables
			// sending.
			SendButton.IsEnabled = remaining >= 0 && remaining != 140;
			// Whitespace-only text with no image can't be sent.
			if (String.IsNullOrWhiteSpace(s) && ImagesListBox.Items.Count == 0) {
				SendButton.IsEnabled = false;
			}
		}
	
		void TweetTextBox_TextChanged(object sender, TextChangedEventArgs e) 
		{
			// Queued so the count runs after the current text change finishes.
			Dispatcher.BeginInvoke(new Action(() => {
				CountTweetLength();
			}));
		}

		void TweetTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			var enterKey = e.Key == Key.Return;
			var ctrlKey = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
			var shiftKey = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

			// Also tries an image paste; it does nothing unless the clipboard holds a bitmap or
			// image files, and the key is not marked handled, so the normal text paste still
			// happens.
			if (ctrlKey && e.Key == Key.V) {
				ImagePasteMenuItem_Click(sender, e); // イベント発生が起こらないのでインチキ。
			}
			switch (MainWindow.Settings.View.NewTweet.ShortcutKey) {
			// In Enter mode plain Enter sends, while Ctrl+Enter or Shift+Enter inserts a CRLF by
			// hand because the key is marked handled.
			case ShortcutKeyType.Enter:
				if (!ctrlKey && !shiftKey && enterKey) {
					e.Handled = true;
					SendTweet();
				} else if ((ctrlKey || shiftKey) && enterKey) {
					e.Handled = true;
					var pos = TweetTextBox.SelectionStart;
					TweetTextBox.Text = TweetTextBox.Text.Insert(pos, "\r\n");
					// The caret lands after the whole line break.
					TweetTextBox.SelectionStart = Math.Max(0, pos) + 2;
				}
				break;
			// In the other modes only the chosen combination sends; plain Enter falls through to
			// the TextBox.
			case ShortcutKeyType.CtrlEnter:
				if (enterKey && ctrlKey) {
					e.Handled = true;
					SendTweet();
				}
				break;
			case ShortcutKeyType.ShiftEnter:
				if (enterKey && shiftKey) {
					e.Handled = true;
					SendTweet();
				}
				break;
			}
		}

		void SendButton_Click(object sender, RoutedEventArgs e)
		{
			SendTweet();
			TweetTextBox.Focus();
		}

		void SendTweet()
		{
			// Does nothing unless the chosen account exists and has logged in.
			if (MainWindow.Accounts.Count <= CurrentAccountIndex || MainWindow.Accounts[CurrentAccountIndex].Status != LogInStatus.Succeeded) { return; }

			bool error = false;
			// Captured before Status is cleared below.
			long? replyToId = Status != null ? Status.Body.Id : (long?)null;
			// Paths are captured before the list is cleared, so they can be uploaded or re-added
			// after a failure.
			var files = ImagesListBox.Items.Cast<ImagesListBoxImage>().Select(x => x.Path).ToArray();
			var actualHeight = ImagesListBox.ActualHeight;
			if (VisualTreeHelper.GetChildrenCount(ImagesListBox) > 0) {
				var ic = VisualTreeHelper.GetChild(ImagesListBox, 0);
				var svh = VisualTreeHelper.GetChild(ic, 0) as ScrollViewer;
				actualHeight = svh.ExtentHeight;
			}
			// Shrinks by the strip's extent and the reply view height, moving Top down by half to
			// stay centered.
			Height -= actualHeight + ReplyViewControl.ActualHeight;
			Top += (actualHeight + ReplyViewControl.ActualHeight) / 2;

			// The form is cleared before the empty check, so an empty send still collapses the
			// reply view.
			Status = null;
			ReplyViewControl.ListBox.Items.Clear();
			ReplyViewControl.Visibility = Visibility.Collapsed;
			ImagesListBox.Items.Clear();
			ImagesListBox.Visibility = Visibility.Collapsed;

			string text = TweetTextBox.Text;

			// 本文が空で、ファイル情報が無かったら、何もしない
			if (String.IsNullOrWhiteSpace(text) && files.Count() == 0) {
				return;
			}

			TweetTextBox.Clear();
			// A failed send restores the text as typed, without the template added below.
			var typedText = text;
			// Template "#tag" at End with a half-width space turns "hi" into "hi #tag"; other
			// separator values add nothing.
			if (MainWindow.Settings.General.Template.Position != PositionType.None) {
				string separator = "";
				switch (MainWindow.Settings.General.Template.Separator) {
				case SeparatorType.HalfWidthSpace:
					separator = " ";
					break;
				case SeparatorType.FullWidthSpace:
					separator = "　";
					break;
				case SeparatorType.LineBreak:
					separator = "\r\n";
					break;
				}
				switch (MainWindow.Settings.General.Template.Position) {
				case PositionType.Start:
					text = MainWindow.Settings.General.Template.Text + separator + text;
					break;
				case PositionType.End:
					text = text + separator + MainWindow.Settings.General.Template.Text;
					break;
				}
			}

			// Busy and taskbar progress stay on until the continuation runs.
			BusyTasksCount += 1;
			TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;

			MemoryStream stream = new MemoryStream();
			var dict = new Dictionary<string, Stream>();
			// Each file is read fully into memory; a failure shows a message and sets error, so
			// the background task returns null and the continuation restores the input.
			foreach (var file in files) {
				try {
					stream = new MemoryStream(File.ReadAllBytes(file));
					dict.Add(Path.GetFileName(file), stream);
				} catch (Exception ex) {
					var message = "";
					if (ex is FileNotFoundException) {
						message = "ファイル \"{0}\" が見つかりません";
					} else if (ex is UnauthorizedAccessException) {
						message = "ファイル \"{0}\" へのアクセスが拒否されました";
					} else {
						message = "ファイル \"{0}\" の読み込みに失敗しました";
					}
					error = true;
					MessageBoxHelper.Show(this, "新規ツイート", string.Format(message, Path.GetFileName(file)), null, MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}

			var ids = new List<long>();
			Task.Factory
				.StartNew(() => {
					// Any unreadable file cancels the whole send.
					if (error) { return null; }
					// ファイルが1個だけの場合
					IAsyncResult iar = null;
					// One file is sent with the tweet in a single call; several are each uploaded
					// with SendMedia and their ids passed as MediaIds; with none, a plain tweet is
					// posted.
					if (files.Count() == 1) {
						iar = MainWindow.Accounts[CurrentAccountIndex].Soarer.Client.BeginSendTweetWithMedia(new SendTweetWithMediaOptions() { Status = text, InReplyToStatusId = replyToId, Images = dict });
					} else if (files.Count() > 1) {
						// ファイルが複数ある場合、まず、すべてをアップロードし、
						foreach (var file in files) {
							var response = MainWindow.Accounts[CurrentAccountIndex].Soarer.SendMedia(file);
							ids.Add(response.ContentEntity);
						}
					}
					// ツイート本体を Post する
					if (iar == null) {
						iar = MainWindow.Accounts[CurrentAccountIndex].Soarer.Client.BeginSendTweet(new SendTweetOptions() { Status = text, InReplyToStatusId = replyToId, MediaIds = ids.Count > 0 ? ids : null });
					}
					// Blocks this background thread until the call completes; the response is read
					// from AsyncState, and anything that is not a RestResponse<TwitterStatus>
					// becomes null.
					iar.AsyncWaitHandle.WaitOne();
					return iar.AsyncState as RestResponse<TwitterStatus>;
				})
				.ContinueWith(task => {
					// Returns to the UI thread, since the result updates controls.
					Dispatcher.BeginInvoke(new Action(() => {
						BusyTasksCount -= 1;
						stream.Close();

						// 失敗の時
						if (task.Result == null || task.Result.ErrorContentEntity != null) {
							TaskbarItem.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Error;
							// 入力された情報を戻す
							TweetTextBox.Text += typedText;
							Array.ForEach(files, file => AddImage(file));
							CountTweetLength(); // これをやらないと編集可能になっているのに [Send] ボタン押下が死ぬ
							// A Twitter error is shown and the taskbar state cleared; other
							// failures leave the Error state showing.
							if (task.Result != null && task.Result.ErrorContentEntity is TwitterError) {
								var twitterError = task.Result.ErrorContentEntity as TwitterError;
								TwitterErrorResolver.ShowErrorMessage(twitterError, "エラー", "ツイートを送信できませんでした", this);
								TaskbarItem.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
							}
							return;
						}
						// 成功の時
						TaskbarItem.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
						// TemporaryImages をクリーンアップ
						foreach (var file in files) {
							try {
								if (TemporaryImages.ContainsKey(file)) {
									TemporaryImages[file]();
									TemporaryImages.Remove(file);
								}
							} catch {
							};
						}
						if (MainWindow.Settings.General.AutoCloseTweetWindow) {
							Close();
						}
					}), null);
				});
		}

		void AddNowPlaying(Media media)
		{
			// Maps the placeholders to format slots: {MUSIC} to Title, {TRACK_ARTIST} to Artist,
			// {ARTIST} to AlbumArtist and {ALBUM} to Album, so "{MUSIC} / {ARTIST}" gives "Title /
			// AlbumArtist".
			string format = MainWindow.Settings.Format.NowPlaying.Text.Replace("{MUSIC}", "{0}").Replace("{TRACK_ARTIST}", "{1}").Replace("{ARTIST}", "{2}").Replace("{ALBUM}", "{3}");
			if (!String.IsNullOrWhiteSpace(TweetTextBox.Text)) {
				// Existing text gets the now-playing text on a new line.
				format = "\r\n" + format;
			}
			try {
				TweetTextBox.AppendText(String.Format(format, media.Title, media.Artist, media.AlbumArtist, media.Album));
				TweetTextBox.Focus();
			} catch (FormatException) {
				TweetTextBox.AppendText(String.Format("{0}\n{1}\n{2}", media.Title, media.AlbumArtist, media.Album));
				MessageBoxHelper.Show(this, "NowPlaying", "NowPlaying の書式に誤りがあります", "'{' または '}' は使用できません。", MessageBoxButton.OK, MessageBoxImage.Error);
				var settingWindow = new SettingWindow(MainWindow, SettingWindow.Category.NowPlaying, CurrentAccountIndex) {
					Owner = this
				};
				settingWindow.ShowDialog();
			}
			// Artwork is attached only when present and enabled; media.Dispose is registered as
			// its cleanup.
			if (media.Artwork == null || !MainWindow.Settings.Format.NowPlaying.Artwork) { return; }
			if (media.Artwork != null) { TemporaryImages.Add(media.Artwork.FullName, () => media.Dispose()); }
			AddImage(media.Artwork.FullName);
		}

		void ItunesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			try {
				// The lookup runs asynchronously and its result is added on the UI thread; the
				// catch only covers COM errors thrown while starting the lookup.
				NowPlayingService.GetCurrentMediaOfiTunes().ContinueWith(task => {
					Dispatcher.Invoke(new Action(() => {
						AddNowPlaying(task.Result);
					}));
				});
			} catch (System.Runtime.InteropServices.COMException) {
				MessageBoxHelper.Show(this, "Soarer for Windows", "iTunes で問題が発生しました", "iTunes がインストールされていないか、初期化に失敗しました。", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		void WmpMenuItem_Click(object sender, RoutedEventArgs e)
		{
			try {
				// Synchronous lookup, so COM errors from it reach the catch.
				AddNowPlaying(NowPlayingService.GetCurrentMediaOfWindowsMediaPlayer());
			} catch (System.Runtime.InteropServices.COMException) {
				MessageBoxHelper.Show(this, "Soarer for Windows", "Windows Media Player で問題が発生しました", "Windows Media Player がインストールされていないか、初期化に失敗しました。", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		void ReplyCancel_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Shrinks by the reply view's height and moves Top down by half to stay centered.
			var height = ReplyViewControl.ActualHeight;
			Height -= height;
			Top += height / 2;
			Status = null;
			ReplyViewControl.ListBox.Items.Clear();
			ReplyViewControl.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Requests the "FileContents" format at index 0 as an HGLOBAL, then calls the non-public
		/// GetDataFromOleHGLOBAL of WPF's inner data object (field _innerData) through reflection
		/// to get its bytes as a MemoryStream; this depends on those private WPF member names.
		/// </summary>
		MemoryStream GetDataFromHGLOBAL(System.Runtime.InteropServices.ComTypes.IDataObject data)
		{
			var formatetc = new FORMATETC(){
				cfFormat = (short)DataFormats.GetDataFormat("FileContents").Id,
				dwAspect = DVASPECT.DVASPECT_CONTENT,
				lindex = 0,
				ptd = IntPtr.Zero,
				tymed = TYMED.TYMED_HGLOBAL
			};
			var medium = new STGMEDIUM();
			data.GetData(ref formatetc, out medium);
			var dataObject = data.GetType().GetField("_innerData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(data);
			return dataObject.GetType()
				.GetMethod("GetDataFromOleHGLOBAL", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(dataObject, new object[]{
					"FileContents",
					DVASPECT.DVASPECT_CONTENT,
					0}) as MemoryStream;
		}

		void AddUrl(System.Windows.IDataObject data)
		{
			// Reads the file name from the FileGroupDescriptorW data that accompanies a dragged
			// link or file contents.
			using (var stream = data.GetData("FileGroupDescriptorW") as MemoryStream) {
				using (var reader = new StreamReader(stream, Encoding.Unicode)) {
					// The stream is moved to byte 76 before the reader's first read; the name is
					// then cut at its first NUL.
					stream.Seek(76, SeekOrigin.Begin);
					string fileName = reader.ReadLine();
					fileName = fileName.Substring(0, fileName.IndexOf('\0'));
					// An image is written to a random temp file that keeps its original extension
					// and is attached as a temporary image.
					if (AreAllImages(new[]{fileName})) {
						using (var ms = GetDataFromHGLOBAL(data as System.Runtime.InteropServices.ComTypes.IDataObject)) {
							string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + Path.GetExtension(fileName));
							File.WriteAllBytes(path, ms.ToArray());
							PasteTemporaryImage(path);
							Activate();
						}
						return;
					}

					// "Example.url" becomes "Example", which is appended with the dropped text on
					// the next line.
					if (fileName.ToLower().EndsWith(".url") || fileName.ToLower().EndsWith(".website")) {
						fileName = fileName.Substring(0, fileName.LastIndexOf("."));
					}
					// A space separates it from existing text unless the box is empty or already
					// ends in a space or CRLF.
					if (TweetTextBox.Text != "" && !TweetTextBox.Text.EndsWith(" ") && !TweetTextBox.Text.EndsWith("\r\n")) {
						TweetTextBox.AppendText(" ");
					}
					TweetTextBox.AppendText(fileName + "\n" + data.GetData(DataFormats.Text));
				}
			}
		}

		void AddImage(string path)
		{
			// A missing file is skipped without a message.
			if (!File.Exists(path)) {
				return;
			}
			Uri uri;
			if (!Uri.TryCreate(path, UriKind.Absolute, out uri) || !File.Exists(path)) {
				MessageBoxHelper.Show(this, Title, "画像の読み込みに失敗しました", String.Format("{0} は URL として不正です。", path), MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			// The first four bytes decide whether ImageHelper recognizes the format; an Unknown
			// format is rejected before decoding.
			var bytes = new byte[4];
			using (var f = File.Open(path, FileMode.Open, FileAccess.Read)) {
				f.Read(bytes, 0, 4);
				if (ImageHelper.GetImageFormat(bytes) == ImageHelper.ImageFormat.Unknown) {
					// とりあえず画像として認識できないもの（末尾1KBが詰め物になっているファイルなど）を弾く
					MessageBoxHelper.Show(this, Title, "画像の読み込みに失敗しました", "指定されたファイルはサポートされていません。", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
			}

			// Decoded on a worker thread at 196 pixels wide; freezing lets the UI thread use it.
			Task.Factory.StartNew(() => {
				var item = new BitmapImage();
				item.BeginInit();
				item.DecodePixelWidth = 196;
				// Decoding from an in-memory copy leaves the file closed, so a temporary file can
				// be deleted later.
				item.StreamSource = new MemoryStream(File.ReadAllBytes(path));
				item.EndInit();
				item.Freeze();

				return item;
			}).ContinueWith(task => {
				Dispatcher.Invoke(new Action(() => {
					ImagesListBox.Items.Add(new ImagesListBoxImage {
						Source = task.Result,
						Path = path
					});
					CountTweetLength();

					// ListBox のレイアウトがされていなかったら
					if (ImagesListBox.Visibility != Visibility.Visible) {
						ImagesListBox.Visibility = Visibility.Visible;
						var delta = 105.0d;
						Top -= delta / 2;
						Height += delta;
					}
				}));
			});
		}

		void DeleteImage(string path)
		{
			// Removing the last image collapses the strip, shrinking by its extent measured before
			// the removal.
			if (ImagesListBox.Items.Count - 1 == 0) {
				var actualHeight = ImagesListBox.ActualHeight;
				if (VisualTreeHelper.GetChildrenCount(ImagesListBox) > 0) {
					var ic = VisualTreeHelper.GetChild(ImagesListBox, 0);
					var svh = VisualTreeHelper.GetChild(ic, 0) as ScrollViewer;
					actualHeight = svh.ExtentHeight;
				}
				Top += actualHeight / 2;
				Height -= actualHeight;
				ImagesListBox.Visibility = Visibility.Collapsed;
			}
			// Removes the entry with this path and runs its cleanup action if one is registered.
			for (int i = 0; i < ImagesListBox.Items.Count; i++) {
				if (path == ((ImagesListBoxImage)ImagesListBox.Items[i]).Path) {
					ImagesListBox.Items.RemoveAt(i);
					if (TemporaryImages.ContainsKey(path)) {
						// TemporaryImages のクリーンアップ
						TemporaryImages[path]();
						TemporaryImages.Remove(path);
					}
				}
			}
			CountTweetLength();
		}

		void ImageAddMenuItem_Click(object sender, RoutedEventArgs e)
		{
			var dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.Title = "開く";
			dialog.Filter = "ビットマップ (*.bmp;*.dib)|*.bmp;*.dib|" + "GIF (*.gif)|*.gif|" + "PNG (*.png)|*.png|" + "JPEG (*.jpg;*.jpeg;*.jpe;*.jfif)|*.jpg;*.jpeg;*.jpe;*.jfif|" + "TIFF (*.tif;*.tiff)|*.tif;*.tiff|" + "すべてのピクチャ ファイル|*.bmp;*.dib;*.gif;*.png;*.jpg;*.jpeg;*.jpe;*.jfif;*.tif;*.tiff|" + "すべてのファイル|*.*";
			dialog.InitialDirectory = "Shell:Desktop";
			dialog.CheckFileExists = true;
			dialog.Multiselect = true;
			// Filter indexes are 1-based, so 6 selects the all-picture-files filter.
			dialog.FilterIndex = 6;
			if (!dialog.ShowDialog(this) == true) return;
			// Each chosen file goes through AddImage, which rejects any it doesn't recognize.
			Array.ForEach(dialog.FileNames, file => AddImage(file));
			TweetTextBox.Focus();
		}

		/// <summary>
		/// The wheel scrolls the image strip sideways: up moves left, down moves right.
		/// </summary>
		void ImagesListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var border = VisualTreeHelper.GetChild(sender as ListBox, 0) as Border;
			var scrollViewer = VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
			if (e.Delta > 0) {
				scrollViewer.LineLeft();
			} else {
				scrollViewer.LineRight();
			}
			e.Handled = true;
		}

		void DeleteImageMenuItemClick(object sender, RoutedEventArgs e)
		{
			var menuItem = sender as MenuItem;
			var contextMenu = menuItem.Parent as ContextMenu;
			// The path is the Tag of the Image the menu was opened on.
			var image = contextMenu.PlacementTarget as Image;
			var path = image.Tag as string;
			DeleteImage(path);
		}

		void OpenImageMenuItem_Click(object sender, RoutedEventArgs e)
		{
			var menuItem = sender as MenuItem;
			var contextMenu = menuItem.Parent as ContextMenu;
			var image = contextMenu.PlacementTarget as Image;

			// Opens the file with its associated program.
			Process.Start(image.Tag as string);
		}

		void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Only a double click opens the image.
			if (e.ClickCount != 2) {
				return;
			}

			var image = sender as Image;
			Process.Start(image.Tag as string);
		}

		void ImagePasteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// A clipboard bitmap is converted to Bgr32, saved as PNG under a random temp name and
			// attached as a temporary image.
			if (Clipboard.ContainsImage()) {
				string path = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".png");
				var bitmap = new FormatConvertedBitmap(Clipboard.GetImage(), PixelFormats.Bgr32, null, 0);
				using (var fileStream = new FileStream(path, FileMode.Create)) {
					new PngBitmapEncoder() {
						Frames = { BitmapFrame.Create(bitmap) }
					}.Save(fileStream);
				}
				PasteTemporaryImage(path);
			} else if (Clipboard.ContainsFileDropList() && AreAllImages(Clipboard.GetFileDropList().Cast<string>())) {
				Array.ForEach(Clipboard.GetFileDropList().Cast<string>().ToArray(), x => AddImage(x));
				TweetTextBox.Focus();
			}
		}

		void PasteTemporaryImage(string path)
		{
			// Registered before AddImage, so even a file AddImage rejects is deleted when the
			// window closes.
			TemporaryImages.Add(path, () => File.Delete(path));
			AddImage(path);
			TweetTextBox.Focus();
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			// Drags reaching these overrides get no drop effect; DropTargetHelper still receives
			// the position and data.
			e.Effects = DragDropEffects.None;
			DropTargetHelper.DragEnter(this, e.Data, e.GetPosition(this), DragDropEffects.None);
			e.Handled = true;
			base.OnDragEnter(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			DropTargetHelper.DragOver(e.GetPosition(this), DragDropEffects.None);
			e.Handled = true;
			base.OnDragOver(e);
		}

		protected override void OnDragLeave(DragEventArgs e)
		{
			DropTargetHelper.DragLeave(e.Data);
			e.Handled = true;
			base.OnDragLeave(e);
		}

		protected override void OnDrop(DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			DropTargetHelper.Drop(e.Data, e.GetPosition(this), DragDropEffects.None);
			e.Handled = true;
			base.OnDrop(e);
		}

		bool AreAllImages(IEnumerable<string> files)
		{
			// 画像かどうかをチェックする
			var imageExtensions = new[] { ".bmp", ".dib", ".gif", ".png", ".jpg", ".jpeg", ".jpe", ".jfif", ".tif", ".tiff" };
			// Case-insensitive extension check; an empty list counts as all images.
			return files.All(x => imageExtensions.Contains(Path.GetExtension(x).ToLower()));
		}

		void Window_PreviewDragEnter(object sender, DragEventArgs e)
		{
			// Image files get Copy, links get Link and other non-text data gets None, each with a
			// DropTargetHelper label; text returns unhandled so the TextBox takes it.
			var files = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (files != null && AreAllImages(files)) { // 画像ドロップだった場合
				e.Effects = e.AllowedEffects & DragDropEffects.Copy;
				DropTargetHelper.DragEnter(this, e.Data, e.GetPosition(this), e.Effects, "%1 に追加", "ツイート");
			} else if (e.Data.GetDataPresent("UniformResourceLocator")) { // URLドロップだった場合
				e.Effects = e.AllowedEffects & DragDropEffects.Link;
				DropTargetHelper.DragEnter(this, e.Data, e.GetPosition(this), e.Effects, "%1 にリンクを追加", "ツイート");
			} else if (!e.Data.GetDataPresent(DataFormats.Text)) { // テキストデータじゃ無かった場合
				e.Effects = DragDropEffects.None;
				DropTargetHelper.DragEnter(this, e.Data, e.GetPosition(this), e.Effects, "%1 に追加できません", "ツイート");
			} else {
				return;
			}
			e.Handled = true;
		}

		void Window_PreviewDragOver(object sender, DragEventArgs e)
		{
			// Any file list gets Copy here, image or not.
			var files = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (files != null) { // ファイルドロップだった場合
				e.Effects = e.AllowedEffects & DragDropEffects.Copy;
			} else if (e.Data.GetDataPresent("UniformResourceLocator")) { // URLドロップだった場合
				e.Effects = e.AllowedEffects & DragDropEffects.Link;
			} else if (!e.Data.GetDataPresent(DataFormats.Text)) { // テキストデータではない場合
				// Non-text, non-file data gets None, as in DragEnter.
				e.Effects = DragDropEffects.None;
			} else {
				return;
			}
			DropTargetHelper.DragOver(e.GetPosition(this), e.Effects);
			e.Handled = true;
		}

		void Window_PreviewDragLeave(object sender, DragEventArgs e)
		{
			// Text drags are left to the TextBox.
			if (e.Data.GetDataPresent(DataFormats.Text)) { return; }
			DropTargetHelper.DragLeave(e.Data);
			e.Handled = true;
		}

		void Window_PreviewDrop(object sender, DragEventArgs e)
		{
			// Files go through AddImage and "FileContents" goes to AddUrl; text returns unhandled,
			// and other data reaches DropTargetHelper with the effect it already has.
			var files = e.Data.GetData(DataFormats.FileDrop) as string[]; // ローカルのファイルかどうか
			if (files != null && files.Length > 0) {
				e.Effects = e.AllowedEffects & DragDropEffects.Copy;
				Array.ForEach(files, x => AddImage(x));
			} else if (e.Data.GetDataPresent("FileContents")) { // URLドロップだった場合
				e.Effects = e.AllowedEffects & DragDropEffects.Link;
				AddUrl(e.Data);
			} else if (e.Data.GetDataPresent(DataFormats.Text)) { // テキストデータだった場合
				return;
			}
			DropTargetHelper.Drop(e.Data, e.GetPosition(this), e.Effects);
			e.Handled = true;
		}

		void AddMenu_Opened(object sender, RoutedEventArgs e)
		{
			// [クリップボードから貼り付け] 項目の有効・無効を切り替える
			var cm = sender as ContextMenu;
			// Item 1 is enabled only while the clipboard holds a bitmap.
			if (Clipboard.ContainsImage()) {
				(cm.Items[1] as MenuItem).IsEnabled = true;
			} else {
				(cm.Items[1] as MenuItem).IsEnabled = false;
			}
		}

		void TweetTextBoxContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			var cm = sender as ContextMenu;
			// Item 2 is enabled for a bitmap, text, or a file list made only of images.
			if (Clipboard.ContainsImage() || Clipboard.ContainsText() || (Clipboard.ContainsFileDropList() && AreAllImages(Clipboard.GetFileDropList().Cast<string>()))) {
				(cm.Items[2] as MenuItem).IsEnabled = true;
			} else {
				(cm.Items[2] as MenuItem).IsEnabled = false;
			}
		}

		void PasteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Text takes precedence over images.
			if (Clipboard.ContainsText()) {
				TweetTextBox.Paste();
			} else {
				ImagePasteMenuItem_Click(sender, e);
			}
		}

		void OptionMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Opens the settings dialog on the NewTweet page, modal to this window.
			var settingWindow = new SettingWindow(MainWindow, SettingWindow.Category.NewTweet, CurrentAccountIndex) {
				Owner = this
			};
			settingWindow.ShowDialog();
		}
	}
}
