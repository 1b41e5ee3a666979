/*
 * Typed retry condition that adds a predicate over T deciding when to retry.
 */
using System;

namespace Hammock.Retries
{
    public interface IRetryCondition<T> : IRetryCondition
    {
        Predicate<T> RetryIf { get; }
    }
}
