/*
 * Holds the HTTPS base hosts for Twitter's REST API and its user and public streaming endpoints.
 */
namespace TweetSharp {
    public static class Globals {
        public const string Authority = "https://api.twitter.com";
        public const string UserStreamsAuthority = "https://userstream.twitter.com";
        public const string PublicStreamsAuthority = "https://stream.twitter.com";
    }
}
