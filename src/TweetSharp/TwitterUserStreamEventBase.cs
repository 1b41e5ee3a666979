using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Security;
using Newtonsoft.Json;

namespace TweetSharp
{
    /// <summary>
    /// Represents base type for all User Streaming API events
    /// </summary>
    [Serializable]
    [DataContract]
    public class TwitterUserStreamEventBase : TwitterStreamArtifact
    {
        /// <summary>
        /// Sets the source.
        /// </summary>
        /// <value>The source.</value>
        [JsonProperty("source")]
        public virtual TwitterUser Source { get; set; }

        /// <summary>
        /// Sets the target.
        /// </summary>
        /// <value>The target.</value>
        [JsonProperty("target")]
        public virtual TwitterUser Target { get; set; }

        /// <summary>
        /// Sets the type of the event.
        /// </summary>
        /// <value>The type of the event.</value>
        [JsonProperty("event")]
        public virtual string Event { get; set; }

        /// <summary>
        /// Sets the created date.
        /// </summary>
        /// <value>The created date.</value>
        [JsonProperty("created_at")]
        public virtual DateTime CreatedDate { get; set; }
    }
}
