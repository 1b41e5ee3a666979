using System;
using TweetSharp;
using System.Runtime.Serialization;

namespace TweetSharp
{
    /// <summary>
    /// Represents base type for Stream-end stream event
    /// </summary>
    [Serializable]
    [DataContract]
    public class TwitterUserStreamEnd : TwitterStreamArtifact
    {
    }
}
