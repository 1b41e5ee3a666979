/*
 * Maps Twitter API error codes to Japanese messages and shows them in a dialog. An expired or
 * invalid token, code 89, gets a task dialog offering to re-register the account, which opens the
 * account settings. Every other error gets a plain error message box. The IMainWindow overload
 * only chooses the owner and main window and then hands off to the main overload.
 */
using System;
using TweetSharp;
using System.Windows;

namespace Soarer
{
	public class TwitterErrorResolver
	{
        /// <summary>
        /// Numeric values match the codes carried in TwitterError.Code. GetMessage casts the raw
        /// int to this enum.
        /// </summary>
        public enum ErrorCodes
        {
            CouldNotAuthenticateYou32 = 32,
            ThatPageDoesNotExist = 34,

            UserHasBeenSuspended = 63,
            BackEndServiceIsUnavailable = 67,
            TheTwitterRESTApiV1IsNoLongerActive = 68,

            RateLimitExceeded = 88,
            InvalidOrExpiredToken = 89,
            NotAllowedToAccessOrDeleteDirectMessages = 93,
            NotAuthorized = 99,
            OverCapacity = 130,
            InternalError = 131,

            CouldNotAuthenticateYou135 = 135,
            BlockedFromOperatingStatus = 136,

            AlreadyFavoritedThisStatus = 139,
            CannotFavoriteTweetsOfProtectedUsersYouAreNotFollowing = 142,
            CannotSendMessagesToUsersWhoAreNotFollowingYou = 150,
            CannotSendBlankDirectMessages = 151,
            
            ThisAccountHasBeenSuspended = 159,
            AlreadyRequestedToFollow = 160,
            BlockedFromFollowingUser = 162,
            NotAuthorizedToSeeThisStatus = 179,
            CannotDeleteAnotherUsersStatus = 183,
            OverDailyStatusUpdateLimit = 185,
            Over140Characters = 186,
            StatusIsADuplicate = 187,
            StatusContainsMalware = 188,
            ErrorCreatingStatus = 189,
            StatusCreationFailed = 190,
            OverDailyPhotoLimit = 191,

            BadAuthenticationData = 215,
            CredentialsDoNotAllowAccessToThisResource = 220
        }

		/// <summary>
		/// Checks run in order: a null error gives a fixed unknown-error text, code 0 returns the
		/// service's own message, and any other code goes to the switch.
		/// </summary>
		public static string GetMessage(TwitterError error)
		{
			if (error == null)
				return @"不明なエラーが発生しました。";
			if (error.Code == 0)
				return error.Message;
			
			// C# allows casting any int to an enum, so a code not listed here reaches default
			// instead of failing. For example, code 500 with message "x" gives "500: x".
			switch ((ErrorCodes)error.Code)
			{
				// Codes 32 and 135 share one text. Code 215 returns the same wording through its
				// own case.
				case ErrorCodes.CouldNotAuthenticateYou32:
				case ErrorCodes.CouldNotAuthenticateYou135:
					return @"認証に失敗しました。";
				case ErrorCodes.ThatPageDoesNotExist:
					return @"指定された項目が存在しません。";
				case ErrorCodes.UserHasBeenSuspended:
					return @"アカウントが凍結されています。";
				case ErrorCodes.BackEndServiceIsUnavailable:
					return @"サービスが利用できません。";
				case ErrorCodes.TheTwitterRESTApiV1IsNoLongerActive:
					return @"Twitter API v1 は廃止されたため、利用できません。";
				
				case ErrorCodes.RateLimitExceeded:
					return @"Twitter API の利用可能回数を超えたため、利用できません。";
				case ErrorCodes.InvalidOrExpiredToken:
					return "トークンが無効です。\nアカウントを再登録してください。";
				case ErrorCodes.NotAllowedToAccessOrDeleteDirectMessages:
					return @"ダイレクト メッセージへのアクセスが拒否されました。";
				case ErrorCodes.NotAuthorized:
					return @"アクセスが拒否されました。";
				case ErrorCodes.OverCapacity:
					return @"Twitter の処理能力の限界を超えました。";
				case ErrorCodes.InternalError:
					return @"Twitter の内部エラーが発生しました。";

				case ErrorCodes.BlockedFromOperatingStatus:
					return "ツイートへのアクセスが拒否されました。\nユーザーにブロックされています。";

				case ErrorCodes.AlreadyFavoritedThisStatus:
					return "すでにお気に入りに登録しています。";
				case ErrorCodes.CannotFavoriteTweetsOfProtectedUsersYouAreNotFollowing:
					return "フォローしていない非公開アカウントのツイートをお気に入りに登録することはできません。";
				case ErrorCodes.CannotSendMessagesToUsersWhoAreNotFollowingYou:
					return "フォローされていないユーザーにダイレクト メッセージを送信することはできません。";
				case ErrorCodes.CannotSendBlankDirectMessages:
					return "空白のダイレクト メッセージを送信することはできません。";

				case ErrorCodes.ThisAccountHasBeenSuspended:
					return "このアカウントは凍結されています。";
				case ErrorCodes.AlreadyRequestedToFollow:
					return "すでにフォローリクエストを送信しています。";
				case ErrorCodes.BlockedFromFollowingUser:
					return "ユーザーにブロックされているため、アクセスが拒否されました。";
				case ErrorCodes.NotAuthorizedToSeeThisStatus:
					return "ツイートへのアクセスが拒否されました。";
				case ErrorCodes.CannotDeleteAnotherUsersStatus:
					return "他のユーザーのツイートを削除することはできません。";
				case ErrorCodes.OverDailyStatusUpdateLimit:
					return "ツイート可能な回数を超えています。";
				case ErrorCodes.Over140Characters:
					return "ツイートが 140 文字を超えています。";
				case ErrorCodes.StatusIsADuplicate:
					return "ツイートはすでに送信されています。";
				case ErrorCodes.StatusContainsMalware:
					return "ツイートに含まれる URL にマルウェアが含まれているため、送信できません。";
				case ErrorCodes.ErrorCreatingStatus:
					return "ツイートの送信に失敗しました。しばらく時間をおいて再送信してください。";
				case ErrorCodes.StatusCreationFailed:
					return "ツイートの送信に失敗しました。URL が長すぎる可能性があります。";
				case ErrorCodes.OverDailyPhotoLimit:
					return "画像をアップロード可能な回数を超えています。";

				case ErrorCodes.BadAuthenticationData:
					return "認証に失敗しました。";
				case ErrorCodes.CredentialsDoNotAllowAccessToThisResource:
					return "Twitter API へのアクセスが拒否されました。";
				default:
					return error.Code + ": " + error.Message ?? "";
			}
		}


