using System;

namespace Hammock.Validation
{
    /// <summary>
    /// Thrown by a validation attribute when a value breaks its rule.
    /// </summary>
    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }
    }
}
