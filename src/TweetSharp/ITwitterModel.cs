/*
 * Gives each Twitter model a readable and writable RawSource string.
 */
namespace TweetSharp {
    public interface ITwitterModel {
        string RawSource { get; set; }
    }
}
