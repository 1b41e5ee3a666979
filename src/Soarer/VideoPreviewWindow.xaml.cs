/*
 * Shows a video from one of several services inside an embedded browser window. The constructor
 * sizes and titles the window according to the service in VideoPreviewData. Window_Loaded then
 * either starts an async title lookup and navigates straight to generated embed HTML, or, for
 * Vine, waits until the page download supplies the video address. LoadHtmlTitle and LoadXmlTitle
 * update Title from WebClient callbacks, and the Vine callback also updates VideoId. GetEmbedHtml
 * builds a full-window page whose markup depends on the service, and the browser control is
 * disposed when the window closes.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Soarer.Twitter;

namespace Soarer
{
  /// <summary>
  /// VideoPreviewWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class VideoPreviewWindow : Window
  {
    /// <summary>
    /// Shared by every handler; the Vine download callback overwrites VideoId with the media URL
    /// before GetEmbedHtml reads it.
    /// </summary>
    VideoPreviewData _previewData;

    public VideoPreviewWindow(VideoPreviewData previewData)
    {
      InitializeComponent();

      _previewData = previewData;

      // ウィンドウサイズ計算
      double WindowVerticalBorder = SystemParameters.ResizeFrameVerticalBorderWidth;
      double WindowHorizontalBorder = SystemParameters.ResizeFrameHorizontalBorderHeight;
      double WindowCaptionHeight = SystemParameters.CaptionHeight + 1; // 境界を入れないと、たまにくっついちゃう。
      // Each size is the content size plus two frame borders, and the height also adds the
      // caption. With borders of 4 and a caption of 23 (24 here), the 640×360 default gives 648 ×
      // 392.
      if (_previewData.Service == WebService.Vine)
      {
        Width = 530 + WindowVerticalBorder + WindowVerticalBorder;
        Height = 530 + WindowHorizontalBorder + WindowHorizontalBorder + WindowCaptionHeight;
      }
      else if (previewData.Service == WebService.Twitter)
      {
        // Twitter sizes to GifData less 10 each way, so a 500×280 GIF leaves 490×270 inside the
        // borders.
        Width = _previewData.GifData.Width - 10 + WindowVerticalBorder + WindowVerticalBorder;
        Height = _previewData.GifData.Height - 10 + WindowHorizontalBorder + WindowHorizontalBorder + WindowCaptionHeight;
      }
      else
      {
        Width = 640 + WindowVerticalBorder + WindowVerticalBorder;
        Height = 360 + WindowHorizontalBorder + WindowHorizontalBorder + WindowCaptionHeight;
      }

      // ウィンドウタイトル
      switch (_previewData.Service)
      {
        // There is no Twitter case; its title and icon come from GifData once the window loads.
        case WebService.YouTube:
          Title = "YouTube";
          Icon = ResourceHelper.GetResource("YouTube.ico");
          break;
        case WebService.NicoVideo:
        case WebService.NicoVideoApi:
          Title = "ニコニコ動画";
          Icon = ResourceHelper.GetResource("NicoVideo.ico");
          break;
        case WebService.TwitCasting:
          Title = "TwitCasting: @" + previewData.VideoId + " さんのライブ";
          Icon = ResourceHelper.GetResource("TwitCasting.ico");
          // TwitCasting uses the 640×360 branch above, so its height is 360 plus borders, caption
          // and 36.
          Height = Height + 36;
          break;
        case WebService.Vine:
          Title = "Vine";
          Icon = ResourceHelper.GetResource("Vine.ico");
          break;
      }
    }

    // ウィンドウのロード時
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Vine skips immediate navigation, because LoadHtmlTitle navigates only after its download
      // fills VideoId. If the URL is invalid or the download fails, nothing is embedded.
      switch (_previewData.Service)
      {
        case WebService.YouTube:
        case WebService.NicoVideo:
        case WebService.NicoVideoApi:
        case WebService.TwitCasting:
          LoadXmlTitle();
          VideoWebBrowser.NavigateToString(GetEmbedHtml()); // Embed用のHtmlを表示してみる
          break;
        case WebService.Twitter:
          Icon = _previewData.GifData.Icon;
          Title = _previewData.GifData.Text;
          // Twitter and Vine embed a video with fixed width and height, and the window allows only
          // minimizing.
          ResizeMode = System.Windows.ResizeMode.CanMinimize;

          VideoWebBrowser.NavigateToString(GetEmbedHtml()); // Embed用のHtmlを表示してみる
          break;
        case WebService.Vine:
          LoadHtmlTitle();
          ResizeMode = System.Windows.ResizeMode.CanMinimize;
          break;
      }

      // The status text is hidden when any navigation completes, including Vine's later one.
      VideoWebBrowser.Navigated += (_sender, _e) => StatusTextBlock.Visibility = Visibility.Collapsed;
    }

    private void LoadHtmlTitle()
    {
      // WebClient raises DownloadStringCompleted through the captured synchronization context, so
      // this handler can set Title and drive the browser.
      var wc = new WebClient() { Encoding = Encoding.UTF8 };
      wc.DownloadStringCompleted += (sender, e) =>
      {
        // On cancellation or error the title stays "Vine" and no video is embedded.
        if (e.Cancelled || e.Error != null) return;
        // A failed match yields an empty Groups[1], so a page without og:title gives the title
        // "Vine: ".
        Title = "Vine: " + Regex.Match(e.Result, "<meta property=\"og:title\" content=\"([^\"]+)\">").Groups[1].Value;
        // The attribute value is HTML-escaped, so &amp; becomes & before the value is used as a
        // URL.
        _previewData.VideoId = WebUtility.HtmlDecode(Regex.Match(e.Result, "<meta itemprop=\"contentUrl\" content=\"([^\"]+)\" />").Groups[1].Value);
        VideoWebBrowser.NavigateToString(GetEmbedHtml()); // Embed用のHtmlを表示してみる
      };
      Uri uri;
      // A relative or malformed Url starts no download, so the callback never runs.
      if (Uri.TryCreate(_previewData.Url, UriKind.Absolute, out uri))
      {
        wc.DownloadStringAsync(uri);
      }
    }

    private void LoadXmlTitle()
    {
      var wc = new WebClient() { Encoding = Encoding.UTF8 };
      wc.DownloadStringCompleted += (sender, e) =>
      {
        if (e.Cancelled || e.Error != null) return;

        var doc = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities that the response
        // refers to.
        doc.XmlResolver = null;
        doc.LoadXml(e.Result);

        // An error document without a title keeps the constructor's title.
        switch (_previewData.Service)
        {
          case WebService.YouTube:
            if (doc.GetElementsByTagName("title").Count > 0)
              Title = "YouTube: " + doc.GetElementsByTagName("title")[0].InnerText;
            break;
          case WebService.NicoVideo:
          case WebService.NicoVideoApi:
            if (doc.SelectSingleNode("//title") != null)
              Title = "ニコニコ動画: " + doc.SelectSingleNode("//title").InnerText;
            break;
        }
      };

      Uri uri;
      // TwitCasting calls this method but has no case here, so it starts no download and keeps the
      // constructor's title.
      switch (_previewData.Service)
      {
        case WebService.YouTube:
          if (Uri.TryCreate("http://gdata.youtube.com/feeds/api/videos/" + _previewData.VideoId, UriKind.Absolute, out uri))
            wc.DownloadStringAsync(uri);
          break;
        case WebService.NicoVideo:
        case WebService.NicoVideoApi:
          if (Uri.TryCreate("http://ext.nicovideo.jp/api/getthumbinfo/" + _previewData.VideoId, UriKind.Absolute, out uri))
            wc.DownloadStringAsync(uri);
          break;
      }
    }

    // Embed用のHtmlを返す
    private String GetEmbedHtml()
    {
      // X-UA-Compatible asks the control for its newest document mode, and the style stretches the
      // embedded element over the page without scrollbars.
      var result = "<!doctype html><html><head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=Edge\"><style type=\"text/css\">";
      result = result + "html,body,iframe,object,embed{margin:0;padding:0;width:100%;height:100%;overflow:hidden;}</style></head><body>";

      var html = "";
      switch (_previewData.Service)
      {
        case WebService.YouTube:
          // HD1080
          html = "<iframe src=\"http://www.youtube.com/embed/" + WebUtility.HtmlEncode(_previewData.VideoId) + "?rel=0&vq=hd1080\" frameborder=\"0\" allowfullscreen></iframe>";
          break;
        case WebService.NicoVideo:
        case WebService.NicoVideoApi:
          html = "<script type=\"text/javascript\" src=\"http://ext.nicovideo.jp/thumb_watch/" + WebUtility.HtmlEncode(_previewData.VideoId) + "\"></script>";
          break;
        case WebService.TwitCasting:
          // ご本家様使用のインラインフレームだとFlash動かなくて表示できなかったのでEmbedタグが必要。
          html = "<object classid=\"clsid:d27cdb6e-ae6d-11cf-96b8-444553540000\" id=\"livestreamer\">";
          html += "<param name=\"allowScriptAccess\" value=\"always\"><param name=\"allowFullScreen\" value=\"true\">";
          html += "<param name=\"flashVars\" value=\"user=" + WebUtility.HtmlEncode(_previewData.VideoId) + "&lang=ja&mute=0&cupdate=0\">";
          html += "<param name=\"movie\" value=\"http://twitcasting.tv/swf/livestreamer2.swf\">";
          html += "<param name=\"quality\" value=\"high\"><param name=\"bgcolor\" value=\"#ffffff\">";
          html += "<embed src=\"http://twitcasting.tv/swf/livestreamer2.swf\" quality=\"high\" bgcolor=\"#ffffff\" width=\"320\" height=\"198\" name=\"livestreamer\" ";
          html += "id=\"livestreamderembed\" allowScriptAccess=\"always\" allowFullScreen=\"true\" type=\"application/x-shockwave-flash\" ";
          html += "flashVars=\"user=" + WebUtility.HtmlEncode(_previewData.VideoId) + "&lang=ja&mute=0&cupdate=0\"></object>";
          break;
        case WebService.Twitter:
          // Plays the preview's Url, not VideoId, looping at GifData's width and height.
          html = "<video autoplay loop src=\"" + WebUtility.HtmlEncode(_previewData.Url) + "\" width=\"" + WebUtility.HtmlEncode(_previewData.GifData.Width.ToString()) + "\" height=\"" + WebUtility.HtmlEncode(_previewData.GifData.Height.ToString()) + "\"></video>";
          break;
        case WebService.Vine:
          // VideoId now holds the decoded contentUrl taken from the Vine page.
          html = "<video controls autoplay muted loop src=\"" + WebUtility.HtmlEncode(_previewData.VideoId) + "\" width=\"540\" height=\"540\"></video>";
          break;
      }

      // A service with no case leaves html empty, giving a blank page.
      return result + html + "</body></html>";
    }

    // ウィンドウが閉じられた時
    private void Window_Closed(object sender, EventArgs e)
    {
      VideoWebBrowser.Dispose();
    }
  }
}
