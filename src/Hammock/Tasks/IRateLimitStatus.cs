using System;

namespace Hammock.Tasks
{
    /// <summary>
    /// Services should supply a rate limit implementation taking into account the rate
    /// limiting rules for the respective service and arriving at a common
    /// calculation for presenting the rate limit to the consumer of the API.
    /// </summary>
    public interface IRateLimitStatus
    {
        /// <summary>
        /// Gets or sets the uses remaining before token resets.
        /// </summary>
        /// <value>The uses remaining.</value>
        int RemainingUses { get; }
        
        /// <summary>
        /// Gets or sets the next reset.
        /// </summary>
        /// <value>The next reset.</value>
        DateTime NextReset { get; }
    }
}
