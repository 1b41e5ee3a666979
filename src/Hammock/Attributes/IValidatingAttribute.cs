/*
 * Attributes implementing this turn a property's value into a string.
 */
using System.Reflection;

namespace Hammock.Attributes
{
    public interface IValidatingAttribute
    {
        string TransformValue(PropertyInfo property, object value);
    }
}
