using System;

namespace Hammock.Tasks
{
    /// <summary>
    /// LimitToPercentOfTotal is a fraction of the allowed total, so 0.5 uses half of it.
    /// GetRateLimitStatus fetches a T and RateLimitIf judges it. ShouldSkipForRateLimiting and
    /// CalculateNewInterval then decide whether to skip a run and what spacing to use next.
    /// </summary>
    public interface IRateLimitingRule<T> 
    {           
        /// <summary>
        /// Gets or sets a percentage or the total rate limit that should be used 
        /// </summary>
        /// <value>The limit to percentage of total.</value>
        /// <example>
        /// Limit to 50% of the total allowed rate limits for the given account
        /// <code>
        /// 0.5
        /// </code>
        /// </example>
        double? LimitToPercentOfTotal { get; }

        /// <summary>
        /// Gets or sets the type of rate limit.
        /// This is determined by the <see cref="ITaskOptions"/> implementation.
        /// </summary>
        /// <value>The type of the rate limit.</value>
        RateLimitType RateLimitType { get; }

        /// <summary>
        /// Gets or sets the function to retrieve a given current rate limit
        /// using a custom class of some kind object.
        /// </summary>
        /// <value>The get rate limits.</value>
        Func<T> GetRateLimitStatus { get; set; }

        /// <summary>
        /// Gets or sets the function to evaluate in order to determine the state of rate limits.
        /// </summary>
        /// <value>The rate limit if.</value>
        Predicate<T> RateLimitIf { get; }
                     
        /// <summary>
        /// Determines whether the task should be skipped for rate limiting.
        /// </summary>
        /// <returns></returns>
        bool ShouldSkipForRateLimiting();

        /// <summary>
        /// Calculates the new repeat interval based on the information provided.
        /// </summary>
        /// <returns></returns>
        TimeSpan? CalculateNewInterval();
    }
}
