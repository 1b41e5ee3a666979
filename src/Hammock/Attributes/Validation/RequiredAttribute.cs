/*
 * Throws a ValidationException naming the property when the value is null; any other value gets
 * the base ToString transform.
 */
using System;
using System.Reflection;
using Hammock.Extensions;
using Hammock.Validation;

namespace Hammock.Attributes.Validation
{
    [Serializable]
    public class RequiredAttribute : ValidationAttribute
    {
        public override string TransformValue(PropertyInfo property, object value)
        {
            // The null check has to come first because the base transform calls ToString on the
            // value.
            if (value == null)
            {
                var message = "The property {0} is required, but was null.".FormatWith(property.Name);
                throw new ValidationException(message);
            }

            return base.TransformValue(property, value);
        }
    }
}
