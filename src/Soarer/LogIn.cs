using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using TweetSharp;
using Soarer.Properties;
using Soarer.Twitter;

namespace Soarer
{
	/// <summary>
	/// Adds an account. AccountWindow asks for the user name and password, which are exchanged
	/// (xAuth) off the UI thread for an access token with each consumer key, and the user's profile
	/// is read. Cancel removes the account; a failure shows the error and asks again.
	/// </summary>
	public class LogIn
	{
		private readonly SettingWindow Owner;
		private readonly MainWindow MainWindow;
		private readonly Account Account;

		public LogIn(string userName, SettingWindow owner, Account account)
		{
			this.Owner = owner;
			this.MainWindow = owner.MainWindow;
			this.Account = account;
			this.ShowAccountWindow(userName);
		}

		// The settings window may have been closed while the login ran; the main window owns the
		// dialogs then.
		private Window OwnerWindow
		{
			get { return this.Owner.IsVisible ? (Window)this.Owner : this.MainWindow; }
		}

		// ユーザー名とパスワードを入力
		private void ShowAccountWindow(string userName)
		{
			var window = new AccountWindow(userName) { Owner = this.OwnerWindow };
			this.MainWindow.AccountWindow = window;
			var result = window.ShowDialog();
			this.MainWindow.AccountWindow = null;
			if (result != true)
			{
				this.MainWindow.Accounts.Remove(this.Account);
				return;
			}
			this.Account.Status = LogInStatus.Registering;
			this.RefreshAccount();
			this.Register(window.UserNameTextBox.Text.Trim(), window.PasswordBox.Password);
		}

		// アクセストークンとプロフィールを取得
		private void Register(string userName, string password)
		{
			var soarer = new TwitterService(Resources.ConsumerKey, Resources.ConsumerSecret);
			var official = new TwitterService(Resources.OfficialConsumerKey, Resources.OfficialConsumerSecret);
			soarer.GetAccessTokenWithXAuth(userName, password, (soarerToken, soarerResponse) =>
			{
				if (soarerToken == null)
				{
					this.Fail(userName, soarerResponse.Error);
					return;
				}
				official.GetAccessTokenWithXAuth(userName, password, (officialToken, officialResponse) =>
				{
					if (officialToken == null)
					{
						this.Fail(userName, officialResponse.Error);
						return;
					}
					soarer.AuthenticateWith(soarerToken.Token, soarerToken.TokenSecret);
					official.AuthenticateWith(officialToken.Token, officialToken.TokenSecret);
					soarer.GetUserProfileFor(new GetUserProfileForOptions
					{
						UserId = soarerToken.UserId,
					}, (user, response) =>
					{
						if (user == null)
						{
							this.Fail(userName, response.Error);
							return;
						}
						// As in MainWindow.LoadAccounts, the blocked and no-retweet lists that the
						// stream filter reads are filled before Status becomes Succeeded.
						var officialService = new Service { AccessToken = officialToken, Client = official };
						Task.Factory.StartNew(() =>
						{
							var blockedIds = official.ListBlockedUserIds(new ListBlockedUserIdsOptions
							{
								Cursor = -1,
							});
							while (blockedIds != null && blockedIds.NextCursor != null)
							{
								this.Account.BlockingUsers.AddRange(blockedIds);
								blockedIds = official.ListBlockedUserIds(new ListBlockedUserIdsOptions
								{
									Cursor = blockedIds.NextCursor,
								});
							}
							this.Account.NoRetweetUsers = new List<long>(officialService.ListNoRetweets().ContentEntity);
						}).ContinueWith((task) => this.MainWindow.Dispatcher.BeginInvoke(new Action(() =>
						{
							// An account removed from the list meanwhile is not brought back.
							if (!this.MainWindow.Accounts.Contains(this.Account))
							{
								return;
							}
							this.Account.Soarer = new Service { AccessToken = soarerToken, Client = soarer };
							this.Account.Official = officialService;
							this.Account.Status = LogInStatus.Succeeded;
							this.Account.User = user;
							// As in MainWindow.LoadAccounts: without a profile image URL, the
							// converter's image is used instead.
							if (string.IsNullOrEmpty(user.ProfileImageUrlHttps))
							{
								this.Account.Image = new AccountImageConverter().Convert(this.Account, null, null, null) as BitmapImage;
							}
							else
							{
								this.Account.Image = new BitmapImage(new Uri(user.ProfileImageUrlHttps));
							}
							var target = this.Account;
							this.Account.StreamTimeline = () => this.MainWindow.SetUserStream(target);
							this.RefreshAccount();
							if (this.MainWindow.Accounts.CurrentItem == this.Account)
							{
								this.MainWindow.GetHomeTimeline();
								this.MainWindow.GetActivity();
								// ストリーミング接続取得
								this.Account.StreamTimeline();
							}
						})));
					});
				});
			});
		}

		// ログイン失敗
		private void Fail(string userName, TwitterError error)
		{
			this.MainWindow.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (!this.MainWindow.Accounts.Contains(this.Account))
				{
					return;
				}
				this.Account.Status = LogInStatus.Failed;
				this.RefreshAccount();
				MessageBoxHelper.Show(this.OwnerWindow, "アカウント", "ログインに失敗しました", TwitterErrorResolver.GetMessage(error), MessageBoxButton.OK, MessageBoxImage.Error);
				this.ShowAccountWindow(userName);
			}));
		}

		// Putting the account back in its own place raises CollectionChanged, so the account list
		// in the settings, the account menus and the tweet window show its new state.
		private void RefreshAccount()
		{
			var accounts = this.MainWindow.Accounts;
			var index = accounts.IndexOf(this.Account);
			if (index >= 0)
			{
				accounts[index] = this.Account;
			}
		}
	}
}
