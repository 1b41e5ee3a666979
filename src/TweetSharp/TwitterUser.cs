/*
 * Carries one account's profile data. Only IsFollowing raises PropertyChanged, and because it is
 * nullable, null stays distinct from false.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace TweetSharp
{
    /// <summary>
    /// A user. IsFollowing is flipped in place by the profile window and raises PropertyChanged.
    /// </summary>
    [JsonConverter(typeof(TwitterModelConverter))]
    public class TwitterUser : ITwitterModel, INotifyPropertyChanged
    {
        private bool? _isFollowing;

        public event PropertyChangedEventHandler PropertyChanged;

        public long Id { get; set; }
        public string ScreenName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Url { get; set; }
        public string ProfileImageUrlHttps { get; set; }
        public string ProfileBannerUrl { get; set; }
        public TwitterUserEntities Entities { get; set; }

        [JsonProperty("protected")]
        public bool? IsProtected { get; set; }

        [JsonProperty("following")]
        public bool? IsFollowing
        {
            get { return _isFollowing; }
            // Raises PropertyChanged on every set, even when the value does not change. The name
            // comes from nameof, so it stays right if the property is renamed.
            set
            {
                _isFollowing = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFollowing)));
            }
        }

        [JsonIgnore]
        public string RawSource { get; set; }
    }
}
