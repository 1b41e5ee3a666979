using System;
using TweetSharp;
using System.Runtime.Serialization;

namespace TweetSharp
{
    /// <summary>
    /// Represents base type for Status Deletion stream event
    /// </summary>
    [Serializable]
    [DataContract]
    public class TwitterUserStreamDeleteStatus : TwitterStreamArtifact
    {
        /// <summary>
        /// No JsonProperty names here, so JSON keys must match these property names.
        /// </summary>
        public virtual long UserId { get; set; }
        public virtual long StatusId { get; set; }
    }
}