        /// <summary>
        /// Shows the dialog through mainWindow's Dispatcher, so this can be called from a non-UI
        /// thread. The call blocks until the dialog closes.
        /// </summary>
        public static void RequireReregister(TwitterError error, string title, string mainInstruction, string content, MainWindow mainWindow, Window owner = null)
        {
            var options = new TaskDialogInterop.TaskDialogOptions
            {
                CustomButtons = new string[] { @"アカウントを再登録", @"キャンセル" },
                MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Error,
                MainInstruction = mainInstruction,
                Owner = owner ?? mainWindow,
                Title = title,
                Content = content
            };
            var result = mainWindow.Dispatcher.Invoke(new Func<TaskDialogInterop.TaskDialogResult>(() => TaskDialogInterop.TaskDialog.Show(options))) as TaskDialogInterop.TaskDialogResult;

            // CustomButtonResult is the zero-based index of the chosen custom button, so 0 is the
            // first one, re-register. The cancel button leads to no further action.
            if (result.CustomButtonResult == 0)
            {
                // Opens settings directly on the account category as a modal window with the same
                // owner as the dialog.
                var window = new SettingWindow(mainWindow, SettingWindow.Category.Account) { Owner = owner ?? mainWindow };
                window.ShowDialog();
            }
        }

        public static void ShowErrorMessage(TwitterError error, string title, string mainInstruction, MainWindow mainWindow, Window owner = null)
        {
            // 89 is InvalidOrExpiredToken. It gets the re-register prompt instead of a plain box.
            // A null error shows GetMessage's unknown-error text.
            if (error != null && error.Code == (int)ErrorCodes.InvalidOrExpiredToken)
            {
                RequireReregister(error, title, mainInstruction, GetMessage(error), mainWindow, owner);
                return;
            }
            // MessageBoxImage.Hand is the same value as the error icon.
            MessageBoxHelper.Show(owner ?? mainWindow, title, mainInstruction, GetMessage(error), MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        public static void ShowErrorMessage(TwitterError error, string title, string mainInstruction, IMainWindow owner)
        {
            // When owner is not a Window, the cast gives null, and the main overload then uses
            // owner.MainWindow as the dialog owner.
            ShowErrorMessage(error, title, mainInstruction, owner.MainWindow, owner as Window);
        }
	}
    /// <summary>
    /// Carries an error together with the screen name of the account it concerns.
    /// </summary>
    public class TwitterErrorWithScreenName
    {
        public string ScreenName { get; set; }
        public TwitterError Error { get; set; }
    }
}
