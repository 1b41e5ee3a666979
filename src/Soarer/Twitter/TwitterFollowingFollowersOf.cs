/*
 * Wraps the users array of a JSON reply in one deserializable object.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using TweetSharp;

namespace Soarer.Twitter
{
    public class TwitterFollowingFollowersOf
    {
        public IEnumerable<TwitterUser> Users { get; set; }
    }
}
