using System;

namespace Hammock.Tasks
{
    /// <summary>
    /// Options for a scheduled task. RepeatTimes of -1 repeats until stopped; otherwise repeats run
    /// only when it is above zero. DueTime delays the first run and RepeatInterval spaces the runs
    /// after it.
    /// </summary>
    public interface ITaskOptions
    {
        /// <summary>Gets or sets the amount of time to wait before issuing the task.</summary>
        /// <value>The due time.</value>
        TimeSpan DueTime { get; set; }

        /// <summary>
        /// Gets or sets the number of times to normally repeat the task.
        /// Set the repeat count to infinity to repeat the task until manually stopped.
        /// Repeats will occur only if the repeat count is greater than 0; whether 
        /// or nor errors occurred (and the job was configured to not continue on error).
        /// </summary>
        /// <value>The repeat times - either a positive integer or -1 to repeat forever (until manually stopped).</value>
        int RepeatTimes { get; set; }

        /// <summary>
        /// Gets or sets the amount of seconds between repeated tasks - accounting 
        /// for execution time prior to issuing yield return.
        /// </summary>
        /// <value>The repeat interval in seconds.</value>
        TimeSpan RepeatInterval { get; set; }

        ///<summary>
        /// Gets or sets whether or not to continue repeating the task
        /// even if a previous runs resulted in an error.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if it should repeat if the job errored; otherwise, <c>false</c>.
        /// </value>
        bool ContinueOnError { get; set; }
    }
}
