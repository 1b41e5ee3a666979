using System;
using System.Threading;

namespace TweetSharp
{
    /// <summary>
    /// The IAsyncResult of a BeginX call: AsyncState holds the finished RestResponse once the wait
    /// handle is set.
    /// </summary>
    internal class TwitterAsyncResult : IAsyncResult
    {
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return _completed; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return _completed.WaitOne(0); }
        }

        internal void Complete(object state)
        {
            AsyncState = state;
            _completed.Set();
        }
    }
}
