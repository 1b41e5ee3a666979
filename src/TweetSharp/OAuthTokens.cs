namespace TweetSharp
{
    /// <summary>
    /// A request token; the program keeps one per account but reads none of it.
    /// </summary>
    public class OAuthRequestToken
    {
    }

    /// <summary>
    /// An access token, with the user it was granted for.
    /// </summary>
    public class OAuthAccessToken
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public long UserId { get; set; }
        public string ScreenName { get; set; }
    }
}
