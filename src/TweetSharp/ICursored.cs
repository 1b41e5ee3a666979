/*
 * Exposes paging cursors as nullable longs, so an absent cursor stays null.
 */
namespace TweetSharp {
    public interface ICursored {
        long? NextCursor { get; set; }
        long? PreviousCursor { get; set; }
    }
}
