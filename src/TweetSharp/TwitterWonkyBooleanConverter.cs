using System;
using System.Linq;
using Newtonsoft.Json;

namespace TweetSharp
{
    public class TwitterWonkyBooleanConverter : TwitterConverterBase
    {
        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="JsonWriter"/> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Strings write "True" only for "1" and "False" otherwise, matching the read.
            // Bools write their text form. Any other type writes nothing.
            if (value is string)
            {
                var val = value.Equals("1");
                writer.WriteValue(val.ToString());
            }

            if (value is bool)
            {
                writer.WriteValue(value.ToString());
            }
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="JsonReader"/> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null, not false.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var value = reader.Value.ToString();
            // "1" reads as true, "0" as false, and other text goes to
            // Boolean.TryParse. For example "true" gives true, "False" gives false, and "yes"
            // gives false.
            bool result = (value.Equals("1")) ? true : (!value.Equals("0") && TryConvertBool(value)) ? true : false ;

            return result;
        }

        /// <summary>
        /// Text that cannot be parsed counts as false instead of throwing.
        /// </summary>
        private static bool TryConvertBool(string value)
        {
            bool result;
            if (Boolean.TryParse(value, out result))
                return result;
            return false;
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // bool? is unwrapped so nullable bool properties use this converter too.
            Type type = IsNullableType(objectType)
                ? Nullable.GetUnderlyingType(objectType) : objectType;

            return typeof(bool).IsAssignableFrom(type);
        }

    }
}
