using Hammock;

namespace TweetSharp
{
    /// <summary>
    /// The outcome handed to a callback with its result; Error is set when the call failed.
    /// </summary>
    public class TwitterResponse
    {
        internal TwitterResponse(RestResponseBase response)
        {
            Error = response.ErrorContentEntity as TwitterError;
        }

        public TwitterError Error { get; private set; }
    }

    /// <summary>
    /// The first entry of the service's {"errors":[{"code":..,"message":..}]}. Code 0 stands for a
    /// failure that has no service code, such as a network error.
    /// </summary>
    public class TwitterError
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
