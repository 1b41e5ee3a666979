using System;

namespace Hammock.Tasks
{
    /// <summary>
    /// RepeatCount counts only successful repeats, so compare it with RepeatTimes to gauge
    /// progress. A null LastRepeat means no repeat is recorded.
    /// </summary>
    public interface ITaskState
    {
        /// <summary>
        /// Gets or sets a value indicating the number of successful repeats 
        /// as reported by the task iterator; does not include error counts 
        /// - use repeat total in conjunction with <see cref="ITaskOptions.RepeatTimes"/> 
        /// to compare progress.
        /// </summary>
        /// <value>The repeat count.</value>
        int RepeatCount { get; set; }

        /// <summary>
        /// Gets or sets value recording the instance of the last repeat.
        /// Can be used in conjunction with <see cref="ITaskOptions.RepeatTimes"/>.
        /// </summary>
        /// <value>The last repeat.</value>
        DateTime? LastRepeat { get; set; }
    }
}
