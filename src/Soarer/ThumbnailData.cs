using System.Windows;
using Soarer.Twitter;

namespace Soarer
{
	/// <summary>
	/// A picture or video link found in a tweet, before StatusConverter turns it into a thumbnail.
	/// Size stays 0 x 0 unless the service reported it.
	/// </summary>
	public class ThumbnailData
	{
		public string Url { get; set; }
		public string PageUrl { get; set; }
		public WebService Service { get; set; }
		public string Id { get; set; }
		public Size Size { get; set; }

		public ThumbnailData(string url, string pageUrl, WebService service, string id)
		{
			this.Url = url;
			this.PageUrl = pageUrl;
			this.Service = service;
			this.Id = id;
		}
	}
}
