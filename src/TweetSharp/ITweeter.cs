/*
 * Adds a read-only screen name and profile image URL to a Twitter model.
 */
namespace TweetSharp {
    public interface ITweeter :
        ITwitterModel {
        string ScreenName { get; }
        string ProfileImageUrl { get; }
    }
}
