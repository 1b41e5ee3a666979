using System;
using System.Windows.Media.Imaging;

using TweetSharp;

namespace Soarer.Twitter
{
    /// <summary>
    /// One item of a timeline. For a retweet, Body is the original tweet and RetweetingUser the
    /// user who retweeted it. Text and FullText stay null until StatusConverter has rendered the
    /// item.
    /// </summary>
    public class Status
    {
        public TwitterStatus Body { get; set; }
        public Event Event { get; set; }
        public BitmapImage Image { get; set; }
        public TwitterUser RetweetingUser { get; set; }
        public string ClientName { get; set; }
        public Uri ClientLink { get; set; }
        public string Text { get; set; }
        public string FullText { get; set; }
    }
}
