/*
 * Handles clicks from the shared timeline context menus: copying and muting text, media and link
 * addresses, user, hashtag and client links, and the reply, retweet, favorite, conversation and
 * delete actions on a status. Each handler starts from the clicked MenuItem, walks up to its
 * ContextMenu, and then goes either to the PlacementTarget (for images and the enclosing
 * TimelineControl) or to the element recorded as the menu's owner. The Status usually comes from a
 * DataContext. Two Opened handlers set item visibility, headers and icons before the menu shows,
 * and they depend on fixed item positions in the menus. Mute handlers open a modal settings window
 * with a prefilled text box, and the relationship handlers call the Twitter client and change the
 * current account's cached id lists only when the response carries no error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Ionic.Zip;
using Soarer.Twitter;
using TweetSharp;

namespace Soarer.CommonResources
{
    /// <summary>
    /// ResourceDictionary
    /// </summary>
    public partial class ContextMenuEvent : ResourceDictionary
    {
        #region ContextMenu情報取得

        /// <summary>
        /// MenuItemからContextMenu取得
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private ContextMenu GetContextMenuFromMenuItem(MenuItem item)
        {
            // Yields null when the item sits inside a submenu, because the item's parent is then
            // another MenuItem rather than the ContextMenu.
            return item.Parent as ContextMenu;
        }

        /// <summary>
        /// MenuItemからContextMenu.Owner取得
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private FrameworkContentElement GetSourceElementFromMenuItem(MenuItem item)
        {
            // The element that opened the menu is not reachable through a public property, so the
            // handler searches the menu's local values for a property named Owner whose declaring
            // type is named PopupControlService, which WPF sets on the menus it opens for content
            // elements.
            var contextMenu = GetContextMenuFromMenuItem(item);

            var enumerator = contextMenu.GetLocalValueEnumerator();
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;
                if (entry.Property.Name == "Owner" && entry.Property.OwnerType.Name == "PopupControlService")
                {
                    // This gives null when the owner is not a FrameworkContentElement, and the
                    // method falls through to null when no such entry is set; handlers either
                    // check for null or assume an owner.
                    return entry.Value as FrameworkContentElement;
                }
            }
            return null;
        }

        #endregion
        #region テキスト系イベント

        /// <summary>
        /// TextBlockコピー
        /// </summary>
        private void TextBlockCopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            var viewr = GetSourceElementFromMenuItem(item).Parent as FlowDocumentScrollViewer;
            // A non-empty selection in the viewer is copied as it stands. With no selection, the
            // full text of the Status bound to the menu item is copied instead.
            if (viewr.Selection.Text.Length > 0)
            {
                Clipboard.SetText(new TextRange(viewr.Selection.Start, viewr.Selection.End).Text);
            }
            else
            {
                Clipboard.SetText(((Status)item.DataContext).FullText);
            }
        }

        /// <summary>
        /// Twitter公式リンクをコピー
        /// </summary>
        private void TextBlockUrlCopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var status = menuItem.DataContext as Status;
            // Builds the status permalink from the author's screen name and the status id: for
            // example, user abc and status 123 give a path ending in abc/status/123.
            Clipboard.SetText(string.Format("https://twitter.com/{0}/status/{1}", status.Body.User.ScreenName, status.Body.Id));
        }

        /// <summary>
        /// MuteSettingに文章追加
        /// </summary>
        private void TextBlockMuteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            var viewr = GetSourceElementFromMenuItem(item).Parent as FlowDocumentScrollViewer;
            // Line breaks (CR and LF) are removed and the ends trimmed so a selection spanning lines
            // becomes one mute keyword; an empty selection yields an empty string.
            var text = new TextRange(viewr.Selection.Start, viewr.Selection.End).Text.Replace("\r", "").Replace("\n", "").Trim();
            // The settings window opens on the mute category with the main window as its owner,
            // and ShowDialog blocks this handler until the window is closed.
            var window = new SettingWindow(Application.Current.MainWindow as MainWindow, SettingWindow.Category.Mute);
            window.Owner = Application.Current.MainWindow;
            window.KeywordMuteTextBox.AppendText(text);
            // The caret is set to the length of the added keyword, so a selected word hello places
            // it at offset 5.
            window.KeywordMuteTextBox.SelectionStart = text.Length;
            window.KeywordMuteTextBox.Focus();
            window.ShowDialog();
        }

        #endregion
        #region Media系イベント

        /// <summary>
        /// 画像を開く
        /// </summary>
        private void MediaOpenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var contextMenu = GetContextMenuFromMenuItem(menuItem);
            // For images the PlacementTarget is the Image itself. It must sit in an
            // InlineUIContainer inside a Hyperlink, and raising that link's Click event runs the
            // same handling as clicking the image.
            var image = contextMenu.PlacementTarget as Image;
            var container = image.Parent as InlineUIContainer;
            var link = container.Parent as Hyperlink;
            link.RaiseEvent(new RoutedEventArgs(Hyperlink.ClickEvent));
        }

        /// <summary>
        /// リンクのURLを取得
        /// </summary>
        private string GetMediaUrlFromMenuItem(MenuItem item)
        {
            var contextMenu = GetContextMenuFromMenuItem(item);
            var image = contextMenu.PlacementTarget as Image;
            var container = image.Parent as InlineUIContainer;
            var link = container.Parent as Hyperlink;
            // The Hyperlink's Tag decides which address is returned: image previews give their
            // page address, video previews give their Url, and any other tag falls back to the
            // link's NavigateUri.
            if (link.Tag is ImagePreviewData)
            {
                return (link.Tag as ImagePreviewData).PageUrl;
            }
            else if (link.Tag is VideoPreviewData)
            {
                return (link.Tag as VideoPreviewData).Url;
            }
            else
            {
                return link.NavigateUri.ToString();
            }
        }

        /// <summary>
        /// メディアのUrlをコピー
        /// </summary>
        private void MediaUrlCopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(GetMediaUrlFromMenuItem(sender as MenuItem));
        }

        /// <summary>
        /// メディアのUrlをつぶやきウィンドウに
        /// </summary>
        private void MediaUrlTweetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The media address becomes the starting text of the tweet window, which is opened on
            // the main window that hosts the clicked timeline.
            GetMainWindowFromMenuItem(sender as MenuItem).OpenTweetWindow(GetMediaUrlFromMenuItem(sender as MenuItem));
        }

        #endregion
        #region TextBlock系イベント

        /// <summary>
        /// リンクを開く
        /// </summary>
        private void LinkOpenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Text links are found through the recorded owner element, not the PlacementTarget,
            // and a null owner makes the click do nothing.
            var link = GetSourceElementFromMenuItem(sender as MenuItem);
            if (link != null)
            {
                link.RaiseEvent(new RoutedEventArgs(Hyperlink.ClickEvent));
            }
        }

        /// <summary>
        /// リンクのURLをコピー
        /// </summary>
        private void LinkUrlCopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var link = GetSourceElementFromMenuItem(sender as MenuItem);
            if (link != null)
            {
                // The link's ToolTip text is used as its address, so whatever the ToolTip shows is
                // what gets copied.
                Clipboard.SetText(link.ToolTip.ToString());
            }
        }

        /// <summary>
        /// リンクのURLをつぶやきウィンドウに
        /// </summary>
        private void LinkUrlTweetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var link = GetSourceElementFromMenuItem(sender as MenuItem);
            if (link != null)
            {
                GetMainWindowFromMenuItem(sender as MenuItem).OpenTweetWindow(link.ToolTip.ToString());
            }
        }

        #endregion
        #region ユーザーリンク系イベント

        /// <summary>
        /// ContextMenuがOpenされる
        /// </summary>
        private void UserLinkContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Items are looked up by position, so indexes 3 to 6 must be the separator and the
            // no-retweets, block and spam-report items. If the menu markup is reordered, these
            // casts pick up the wrong items.
            var contextMenu = sender as ContextMenu;
            var senderStatus = contextMenu.DataContext as Status;
            var placementTarget = contextMenu.PlacementTarget;
            var currentPage = ApplicationHelper.FindAncestor<TimelineControl>(placementTarget);
            var separator = contextMenu.Items[3] as Separator;
            var noRetweetsMenuItem = contextMenu.Items[4] as MenuItem;
            var blockMenuItem = contextMenu.Items[5] as MenuItem;
            var reportForSpamMenuItem = contextMenu.Items[6] as MenuItem;
            // The account is the current item of the main window, which is reached through the
            // TimelineControl that encloses the clicked element.
            var account = currentPage.MainWindow.Accounts.CurrentItem;
            var user = senderStatus.Body.User;
            // 現在ログイン中のアカウントを対象に
            //   - リツイートを非表示にする
            //   - ブロックする
            //   - スパムを報告してブロックする
            if (account.User.Id == user.Id)
            {
                // The comparison uses user ids, so the relationship items are hidden only on the
                // logged-in account's own statuses.
                separator.Visibility = Visibility.Collapsed;
                noRetweetsMenuItem.Visibility = Visibility.Collapsed;
                blockMenuItem.Visibility = Visibility.Collapsed;
                reportForSpamMenuItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                separator.Visibility = Visibility.Visible;
                noRetweetsMenuItem.Visibility = Visibility.Visible;
                blockMenuItem.Visibility = Visibility.Visible;
                reportForSpamMenuItem.Visibility = Visibility.Visible;
                // Headers follow the cached id lists: a user already in NoRetweetUsers is offered
                // re-enabling retweets, and a user in BlockingUsers is offered unblocking.
                noRetweetsMenuItem.Header = account.NoRetweetUsers.Contains(user.Id) ? "リツイートを有効化(_E)" : "リツイートを非表示(_H)";
                blockMenuItem.Header = account.BlockingUsers.Contains(user.Id) ? "ブロックを解除(_B)" : "ブロック(_B)";
            }
        }

        /// <summary>
        /// コンテキストメニュー「開く」がクリック
        /// </summary>
        private void UserLinkOpenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // @で始まるリンクをClickする
            var userLink = GetSourceElementFromMenuItem(sender as MenuItem) as Hyperlink;
            // A link that carries a Command runs it with the link's DataContext, which is a Status
            // here. Plain mention links have no Command, so they fall back to raising Click.
            if (userLink.Command != null)
            {
                userLink.Command.Execute(userLink.DataContext);
            }
            else
            {
                userLink.RaiseEvent(new RoutedEventArgs(Hyperlink.ClickEvent));
            }
        }

        /// <summary>
        /// コンテキストメニュー「コピー」がクリック
        /// </summary>
        private void UserLinkCopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // @で始まるリンクのScreenNameをコピーする
            var userLink = GetSourceElementFromMenuItem(sender as MenuItem) as Hyperlink;
            if (userLink != null)
            {
                if (userLink.Command != null)
                {
                    // Command links take the screen name from the Status author, while other links
                    // keep the bare screen name in Tag. In both cases an @ is prepended.
                    Clipboard.SetText("@" + (userLink.DataContext as Status).Body.User.ScreenName);
                }
                else
                {
                    Clipboard.SetText("@" + userLink.Tag);
                }
            }
        }

        /// <summary>
        /// コンテキストメニュー「ユーザーをミュート」がクリック
        /// </summary>
        private void UserLinkMuteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // @で始まるリンクのScreenNameをMuteリストに加える
            var userLink = GetSourceElementFromMenuItem(sender as MenuItem) as Hyperlink;
            var screenName = default(string);
            if (userLink.Command != null)
            {
                screenName = (userLink.DataContext as Status).Body.User.ScreenName;
            }
            else
            {
                screenName = userLink.Tag as string;
            }
            var window = new SettingWindow(Application.Current.MainWindow as MainWindow, SettingWindow.Category.Mute);
            window.Owner = Application.Current.MainWindow;
            window.UserMuteTextBox.AppendText("@" + screenName);
            // The selection length counts the added @, so the screen name abc gives a length of 4,
            // which covers @abc.
            window.UserMuteTextBox.SelectionLength = screenName.Length + 1;
            window.UserMuteTextBox.Focus();
            window.ShowDialog();
        }

        /// <summary>
        /// コンテキストメニュー「リツイートを非表示/有効化」がクリック
        /// </summary>
        private void UserLinkNoRetweetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var account = (Application.Current.MainWindow as MainWindow).Accounts.CurrentItem;
            var user = (GetSourceElementFromMenuItem((MenuItem)sender).DataContext as Status).Body.User;
            // If the user is in NoRetweetUsers, the request turns retweets back on; otherwise it
            // turns them off. The cached list changes only in the error-free callback, so a failed
            // request leaves the list, and with it the next menu header, as it was.
            var wantRetweets = account.NoRetweetUsers.Contains(user.Id);
            account.Soarer.Client.UpdateFriendship(new UpdateFriendshipOptions { UserId = user.Id, Retweets = wantRetweets }, (friendship, response) =>
            {
                if (response.Error == null)
                {
                    if (wantRetweets)
                    {
                        account.NoRetweetUsers.Remove(user.Id);
                    }
                    else
                    {
                        account.NoRetweetUsers.Add(user.Id);
                    }
                }
            });
        }

        /// <summary>
        /// コンテキストメニュー「ブロック/ブロック解除」がクリック
        /// </summary>
        private void UserLinkBlockMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var account = (Application.Current.MainWindow as MainWindow).Accounts.CurrentItem;
            var user = (GetSourceElementFromMenuItem((MenuItem)sender).DataContext as Status).Body.User;
            // Block state is read from the cached BlockingUsers list. Each callback updates the
            // list with the id from the returned result, and the Contains check before Add keeps
            // the id from appearing twice.
            if (account.BlockingUsers.Contains(user.Id))
            {
                // ブロック解除
                account.Soarer.Client.UnblockUser(new UnblockUserOptions { UserId = user.Id }, (result, response) =>
                {
                    if (response.Error == null)
                    {
                        account.BlockingUsers.Remove(result.Id);
                    }
                });
            }
            else
            {
                // ブロック
                account.Soarer.Client.BlockUser(new BlockUserOptions { UserId = user.Id }, (result, response) =>
                {
                    if (response.Error == null && !account.BlockingUsers.Contains(result.Id))
                    {
                        account.BlockingUsers.Add(result.Id);
                    }
                });
            }
        }

        /// <summary>
        /// コンテキストメニュー「スパムを報告してブロック」がクリック
        /// </summary>
        private void UserLinkReportForSpamMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var account = (Application.Current.MainWindow as MainWindow).Accounts.CurrentItem;
            var user = (GetSourceElementFromMenuItem((MenuItem)sender).DataContext as Status).Body.User;
            // A successful spam report also adds the returned user id to BlockingUsers, so the
            // next menu offers unblocking for that user.
            account.Soarer.Client.ReportSpam(new ReportSpamOptions { UserId = user.Id }, (result, response) =>
            {
                if (response.Error == null && !account.BlockingUsers.Contains(result.Id))
                {
                    account.BlockingUsers.Add(result.Id);
                }
            });
        }

        /// <summary>
        /// コンテキストメニュー「twitter.comで見る」がクリック
        /// </summary>
        private void UserLinkShowWebMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var user = (GetSourceElementFromMenuItem((MenuItem)sender).DataContext as Status).Body.User;
            // The screen name is appended to the profile address, and the result is handed to the
            // shell to open.
            System.Diagnostics.Process.Start("https://twitter.com/" + user.ScreenName);
        }

        /// <summary>
        /// コンテキストメニュー「whotwiで見る」がクリック
        /// </summary>
        private void UserLinkShowWhotwiMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var user = (GetSourceElementFromMenuItem((MenuItem)sender).DataContext as Status).Body.User;
            // Same approach as the profile link, except the screen name goes into a search query
            // parameter of an external service.
            System.Diagnostics.Process.Start("http://whotwi.com/w/search?screen_name=" + user.ScreenName);
        }

        #endregion
        #region HashTagリンク系イベント

        /// <summary>
        /// コンテキストメニュー「コピー」がクリック
        /// </summary>
        private void HashTagLinkCopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // #で始まるリンクのHashTagをコピーする
            var hashTagLink = GetSourceElementFromMenuItem(sender as MenuItem) as Hyperlink;
            if (hashTagLink != null)
            {
                // Hashtag links keep the tag without its # in Tag, so the # is added back before
                // copying.
                Clipboard.SetText("#" + hashTagLink.Tag);
            }
        }

        /// <summary>
        /// コンテキストメニュー「ハッシュタグをミュート」がクリック
        /// </summary>
        private void HashTagLinkMuteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // #で始まるリンクのHashTagをMuteリストに加える
            var hashTagLink = GetSourceElementFromMenuItem(sender as MenuItem) as Hyperlink;
            var HashTag = hashTagLink.Tag as string;
            var window = new SettingWindow(Application.Current.MainWindow as MainWindow, SettingWindow.Category.Mute);
            window.Owner = Application.Current.MainWindow;
            window.HashTagMuteTextBox.AppendText("#" + HashTag);
            // The selection covers the # plus the tag, so the tag wpf gives a length of 4.
            window.HashTagMuteTextBox.SelectionLength = HashTag.Length + 1;
            window.HashTagMuteTextBox.Focus();
            window.ShowDialog();
        }

        #endregion

        #region Client系イベント

        /// <summary>
        /// ClientをMute
        /// </summary>
        private void ClientLinkMuteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var clientLink = GetSourceElementFromMenuItem(sender as MenuItem) as Hyperlink;
            // The client to mute is the Status's ClientName. It is inserted without any prefix and
            // selected in full.
            var ClientName = (clientLink.DataContext as Status).ClientName;
            var window = new SettingWindow(Application.Current.MainWindow as MainWindow, SettingWindow.Category.Mute);
            window.Owner = Application.Current.MainWindow;
            window.ClientMuteTextBox.AppendText(ClientName);
            window.ClientMuteTextBox.SelectionLength = ClientName.Length;
            window.ClientMuteTextBox.Focus();
            window.ShowDialog();
        }

        #endregion

        /// <summary>
        /// TextBlockのContextMenuがOpenされる
        /// </summary>
        private void TextBlockContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            var senderStatus = contextMenu.DataContext as Status;
            var placementTarget = contextMenu.PlacementTarget;
            // Fixed positions again: index 5 is retweet, 7 is favorite, 9 is the separator and 10
            // is the item shown for the user's own accounts. The menu markup must keep this order.
            var goToRtMenuItem = contextMenu.Items[5] as MenuItem;
            var goToFavMenuItem = contextMenu.Items[7] as MenuItem;
            var separator = contextMenu.Items[9] as Separator;
            var goToWindowsMenuItem = contextMenu.Items[10] as MenuItem;
            var currentPage = ApplicationHelper.FindAncestor<TimelineControl>(placementTarget);
            // The favorite item switches both its wording and its icon on the Status's IsFavorited
            // flag, offering to remove a favorite that already exists.
            if (senderStatus.Body.IsFavorited)
            {
                goToFavMenuItem.Header = "お気に入り解除(_F)";
                (goToFavMenuItem.Icon as Image).Source = ResourceHelper.GetResource("Timeline/favorite_done.png");
            }
            else
            {
                goToFavMenuItem.Header = "お気に入り(_F)";
                (goToFavMenuItem.Icon as Image).Source = ResourceHelper.GetResource("Timeline/favorite_light.png");
            }
            // Retweet is disabled for the current account's own statuses, compared by screen name,
            // and for protected authors. The == true test treats any value other than true as not
            // protected.
            if (currentPage.MainWindow.Accounts.CurrentItem.User.ScreenName == senderStatus.Body.User.ScreenName)
            {
                goToRtMenuItem.IsEnabled = false;
                (goToRtMenuItem.Icon as Image).Source = ResourceHelper.GetResource("Timeline/retweet_disabled.png");
            }
            else
            {
                if (senderStatus.Body.User.IsProtected == true)
                {
                    goToRtMenuItem.IsEnabled = false;
                    (goToRtMenuItem.Icon as Image).Source = ResourceHelper.GetResource("Timeline/retweet_disabled.png");
                }
                else
                {
                    goToRtMenuItem.IsEnabled = true;
                    (goToRtMenuItem.Icon as Image).Source = ResourceHelper.GetResource("Timeline/retweet_light.png");
                }
            }
            // The extra section appears only when the author matches the screen name of an account
            // that has a user loaded and a Succeeded login status. Accounts still logging in or
            // whose login failed are ignored.
            if (currentPage.MainWindow.Accounts.Where(x => x.User != null && x.Status == LogInStatus.Succeeded).Any(x => x.User.ScreenName == senderStatus.Body.User.ScreenName))
            {
                separator.Visibility = Visibility.Visible;
                goToWindowsMenuItem.Visibility = Visibility.Visible;
            }
            else
            {
                separator.Visibility = Visibility.Collapsed;
                goToWindowsMenuItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// TextBlock系ContextMenuのイベントに使う共通メソッド
        /// </summary>
        private MainWindow GetMainWindowFromMenuItem(MenuItem item)
        {
            // Resolves the main window through the TimelineControl that encloses the menu's
            // PlacementTarget, so every status action below runs against the window hosting that
            // timeline.
            var contextMenu = item.Parent as ContextMenu;
            var placementTarget = contextMenu.PlacementTarget as FrameworkElement;
            var currentPage = ApplicationHelper.FindAncestor<TimelineControl>(placementTarget);
            return currentPage.MainWindow;
        }

        /// <summary>
        /// 返信
        /// </summary>
        private void ReplyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // The Status is read from the menu item's DataContext, which it takes from the
            // ContextMenu. Each action below passes it, together with the main window, to the
            // matching static TimelineControl method.
            var senderStatus = menuItem.DataContext as Status;
            var mainWindow = GetMainWindowFromMenuItem(menuItem);
            TimelineControl.Reply(mainWindow, senderStatus);
        }

        /// <summary>
        /// RT
        /// </summary>
        private void RetweetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var senderStatus = menuItem.DataContext as Status;
            var mainWindow = GetMainWindowFromMenuItem(menuItem);
            TimelineControl.Retweet(mainWindow, senderStatus);
        }

        /// <summary>
        /// 引RT
        /// </summary>
        private void QuoteRetweetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var senderStatus = menuItem.DataContext as Status;
            var mainWindow = GetMainWindowFromMenuItem(menuItem);
            TimelineControl.QuoteRetweet(mainWindow, senderStatus);
        }

        /// <summary>
        /// Fav
        /// </summary>
        private void FavoriteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var senderStatus = menuItem.DataContext as Status;
            var mainWindow = GetMainWindowFromMenuItem(menuItem);
            TimelineControl.Favorite(mainWindow, senderStatus);
        }

        /// <summary>
        /// 会話を表示
        /// </summary>
        private void ConversationMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var senderStatus = menuItem.DataContext as Status;
            var mainWindow = GetMainWindowFromMenuItem(menuItem);
            TimelineControl.Conversation(mainWindow, senderStatus);
        }

        /// <summary>
        /// つぶやきを削除
        /// </summary>
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var senderStatus = menuItem.DataContext as Status;
            var mainWindow = GetMainWindowFromMenuItem(menuItem);
            TimelineControl.DeleteStatus(mainWindow, senderStatus);
        }
    }
}
