/*
 * Holds one tweet as read from the service's JSON. The favorited flag, the retweeted flag and the
 * creation date raise PropertyChanged when set, so bound views follow changes made in place. The
 * other properties are plain auto-properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web;
using Newtonsoft.Json;

namespace TweetSharp
{
    /// <summary>
    /// A tweet. The flags and the date that the program changes in place raise PropertyChanged.
    /// </summary>
    [JsonConverter(typeof(TwitterModelConverter))]
    public class TwitterStatus : ITwitterModel, INotifyPropertyChanged
    {
        private DateTime _createdDate;
        private bool _isFavorited;
        private bool _isRetweeted;

        public event PropertyChangedEventHandler PropertyChanged;

        public long Id { get; set; }
        public string IdStr { get; set; }
        public string Text { get; set; }
        public string Source { get; set; }
        public TwitterUser User { get; set; }
        public TwitterStatus RetweetedStatus { get; set; }
        public TwitterEntities Entities { get; set; }
        public TwitterEntities ExtendedEntities { get; set; }

        /// <summary>
        /// The text with the HTML entities the service escapes (&amp;amp; &amp;lt; &amp;gt;) decoded.
        /// </summary>
        [JsonIgnore]
        public string TextDecoded
        {
            // Decoded anew on every read, so it always follows Text; for example, "a &amp; b"
            // reads as "a & b".
            get { return HttpUtility.HtmlDecode(Text); }
        }

        [JsonProperty("created_at")]
        public DateTime CreatedDate
        {
            get { return _createdDate; }
            set { Set(ref _createdDate, value); }
        }

        [JsonProperty("favorited")]
        public bool IsFavorited
        {
            get { return _isFavorited; }
            set { Set(ref _isFavorited, value); }
        }

        [JsonProperty("retweeted")]
        public bool IsRetweeted
        {
            get { return _isRetweeted; }
            set { Set(ref _isRetweeted, value); }
        }

        [JsonIgnore]
        public string RawSource { get; set; }

        /// <summary>
        /// Shared setter of the three notifying properties. CallerMemberName fills name with the
        /// calling property's name, and the event is raised on every assignment, even when the new
        /// value equals the old one.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
