/*
 * Marker attribute with no state, so code that reads it can only test whether a property carries
 * it.
 */
using System;

namespace Hammock.Attributes.Specialized
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class UserAgentAttribute : Attribute
    {
        public UserAgentAttribute()
        {
        }
    }
}
