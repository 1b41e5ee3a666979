/*
 * Turns a property value whose text parses as a boolean into "1" or "0", and passes any other
 * value to the base ToString transform.
 */
using System;
using Hammock.Extensions;
using System.Reflection;

namespace Hammock.Attributes.Validation
{
    [Serializable]
    public class BooleanToIntegerAttribute : ValidationAttribute
    {
        public override string TransformValue(PropertyInfo property, object value)
        {
            bool boolean;
            // Boolean.TryParse ignores case, so a bool true or the string "TRUE" gives "1", while
            // the string "yes" or the int 1 falls through.
            if (!Boolean.TryParse(value.ToString(), out boolean))
            {
                return base.TransformValue(property, value);
            }
            if (!boolean)
            {
                return "0";
            }
            return "1";
        }
    }
}
