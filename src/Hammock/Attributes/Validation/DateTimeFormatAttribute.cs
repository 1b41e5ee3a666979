/*
 * Reformats a property value whose text parses as a date and time, using the format string given
 * to the constructor.
 */
using System;
using System.Reflection;
using Hammock.Extensions;

namespace Hammock.Attributes.Validation
{
    [Serializable]
    public class DateTimeFormatAttribute : ValidationAttribute
    {
        public DateTimeFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format
        {
            get;
            private set;
        }

        public override string TransformValue(PropertyInfo property, object value)
        {
            DateTime dateTime;
            // Falls back to plain ToString when the text is not a date or the format is null or
            // blank. Both the parse and ToString(Format) use the current culture, so with format
            // "yyyy" a parsed value becomes only its four-digit year.
            if (!DateTime.TryParse(value.ToString(), out dateTime) || Format.IsNullOrBlank())
            {
                return base.TransformValue(property, value);
            }
            return dateTime.ToString(Format);
        }
    }
}
