using System;
using TweetSharp;
using System.Runtime.Serialization;

namespace TweetSharp
{
    /// <summary>
    /// Represents base type for Direct Message Deletion stream event
    /// </summary>
    [Serializable]
    [DataContract]
    public class TwitterUserStreamDeleteDirectMessage : TwitterStreamArtifact
    {
        /// <summary>
        /// Without JsonProperty attributes, keys must match these property names; unset ids stay 0.
        /// </summary>
        public virtual long UserId { get; set; }
        public virtual long DirectMessageId { get; set; }
    }
}
