using System.Windows;
using System.Windows.Media.Imaging;

namespace Soarer.Twitter
{
    /// <summary>
    /// What ImagePreviewWindow shows: the full-size image URL, the page it came from, the title
    /// text and the id used as the file name. A Size of 0 x 0 means the size is not known yet.
    /// </summary>
    public class ImagePreviewData
    {
        public BitmapImage Icon { get; set; }
        public string Url { get; set; }
        public string PageUrl { get; set; }
        public string Text { get; set; }
        public string Id { get; set; }
        public Size Size { get; set; }

        public ImagePreviewData(BitmapImage icon, string url, string pageUrl, string text, string id)
            : this(icon, url, pageUrl, text, id, new Size(0, 0))
        {
        }

        public ImagePreviewData(BitmapImage icon, string url, string pageUrl, string text, string id, Size size)
        {
            this.Icon = icon;
            this.Url = url;
            this.PageUrl = pageUrl;
            this.Text = text;
            this.Id = id;
            this.Size = size;
        }
    }
}
