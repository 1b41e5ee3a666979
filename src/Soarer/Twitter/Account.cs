/*
 * Holds the state for one signed-in Twitter account: two sets of service credentials, the user's
 * profile and picture, a streaming flag and callback, lists of blocked and no-retweet user ids,
 * and a nested list of status timelines. The constructor builds one timeline group holding two
 * empty status collections. Callers can then read Lists.CurrentItem at once without further setup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using TweetSharp;
using System.Collections.ObjectModel;

namespace Soarer.Twitter
{
    public class Account
    {
        public Account()
        {
            this.IsStreaming = false;

            this.Lists = new IndexList<NotifyCountIndexList<ObservableCollection<Status>>>();
            // A new IndexList has Index 0, so once this first group is added, CurrentItem on the
            // next lines returns it rather than null.
            this.Lists.Add(new NotifyCountIndexList<ObservableCollection<Status>>());
            this.Lists.CurrentItem.Add(new ObservableCollection<Status>());
            this.Lists.CurrentItem.Add(new ObservableCollection<Status>());
        }
        public LogInStatus Status { get; set; }
        public BitmapImage Image { get; set; }
        public TwitterUser User { get; set; }
        public Service Soarer { get; set; }
        public Service Official { get; set; }
        public Action StreamTimeline { get; set; }
        public bool IsStreaming { get; set; }
        private List<long> _BlockingUsers;
        /// <summary>
        /// Created empty on first read. After a set to null, the next read makes a new empty list,
        /// so callers can add ids without a null check.
        /// </summary>
        public List<long> BlockingUsers { get { return _BlockingUsers ?? (_BlockingUsers = new List<long>()); } set { _BlockingUsers = value; } }
        private List<long> _NoRetweetUsers;
        public List<long> NoRetweetUsers { get { return _NoRetweetUsers ?? (_NoRetweetUsers = new List<long>()); } set { _NoRetweetUsers = value; } }
        /// <summary>
        /// Outer list selects a timeline group, and each group selects one of its status
        /// collections. Both levels move by setting Index.
        /// </summary>
        public IndexList<NotifyCountIndexList<ObservableCollection<Status>>> Lists { get; set; }
    }
    public class Service
    {
        public OAuthRequestToken RequestToken { get; set; }
        public OAuthAccessToken AccessToken { get; set; }
        public TwitterService Client { get; set; }
    }
    public class IndexList<T> : List<T> where T : class
    {
        // Index
        public int Index { get; set; }

        // 現在の要素
        public T CurrentItem
        {
            get
            {
                // An Index outside 0..Count-1 yields null rather than throwing. For example, with
                // Count 2 an Index of 2 or -1 returns null.
                return Index < 0 || Count <= Index ? default(T) : this[Index];
            }
        }
    }
    public class NotifyCountIndexList<T> : IndexList<T> where T : class
    {
        // 新着件数
        public int NotifyCount { get; set; }
    }
}
