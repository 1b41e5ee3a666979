namespace Hammock.Tasks
{
    /// <summary>
    /// Percent limits a task to a share of the total (LimitToPercentOfTotal); Predicate asks RateLimitIf.
    /// </summary>
    [System.Serializable]
    public enum RateLimitType
    {
        Percent = 0,
        Predicate = 1,
    }
}
