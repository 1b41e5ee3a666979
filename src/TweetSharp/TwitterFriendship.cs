using Newtonsoft.Json;

namespace TweetSharp
{
    /// <summary>
    /// The relationship between two users, as {"relationship":{"source":{...},"target":{...}}}.
    /// </summary>
    public class TwitterFriendship
    {
        public TwitterRelationship Relationship { get; set; }
    }

    public class TwitterRelationship
    {
        /// <summary>
        /// The asking user's side of the relationship.
        /// </summary>
        public TwitterRelationshipSource Source { get; set; }
    }

    public class TwitterRelationshipSource
    {
        public bool FollowedBy { get; set; }

        [JsonProperty("blocking")]
        public bool? IsBlocking { get; set; }
    }
}
