using System.Collections.Generic;
using System.IO;

namespace TweetSharp
{
    // The options of the TwitterService methods. A nullable option left null is not sent.

    public class GetUserProfileForOptions
    {
        public long? UserId { get; set; }
        public string ScreenName { get; set; }
    }

    public class ListBlockedUserIdsOptions
    {
        /// <summary>
        /// -1 asks for the first page; 0 (the next cursor of the last page) asks for nothing.
        /// </summary>
        public long? Cursor { get; set; }
    }

    public class ListTweetsOnHomeTimelineOptions
    {
        public int? Count { get; set; }
        public long? MaxId { get; set; }
        public bool? IncludeEntities { get; set; }
    }

    public class GetFriendshipInfoOptions
    {
        public string SourceScreenName { get; set; }
        public string TargetScreenName { get; set; }
    }

    public class FollowUserOptions
    {
        public long? UserId { get; set; }
    }

    public class UnfollowUserOptions
    {
        public long? UserId { get; set; }
    }

    public class BlockUserOptions
    {
        public long? UserId { get; set; }
    }

    public class UnblockUserOptions
    {
        public long? UserId { get; set; }
    }

    public class ReportSpamOptions
    {
        public long? UserId { get; set; }
    }

    public class UpdateFriendshipOptions
    {
        public long? UserId { get; set; }

        /// <summary>
        /// Whether the user's retweets are shown.
        /// </summary>
        public bool? Retweets { get; set; }
    }

    public class RetweetOptions
    {
        public long Id { get; set; }
    }

    public class FavoriteTweetOptions
    {
        public long Id { get; set; }
    }

    public class UnfavoriteTweetOptions
    {
        public long Id { get; set; }
    }

    public class DeleteTweetOptions
    {
        public long Id { get; set; }
    }

    public class SendTweetOptions
    {
        public string Status { get; set; }
        public long? InReplyToStatusId { get; set; }

        /// <summary>
        /// Ids of media uploaded beforehand.
        /// </summary>
        public IEnumerable<long> MediaIds { get; set; }
    }

    public class SendTweetWithMediaOptions
    {
        public string Status { get; set; }
        public long? InReplyToStatusId { get; set; }

        /// <summary>
        /// File name and content of each image; each is sent as one media[] part.
        /// </summary>
        public IDictionary<string, Stream> Images { get; set; }
    }
}
