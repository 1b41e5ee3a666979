using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TweetSharp
{
    public enum TwitterEntityType
    {
        HashTag,
        Mention,
        Url,
        Media
    }

    /// <summary>
    /// The entities of a text. Enumerating gives all kinds together in the order they appear in
    /// the text; entities that start at the same index (several media share one link) come last
    /// listed first. JsonObject keeps it read as an object, not as a list.
    /// </summary>
    [JsonObject]
    public class TwitterEntities : IEnumerable<TwitterEntity>
    {
        [JsonProperty("hashtags")]
        public IList<TwitterHashTag> HashTags { get; set; } = new List<TwitterHashTag>();

        [JsonProperty("user_mentions")]
        public IList<TwitterMention> Mentions { get; set; } = new List<TwitterMention>();

        public IList<TwitterUrl> Urls { get; set; } = new List<TwitterUrl>();

        public IList<TwitterMedia> Media { get; set; } = new List<TwitterMedia>();

        public IEnumerator<TwitterEntity> GetEnumerator()
        {
            var all = HashTags.Cast<TwitterEntity>().Concat(Mentions).Concat(Urls).Concat(Media);
            return all.OrderByDescending(x => x.Indices[0]).Reverse().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The entities of a profile: its url field and its description.
    /// </summary>
    public class TwitterUserEntities
    {
        public TwitterEntities Url { get; set; } = new TwitterEntities();
        public TwitterEntities Description { get; set; } = new TwitterEntities();
    }

    public abstract class TwitterEntity
    {
        protected TwitterEntity(TwitterEntityType entityType)
        {
            EntityType = entityType;
        }

        [JsonIgnore]
        public TwitterEntityType EntityType { get; set; }

        /// <summary>
        /// Start and end of the entity in the text.
        /// </summary>
        public IList<int> Indices { get; set; }
    }

    public class TwitterHashTag : TwitterEntity
    {
        public TwitterHashTag() : base(TwitterEntityType.HashTag) { }

        public string Text { get; set; }
    }

    public class TwitterMention : TwitterEntity
    {
        public TwitterMention() : base(TwitterEntityType.Mention) { }

        public string ScreenName { get; set; }
        public string Name { get; set; }
    }

    public class TwitterUrl : TwitterEntity
    {
        public TwitterUrl() : base(TwitterEntityType.Url) { }

        /// <summary>
        /// The shortened link as it stands in the text.
        /// </summary>
        [JsonProperty("url")]
        public string Value { get; set; }
        public string DisplayUrl { get; set; }

        [JsonProperty("expanded_url")]
        public string ExpandedValue { get; set; }
    }

    public class TwitterMedia : TwitterEntity
    {
        public TwitterMedia() : base(TwitterEntityType.Media) { }

        public string Url { get; set; }
        public string DisplayUrl { get; set; }
        public string ExpandedUrl { get; set; }
        public string MediaUrlHttps { get; set; }
        public TwitterMediaSizes Sizes { get; set; }
    }

    public class TwitterMediaSizes
    {
        public TwitterMediaSize Large { get; set; }
    }

    public class TwitterMediaSize
    {
        [JsonProperty("w")]
        public int Width { get; set; }

        [JsonProperty("h")]
        public int Height { get; set; }
    }
}
