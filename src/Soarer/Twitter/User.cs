/*
 * Pairs a Twitter user with a loaded image for display.
 */
using System.Windows.Media.Imaging;

using TweetSharp;

namespace Soarer.Twitter
{
    public class User
    {
        public BitmapImage Image { get; set; }
        public TwitterUser Body { get; set; }
    }
}
