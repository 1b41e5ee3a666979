using System.Collections.Generic;

namespace TweetSharp
{
    /// <summary>
    /// One page of a cursored list. NextCursor 0 means this is the last page.
    /// </summary>
    public class TwitterCursorList<T> : List<T>, ICursored
    {
        public TwitterCursorList(IEnumerable<T> items) : base(items) { }

        public long? NextCursor { get; set; }
        public long? PreviousCursor { get; set; }
    }
}
