/*
 * Pairs an event kind with the users who caused it.
 */
using System;
using System.Collections.Generic;
using TweetSharp;

namespace Soarer.Twitter
{
    public class Event
    {
        public List<TwitterUser> Sources { get; set; }
        public EventType Type { get; set; }
    }
}
