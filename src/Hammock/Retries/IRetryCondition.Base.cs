namespace Hammock.Retries
{
    /// <summary>
    /// The common base of the typed retry conditions.
    /// </summary>
    public interface IRetryCondition
    {
    }
}
