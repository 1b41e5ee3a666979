/*
 * Models one activity. The base type takes the fields that Json.NET deserializes, and the derived
 * type adds Targets, a list that may mix statuses and users and that the caller fills after
 * construction.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using TweetSharp;

namespace Soarer.Twitter
{
    public class TwitterActivityBase : ITwitterModel
    {
        public string Action { get; set; }
        public string MaxPosition { get; set; }
        public string MinPosition { get; set; }
        [JsonProperty(PropertyName = "created_at")]
        public DateTime CreatedDate { get; set; }
        public IList<TwitterStatus> TargetObjects { get; set; }
        public IList<TwitterUser> Sources { get; set; }

        public string RawSource { get; set; }
    }

    [System.Diagnostics.DebuggerDisplay("{Action} by @{Sources[0].ScreenName}")]
    public class TwitterActivity : TwitterActivityBase
    {
        public IList<ITwitterModel> Targets { get; set; }

        /// <summary>
        /// Copies every base field except RawSource. The lists are assigned by reference, so adding
        /// to Sources also changes the list held by the object passed in.
        /// </summary>
        public TwitterActivity(TwitterActivityBase activity)
        {
            Action = activity.Action;
            MaxPosition = activity.MaxPosition;
            MinPosition = activity.MinPosition;
            CreatedDate = activity.CreatedDate;
            TargetObjects = activity.TargetObjects;
            Sources = activity.Sources;
        }
    }
}
