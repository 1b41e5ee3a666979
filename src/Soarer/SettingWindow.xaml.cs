/*
 * Runs the settings dialog opened from the main window. The constructor clones the main window's
 * Settings into a working copy. Accounts and MuteSettings are taken from the main window without
 * cloning, so the dialog edits those objects in place. Window_Loaded fills the font lists, reads
 * the startup registry entry and wires the account and theme handlers. Apply writes the working
 * copy, theme, startup entry and NowPlaying text back, saves, and prunes muted statuses from the
 * current list; OK runs Apply before closing. The account buttons keep Accounts.Index pointed at
 * the active account as accounts are added, removed and moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Soarer.Settings;
using Soarer.Themes;
using Soarer.Twitter;
using Microsoft.Win32;

namespace Soarer
{
	public partial class SettingWindow : Window, IMainWindow
	{
		#region Properties

		/// <summary>
		/// Holds the dialog's working copy of the settings for XAML bindings; it is handed back to
		/// the main window only by Apply.
		/// </summary>
		public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(Soarer.Settings.Settings), typeof(SettingWindow), new UIPropertyMetadata(null));
		public Soarer.Settings.Settings Settings
		{
			get { return (Soarer.Settings.Settings)GetValue(SettingsProperty); }
			set { SetValue(SettingsProperty, value); }
		}

		/// <summary>
		/// The registered default is one empty collection created once and shared by every
		/// instance, but the constructor always replaces it with the main window's collection.
		/// </summary>
		public static readonly DependencyProperty AccountsProperty = DependencyProperty.Register("Accounts", typeof(IndexObservableCollection<Account>), typeof(SettingWindow), new UIPropertyMetadata(new IndexObservableCollection<Account>()));
		public IndexObservableCollection<Account> Accounts
		{
			get { return (IndexObservableCollection<Account>)GetValue(AccountsProperty); }
			set { SetValue(AccountsProperty, value); }
		}

		public static readonly DependencyProperty MuteSettingsProperty = DependencyProperty.Register("MuteSettings", typeof(MuteSettings), typeof(SettingWindow), new UIPropertyMetadata(null));
		public MuteSettings MuteSettings
		{
			get { return (MuteSettings)GetValue(MuteSettingsProperty); }
			set { SetValue(MuteSettingsProperty, value); }
		}

		#endregion

		#region Category

		/// <summary>
		/// Each value is used as an index into CategoryListBox, so it must match the item's
		/// position there; None and Application both select the first item.
		/// </summary>
		public enum Category
		{
			None = 0,
			Application = 0,
			Account = 1,
			Theme = 3,
			Timeline = 4,
			NewTweet = 5,
			Format = 6,
			NowPlaying = 8,
			Template = 9,
			Mute = 11,
		}

		#endregion

		#region Constructor

		private Int32 AccountCount;

		public SettingWindow(MainWindow MainWindow, Category category, Int32? accountIndex = null)
		{
			this.MainWindow = MainWindow;
			// Cloning means edits made in the dialog stay off the main window's Settings until
			// Apply copies them back, and Cancel simply discards them.
			this.Settings = MainWindow.Settings.Clone() as Soarer.Settings.Settings;
			this.Accounts = MainWindow.Accounts;
			this.MuteSettings = MainWindow.MuteSettings;

			InitializeComponent();

			this.AccountCount = this.Accounts.Count;
			// The enum value selects a list position directly, e.g. Category.Mute (11) selects
			// item 11.
			this.CategoryListBox.SelectedIndex = (Int32)category;

			if (this.Accounts.Count > 0)
			{
				// An index past the end falls back to null and then to the first account: with 3
				// accounts and accountIndex 5, account 0 is selected. A null index compares false
				// here and also becomes 0.
				if (accountIndex >= this.Accounts.Count)
				{
					accountIndex = null;
				}
				this.AccountControl.ListBox.SelectedIndex = accountIndex ?? 0;
			}
		}

		#endregion

		#region Event

		/// <summary>
		/// The owning main window; its Settings, Accounts, views and account methods are what the
		/// dialog reads and changes.
		/// </summary>
		public MainWindow MainWindow { get; set; }

		#region Window

		/// <summary>
		/// ApplicationHelper.RemoveIcon is called here because the native window handle exists from
		/// this point on.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			ApplicationHelper.RemoveIcon(this);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			#region Timeline

			this.TimelineFontFamilyComboBox.ItemsSource = GetSystemFonts();
			// Only sizes in this fixed list can be preselected; a stored size outside it leaves
			// the combo box without a selection.
			this.TimelineFontSizeComboBox.ItemsSource = new Double[] { 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 32, 36, 40, 48, 56, 64, 72 };
			// FindComboBoxItem gives -1 when the stored font is not in the list, which leaves the
			// combo box unselected.
			this.TimelineFontFamilyComboBox.SelectedIndex = this.FindComboBoxItem(this.TimelineFontFamilyComboBox, this.Settings.View.Timeline.Font.Name);
			this.TimelineFontSizeComboBox.SelectedIndex = this.FindComboBoxItem(this.TimelineFontSizeComboBox, this.Settings.View.Timeline.Font.Size);

			#endregion

			#region NewTweet

			this.NewTweetFontFamilyComboBox.ItemsSource = GetSystemFonts();
			this.NewTweetFontSizeComboBox.ItemsSource = new Double[] { 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 32, 36, 40, 48, 56, 64, 72 };
			this.NewTweetFontFamilyComboBox.SelectedIndex = this.FindComboBoxItem(this.NewTweetFontFamilyComboBox, this.Settings.View.NewTweet.Font.Name);
			this.NewTweetFontSizeComboBox.SelectedIndex = this.FindComboBoxItem(this.NewTweetFontSizeComboBox, this.Settings.View.NewTweet.Font.Size);

			#endregion

			#region Application

			// OpenSubKey returns null when the Run key does not exist; the resulting exception is
			// caught below and the checkbox is disabled instead.
			using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", false))
			{
				try { this.StartUpCheckBox.IsChecked = key.GetValue("Soarer") != null; }
				catch { this.StartUpCheckBox.IsEnabled = false; }
			}

			#endregion

			#region Account

			// Sorting is turned off while any account is still logging in, and
			// Accounts_CollectionChanged reapplies the same rule later.
			if (this.AccountControl.ListBox.Items.Cast<Account>().Any(x => x.Status == LogInStatus.Processing))
			{
				this.AccountControl.CanSort = false;
			}
			else
			{
				this.AccountControl.CanSort = true;
			}

			Accounts.CollectionChanged += Accounts_CollectionChanged;
			// The main window's collection outlives this dialog, so the handler leaves it on close.
			this.Closed += (_sender, _e) => Accounts.CollectionChanged -= Accounts_CollectionChanged;
			AccountControl.ListBox.SelectionChanged += AccountControlListBox_SelectionChanged;
			// Index 0 is already in view, so scrolling is only needed for a later preselected
			// account.
			if (this.AccountControl.ListBox.SelectedIndex > 0)
			{
				this.AccountControl.ListBox.ScrollIntoView(this.AccountControl.ListBox.SelectedItem);
			}

			#endregion

			#region Theme

			// Picking a theme only previews it in this window; ApplyButton_Click makes it global.
			LightThemeRadioButton.Checked += (_sender, _e) => SetTheme(ThemeSettingMode.Preview);
			DarkThemeRadioButton.Checked += (_sender, _e) => SetTheme(ThemeSettingMode.Preview);

			#endregion

			#region Format

			NowPlayingTextBox.Text = this.Settings.Format.NowPlaying.Text;

			#endregion

			// With no accounts yet, the dialog starts adding one at once by simulating a click on
			// the add button.
			if (Accounts.Count == 0)
			{
				AccountAddButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			}
		}

		#endregion

		#region Theme

		public enum ThemeSettingMode
		{
			Preview,
			Apply,
		}

		/// <summary>
		/// Returns without doing anything when neither theme button is checked. Preview merges the
		/// dictionary into this window's resources only, and each preview adds another dictionary
		/// whose entries take precedence over the earlier ones. Apply hands it to DesignTheme.
		/// </summary>
		private void SetTheme(ThemeSettingMode mode)
		{
			String path;
			if (LightThemeRadioButton.IsChecked == true)
			{
				path = "Design_Light.xaml";
			}
			else if (DarkThemeRadioButton.IsChecked == true)
			{
				path = "Design_Dark.xaml";
			}
			else
			{
				return;
			}

			var dictionary = DesignTheme.GetDictionary(path);

			switch (mode)
			{
				case ThemeSettingMode.Preview:
					Resources.MergedDictionaries.Add(dictionary);
					break;

				case ThemeSettingMode.Apply:
					DesignTheme.Dictionary = dictionary;
					break;
			}
		}

		#endregion

		#region Timeline and New Tweet

		/// <summary>
		/// Matching uses Object.Equals, so type and value must both agree: a stored size of 12.0
		/// matches the Double item 12 at index 4, while 12.5 or a non-Double value gives -1.
		/// </summary>
		private Int32 FindComboBoxItem(ComboBox comboBox, Object target)
		{
			for (Int32 i = 0; i < comboBox.Items.Count; i++)
			{
				if (comboBox.Items[i].Equals(target))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Each family is named in the current UI culture when it has a name for that language, and
		/// otherwise by its Source. The four composite "Global" families are excluded, and the
		/// result is sorted. The query is lazy and runs again each time a combo box enumerates it.
		/// </summary>
		private IEnumerable<String> GetSystemFonts()
		{
			var globalFonts = new String[]
			{
				"Global Sans Serif",
				"Global Serif",
				"Global Monospace",
				"Global User Interface",
			};

			Func<FontFamily, String> getCultureFontFamily = font => font.FamilyNames.Where(x => x.Key.Equals(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.ToString()))).Select(x => x.Value).FirstOrDefault() ?? font.Source;
			return
			(
				from x in Fonts.SystemFontFamilies
				let family = getCultureFontFamily(x)
				where Array.IndexOf(globalFonts, family) < 0
				orderby family
				select family
			);
		}

		#endregion

		#region Command

		public static readonly RoutedCommand AddMuteCommand = new RoutedCommand("AddCommand", typeof(SettingWindow));
		public static readonly RoutedCommand RemoveMuteCommand = new RoutedCommand("RemoveCommand", typeof(SettingWindow));

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Apply runs first, so OK commits exactly what Apply would.
			this.ApplyButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

			// With every account removed, the main window's timelines, status text, account image
			// and any open new-tweet window are reset here, because nothing else replaces them.
			if (Accounts.Count == 0)
			{
				this.MainWindow.ViewControl1.ListBox.ItemsSource = null;
				this.MainWindow.ViewControl2.ListBox.ItemsSource = null;
				this.MainWindow.HideStatusTextBlock();
				this.MainWindow.AccountImage.Source = ResourceHelper.GetResource("login_none.png");
				if (this.MainWindow.NewTweetWindow != null)
				{
					this.MainWindow.NewTweetWindow.Close();
				}
			}

			this.Close();
		}

		private void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			// Mute

			AddKeywordMuteButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			// Raising the add buttons commits any mute text typed but not yet added; the add
			// handlers ignore blank boxes.
			AddUserMuteButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			AddClientMuteButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			AddHashTagMuteButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

			// Application

			using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
			{
				// A missing Run key or a denied write throws inside the try, and the exception is
				// discarded, so the startup setting is simply not changed.
				try
				{
					if (StartUpCheckBox.IsChecked == true)
					{
						key.SetValue("Soarer", Assembly.GetExecutingAssembly().Location);
					}
					else
					{
						key.DeleteValue("Soarer", false);
					}
				}
				catch { }
			}

			// Theme

			SetTheme(ThemeSettingMode.Apply);

			// Format

			this.Settings.Format.NowPlaying.Text = NowPlayingTextBox.Text;

			// Save

			this.MainWindow.Settings = this.Settings.Clone() as Soarer.Settings.Settings;
			// The main window gets a fresh clone, so further edits before OK or Cancel do not
			// reach the object it now holds.
			Utilities.SaveSettings(this.Settings);

			if (this.MainWindow.Accounts.Count > 0)
			{
				// Only the first entry of the current account's current list is pruned against the
				// updated mute rules.
				var list = this.MainWindow.Accounts.CurrentItem.Lists.CurrentItem[0];
				// Matches are collected into a separate list first, so items are not removed from
				// the collection while the Where query is still enumerating it.
				var Statuses = list.Where(x => MainWindow.IsMuteStatus(x)).ToList();
				for (Int32 i = Statuses.Count() - 1; i >= 0; i--)
				{
					this.MainWindow.Accounts.CurrentItem.Lists.CurrentItem[0].Remove(Statuses[i]);
				}
			}
		}

		#endregion

		#region Format

		#region Format.NowPlaying

		private void InsertMusicButton_Click(object sender, RoutedEventArgs e)
		{
			this.InsertNowPlayingTag("{MUSIC}");
		}

		private void InsertArtistButton_Click(object sender, RoutedEventArgs e)
		{
			this.InsertNowPlayingTag("{ARTIST}");
		}

		private void InsertTrackArtistButton_Click(object sender, RoutedEventArgs e)
		{
			this.InsertNowPlayingTag("{TRACK_ARTIST}");
		}

		private void InsertAlbumButton_Click(object sender, RoutedEventArgs e)
		{
			this.InsertNowPlayingTag("{ALBUM}");
		}

		private void InsertNowPlayingButton_Click(object sender, RoutedEventArgs e)
		{
			this.InsertNowPlayingTag("#nowplaying");
		}

		/// <summary>
		/// Replaces the selection, or inserts at the caret. When nothing is selected and the
		/// preceding character is not a space or newline, a space is prepended: with "abc" and the
		/// caret at 3, {MUSIC} yields "abc {MUSIC}".
		/// </summary>
		private void InsertNowPlayingTag(String tag)
		{
			if (NowPlayingTextBox.SelectionLength == 0 && NowPlayingTextBox.SelectionStart > 0)
			{
				Char ch = NowPlayingTextBox.Text[NowPlayingTextBox.SelectionStart - 1];
				if (ch != ' ' && ch != '\n')
				{
					tag = " " + tag;
				}
			}

			NowPlayingTextBox.SelectedText = tag;
		}

		/// <summary>
		/// Opens the preset menu just below the toggle button: relative placement with a vertical
		/// offset of the button's height plus one pixel.
		/// </summary>
		private void PresetNowPlayingButton_Click(object sender, RoutedEventArgs e)
		{
			ToggleButton presetButton = sender as ToggleButton;
			ContextMenu contextMenu = this.FindResource("NowPlayingPresetMenu") as ContextMenu;
			contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
			contextMenu.PlacementTarget = presetButton;
			contextMenu.VerticalOffset = presetButton.ActualHeight + 1;
			contextMenu.IsOpen = true;
		}

		private void NowPlayingPresetMenu_Closed(object sender, RoutedEventArgs e)
		{
			// Unchecking here keeps the toggle button's state in step with the menu, however the
			// menu was closed.
			PresetNowPlayingButton.IsChecked = false;
		}

		private void Preset1_Click(object sender, RoutedEventArgs e)
		{
			// Each preset replaces the whole text rather than inserting at the caret.
			NowPlayingTextBox.Text = "｜Music：{MUSIC}\n｜Artist：{ARTIST}\n｜Album：{ALBUM}\n#nowplaying\n";
		}

		private void Preset2_Click(object sender, RoutedEventArgs e)
		{
			NowPlayingTextBox.Text = "#nowplaying {ARTIST} - {MUSIC} / {ALBUM}";
		}

		private void Preset3_Click(object sender, RoutedEventArgs e)
		{
			NowPlayingTextBox.Text = "Now Playing: \"{MUSIC}\" from \"{ALBUM}\" ({ARTIST})";
		}

		private void Preset4_Click(object sender, RoutedEventArgs e)
		{
			NowPlayingTextBox.Text = "♬ '{MUSIC}' - {ARTIST} / {ALBUM}";
		}

		#endregion

		#endregion

		#region Other

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void CategoryListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Keeps a category always selected: when the selection is cleared and the index
			// becomes -1, it is reset to 0.
			CategoryListBox.SelectedIndex = Math.Max(0, CategoryListBox.SelectedIndex);
		}

		#endregion

		#region Mute

		#region Keyword

		private void AddKeywordMute_Click(object sender, RoutedEventArgs e)
		{
			// Whitespace-only input is ignored. Keywords are stored as RegularExpressionMute
			// entries, while users, clients and hashtags below are stored as plain strings.
			if (!String.IsNullOrWhiteSpace(KeywordMuteTextBox.Text))
			{
				this.MuteSettings.Keywords.Add(new RegularExpressionMute { Value = KeywordMuteTextBox.Text });
				KeywordMuteTextBox.Clear();
			}
		}

		private void RemoveKeywordMute_Click(object sender, RoutedEventArgs e)
		{
			// Removes the entry at the list box's selected position, so the list box order must
			// follow the Keywords collection.
			this.MuteSettings.Keywords.RemoveAt(KeywordMuteListBox.SelectedIndex);
		}

		#endregion

		#region User

		private void AddUserMute_Click(object sender, RoutedEventArgs e)
		{
			if (!String.IsNullOrWhiteSpace(UserMuteTextBox.Text))
			{
				this.MuteSettings.Users.Add(UserMuteTextBox.Text);
				UserMuteTextBox.Clear();
			}
		}

		private void RemoveUserMute_Click(object sender, RoutedEventArgs e)
		{
			this.MuteSettings.Users.RemoveAt(UserMuteListBox.SelectedIndex);
		}

		#endregion

		#region Client

		private void AddClientMute_Click(object sender, RoutedEventArgs e)
		{
			if (!String.IsNullOrWhiteSpace(ClientMuteTextBox.Text))
			{
				this.MuteSettings.Clients.Add(ClientMuteTextBox.Text);
				ClientMuteTextBox.Clear();
			}
		}

		private void RemoveClientMute_Click(object sender, RoutedEventArgs e)
		{
			this.MuteSettings.Clients.RemoveAt(ClientMuteListBox.SelectedIndex);
		}

		#endregion

		#region HashTag

		private void AddHashTagMute_Click(object sender, RoutedEventArgs e)
		{
			if (!String.IsNullOrWhiteSpace(HashTagMuteTextBox.Text))
			{
				this.MuteSettings.HashTags.Add(HashTagMuteTextBox.Text);
				HashTagMuteTextBox.Clear();
			}
		}

		private void RemoveHashTagMute_Click(object sender, RoutedEventArgs e)
		{
			this.MuteSettings.HashTags.RemoveAt(HashTagMuteListBox.SelectedIndex);
		}

		#endregion

		#endregion

		#region OnKeyDown

		private void KeywordMuteTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter adds the entry through the button's handler. Marking the event handled stops
			// Enter from being processed any further.
			if (e.Key == Key.Return)
			{
				AddKeywordMuteButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
				e.Handled = true;
			}
		}

		private void UserMuteTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				AddUserMuteButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
				e.Handled = true;
			}
		}

		private void ClientMuteTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				AddClientMuteButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
				e.Handled = true;
			}
		}

		private void HashTagMuteTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				AddHashTagMuteButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
				e.Handled = true;
			}
		}

		#endregion

		#region Account

		private void Accounts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				// Only the first added item is scrolled to, which is the one
				// AccountAddButton_Click adds.
				this.AccountControl.ListBox.ScrollIntoView(e.NewItems[0]);
			}

			if (this.AccountControl.ListBox.Items.Cast<Account>().Any(x => x.Status == LogInStatus.Processing))
			{
				this.AccountControl.CanSort = false;
			}
			else
			{
				this.AccountControl.CanSort = true;
			}
		}

		private void AccountControlListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// All five buttons need a selected account, so they are enabled together only while
			// one is selected.
			this.AccountRemoveButton.IsEnabled
				= this.AccountUpButton.IsEnabled
				= this.AccountDownButton.IsEnabled
				= this.AccountProfileButton.IsEnabled
				= this.AccountWebButton.IsEnabled
				= this.AccountControl.ListBox.SelectedIndex >= 0;
		}

		private void AccountAddButton_Click(object sender, RoutedEventArgs e)
		{
			// The placeholder account goes into the list before login starts, so it appears and is
			// scrolled into view at once; LogIn is then given it along with this window.
			var account = new Account()
			{
				Status = LogInStatus.None,
				User = new TweetSharp.TwitterUser { IsProtected = false },
			};
			Accounts.Add(account);
			new LogIn("", this, account);
		}

		private void AccountRemoveButton_Click(object sender, RoutedEventArgs e)
		{
			var accounts = this.AccountControl.ListBox.SelectedItems.Cast<Account>();

			// Removal is refused as a whole when any selected account is mid-login.
			if (accounts.Any(x => x.Status == LogInStatus.Processing))
			{
				var processingNames = String.Join(", ", accounts.Where(x => x.Status == LogInStatus.Processing).Select(x => "'@" + x.User.ScreenName + "'"));
				MessageBoxHelper.Show(this, "アカウント", processingNames + " が、ログイン中のため削除できません", null, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			var warning = "";
			if (accounts.Any(x => x.Status == LogInStatus.Registering))
			{
				warning = "登録処理中のアカウントがあります。\n";
			}

			// Accounts still registering are left out of the named list and covered by the warning
			// line instead, but they are removed along with the others.
			var names = String.Join(", ", accounts.Where(x => x.Status != LogInStatus.Registering).Select(x => "'@" + x.User.ScreenName + "'"));
			var result = MessageBoxHelper.Show(this, "アカウント", warning + names + " を削除しますか?", null, MessageBoxButton.YesNo, MessageBoxImage.Warning);
			if (result == MessageBoxResult.No)
			{
				return;
			}

			var items = new List<Account>(accounts);
			// Moves the view's current item to the previous account, or to the next one when the
			// first is selected, so the selection lands on a neighbour of the removed accounts.
			if (!AccountControl.ListBox.Items.MoveCurrentToPrevious())
			{
				AccountControl.ListBox.Items.MoveCurrentToNext();
			}
			// Accounts.Index keeps pointing at the active account. When that one is removed, the
			// main window switches to the first remaining one; with none left, Index 0 makes the
			// next added account current.
			var active = Accounts.CurrentItem;
			for (Int32 i = items.Count - 1; i >= 0; i--)
			{
				Accounts.Remove(items[i]);
			}
			// Example: active at index 2 with account 0 removed gives IndexOf 1, so Index becomes
			// 1.
			Accounts.Index = Math.Max(0, Accounts.IndexOf(active));
			if (items.Contains(active) && Accounts.Count > 0)
			{
				MainWindow.SwitchAccount(0, true);
			}
		}

		private void AccountUpButton_Click(object sender, RoutedEventArgs e)
		{
			Int32 index = AccountControl.ListBox.Items.CurrentPosition;
			// Also returns when nothing is current, because CurrentPosition is then -1.
			if (index <= 0)
			{
				return;
			}

			// Both the moving account and the one it swaps with must be idle.
			if (this.Accounts[index].Status == LogInStatus.Processing || this.Accounts[index - 1].Status == LogInStatus.Processing)
			{
				MessageBoxHelper.Show(this, "アカウント", "'@" + this.Accounts[index].User.ScreenName + "' は、ログイン中のため移動できません", null, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			this.Accounts.Move(index, index - 1);
			// The view's current position follows the moved account so it stays selected.
			AccountControl.ListBox.Items.MoveCurrentToPosition(index - 1);
			AccountControl.ListBox.ScrollIntoView(AccountControl.ListBox.SelectedItem);
			// Accounts.Index follows the active account, whether it was moved or swapped with.
			// Example: active at 2 moved up gives Index 1.
			if (index == Accounts.Index)
			{
				Accounts.Index = index - 1;
			}
			else if (index - 1 == Accounts.Index)
			{
				Accounts.Index = index;
			}
		}

		private void AccountDownButton_Click(object sender, RoutedEventArgs e)
		{
			Int32 index = AccountControl.ListBox.Items.CurrentPosition;
			// The last account cannot move down.
			if (index >= Accounts.Count - 1)
			{
				return;
			}

			if (this.Accounts[index].Status == LogInStatus.Processing || this.Accounts[index + 1].Status == LogInStatus.Processing)
			{
				MessageBoxHelper.Show(this, "アカウント", "'@" + this.Accounts[index].User.ScreenName + "' は、ログイン中のため移動できません", null, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			this.Accounts.Move(index, index + 1);
			AccountControl.ListBox.Items.MoveCurrentToPosition(index + 1);
			AccountControl.ListBox.ScrollIntoView(AccountControl.ListBox.SelectedItem);
			// Example: active at 1 moved down gives Index 2; moving the account at 1 down while
			// Index is 2 gives Index 1.
			if (index == Accounts.Index)
			{
				Accounts.Index = index + 1;
			}
			else if (index + 1 == Accounts.Index)
			{
				Accounts.Index = index;
			}
		}

		private void AccountProfileButton_Click(object sender, RoutedEventArgs e)
		{
			var account = AccountControl.ListBox.SelectedItem as Account;
			// The profile window needs a completed login with user data; otherwise the click does
			// nothing.
			if (account == null || account.User == null || account.Status != LogInStatus.Succeeded)
			{
				return;
			}

			new UserWindow(new User { Body = account.User, Image = account.Image }, this.MainWindow).Show();
		}

		private void AccountWebButton_Click(object sender, RoutedEventArgs e)
		{
			var account = AccountControl.ListBox.SelectedItem as Account;
			if (account == null || account.User == null || String.IsNullOrEmpty(account.User.ScreenName) || account.Status != LogInStatus.Succeeded)
			{
				return;
			}

			// The profile URL is passed to Process.Start, which opens it with the system's
			// registered handler.
			System.Diagnostics.Process.Start("https://twitter.com/" + account.User.ScreenName);
		}

		private void AccountReLogInButton_Click(object sender, RoutedEventArgs e)
		{
			// Saves the current account list, then makes the main window reload it, and rebinds
			// this dialog and its change handler to the main window's new Accounts collection.
			Utilities.SaveSettings(AccountSettings.SaveAccountSettings(Accounts), MainWindow.Settings.General.EncryptAccountSettings);
			MainWindow.LoadAccountSettings();
			MainWindow.LoadAccounts();
			// The Closed handler reads Accounts at close time, so after this swap it unhooks the
			// handler from the new collection.
			Accounts.CollectionChanged -= Accounts_CollectionChanged;
			Accounts = MainWindow.Accounts;
			Accounts.CollectionChanged += Accounts_CollectionChanged;
		}

		#endregion

		#endregion
	}
}
