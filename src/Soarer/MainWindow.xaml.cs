/*
 * Main window of a desktop Twitter client: it loads settings and saved accounts, logs every
 * account in on background tasks, then fills two views, the home timeline and the activity list,
 * for the current account. Fresh data comes from REST calls (GetHomeTimeline, GetActivity) and
 * from a per-account user stream. Stream callbacks are queued onto the UI thread and passed to
 * ProcessUserStream, which inserts, removes or updates Status objects in the account's lists.
 * Throughout, account.Lists.CurrentItem is indexed with 0 for the timeline list and 1 for the
 * activity list. The account menu, status bar text and the sliding view switch are rebuilt or
 * animated here, and settings, mute rules, window placement and accounts are saved when the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TweetSharp;
using Soarer.Properties;
using Soarer.Settings;
using Soarer.Twitter;
using Soarer.Themes;
using System.Text.RegularExpressions;
using TaskDialogInterop;
using System.Threading.Tasks;

namespace Soarer
{
	public partial class MainWindow : Window, IAccount
	{
		/// <summary>
		/// Backing dependency property for Accounts, registered with a null default; the Accounts
		/// wrapper below reaches it only through the dispatcher.
		/// </summary>
		public static readonly DependencyProperty AccountsProperty =
		  DependencyProperty.Register(
			"Accounts", typeof(IndexObservableCollection<Account>), typeof(MainWindow),
			new UIPropertyMetadata(null));

		// 設定情報
		private Settings.Settings _Settings;
		/// <summary>
		/// Assigning settings pushes the same object to both timeline views and to the window's
		/// data context. When the tweet window is open, it also gets the object and is asked to
		/// recount its tweet length. SettingsChanged is raised last; the getter just returns the
		/// field.
		/// </summary>
		public Settings.Settings Settings
		{
			get
			{
				return this._Settings;
			}
			set
			{
				this._Settings = value;
				this.ViewControl1.ListBox.Settings = value;
				this.ViewControl2.ListBox.Settings = value;
				this.DataContext = value;
				if (this.NewTweetWindow != null)
				{
					this.NewTweetWindow.DataContext = value;
					this.NewTweetWindow.ReplyViewControl.ListBox.Settings = value;
					this.NewTweetWindow.CountTweetLength();
				}
				if (this.SettingsChanged != null)
				{
					this.SettingsChanged(this, EventArgs.Empty);
				}
			}
		}
		// 設定情報が変更されたことを通知
		public event EventHandler SettingsChanged;
		// ミュート情報
		public MuteSettings MuteSettings;

		// アカウント
		public IndexObservableCollection<Account> Accounts
		{
			get
			{
				// Dispatcher.Invoke lets background code, such as the login task in LoadAccounts,
				// read a dependency property that belongs to the UI thread; the caller blocks
				// until the UI thread has run it.
				return (IndexObservableCollection<Account>)this.Dispatcher.Invoke(new Func<object>(() =>
				{
					return this.GetValue(MainWindow.AccountsProperty);
				}));
			}
			set
			{
				// Writes go through the same blocking Invoke as reads.
				this.Dispatcher.Invoke(new Action(() =>
				{
					this.SetValue(MainWindow.AccountsProperty, value);
				}));
			}
		}
		// アカウント画像のアイコン
		public AeroBusyHelper AeroBusy;

		// ウィンドウが閉じられたか
		public bool IsClosed;

		public AccountWindow AccountWindow;

		/// <summary>
		/// The single open tweet window, or null; OpenTweetWindow creates it and its Closed handler
		/// sets this back to null.
		/// </summary>
		public NewTweetWindow NewTweetWindow;

		/// <summary>
		/// The view currently slid into sight, ViewControl1 (timeline) or ViewControl2 (activity);
		/// ProcessUserStream uses it to decide whether new activity counts as unread.
		/// </summary>
		private TimelineControl CurrentControl;

		/// <summary>
		/// Set by LoadAccountSettings only when saved accounts exist, so that Window_Loaded starts
		/// the login.
		/// </summary>
		private bool CanLoadAccounts;

		/// <summary>
		/// True while SwitchViewControl's slide runs; view clicks are ignored until the slide's
		/// Completed handler clears it.
		/// </summary>
		private bool IsViewAnimating;

		public MainWindow()
		{
			// InitializeComponent has to run first, because the Settings setter on the next step
			// writes into ViewControl1, ViewControl2 and the data context.
			InitializeComponent();
			// 設定情報を読み込み
			this.Settings = Soarer.Settings.Utilities.LoadSettings<Settings.Settings>("Settings");
			// ビューの親をセット
			this.ViewControl1.MainWindow = this;
			this.ViewControl1.ListBox.Type = TimelineTreeView.TimelineType.Timeline;
			this.ViewControl2.MainWindow = this;
			this.ViewControl2.ListBox.Type = TimelineTreeView.TimelineType.Activity;
			// The timeline view starts as the visible one.
			this.CurrentControl = this.ViewControl1;

			// AeroBusy must exist before LoadAccountSettings, which switches it on when accounts
			// are found.
			this.AeroBusy = new AeroBusyHelper(this.AccountImage);

			this.LoadAccountSettings();

			// At this point NewTweetWindow is still null, so the call returns at its first check.
			this.AlwaysOnTopMenuItem_Checked(this, null);
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			// OnSourceInitialized runs once the native handle exists, which SetWindowPlacement
			// needs; the placement comes from Window_Closing of the previous run.
			WINDOWPLACEMENT placement = this.Settings.View.Timeline.WindowPlacement;
			IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			// Win32 requires length to hold the structure size; flags are cleared so no stored
			// flag is applied.
			placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
			placement.flags = 0;
			// A window saved while minimized reopens in normal state; every other show state is
			// used as stored.
			placement.showCmd = (placement.showCmd == SW.SHOWMINIMIZED ? SW.SHOWNORMAL : placement.showCmd);
			// Before the first close nothing was stored (showCmd 0), and WPF's own size stays.
			if (placement.showCmd != SW.HIDE)
			{
				NativeMethods.SetWindowPlacement(handle, ref placement);
			}
		}

		// メインウィンドウ表示時
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// CanLoadAccounts was set during construction only when saved accounts were found.
			if (this.CanLoadAccounts)
			{
				this.LoadAccounts();
			}
			// Mute rules are loaded here; IsMuteStatus reads them for every timeline and stream
			// status.
			this.MuteSettings = Soarer.Settings.Utilities.LoadSettings<MuteSettings>("MuteSettings");
			// テーマを反映
			if (this.Settings.View.Theme == ThemeType.Dark)
			{
				DesignTheme.Dictionary = DesignTheme.GetDictionary("Design_Dark.xaml");
			}
			// 前回終了時に送れなかったエラー情報
			var lastException = Soarer.Settings.Utilities.LoadSettings<ReportException>(Properties.Resources.LastExceptionFileName);
			// An error stored at an earlier exit is reported once now, but only if its text is
			// non-empty.
			if (lastException != null && !string.IsNullOrEmpty(lastException.Exception))
			{
				ReportException.ReportError(lastException);
			}
			// 時間表示を更新
			var timer = new DispatcherTimer(DispatcherPriority.DataBind);
			timer.Interval = TimeSpan.FromSeconds(1);
			timer.Tick += new EventHandler(this.RefreshTime);
			timer.Start();
			if (Settings.General.AutoUpdate)
			{
				Updater.CheckForUpdate(this);
			}
		}

		// 時間表示を更新
		[DebuggerStepThrough]
		private void RefreshTime(object sender, EventArgs e)
		{
			// Nothing to refresh while there is no account or no current one.
			if (Accounts == null || Accounts.Count == 0 || Accounts.CurrentItem == null)
			{
				return;
			}
			// Even seconds move every creation time one millisecond forward and odd seconds one
			// back. For example, a tick at second 10 adds 1 ms and a tick at second 11 takes it
			// away, so each status gets a new CreatedDate value every tick while the shown time
			// barely changes.
			var offset = DateTime.Now.Second % 2 == 0 ? 1 : -1;
			// Both the timeline list [0] and the activity list [1] of the current account are
			// updated.
			foreach (Status status in Accounts.CurrentItem.Lists.CurrentItem[0])
			{
				status.Body.CreatedDate = status.Body.CreatedDate.AddMilliseconds(offset);
			}
			foreach (Status status in Accounts.CurrentItem.Lists.CurrentItem[1])
			{
				status.Body.CreatedDate = status.Body.CreatedDate.AddMilliseconds(offset);
			}
		}

		/// <summary>
		/// Re-entrancy guard for RefreshAccountMenu; a call made while a rebuild is running returns
		/// without doing anything.
		/// </summary>
		private bool IsRefreshMenuInProgress;

		// アカウントメニュー更新
		public void RefreshAccountMenu(Window window = null, int? current = null)
		{
			if (IsRefreshMenuInProgress)
			{
				return;
			}
			IsRefreshMenuInProgress = true;
			// The window parameter lets another IAccount window build the menu from its own
			// resources; clicks then call that window's SwitchAccount.
			if (window == null)
			{
				window = this;
			}
			var menu = window.FindResource("AccountMenu") as ContextMenu;
			var subMenu = window.FindResource("AccountManagementMenuItem") as MenuItem;
			// The menu is rebuilt from scratch on every call: one item per account, then a
			// separator, then the shared account-management item from the resources.
			menu.Items.Clear();
			if (this.Accounts.Count > 0)
			{
				// current picks which account is drawn in bold, otherwise the collection's current
				// item is used; for example, current = 2 bolds the third account even while
				// another is selected.
				Account account = current.HasValue ? this.Accounts[(int)current] : this.Accounts.CurrentItem;
				var index = 0;
				foreach (Account a in this.Accounts)
				{
					var nameRun = new Run(new NameConverter().Convert(a, typeof(string), null, null) as string);
					var screenNameRun = new Run(new ScreenNameConverter().Convert(a, typeof(string), null, null) as string);
					screenNameRun.Foreground = Brushes.DimGray;
					if (account == a)
					{
						nameRun.FontWeight = FontWeights.Bold;
						screenNameRun.FontWeight = FontWeights.Bold;
					}
					var textBlock = new TextBlock(nameRun);
					textBlock.Margin = new Thickness(4.0, 0.0, 0.0, 0.0);
					// Protected accounts get a lock icon after their name.
					if (a.User != null && a.User.IsProtected == true)
					{
						textBlock.Inlines.Add(new Image()
						{
							Source = ResourceHelper.GetResource("Timeline/lock.png"),
							Width = 11.0, Height = 12.0,
							Margin = new Thickness(6.0, 0.0, 0.0, -1.0)
						});
					}
					textBlock.Inlines.Add(new LineBreak());
					textBlock.Inlines.Add(screenNameRun);
					var source = new AccountImageConverter().Convert(a, typeof(BitmapImage), null, null) as BitmapImage;
					var item = new MenuItem()
					{
						Icon = new Border()
						{
							Width = 32, Height = 32,
							CornerRadius = new CornerRadius(3),
							Margin = new Thickness(3.0, 2.0, 0.0, 3.0),
							Background = new ImageBrush() { ImageSource = source },
						},
						Header = textBlock
					};
					// The counter is copied per account so each Click handler switches to its own
					// index; capturing index itself would give every handler the final count.
					var i = index;
					item.Click += delegate(object _sender, RoutedEventArgs _e)
					{
						(window as IAccount).SwitchAccount(i);
					};
					menu.Items.Add(item);
					index++;
				}
				// The separator only appears when there are account items above the management
				// item.
				menu.Items.Add(new Separator() { Margin = new Thickness(17.0, 0.0, 0.0, 0.0) });
			}
			menu.Items.Add(subMenu);
			this.IsRefreshMenuInProgress = false;
		}

		// メインウィンドウ閉じる時
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The native placement, which also records the restored bounds of a minimized or
			// maximized window, is stored for OnSourceInitialized at the next start.
			WINDOWPLACEMENT placement;
			IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
			NativeMethods.GetWindowPlacement(handle, out placement);
			this.Settings.View.Timeline.WindowPlacement = placement;
			Soarer.Settings.Utilities.SaveSettings(this.Settings);
			Soarer.Settings.Utilities.SaveSettings(this.MuteSettings);
			// Accounts are converted back to their saved form and written encrypted when
			// EncryptAccountSettings is on.
			Soarer.Settings.Utilities.SaveSettings(AccountSettings.SaveAccountSettings(this.Accounts), this.Settings.General.EncryptAccountSettings);
			// IsClosed lets other code see that this window has gone.
			this.IsClosed = true;
		}

		// ツールボタン
		private void ToolButton_Click(object sender, RoutedEventArgs e)
		{
			// IsActive keeps the button drawn active until ToolMenu_Closed resets it.
			this.ToolButton.IsActive = true;
			var button = sender as Button;
			var menu = this.FindResource("ToolMenu") as ContextMenu;
			menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
			menu.PlacementTarget = button;
			// Relative placement with this offset opens the menu one pixel below the button's
			// bottom edge.
			menu.VerticalOffset = button.ActualHeight + 1;
			menu.IsOpen = true;
		}
		// アカウントボタン
		private void AccountButton_Click(object sender, RoutedEventArgs e)
		{
			// With no accounts the menu would only hold the management item, so its Click event is
			// raised directly instead, running whatever Click handler that item carries.
			if (this.Accounts.Count == 0)
			{
				var subMenu = this.FindResource("AccountManagementMenuItem") as MenuItem;
				subMenu.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
				return;
			}
			this.AccountButton.IsActive = true;
			var button = sender as Button;
			var menu = this.FindResource("AccountMenu") as ContextMenu;
			menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
			menu.PlacementTarget = button;
			menu.VerticalOffset = button.ActualHeight + 1;
			menu.IsOpen = true;
		}
		// アカウントメニュー閉じた時
		private void AccountMenu_Closed(object sender, RoutedEventArgs e)
		{
			this.AccountButton.IsActive = false;
		}
		// ツールメニュー閉じた時
		private void ToolMenu_Closed(object sender, RoutedEventArgs e)
		{
			this.ToolButton.IsActive = false;
		}
		// アカウントの管理メニューがクリックされた時
		private void AccountManagementMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Opens the settings dialog on the account page, passing the current account index.
			var window = new SettingWindow(this, SettingWindow.Category.Account, this.Accounts.Index);
			window.Owner = this;
			window.ShowDialog();
		}
		// オプションメニューがクリックされた時
		private void OptionMenuItem_Click(object sender, RoutedEventArgs e)
		{
			var window = new SettingWindow(this, SettingWindow.Category.Application);
			window.Owner = this;
			window.ShowDialog();
		}

		// アカウントがあるか（無ければ追加させる）
		private bool RequireAccount()
		{
			// Returns true at once when an account exists; otherwise the account settings dialog
			// is shown again and again until one is added or the user chooses to exit.
			if (this.Accounts.Count > 0)
			{
				return true;
			}
			while (true)
			{
				var w = new SettingWindow(this, SettingWindow.Category.Account);
				// This can run during construction, before the main window is shown, so the dialog
				// gets its own taskbar entry.
				w.ShowInTaskbar = true;
				w.ShowDialog();
				if (this.Accounts.Count > 0)
				{
					break;
				}
				var result = TaskDialog.Show(new TaskDialogOptions
				{
					Owner = this,
					Title = this.Title,
					MainInstruction = "アカウントが追加されていません",
					Content = "Soarer for Windows を終了しますか?",
					CustomButtons = new[] { "アカウントを追加(&A)", "終了(&X)" },
					MainIcon = VistaTaskDialogIcon.Information
				});
				// CustomButtonResult is the zero-based index of the pressed custom button, so 1 is
				// the exit button; any other result repeats the loop.
				if (result.CustomButtonResult == 1)
				{
					Application.Current.Shutdown();
					return false;
				}
			}
			return true;
		}

		// アカウント切り替え
		public void SwitchAccount(int index, bool forceStream = false)
		{
			// The unread count is cleared on the old account's list before the index moves, and
			// again on the new account's list afterwards.
			this.Accounts.CurrentItem.Lists.CurrentItem.NotifyCount = 0;
			// Compared before Index changes, so re-selecting the current account reloads its lists
			// but does not open another stream unless forceStream is set.
			var isEqual = this.Accounts.Index == index;
			this.Accounts.Index = index;
			this.AccountImage.Source = this.Accounts.CurrentItem.Image;
			this.Accounts.CurrentItem.Lists.CurrentItem.NotifyCount = 0;
			this.SetActivityText();
			// An account whose login failed or has not finished is selected but not loaded.
			if (this.Accounts.CurrentItem.Status == LogInStatus.Succeeded)
			{
				this.GetHomeTimeline();
				this.GetActivity();
				// ストリーミング接続取得
				if (!isEqual || forceStream)
				{
					this.Accounts.CurrentItem.StreamTimeline();
				}
			}
		}

		// 更新ボタンがクリックされた時
		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			if (!this.RequireAccount())
			{
				return;
			}
			var button = sender as Button;
			// The button stays disabled until the pointer leaves it (RefreshButton_MouseLeave), so
			// repeated clicks without moving the mouse start no further requests.
			button.IsEnabled = false;
			this.GetHomeTimeline();
			this.GetActivity();
		}

		// 更新ボタンのカーソルが外に出た時
		private void RefreshButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			var button = sender as Button;
			button.IsEnabled = true;
		}

		// 新規ツイートボタンがクリックされた時
		private void NewTweetButton_Click(object sender, RoutedEventArgs e)
		{
			this.OpenTweetWindow();
		}

		// ツイートウィンドウを開く
		public void OpenTweetWindow(string text = null)
		{
			if (!this.RequireAccount())
			{
				return;
			}
			// Only one tweet window exists at a time; a later call reuses it and, when text is
			// given, sets that text with PositionType.End.
			if (this.NewTweetWindow == null)
			{
				if (text != null)
				{
					this.NewTweetWindow = new NewTweetWindow(this, text, PositionType.End);
				}
				else
				{
					this.NewTweetWindow = new NewTweetWindow(this);
				}
				// Clearing the field on close lets the next call create a fresh window.
				this.NewTweetWindow.Closed += delegate(object _sender, EventArgs _e)
				{
					this.NewTweetWindow = null;
				};
				this.NewTweetWindow.Show();
			}
			else if (text != null)
			{
				this.NewTweetWindow.SetTweetText(text, PositionType.End);
			}
			if (this.NewTweetWindow.WindowState == WindowState.Minimized)
			{
                this.NewTweetWindow.WindowState = WindowState.Normal;
			}
			this.NewTweetWindow.Focus();
			this.NewTweetWindow.TweetTextBox.Focus();
		}

		// アカウント設定を読み込む
		public void LoadAccountSettings()
		{
			var settings = Soarer.Settings.Utilities.LoadSettings<AccountSettings>("AccountSettings");
			// アカウント情報
			this.Accounts = new IndexObservableCollection<Account>(AccountSettings.LoadAccountSettings(settings.Accounts));
			// Both handlers rebuild the account menu through Dispatcher.Invoke, so the menu is
			// only touched on the UI thread whichever thread raises the event.
			this.Accounts.CollectionChanged += delegate(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
			{
				this.Dispatcher.Invoke(new Action(() =>
				{
					this.RefreshAccountMenu();
				}));
			};
			this.Accounts.IndexChanged += delegate(object sender, EventArgs e)
			{
				this.Dispatcher.Invoke(new Action(() =>
				{
					this.RefreshAccountMenu();
				}));
			};
			this.RefreshAccountMenu();
			// With saved accounts the busy animation starts and login waits for Window_Loaded;
			// with none the user is asked to add one right away.
			if (this.Accounts.Count > 0)
			{
				this.AeroBusy.IsAeroBusy = true;
				this.CanLoadAccounts = true;
			}
            else
            {
                RequireAccount();
            }
		}

		// アカウントを読み込む
		// アカウントを追加した時に実行
		// メインウィンドウ表示時に実行
		public void LoadAccounts()
		{
			this.SetStatusTextBlockText("ログイン中...");
			// The login loop works on a snapshot, so accounts added to Accounts while it runs are
			// not logged in here; the merge at the end keeps them.
			var accountList = new List<Account>(this.Accounts);
			// Filled from service callbacks that may run concurrently, hence the lock around each
			// Add.
			var failedList = new List<TwitterErrorWithScreenName>();
			Task.Factory.StartNew(() =>
			{
				for (int i = 0; i < accountList.Count; i++)
				{
					// Each account carries two clients, Soarer and Official, each authenticated
					// with its own saved token pair.
					accountList[i].Soarer.Client.AuthenticateWith(accountList[i].Soarer.AccessToken.Token, accountList[i].Soarer.AccessToken.TokenSecret);
					accountList[i].Official.Client.AuthenticateWith(accountList[i].Official.AccessToken.Token, accountList[i].Official.AccessToken.TokenSecret);
					var index = i;
					var id = accountList[index].User.Id;
					var screenName = accountList[index].User.ScreenName;
					// The profile request is asynchronous; its callback sets the account's final
					// Status, which the wait loop below watches.
					accountList[index].Soarer.Client.GetUserProfileFor(new GetUserProfileForOptions
					{
						UserId = id,
					}, (user, response) =>
					{
						// A failed account keeps a minimal user holding the saved id and screen
						// name, so it can still be listed and named in the error message. The
						// error is listed before Status turns Failed, which ends the wait below.
						if (user == null)
						{
							accountList[index].User = new TwitterUser { Id = id, ScreenName = screenName };
							lock (failedList)
							{
								failedList.Add(new TwitterErrorWithScreenName
								{
									Error = response.Error,
									ScreenName = screenName
								});
							}
							accountList[index].Status = LogInStatus.Failed;
							return;
						}
						// Blocked ids and no-retweet ids are fetched on another task. ContinueWith
						// runs when that task ends, even if it threw, and only then marks the
						// account Succeeded and stores the fresh user.
						Task.Factory.StartNew(() =>
						{
							// ブロックしている全てのユーザーのリストを取得が必要
							var blockedIds = accountList[index].Official.Client.ListBlockedUserIds(new ListBlockedUserIdsOptions
							{
								Cursor = -1,
							});
							// Each pass adds the ids of the current page and asks for the page at
							// NextCursor; the loop ends when a response is null or has no
							// NextCursor.
							while (blockedIds != null && blockedIds.NextCursor != null)
							{
								if (blockedIds != null)
								{
									accountList[index].BlockingUsers.AddRange(blockedIds);
								}
								blockedIds = accountList[index].Official.Client.ListBlockedUserIds(new ListBlockedUserIdsOptions
								{
									Cursor = blockedIds.NextCursor,
								});
							}
							// These are users whose retweets this account has turned off;
							// ProcessUserStream drops their retweets from the stream.
							accountList[index].NoRetweetUsers = new List<long>(accountList[index].Official.ListNoRetweets().ContentEntity);
						}).ContinueWith((task) =>
						{
							accountList[index].Status = LogInStatus.Succeeded;
							accountList[index].User = user;
						});
					});
				}
				// Busy-waits, without sleeping, until every account in Accounts has left
				// Processing or Accounts is null; only then does the merge run.
				while (true)
				{
					if (this.Accounts == null)
					{
						break;
					}
					if (this.Accounts.All(x => x != null && x.Status != LogInStatus.Processing))
					{
						break;
					}
				}
			}).ContinueWith((task) =>
			{
				// The merge runs on the UI thread because it rebuilds the bound collection and
				// touches window controls.
				this.Dispatcher.Invoke(new Action(() =>
				{
					var list = new List<Account>(this.Accounts);
					// Walking backwards keeps removals from shifting entries not yet checked;
					// afterwards list holds only accounts whose status is None or Registering.
					for (int i = list.Count - 1; i >= 0; i--)
					{
						if (list[i].Status != LogInStatus.None && list[i].Status != LogInStatus.Registering)
						{
							list.Remove(list[i]);
						}
					}
					// The snapshot accounts are re-added in their order, followed by the kept None
					// or Registering accounts. Each snapshot account first gets its image and a
					// StreamTimeline delegate bound to itself.
					this.Accounts.Clear();
					foreach (Account account in accountList)
					{
						// Without an https profile image URL, the image comes from
						// AccountImageConverter.
						if (string.IsNullOrEmpty(account.User.ProfileImageUrlHttps))
						{
							account.Image = new AccountImageConverter().Convert(account, null, null, null) as BitmapImage;
						}
						else
						{
							account.Image = new BitmapImage(new Uri(account.User.ProfileImageUrlHttps));
						}
						var target = account;
						account.StreamTimeline = () => this.SetUserStream(target);
						this.Accounts.Add(account);
					}
					Array.ForEach(list.ToArray(), delegate(Account account)
					{
							this.Accounts.Add(account);
					});
					// Only a logged-in current account loads its lists and opens its stream;
					// otherwise the busy animation stops and its image is shown.
					if (this.Accounts.CurrentItem.Status == LogInStatus.Succeeded)
					{
						this.GetHomeTimeline();
						this.GetActivity();
						// ストリーミング接続取得
						this.Accounts.CurrentItem.StreamTimeline();
					}
                    else
                    {
						this.AeroBusy.IsAeroBusy = false;
						this.AccountImage.Stretch = Stretch.Uniform;
						this.AccountImage.Source = this.Accounts.CurrentItem.Image;
                    }
					// 一つでもログインに失敗した場合、エラー表示
					if (failedList.Count > 0)
					{
						// Messages are joined as "@name\nmessage" blocks separated by a blank
						// line; failures for a and b give "@a\nA\n\n@b\nB".
						var error = "";
						for (int i = 0; i < failedList.Count; i++)
						{
							error += "@" + failedList[i].ScreenName + "\n" + TwitterErrorResolver.GetMessage(failedList[i].Error);
							if (i < failedList.Count - 1)
							{
								error += "\n\n";
							}
						}
						// Any failure with the invalid-or-expired-token code leads to the
						// re-registration prompt, given the first such error and the whole text;
						// otherwise a plain stop message box shows the text.
						var error89 = failedList.Where(x => x.Error.Code == (int)TwitterErrorResolver.ErrorCodes.InvalidOrExpiredToken);
						if (error89.Count() > 0)
						{
							TwitterErrorResolver.RequireReregister(error89.Select(x => x.Error).First(), this.Title, "ログインに失敗しました", error, this);
						}
						else
						{
							MessageBoxHelper.Show(this, this.Title, "ログインに失敗しました", error, MessageBoxButton.OK, MessageBoxImage.Stop);
						}
					}
				}));
			});
		}

		// ミュート対象？
		public bool IsMuteStatus(Status target)
		{
			// Returns true on the first matching rule, checking clients, users, hashtags and
			// keywords in that order. Any exception, such as a null field or an invalid pattern,
			// makes the status count as not muted.
			try
			{
				var info = CultureInfo.CurrentCulture.CompareInfo;
				// Hashtags and plain keywords match ignoring case, kana type and full or half
				// width, so a rule "ＡＢＣ" matches "abc".
				var options = CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
				foreach (var x in this.MuteSettings.Clients)
				{
					// Client names compare ignoring case but otherwise exactly.
					if (string.Compare(target.ClientName, x, true) == 0)
					{
						return true;
					}
				}
				foreach (var x in this.MuteSettings.Users)
				{
					// Half-width and full-width at signs are both stripped; a status matches when
					// its author, or for retweets the retweeting user, has that screen name.
					var user = x.Replace("@", "").Replace("＠", "");
					if (string.Compare(target.Body.User.ScreenName, user, true) == 0)
					{
						return true;
					}
					if (target.RetweetingUser != null && string.Compare(target.RetweetingUser.ScreenName, user, true) == 0)
					{
						return true;
					}
				}
				foreach (var x in this.MuteSettings.HashTags)
				{
					// Without hashtag entities the whole hashtag loop stops, but keyword rules are
					// still checked.
					if (target.Body.Entities == null || target.Body.Entities.HashTags == null)
					{
						break;
					}
					// One leading half-width or full-width hash sign is dropped, so "#tag" and
					// "tag" match the same hashtag.
					var hashText = x.StartsWith("#") || x.StartsWith("＃") ? x.Substring(1) : x;
					foreach (var hashTag in target.Body.Entities.HashTags)
					{
						if (info.Compare(hashTag.Text, hashText, options) == 0)
						{
							return true;
						}
					}
				}
				foreach (var x in this.MuteSettings.Keywords)
				{
					// Regex rules run against the decoded text with default options, so they are
					// case-sensitive unless the pattern says otherwise; plain rules are substring
					// searches using the options above.
					if (x.RegularExpression)
					{
						if (Regex.IsMatch(target.Body.TextDecoded, x.Value))
						{
							return true;
						}
					}
					else
					{
						if (info.IndexOf(target.Body.TextDecoded, x.Value, options) != -1)
						{
							return true;
						}
						continue;
					}
				}
			}
			catch
			{
				return false;
			}
			return false;
		}


		// タイムライン情報を取得
		public void GetHomeTimeline(long? maxId = null)
		{
			// Type is None while loading and is set back to Timeline once the response is handled,
			// whether it succeeded or failed.
			this.ViewControl1.ListBox.Type = TimelineTreeView.TimelineType.None;
			this.AeroBusy.IsAeroBusy = true;
			this.StatusTextBlock.Opacity = 1;
			SetStatusTextBlockText("読み込み中...");
			// Requests 25 statuses; a set maxId asks for statuses at or below that id, for paging.
			this.Accounts.CurrentItem.Official.Client.ListTweetsOnHomeTimeline(new ListTweetsOnHomeTimelineOptions
			{
				Count = 25,
				MaxId = maxId,
				IncludeEntities = true
			}, (timeline, response) =>
			{
				// The response callback may run off the UI thread, so list and view changes are
				// queued onto the dispatcher.
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (response.Error != null)
					{
						this.ViewControl1.ListBox.Type = TimelineTreeView.TimelineType.Timeline;
						this.AeroBusy.IsAeroBusy = false;
						this.AccountImage.Stretch = Stretch.Uniform;
						this.AccountImage.Source = this.Accounts.CurrentItem.Image;
						TwitterErrorResolver.ShowErrorMessage(response.Error, "Soarer for Windows", "タイムラインを取得できません", this);
						return;
					}
					// A fresh load (no maxId) replaces the list; paging appends to it.
					if (maxId == null)
					{
						this.Accounts.CurrentItem.Lists.CurrentItem[0].Clear();
					}
					this.ViewControl1.ListBox.ItemsSource = this.Accounts.CurrentItem.Lists.CurrentItem[0];
					foreach (TwitterStatus status in timeline)
					{
						// With maxId, the first returned status is skipped and maxId is cleared,
						// so exactly one item is dropped. That item is the one at maxId, which the
						// API includes in its results.
						if (maxId != null)
						{
							maxId = null;
							continue;
						}
						var target = this.ParseTwitterStatus(status);
						// Muted statuses are left out, except those posted by the current account
						// itself.
						if (!this.IsMuteStatus(target) || target.Body.User.ScreenName == this.Accounts.CurrentItem.User.ScreenName)
						{
							this.Accounts.CurrentItem.Lists.CurrentItem[0].Add(target);
						}
					}
					this.ViewControl1.ListBox.Type = TimelineTreeView.TimelineType.Timeline;
					//タイムライン取得まで動かす
					this.AeroBusy.IsAeroBusy = false;
					//タイムライン取得したらアイコン戻す
					this.AccountImage.Stretch = Stretch.Uniform;
					this.AccountImage.Source = this.Accounts.CurrentItem.Image;
				}));
				// This check runs on the callback thread straight away, not in the queued action;
				// while the stream is not yet up, the status bar shows the connecting text.
				if (this.Accounts.CurrentItem.IsStreaming)
				{
					this.HideStatusTextBlock();
				}
				else
				{
					this.Dispatcher.BeginInvoke(new Action(() => this.StatusTextBlock.Text = "ストリーミング接続中..."));
				}
			});
		}

		// アクティビティ取得
		public void GetActivity(long? maxId = null)
		{
			// ListActivityAboutMe runs on the thread pool; a null result leaves the activity list
			// untouched.
			Task.Factory.StartNew(() =>
			{
				return this.Accounts.CurrentItem.Official.ListActivityAboutMe();
			}).ContinueWith((task) =>
			{
				if (task.Result == null)
				{
					return;
				}
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					// maxId only decides whether the list is cleared first; the request above does
					// not use it.
					if (maxId == null)
					{
						this.Accounts.CurrentItem.Lists.CurrentItem[1].Clear();
					}
					this.ViewControl2.ListBox.ItemsSource = this.Accounts.CurrentItem.Lists.CurrentItem[1];
					foreach (TwitterActivity activity in task.Result)
					{
						var result = this.ParseTwitterActivity(activity);
						// Unsupported activities parse to null, and null entries are skipped.
						if (result != null)
						{
							foreach (var x in result)
							{
								if (x != null)
								{
									this.Accounts.CurrentItem.Lists.CurrentItem[1].Add(x);
								}
							}
						}
					}
				}));
			});
		}

		// ReceivedEventArgs.TwitterStatus -> Soarer.Twitter.Status
		public Status ParseTwitterStatus(TwitterStatus tweet)
		{
			// Mutates the given tweet: the user name is trimmed and its newlines removed before
			// wrapping.
			var html = tweet.Source;
			tweet.User.Name = tweet.User.Name.Trim().Replace("\n", "");
			// The profile image URL has "_normal" replaced by "_bigger" to load the larger avatar
			// size.
			var target = new Status()
			{
				Body = tweet,
				Event = new Soarer.Twitter.Event()
				{
					Type = EventType.None
				},
				Image = new BitmapImage(new Uri(tweet.User.ProfileImageUrlHttps.Replace("_normal", "_bigger")))
			};
			// For a retweet, the body, source and avatar come from the original tweet, and
			// RetweetingUser keeps who retweeted it.
			if (tweet.RetweetedStatus != null)
			{
				html = tweet.RetweetedStatus.Source;
				target.Body = tweet.RetweetedStatus;
				target.RetweetingUser = tweet.User;
				target.Image = new BitmapImage(new Uri(tweet.RetweetedStatus.User.ProfileImageUrlHttps.Replace("_normal", "_bigger")));
			}
			// Source is client HTML such as <a href="…">App</a>. Tags are stripped to give
			// ClientName ("App"), and the first href value, when present, becomes ClientLink; a
			// plain-text source gives a null link.
			var groups = Regex.Match(html, "href=\\\"(.+?)\\\"").Groups;
			target.ClientName = Regex.Replace(html, "<(\"[^\"]*\"|'[^']*'|[^'\">])*>", "");
			target.ClientLink = groups[1].Success ? new Uri(groups[1].Value) : null;
			return target;
		}

		// TwitterDataContracts.Actvity -> Soarer.Twitter.Status
		private Status[] ParseTwitterActivity(TwitterActivity activity)
		{
			// Returns null for a null activity or for any action other than favorite, retweet,
			// reply or mention; GetActivity skips null results.
			if (activity == null)
			{
				return null;
			}
			foreach (TwitterUser user in activity.Sources)
			{
				user.Name = user.Name.Replace("\n", "");
			}
			// Favorites read their statuses from Targets and retweets from TargetObjects; each
			// target becomes a Status tagged with the event and every user who acted.
			if (activity.Action == "favorite")
			{
				var statuses = new List<Status>();
				foreach (ITwitterModel target in activity.Targets)
				{
					var status = this.ParseTwitterStatus(target as TwitterStatus);
					status.Event = new Soarer.Twitter.Event()
					{
						Type = EventType.Favorite
					};
					status.Event.Sources = new List<TwitterUser>();
					status.Event.Sources.AddRange(activity.Sources);
					statuses.Add(status);
				}
				return statuses.ToArray();
			}
			if (activity.Action == "retweet")
			{
				var statuses = new List<Status>();
				foreach (TwitterStatus target in activity.TargetObjects)
				{
					var status = this.ParseTwitterStatus(target);
					status.Event = new Soarer.Twitter.Event()
					{
						Type = EventType.Retweet
					};
					status.Event.Sources = new List<TwitterUser>();
					status.Event.Sources.AddRange(activity.Sources);
					statuses.Add(status);
				}
				return statuses.ToArray();
			}
			// Replies and mentions yield only their first target, with the event type None that
			// ParseTwitterStatus sets.
			if (activity.Action == "reply")
			{
				return new Status[]
				{
					this.ParseTwitterStatus(activity.Targets[0] as TwitterStatus)
				};
			}
			if (activity.Action == "mention")
			{
				return new Status[] { this.ParseTwitterStatus(activity.TargetObjects[0]) };
			}
			return null;
		}

		// ReceivedEventArgs.TwitterSentEventArgs -> Soarer.Twitter.Status
		private Status ParseTwitterUserStreamEvent(TwitterUserStreamEvent action)
		{
			// Event names other than favorite, retweet and list_member_added keep EventType.None;
			// the one event source becomes the only entry in Sources.
			var target = this.ParseTwitterStatus(action.TargetObject as TwitterStatus);
			var type = EventType.None;
			switch (action.Event)
			{
				case "favorite":
					type = EventType.Favorite;
					break;
				case "retweet":
					type = EventType.Retweet;
					break;
				case "list_member_added":
					type = EventType.ListMemberAdded;
					break;
			}
			target.Event = new Soarer.Twitter.Event()
			{
				Type = type
			};
			target.Event.Sources = new List<TwitterUser>();
			target.Event.Sources.Add(action.Source);
			return target;
		}

		// UserStreamを取得
		public void SetUserStream(Account account)
		{
			// Each stream artifact is queued to ProcessUserStream on the UI thread with
			// BeginInvoke, in the order it arrived.
			account.Official.Client.StreamUser((artifact, response) =>
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					this.ProcessUserStream(account, artifact, response);
				}));
			});
		}

		/// <summary>
		/// Applies one stream artifact to the account's lists: new statuses, deletions, favorite
		/// and unfavorite events, profile updates, blocks, and the friends message that marks the
		/// stream as connected.
		/// </summary>
		private void ProcessUserStream(Account account, TwitterStreamArtifact artifact, TwitterResponse response)
		{
			// c1 and c2 are true only when that view is the visible one and is showing this
			// account's current list; they control scroll locking and whether activity counts as
			// unread.
			var c1 = ViewControl1.ListBox.ItemsSource == account.Lists.CurrentItem[0];
			if (this.CurrentControl != this.ViewControl1)
			{
				c1 = false;
			}
			var c2 = ViewControl2.ListBox.ItemsSource == account.Lists.CurrentItem[1];
			if (this.CurrentControl != this.ViewControl2)
			{
				c2 = false;
			}
			if (artifact is TwitterUserStreamStatus)
			{
				var tweet = artifact as TwitterUserStreamStatus;
				var status = this.ParseTwitterStatus(tweet.Status);
				// Muted statuses are dropped unless this account posted them.
				if (this.IsMuteStatus(status) && tweet.Status.User.ScreenName != account.User.ScreenName)
				{
					return;
				}
				// Retweets of blocked users are dropped, as are retweets made by users whose
				// retweets are turned off.
				if (tweet.Status.RetweetedStatus != null)
				{
					if (account.BlockingUsers.Contains(tweet.Status.RetweetedStatus.User.Id))
					{
						return;
					}
					if (account.NoRetweetUsers.Contains(tweet.Status.User.Id))
					{
						return;
					}
				}
				// RT時に新着ツイートが来ると複数同じものが表示されるバグ対策
				if (tweet.Status.RetweetedStatus != null)
				{
					if (account.Lists.CurrentItem[0].Any(x => x.Body.Id == status.Body.Id))
					{
						return;
					}
				}
				// While the new item is inserted at the top, the visible list must not scroll;
				// scrolling is allowed again at Loaded priority, after layout has run.
				if (c1)
				{
					this.ViewControl1.IsAllowedScrolling = false;
				}
				account.Lists.CurrentItem[0].Insert(0, status);
				if (c1)
				{
					this.Dispatcher.BeginInvoke(new Action(() => this.ViewControl1.IsAllowedScrolling = true), DispatcherPriority.Loaded);
				}
				// A retweet of this account's own tweet also becomes a retweet event in the
				// activity list, counted as unread when the activity view is not showing it.
				if (tweet.Status.RetweetedStatus != null && tweet.Status.RetweetedStatus.User.ScreenName == account.User.ScreenName)
				{
					// アクティビティにツイートを流す
					var retweetEvent = new TwitterUserStreamEvent(new TwitterUserStreamEventBase
					{
						CreatedDate = tweet.CreatedDate,
						Event = "retweet",
						Source = tweet.Status.User,
					});
					retweetEvent.TargetObject = tweet.Status.RetweetedStatus;
					var eventStatus = this.ParseTwitterUserStreamEvent(retweetEvent);
					if (!c2)
					{
						account.Lists.CurrentItem.NotifyCount++;
						this.SetActivityText();
					}
					else
					{
						this.ViewControl2.IsAllowedScrolling = false;
					}
					account.Lists.CurrentItem[1].Insert(0, eventStatus);
					if (c2)
					{
						this.Dispatcher.BeginInvoke(new Action(() => this.ViewControl2.IsAllowedScrolling = true), DispatcherPriority.Loaded);
					}
					return;
				}
				else
				{
					//自分へのリプライ
					if (tweet.Status.Entities != null && tweet.Status.Entities.Mentions.Count > 0)
					{
						// The first mention of this account puts the status into the activity list
						// and stops; no scroll locking is applied on this path.
						foreach (var mention in tweet.Status.Entities.Mentions)
						{
							if (mention.ScreenName == account.User.ScreenName)
							{
								// アクティビティにツイートを流す
								if (!c2)
								{
									account.Lists.CurrentItem.NotifyCount++;
									this.SetActivityText();
								}
								account.Lists.CurrentItem[1].Insert(0, status);
								return;
							}
						}
					}
				}
			}
			else if (artifact is TwitterUserStreamDeleteStatus)
			{
				var tweet = artifact as TwitterUserStreamDeleteStatus;
				// Deletions search the list chosen by the pair's own CurrentItem, and every status
				// with the deleted id is removed. The matches are copied first so the list is not
				// changed while it is being queried.
				var targets = new List<Status>(from p in account.Lists.CurrentItem.CurrentItem where p.Body.Id == tweet.StatusId select p);
				for (int i = 0; i < targets.Count; i++)
				{
					account.Lists.CurrentItem.CurrentItem.Remove(targets[i]);
				}
			}
			else if (artifact is TwitterUserStreamEvent)
			{
				var streamEvent = artifact as TwitterUserStreamEvent;
				var target = streamEvent.TargetObject as TwitterStatus;
				switch (streamEvent.Event)
				{
					case "favorite":
						// The account's own favorite only sets IsFavorited on matching statuses;
						// someone else favoriting this account's tweet becomes an activity event.
						if (streamEvent.Source.Id == account.User.Id)
						{
							foreach (var x in from p in account.Lists.CurrentItem.CurrentItem where p.Body.Id == target.Id select p)
							{
								x.Body.IsFavorited = true;
							}
						}
						else
						{
							if (target.User.ScreenName == account.User.ScreenName)
							{
								var eventStatus = this.ParseTwitterUserStreamEvent(streamEvent);
								// アクティビティにツイートを流す
								if (!c2)
								{
									account.Lists.CurrentItem.NotifyCount++;
									this.SetActivityText();
								}
								else
								{
									this.ViewControl2.IsAllowedScrolling = false;
								}
								account.Lists.CurrentItem[1].Insert(0, eventStatus);
								if (c2)
								{
									this.Dispatcher.BeginInvoke(new Action(() => this.ViewControl2.IsAllowedScrolling = true), DispatcherPriority.Loaded);
								}
							}
						}
						break;
					case "unfavorite":
						// Only the account's own unfavorites are applied.
						if (streamEvent.Source.Id == account.User.Id)
						{
							foreach (var x in from p in account.Lists.CurrentItem.CurrentItem where p.Body.Id == target.Id select p)
							{
								x.Body.IsFavorited = false;
							}
						}
						break;
					case "user_update":
						//プロフィールアイコン画像取得
						account.User = streamEvent.Source;
						account.Image = new BitmapImage(new Uri(account.User.ProfileImageUrlHttps));
						if (account == this.Accounts.CurrentItem)
						{
							this.AccountImage.Source = account.Image;
						}
						break;
					case "block":
						//ブロックしたユーザー（ブロックされたユーザーではない）
						var tweets = account.Lists.CurrentItem[0].Where(x => x.Body.User.Id == streamEvent.Target.Id).ToList();
						for (int i = tweets.Count() - 1; i >= 0; i--)
						{
							account.Lists.CurrentItem[0].Remove(tweets[i]);
						}
						break;
				}
			}
			else if (artifact is TwitterUserStreamFriends)
			{
				// The friends message marks the stream as connected and hides the status bar text.
				account.IsStreaming = true;
				this.HideStatusTextBlock();
			}
		}

		// アクティビティの更新数を書き換える
		private void SetActivityText()
		{
			// For example, a NotifyCount of 3 shows "アクティビティ (3)", while zero shows the plain
			// label.
			if (this.Accounts.CurrentItem.Lists.CurrentItem.NotifyCount > 0)
			{
				this.ViewName2.Text = string.Format("アクティビティ ({0})", this.Accounts.CurrentItem.Lists.CurrentItem.NotifyCount);
			}
			else
			{
				this.ViewName2.Text = "アクティビティ";
			}
		}

		// ステータスバーテキスト変更
		private void SetStatusTextBlockText(string text)
		{
			// Fades the text out over 400 ms, swaps it in the Completed handler, then fades it
			// back in with ShowStatusTextBlock; queuing with BeginInvoke lets any thread call
			// this.
			this.Dispatcher.BeginInvoke(new Action(delegate
			{
				var duration = new Duration(TimeSpan.FromMilliseconds(400.0));
				var animationFrom = new DoubleAnimation(1.0, 0.0, duration);
				animationFrom.EasingFunction = new QuarticEase();
				animationFrom.Completed += delegate(object sender, EventArgs e)
				{
					StatusTextBlock.Text = text;
					StatusTextBlock.BeginAnimation(Grid.OpacityProperty, this.ShowStatusTextBlock());
				};
				StatusTextBlock.BeginAnimation(Grid.OpacityProperty, animationFrom);
			}));
		}

		// ステータスバーテキスト表示
		private AnimationTimeline ShowStatusTextBlock()
		{
			var duration = new Duration(TimeSpan.FromMilliseconds(400.0));
			var animation = new DoubleAnimation(0.0, 1.0, duration);
			animation.EasingFunction = new QuarticEase();
			// Height reads the animated value, which HideStatusTextBlock leaves at 0 because an
			// animation holds its end value; the height is then grown back to its base,
			// non-animated value.
			if (StatusTextBlock.Height == 0.0)
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					var animation2 = new DoubleAnimation(0.0, (double)StatusTextBlock.GetAnimationBaseValue(HeightProperty), duration);
					this.StatusTextBlock.BeginAnimation(HeightProperty, animation2);
				}));
			}
			return animation;
		}

		// ステータスバーテキスト隠す
		public void HideStatusTextBlock()
		{
			this.Dispatcher.BeginInvoke(new Action(delegate
			{
				var duration = new Duration(TimeSpan.FromMilliseconds(400.0));
				// Opacity and height both go to zero from their current values; the text is
				// cleared only after the fade, so it stays readable while fading.
				var animationTo2 = new DoubleAnimation(Math.Min(StatusTextBlock.ActualHeight, StatusTextBlock.Height), 0.0, duration);
				var animationTo1 = new DoubleAnimation(StatusTextBlock.Opacity, 0.0, duration);
				animationTo1.EasingFunction = new QuarticEase();
				animationTo1.Completed += delegate(object sender, EventArgs e)
				{
					StatusTextBlock.Text = "";
				};
				StatusTextBlock.BeginAnimation(Grid.OpacityProperty, animationTo1);
				// SnapshotAndReplace takes the height's current animated value, for instance
				// mid-way through a grow from ShowStatusTextBlock, and replaces that animation
				// with this one.
				StatusTextBlock.BeginAnimation(HeightProperty, animationTo2, HandoffBehavior.SnapshotAndReplace);
			}));
		}



		// 表示項目クリック時（ホーム）
		private void ViewHyperlink1_Click(object sender, RoutedEventArgs e)
		{
			// Clicks during a slide are ignored.
			if (this.IsViewAnimating)
			{
				return;
			}
			// Clicking the view already shown starts an animated scroll on it instead of
			// switching.
			if (this.CurrentControl == this.ViewControl1)
			{
				this.ViewControl1.BeginAnimatedScroll(null, 0.0, 400.0);
				return;
			}
			// Any index other than 1 slides back to the timeline.
			this.SwitchViewControl(2);
			this.ViewHyperlink1.SetResourceReference(TextElement.ForegroundProperty, "ViewBarSelectedForeground");
			this.ViewHyperlink2.SetResourceReference(TextElement.ForegroundProperty, "ViewBarForeground");
		}
		// 表示項目クリック時（アクティビティ）
		private void ViewHyperlink2_Click(object sender, RoutedEventArgs e)
		{
			if (this.IsViewAnimating)
			{
				return;
			}
			if (this.CurrentControl == this.ViewControl2)
			{
				this.ViewControl2.BeginAnimatedScroll(null, 0.0, 400.0);
				return;
			}
			// Opening the activity view marks its events as read.
			this.Accounts.CurrentItem.Lists.CurrentItem.NotifyCount = 0;
			SetActivityText();
			this.SwitchViewControl(1);
			this.ViewHyperlink1.SetResourceReference(TextElement.ForegroundProperty, "ViewBarForeground");
			this.ViewHyperlink2.SetResourceReference(TextElement.ForegroundProperty, "ViewBarSelectedForeground");
		}

		private void SwitchViewControl(int index)
		{
			var animation = new ThicknessAnimation();
			animation.Duration = new Duration(TimeSpan.FromMilliseconds(600.0));
			animation.EasingFunction = new QuarticEase();
			if (index == 1)
			{
				// Index 1 slides ViewGrid left by the current control's width plus 10; with a
				// 300-wide view, the left margin goes to -310, bringing the activity view into
				// sight.
				animation.To = new Thickness(-this.CurrentControl.ActualWidth - 10, 0.0, 0.0, 0.0);
				animation.Completed += delegate(object _sender, EventArgs _e)
				{
					// After the slide, the grid is anchored to the right with a zero margin.
					this.ViewGrid.HorizontalAlignment = HorizontalAlignment.Right;
					this.ViewGrid.Margin = new Thickness(0.0);
					this.IsViewAnimating = false;
				};
				this.CurrentControl = this.ViewControl2;
			}
			else
			{
				// Going back, the grid is anchored left first and its margin is then animated to
				// zero.
				this.ViewGrid.HorizontalAlignment = HorizontalAlignment.Left;
				animation.To = new Thickness(0.0);
				animation.Completed += delegate(object _sender, EventArgs _e)
				{
					this.IsViewAnimating = false;
				};
				this.CurrentControl = this.ViewControl1;
			}
			// Set before the animation is queued, so clicks arriving in between are already
			// blocked.
			this.IsViewAnimating = true;
			// The animation starts on a later dispatcher pass, after the alignment change above.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				this.ViewGrid.BeginAnimation(MarginProperty, animation);
			}));
		}

		// About切り替え
		private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
		{
			var about = new About();
			about.Owner = this;
			about.ShowDialog();
		}

		// キーダウン時
		private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// While an IME is handling input, the real key is in ImeProcessedKey; otherwise e.Key
			// is used.
			var key = e.ImeProcessedKey == System.Windows.Input.Key.None ? e.Key : e.ImeProcessedKey;
			if (key == System.Windows.Input.Key.N)
			{
				// N opens the tweet window, A shows activity and T the timeline; marking the key
				// handled in the preview stage stops it from reaching the focused control.
				e.Handled = true;
				this.OpenTweetWindow();
			}
			else if (key == System.Windows.Input.Key.A)
			{
				e.Handled = true;
				this.ViewHyperlink2_Click(sender, e);
			}
			else if (key == System.Windows.Input.Key.T)
			{
				e.Handled = true;
				this.ViewHyperlink1_Click(sender, e);
			}
		}

		//最前面表示のオンオフ
		private void AlwaysOnTopMenuItem_Checked(object sender, RoutedEventArgs e)
		{
			// Without an open tweet window there is nothing to change.
			if (this.NewTweetWindow == null)
			{
				return;
			}
			// Owning the tweet window keeps it above the main window; while the main window is
			// always on top, the tweet window's own setting is forced on as well.
			if (this.Settings.View.Timeline.AlwaysOnTop)
			{
				this.Settings.View.NewTweet.AlwaysOnTop = true;
				this.NewTweetWindow.Owner = this;
			}
			else
			{
				this.NewTweetWindow.Owner = null;
			}
		}
	}
}
