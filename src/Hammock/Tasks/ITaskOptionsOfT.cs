using System;

namespace Hammock.Tasks
{
    /// <summary>
    /// A null RateLimitPercent means no percentage limit applies. Otherwise it mirrors a rule's
    /// LimitToPercentOfTotal as a fraction such as 0.5. GetRateLimitStatus produces the T snapshot
    /// that RateLimitingPredicate tests.
    /// </summary>
    public interface ITaskOptions<T>
    {
        /// <summary>
        /// Gets or sets the task specify limit percentage.
        /// <example>
        /// If the task details specifies a percentage limit, a sibling object property, such as <see cref="RateLimitType.Percent"/> should be the value <see cref="ITaskOptions.LimitToPercentOfTotal"/>
        /// of the task.  When <c>null</c>, no percentage should be taken into account.
        /// </example>
        /// </summary>
        /// <value>The limit to percent of total.</value>
        double? RateLimitPercent { get; set; }

        /// <summary>
        /// Gets or sets the type of rate limiting.
        /// </summary>
        /// <value>The type of the rate limit.</value>
        RateLimitType RateLimitType { get; }

        /// <summary>
        /// Please note that the {T} normally denotes an existing type, however, some
        /// services such as a Twitter implementation, we have crafted a reflection 
        /// based mechanism that allows taking a snapshot for the current rate 
        /// limiting scenario.
        /// </summary>
        /// <value>The rate limiting predicate.</value>
        Predicate<T> RateLimitingPredicate { get; }

        /// <summary>
        /// Using the type provided, get the rate limit status
        /// and transform that into a class of <see cref="IRateLimitStatus"/>.
        /// </summary>
        /// <value>The get rate limit status.</value>
        Func<T> GetRateLimitStatus { get; }
    }
}
