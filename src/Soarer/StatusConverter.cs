/*
 * Turns a status into a WPF flow document for the timeline. Convert hands the tweet body to
 * ParseTweet, which walks the entities in text order and cuts the decoded text into plain runs and
 * hyperlinks. Along the way it builds two strings, a display text and a full text that uses
 * expanded link targets, and Convert writes both back onto the status. Links that match a known
 * service become ThumbnailData entries, and each one is later rendered as a clickable image whose
 * Tag and click handler depend on ImageViewMode. Some images start as a placeholder and are filled
 * by web requests whose callbacks set the image source and may rewrite the link's Tag, so each
 * link must already be built and tagged before those helpers start.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Soarer.Properties;
using Soarer.Settings;
using Soarer.Twitter;
using Soarer.Win32;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Soarer
{
	/// <summary>
	/// Multi-value converter that expects values[0] to be a Status and values[1] a Settings
	/// instance, in that order.
	/// </summary>
	public class StatusConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Status.Body is read below without a null check, so the first binding value must be a
			// Status.
			var status = values[0] as Status;
			var settings = values[1] as Settings.Settings;
			string text, fullText;
			// status.Image is passed through as the icon that preview windows receive.
			var inlines = this.ParseTweet(status.Body, status.Image, settings, out text, out fullText);
			status.Text = text;
			status.FullText = fullText;
			// The inlines still belong to the TextBlock that built them, so they are copied into a
			// separate list before AddRange enumerates them.
			var result = new List<Inline>(inlines);
			var paragraph = new Paragraph();
			paragraph.Inlines.AddRange(result);
			return new NoScrollFlowDocument(paragraph);
		}

		/// <summary>
		/// Only the forward direction is supported; any binding that tries to convert back ends up
		/// here and throws.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Shared by every conversion and used to show display URLs in Unicode form when they are
		/// IDN-encoded.
		/// </summary>
		static private IdnMapping idn = new IdnMapping();

		/// <summary>
		/// index is a cursor into TextDecoded. Each entity branch appends the text between index
		/// and the entity, then appends the link, then moves index past it, so entities must come
		/// in text order. text gets the shown link text, while fullText gets the expanded URL for
		/// media and URL entities.
		/// </summary>
		private InlineCollection ParseTweet(TweetSharp.TwitterStatus tweet, BitmapImage icon, Settings.Settings settings, out string text, out string fullText)
		{
			var imageLinks = new List<ThumbnailData>();
			var textBlock = new TextBlock();
			var index = 0;
			text = "";
			fullText = "";
			// When extended entities exist, their media list, in reverse order, replaces
			// Entities.Media before the entities are enumerated.
			if (tweet.Entities != null && tweet.ExtendedEntities != null) {
				tweet.Entities.Media = tweet.ExtendedEntities.Media.Reverse().ToList();
			}
			if (tweet.Entities != null) {
				foreach (var entity in tweet.Entities) {
					if (entity is TweetSharp.TwitterMention) {
						var mention = (TweetSharp.TwitterMention)entity;
						// Matches either the ASCII or the full-width at sign, case-insensitively,
						// starting at the cursor so that text already consumed is never matched
						// again.
						var i = new Regex("[@＠]" + mention.ScreenName, RegexOptions.IgnoreCase).Match(tweet.TextDecoded, index).Index;
						var plainText = tweet.TextDecoded.Substring(index, i - index);
						textBlock.Inlines.Add(plainText);
						text += plainText;
						fullText += plainText;
						// The link text is cut from the tweet itself, so its original casing and
						// sign are kept; both signs are one char long, so the "@" prefix gives the
						// right length.
						var linkText = tweet.TextDecoded.Substring(i, ("@" + mention.ScreenName).Length);
						var hyperlink = new Hyperlink(new Run(linkText)) {
							NavigateUri = new Uri("https://twitter.com/" + mention.ScreenName),
							ToolTip = mention.Name + "\n@" + mention.ScreenName,
							Tag = mention.ScreenName,
							ContextMenu = Application.Current.FindResource("UserLinkContextMenu") as ContextMenu
						};
						hyperlink.SetResourceReference(TextElement.ForegroundProperty, "TimelineLinkForeground");
						hyperlink.Click += userLink_Click;
						text += linkText;
						fullText += linkText;
						textBlock.Inlines.Add(hyperlink);
						// Example: for "hi @bob x", index 0 finds i = 3, the plain text is "hi ",
						// the link is "@bob", and index becomes 7.
						index = i + ("@" + mention.ScreenName).Length;
					} else if (entity is TweetSharp.TwitterMedia) {
						var media = (TweetSharp.TwitterMedia)entity;
						var j = tweet.TextDecoded.IndexOf(media.Url, index);
						// When the media URL is not found at or after the cursor, no text link is
						// made and index stays put, but the thumbnail below is still added.
						if (j >= 0) {
							var plainText = tweet.TextDecoded.Substring(index, tweet.TextDecoded.IndexOf(media.Url, index) - index);
							textBlock.Inlines.Add(plainText);
							text += plainText;
							fullText += plainText;
							var linkText = media.DisplayUrl;
							var hyperlink = new Hyperlink(new Run(linkText)) {
								NavigateUri = new Uri(media.Url),
								ToolTip = media.ExpandedUrl,
								ContextMenu = Application.Current.FindResource("LinkContextMenu") as ContextMenu
							};
							hyperlink.SetResourceReference(TextElement.ForegroundProperty, "TimelineLinkForeground");
							hyperlink.Click += link_Click;
							text += linkText;
							// The display URL goes to text and the expanded URL to fullText.
							fullText += media.ExpandedUrl;
							textBlock.Inlines.Add(hyperlink);
							index = j + media.Url.Length;
						}
						var imageLink = new ThumbnailData(media.MediaUrlHttps, media.ExpandedUrl, WebService.Twitter, tweet.IdStr);
						// The large size, when present, is carried into ImagePreviewData later.
						if (media.Sizes != null && media.Sizes.Large != null) {
							imageLink.Size = new Size(media.Sizes.Large.Width, media.Sizes.Large.Height);
						}
						imageLinks.Add(imageLink);
					} else if (entity is TweetSharp.TwitterUrl) {
						var url = (TweetSharp.TwitterUrl)entity;
						// The URL's position is searched from the cursor here and again when index
						// is advanced; index does not change in between, so both searches give the
						// same position.
						var plainText = tweet.TextDecoded.Substring(index, tweet.TextDecoded.IndexOf(url.Value, index) - index);
						text += plainText;
						fullText += plainText;
						textBlock.Inlines.Add(plainText);
						string linkText;
						try {
							// GetUnicode throws on labels it cannot map, so any failure keeps the
							// raw display URL.
							linkText = idn.GetUnicode(url.DisplayUrl);
						} catch {
							linkText = url.DisplayUrl;
						}
						var hyperlink = new Hyperlink(new Run(linkText)) {
							NavigateUri = new Uri(url.Value),
							ToolTip = url.ExpandedValue,
							ContextMenu = Application.Current.FindResource("LinkContextMenu") as ContextMenu
						};
						hyperlink.SetResourceReference(TextElement.ForegroundProperty, "TimelineLinkForeground");
						// Captures the numeric status id from a status link, with or without the
						// "#!/" segment and with "status" or "statuses".
						var pattern = @"^https?:\/\/twitter\.com\/(?:#!\/)?[a-z0-9_]+\/status(?:es)?\/(?<id>\d+)$";
						Match match;
						if ((match = Regex.Match(url.ExpandedValue, pattern, RegexOptions.IgnoreCase)).Success) {
							// Status links open a conversation window on a stub Status that
							// carries only the parsed id; match is declared inside the loop, so
							// each handler keeps its own match.
							hyperlink.Click += (sender, e) => new ConversationWindow(Application.Current.MainWindow as MainWindow, new Status {
								Body = new TweetSharp.TwitterStatus {
									Id = long.Parse(match.Groups["id"].Value)
								}
							}).Show();
						} else {
							hyperlink.Click += link_Click;
						}
						text += linkText;
						fullText += url.ExpandedValue;
						textBlock.Inlines.Add(hyperlink);
						index = tweet.TextDecoded.IndexOf(url.Value, index) + url.Value.Length;
						// The checks run in order and the first match wins. Display URLs of the
						// pic form count only when the author is not protected, and both the Pixiv
						// and NicoLive patterns map to OgpServices.
						var service = WebService.None;
						if (url.DisplayUrl.StartsWith("pic.twitter.com") && tweet.User.IsProtected == false) {
							service = WebService.Twitter;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.TwitpicPattern, RegexOptions.IgnoreCase)) {
							service = WebService.Twitpic;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.TwipplePattern, RegexOptions.IgnoreCase)) {
							service = WebService.Twipple;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.PhotozouPattern, RegexOptions.IgnoreCase)) {
							service = WebService.Photozou;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.YfrogPattern, RegexOptions.IgnoreCase)) {
							service = WebService.Yfrog;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.InstagramPattern, RegexOptions.IgnoreCase)) {
							service = WebService.Instagram;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.NicoSeigaPattern, RegexOptions.IgnoreCase)) {
							service = WebService.NicoSeiga;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.MobypicturePattern, RegexOptions.IgnoreCase)) {
							service = WebService.Mobypicture;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.YouTubePattern, RegexOptions.IgnoreCase)) {
							service = WebService.YouTube;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.NicoVideoPattern, RegexOptions.IgnoreCase)) {
							service = WebService.NicoVideo;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.NicoVideoApiPattern, RegexOptions.IgnoreCase)) {
							service = WebService.NicoVideoApi;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.TwitCastingPattern, RegexOptions.IgnoreCase)) {
							service = WebService.TwitCasting;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.TwitCastingShortenedPattern, RegexOptions.IgnoreCase)) {
							service = WebService.TwitCastingShortened;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.GyazoPattern, RegexOptions.IgnoreCase)) {
							service = WebService.Gayzo;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.TumblrPattern, RegexOptions.IgnoreCase)) {
							service = WebService.Tumblr;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.VinePattern, RegexOptions.IgnoreCase)) {
							service = WebService.Vine;
						} else if (Regex.IsMatch(url.ExpandedValue, Resources.PixivPattern, RegexOptions.IgnoreCase) || Regex.IsMatch(url.ExpandedValue, Resources.NicoLivePattern, RegexOptions.IgnoreCase)) {
							service = WebService.OgpServices;
						}
						if (service != WebService.None) {
							// For these links the expanded URL serves as both the thumbnail source
							// and the page URL.
							imageLinks.Add(new ThumbnailData(url.ExpandedValue, url.ExpandedValue, service, tweet.IdStr));
						}
					} else if (entity is TweetSharp.TwitterHashTag) {
						var hashTag = (TweetSharp.TwitterHashTag)entity;
						// Matches the ASCII or the full-width hash sign; unlike mentions, this
						// match is case-sensitive.
						var j = new Regex("[#＃]" + hashTag.Text).Match(tweet.TextDecoded, index).Index;
						var plainText = tweet.TextDecoded.Substring(index, j - index);
						text += plainText;
						fullText += plainText;
						textBlock.Inlines.Add(plainText);
						var linkText = tweet.TextDecoded.Substring(j, ("#" + hashTag.Text).Length);
						var hyperlink = new Hyperlink(new Run(linkText)) {
							Tag = hashTag.Text,
							ContextMenu = Application.Current.FindResource("HashTagLinkContextMenu") as ContextMenu,
							NavigateUri = new Uri("https://twitter.com/search?q=%23" + hashTag.Text)
						};
						hyperlink.SetResourceReference(TextElement.ForegroundProperty, "TimelineLinkForeground");
						hyperlink.Click += searchLink_Click;
						text += linkText;
						fullText += linkText;
						textBlock.Inlines.Add(hyperlink);
						index = j + ("#" + hashTag.Text).Length;
					}
				}
			}
			// Whatever follows the last entity, or the whole text when there are no entities, is
			// added as one plain run.
			if (index < tweet.TextDecoded.Length) {
				var plainText = tweet.TextDecoded.Substring(index);
				text += plainText;
				fullText += plainText;
				textBlock.Inlines.Add(plainText);
			}
			// With no thumbnails the text inlines are returned as they are.
			if (imageLinks.Count == 0) {
				return textBlock.Inlines;
			}
			// The line break is added only when thumbnails are shown, but the images below are
			// built in either case and their visibility is bound to the same setting.
			if (settings.View.Timeline.ShowThumbnail) {
				textBlock.Inlines.Add(new LineBreak());
			}
			foreach (var imageLink in imageLinks) {
				string previewUrl, imageUrl, videoId;
				// Services that set no preview URL keep it empty, so the placeholder stays until
				// one of the helpers below fills it.
				previewUrl = imageUrl = videoId = "";
				ImageViewMode viewMode;
				switch (imageLink.Service) {
					case WebService.Twitter:
						// A Twitter URL containing "/status/" is treated as an animated GIF page;
						// any other Twitter URL is a media file addressed with size suffixes.
						if (imageLink.Url.Contains("/status/")) {
							viewMode = ImageViewMode.VideoPreview;
						} else {
							previewUrl = imageLink.Url + ":thumb";
							imageUrl = imageLink.Url + ":orig";
							viewMode = ImageViewMode.ImagePreview;
						}
						break;
					case WebService.Twitpic:
						previewUrl = imageLink.Url.Replace("twitpic.com/", "twitpic.com/show/mini/");
						imageUrl = imageLink.Url.Replace("twitpic.com/", "twitpic.com/show/full/");
						viewMode = ImageViewMode.ImagePreview;
						break;
					case WebService.Twipple:
						previewUrl = imageLink.Url.Replace("p.twipple.jp/", "p.twipple.jp/show/thumb/");
						imageUrl = imageLink.Url.Replace("p.twipple.jp/", "p.twipple.jp/show/orig/");
						viewMode = ImageViewMode.ImagePreview;
						break;
					case WebService.Photozou:
						previewUrl = Regex.Replace(imageLink.Url, @"photo\/show\/[\d]+\/", "p/thumb/", RegexOptions.IgnoreCase);
						imageUrl = Regex.Replace(imageLink.Url, @"photo\/show\/[\d]+\/", "p/img/", RegexOptions.IgnoreCase);
						viewMode = ImageViewMode.ImagePreview;
						break;
					case WebService.Yfrog:
						previewUrl = imageLink.Url + ":small";
						viewMode = ImageViewMode.Browser;
						break;
					case WebService.Instagram:
						// Group 1 of the pattern is the post's base URL, and the media path with a
						// size query is appended to it.
						previewUrl = Regex.Match(imageLink.Url, Resources.InstagramPattern, RegexOptions.IgnoreCase).Groups[1] + "/media/?size=t";
						imageUrl = Regex.Match(imageLink.Url, Resources.InstagramPattern, RegexOptions.IgnoreCase).Groups[1] + "/media/?size=l";
						viewMode = ImageViewMode.ImagePreview;
						break;
					case WebService.NicoSeiga:
						videoId = Regex.Match(imageLink.Url, Resources.NicoSeigaPattern, RegexOptions.IgnoreCase).Groups[1].Value;
						previewUrl = "http://lohas.nicoseiga.jp/thumb/" + videoId + "i";
						viewMode = ImageViewMode.Browser;
						break;
					case WebService.Mobypicture:
						previewUrl = imageLink.Url + ":square";
						imageUrl = imageLink.Url + ":full";
						viewMode = ImageViewMode.ImagePreview;
						break;
					case WebService.YouTube:
						videoId = Regex.Match(imageLink.Url, Resources.YouTubePattern, RegexOptions.IgnoreCase).Groups[1].Value;
						previewUrl = "http://i.ytimg.com/vi/" + videoId + "/mqdefault.jpg";
						viewMode = ImageViewMode.VideoPreview;
						break;
					case WebService.NicoVideo:
						videoId = Regex.Match(imageLink.Url, Resources.NicoVideoPattern, RegexOptions.IgnoreCase).Groups[1].Value;
						// The numeric id modulo 4, plus 1, picks the thumbnail host number: id
						// 12345 gives 12345 % 4 = 1, plus 1 = 2. long.Parse throws unless the
						// captured group is all digits. The id then gets the "sm" prefix for the
						// video window.
						previewUrl = "http://tn-skr" + (long.Parse(videoId) % 4 + 1) + ".smilevideo.jp/smile?i=" + videoId;
						videoId = "sm" + videoId;
						viewMode = ImageViewMode.VideoPreview;
						break;
					case WebService.NicoVideoApi:
						videoId = Regex.Match(imageLink.Url, Resources.NicoVideoApiPattern, RegexOptions.IgnoreCase).Groups[1].Value;
						viewMode = ImageViewMode.VideoPreview;
						break;
					case WebService.TwitCasting:
						videoId = Regex.Match(imageLink.Url, Resources.TwitCastingPattern, RegexOptions.IgnoreCase).Groups[1].Value;
						previewUrl = imageLink.Url + "/thumbstream/live-1";
						viewMode = ImageViewMode.VideoPreview;
						break;
					// These services have no preview URL yet; the helpers started below fetch one.
					case WebService.TwitCastingShortened:
						viewMode = ImageViewMode.VideoPreview;
						break;
					case WebService.Gayzo:
						viewMode = ImageViewMode.ImagePreview;
						break;
					case WebService.Vine:
						viewMode = ImageViewMode.VideoPreview;
						break;
					case WebService.Tumblr:
					case WebService.OgpServices:
						viewMode = ImageViewMode.Browser;
						break;
					// Any service without a case, such as None, gets no thumbnail at all.
					default:
						continue;
				}
				// Video thumbnails are 100 by 75 and image thumbnails 75 by 75, and both begin
				// with the bundled placeholder.
				var image = new Image {
					Width = viewMode == ImageViewMode.VideoPreview ? 100 : 75,
					Height = 75,
					Stretch = System.Windows.Media.Stretch.UniformToFill,
					Margin = new Thickness(0, 6, 4, 0),
					Source = ResourceHelper.GetResource("Timeline/thumbnail.png"),
					ContextMenu = Application.Current.FindResource("MediaContextMenu") as ContextMenu
				};
				Uri uri;
				// Only an absolute preview URL replaces the placeholder.
				if (Uri.TryCreate(previewUrl, UriKind.Absolute, out uri)) {
					image.BeginInit();
					image.Source = new BitmapImage(uri);
					image.EndInit();
				}
				// The binding source is the current bool value itself, and VisibilityConverter
				// turns it into the image's Visibility.
				image.SetBinding(UIElement.VisibilityProperty, new Binding {
					Converter = new VisibilityConverter(),
					Source = settings.View.Timeline.ShowThumbnail
				});
				RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
				RenderOptions.SetEdgeMode(image, EdgeMode.Aliased);
				// The hyperlink wraps the image without an underline or focus rectangle.
				var link = new Hyperlink {
					FocusVisualStyle = null,
					TextDecorations = null
				};
				link.Inlines.Add(image);
				if (viewMode == ImageViewMode.ImagePreview) {
					// The caption is "@screenname: " followed by the whole display text, which is
					// complete by this point because the entity loop has finished.
					link.Tag = new Twitter.ImagePreviewData(icon, imageUrl, imageLink.PageUrl, "@" + tweet.User.ScreenName + ": " + text, imageLink.Id) {
						Size = imageLink.Size
					};
					link.Click += imageLink_Click;
				} else if (viewMode == ImageViewMode.VideoPreview) {
					if (imageLink.Service == WebService.Twitter) {
						// Twitter GIF pages get the tweet text and icon; GetTwitterGifImage fills
						// in the mp4 URL and the size later.
						link.Tag = new Twitter.VideoPreviewData(imageLink.Url, videoId, text, icon);
					} else {
						link.Tag = new Twitter.VideoPreviewData(imageLink.Url, videoId, imageLink.Service);
					}
					link.Click += videoLink_Click;
				} else {
					Uri uri2;
					// Browser mode opens NavigateUri, which is set only when the URL is absolute.
					if (Uri.TryCreate(imageLink.Url, UriKind.Absolute, out uri2)) {
						link.NavigateUri = uri2;
					}
					link.Click += link_Click;
				}
				// Each helper starts after the Tag is set, because some of them rewrite it. Gayzo
				// links carry an ImagePreviewData Tag from the case above, and that is the type
				// GetOgpServiceThumbnails casts to.
				if (imageLink.Service == WebService.NicoVideoApi) {
					GetNicoVideoThumbnailImage(image, videoId);
				} else if (imageLink.Service == WebService.Gayzo) {
					GetOgpServiceThumbnails(image, imageLink.Url, link);
				} else if (imageLink.Service == WebService.OgpServices || imageLink.Service == WebService.Vine || imageLink.Service == WebService.Tumblr) {
					GetOgpServiceThumbnails(image, imageLink.Url);
				} else if (imageLink.Service == WebService.TwitCastingShortened) {
					ExpandTwitCastingShortenedUrl(image, imageLink.Url, link);
				} else if (imageLink.Service == WebService.Twitter && viewMode == ImageViewMode.VideoPreview) {
					GetTwitterGifImage(image, imageLink.Url, link);
				}
				textBlock.Inlines.Add(link);
			}
			return textBlock.Inlines;
		}

		/// <summary>
		/// Opens the link's NavigateUri through the shell, which starts the default handler.
		/// </summary>
		void link_Click(object sender, RoutedEventArgs e)
		{
			Process.Start(((Hyperlink)sender).NavigateUri.ToString());
		}

		/// <summary>
		/// The screen name is read back from NavigateUri: for a URI ending in "/bob", index points
		/// just past the last slash and the window opens for "bob".
		/// </summary>
		void userLink_Click(object sender, RoutedEventArgs e)
		{
			var link = sender as Hyperlink;
			var url = link.NavigateUri.ToString();
			var index = url.LastIndexOf('/') + 1;
			var window = new UserWindow(url.Substring(index), Application.Current.MainWindow as MainWindow);
			window.Show();
		}

		/// <summary>
		/// Hashtag links open their search URI through the shell; the Tag holding the tag text is
		/// not used here.
		/// </summary>
		void searchLink_Click(object sender, RoutedEventArgs e)
		{
			var uri = ((Hyperlink)sender).NavigateUri.ToString();
			Process.Start(uri);
		}

		/// <summary>
		/// The Tag set in ParseTweet carries everything the preview window needs.
		/// </summary>
		void imageLink_Click(object sender, RoutedEventArgs e)
		{
			var window = new ImagePreviewWindow(((Hyperlink)sender).Tag as ImagePreviewData);
			window.Show();
		}

		void videoLink_Click(object sender, RoutedEventArgs e)
		{
			var window = new VideoPreviewWindow(((Hyperlink)sender).Tag as VideoPreviewData);
			window.Show();
		}

		/// <summary>
		/// Fetches the video's info XML and, if a thumbnail_url element holds an absolute URL,
		/// swaps it in for the placeholder. A cancelled, failed or malformed response leaves the
		/// placeholder in place. WebClient raises its completion event on the context that started
		/// the download.
		/// </summary>
		private void GetNicoVideoThumbnailImage(Image image, string videoId)
		{
			var wc = new WebClient { Encoding = Encoding.UTF8 };
			wc.DownloadStringCompleted += (sender, e) =>
			{
				if (e.Cancelled || e.Error != null) return;
				var xml = new XmlDocument();
				// With no resolver, the document's DTD and external references are not fetched.
				xml.XmlResolver = null;
				try { xml.LoadXml(e.Result); } catch (XmlException) { return; }
				// Takes the first thumbnail_url element found anywhere in the document.
				var node = xml.SelectSingleNode("//thumbnail_url");
				if (node == null) return;
				var thumbnailUrl = node.InnerText;
				if (string.IsNullOrEmpty(thumbnailUrl)) return;
				BitmapImage bitmap;
				Uri uri;
				if (Uri.TryCreate(thumbnailUrl, UriKind.Absolute, out uri)) {
					bitmap = new BitmapImage(uri);
				}
				else {
					return;
				}
				image.BeginInit();
				image.Source = bitmap;
				image.EndInit();
			};
			wc.DownloadStringAsync(new Uri("http://ext.nicovideo.jp/api/getthumbinfo/" + videoId));
		}

		/// <summary>
		/// Loads the page HTML, takes the first meta tag with property="og:image", and then
		/// downloads that image with the page as Referer. When a hyperlink is passed, its
		/// ImagePreviewData Tag also gets the full image URL scraped with GyazoImageUrlPattern.
		/// </summary>
		private void GetOgpServiceThumbnails(Image image, string url, Hyperlink hyperlink = null)
		{
			var wc = new WebClient { Encoding = Encoding.UTF8 };
			wc.DownloadStringCompleted += (sender, e) =>
			{
				if (e.Cancelled || e.Error != null) return;
				var metaTags = Regex.Matches(e.Result, Resources.MetaTagPattern).Cast<Match>();
				var ogMetaMatch = metaTags.FirstOrDefault(x => x.Value.Contains("property=\"og:image\""));
				if (ogMetaMatch == null) return;
				var ogMetaImage = ogMetaMatch.Value;
				// The content value must be double-quoted and use only the listed characters;
				// otherwise src is empty, TryCreate fails and nothing more is fetched.
				string src = Regex.Match(ogMetaImage, "content=\"([\\w/:%#\\$&\\?\\(\\)~\\.=\\+\\-]+)\"").Groups[1].Value;
				var gyazo = Regex.Match(e.Result, Resources.GyazoImageUrlPattern).Groups[1].Value;
				var bitmap = new BitmapImage();
				if (Uri.TryCreate(src, UriKind.Absolute, out var uri)) {
					// The second request reuses the captured variable for a new client, so the
					// HTML request's client is no longer referenced here.
					wc = new WebClient();
					wc.Headers.Add("Referer", url);
					wc.DownloadDataCompleted += (_sender, _e) =>
					{
						if (_e.Cancelled || _e.Error != null) return;
						bitmap.BeginInit();
						// The image is decoded from the downloaded bytes rather than from the URL,
						// so the Referer header set above applies to the request.
						bitmap.StreamSource = new MemoryStream(_e.Result);
						bitmap.EndInit();
						image.BeginInit();
						image.Source = bitmap;
						image.EndInit();
						// Only the Gayzo call passes a hyperlink, and its Tag must be
						// ImagePreviewData.
						if (hyperlink != null) {
							(hyperlink.Tag as ImagePreviewData).Url = gyazo;
						}
					};
					wc.DownloadDataAsync(uri);
				}
			};
			wc.DownloadStringAsync(new Uri(url));
		}

		/// <summary>
		/// Scrapes the GIF thumbnail, the mp4 source and its size from the media page. The link Tag
		/// must be VideoPreviewData whose GifData is set. When the size attributes are missing, the
		/// Tag is left as it is.
		/// </summary>
		private void GetTwitterGifImage(Image image, string url, Hyperlink link)
		{
			var wc = new WebClient { Encoding = Encoding.UTF8 };
			wc.DownloadStringCompleted += (sender, e) =>
			{
				if (e.Cancelled || e.Error != null) return;
				// The pattern needs src to come before the class attribute, and the URL may use
				// only the listed characters; otherwise src is empty and no thumbnail is fetched.
				var src = Regex.Match(e.Result, "<img src=\"([a-zA-Z0-9:\\/\\.\\-_]+)\" class=\"animated-gif-thumbnail\"").Groups[1].Value;
				var mp4 = Regex.Match(e.Result, "<source video-src=\"([a-zA-Z0-9:\\/\\.\\-_]+)\" type=\"video/mp4\"").Groups[1].Value;
				var m = Regex.Match(e.Result, "class=\"animated-gif\" data-height=\"(?<h>\\d+)\" data-width=\"(?<w>\\d+)\"");
				// When no mp4 source matches, Url is still overwritten, with an empty string.
				if (link != null && m.Success) {
					((Twitter.VideoPreviewData)link.Tag).Url = mp4;
					((Twitter.VideoPreviewData)link.Tag).GifData.Width = int.Parse(m.Groups["w"].Value);
					((Twitter.VideoPreviewData)link.Tag).GifData.Height = int.Parse(m.Groups["h"].Value);
				}
				var bitmap = new BitmapImage();
				Uri uri;
				// The GIF thumbnail is downloaded as bytes and decoded into the placeholder image.
				if (Uri.TryCreate(src, UriKind.Absolute, out uri)) {
					wc = new WebClient();
					wc.DownloadDataCompleted += (_sender, _e) =>
					{
						if (_e.Cancelled || _e.Error != null) return;
						bitmap.BeginInit();
						bitmap.StreamSource = new MemoryStream(_e.Result);
						bitmap.EndInit();
						image.BeginInit();
						image.Source = bitmap;
						image.EndInit();
					};
					wc.DownloadDataAsync(uri);
				}
			};
			wc.DownloadStringAsync(new Uri(url));
		}

		/// <summary>
		/// Resolves the short URL on a background task by requesting it without following
		/// redirects, with a 10 second timeout, and keeping the Location header of any 3xx
		/// response. Any exception leaves the target null.
		/// </summary>
		private void ExpandTwitCastingShortenedUrl(Image image, string url, Hyperlink hyperlink = null)
		{
			string redirectedUri = null;
			Task.Factory.StartNew(() =>
			{
				try {
					var req = WebRequest.Create(url) as HttpWebRequest;
					req.AllowAutoRedirect = false;
					req.Timeout = 10000;
					using (var res = req.GetResponse() as HttpWebResponse) {
						if ((int)res.StatusCode >= 300 && (int)res.StatusCode <= 399) {
							redirectedUri = res.Headers["Location"];
						}
						res.Close();
					}
				} catch {}
			}).ContinueWith(task => {
				// Without a redirect target, the link keeps its short URL and the placeholder.
				if (string.IsNullOrEmpty(redirectedUri)) return;
				// The continuation runs on the default scheduler, so the UI objects are reached
				// through the image's dispatcher.
				image.Dispatcher.BeginInvoke(new Action(() =>
				{
					// Started from the UI thread, so the WebClient callbacks in
					// GetOgpServiceThumbnails return there too.
					GetOgpServiceThumbnails(image, redirectedUri);
					var id = Regex.Match(redirectedUri, Resources.TwitCastingPattern, RegexOptions.IgnoreCase).Groups[1].Value;
					// The one call site passes the link, whose Tag becomes a TwitCasting preview
					// for the expanded URL.
					hyperlink.Tag = new VideoPreviewData(redirectedUri, id, WebService.TwitCasting);
				}));
			});
		}

		/// <summary>
		/// Decides how a thumbnail behaves: ImagePreview opens ImagePreviewWindow, VideoPreview
		/// opens VideoPreviewWindow with a wider image, and Browser opens the link's URL.
		/// </summary>
		private enum ImageViewMode
		{
			ImagePreview,
			VideoPreview,
			Browser,
		}
	}
}
