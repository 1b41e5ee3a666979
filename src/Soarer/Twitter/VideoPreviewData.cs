using System.Windows.Media.Imaging;

namespace Soarer.Twitter
{
    /// <summary>
    /// What VideoPreviewWindow plays. GifData is set only for a Twitter GIF or video, whose size
    /// is filled in once the media page has been read.
    /// </summary>
    public class VideoPreviewData
    {
        public string Url { get; set; }
        public string VideoId { get; set; }
        public WebService Service { get; set; }
        public GifData GifData { get; set; }

        public VideoPreviewData(string url, string videoId, WebService service)
        {
            this.Url = url;
            this.VideoId = videoId;
            this.Service = service;
        }

        public VideoPreviewData(string url, string videoId, string text, BitmapImage icon)
            : this(url, videoId, WebService.Twitter)
        {
            this.GifData = new GifData() { Text = text, Icon = icon };
        }
    }

    public class GifData
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public string Text { get; set; }
        public BitmapImage Icon { get; set; }
    }
}
