using System;

namespace TweetSharp
{
    /// <summary>
    /// One message of a stream; RawSource holds the message as received.
    /// </summary>
    [Serializable]
    public class TwitterStreamArtifact : ITwitterModel
    {
        public string RawSource { get; set; }
    }

    /// <summary>
    /// The first message of a user stream, {"friends":[...]}: it tells that the stream is live.
    /// The ids are not kept; RawSource holds them.
    /// </summary>
    public class TwitterUserStreamFriends : TwitterStreamArtifact
    {
    }

    /// <summary>
    /// A tweet of the stream.
    /// </summary>
    public class TwitterUserStreamStatus : TwitterStreamArtifact
    {
        public TwitterStatus Status { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    /// <summary>
    /// An event of the stream (favorite, block, user_update ...). TargetObject is a TwitterStatus
    /// where the event's target object is a tweet.
    /// </summary>
    public class TwitterUserStreamEvent : TwitterUserStreamEventBase
    {
        public TwitterUserStreamEvent(TwitterUserStreamEventBase streamEvent)
        {
            Source = streamEvent.Source;
            Target = streamEvent.Target;
            Event = streamEvent.Event;
            CreatedDate = streamEvent.CreatedDate;
            RawSource = streamEvent.RawSource;
        }

        public ITwitterModel TargetObject { get; set; }
    }
}
