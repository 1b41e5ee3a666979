using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TweetSharp
{
    /// <summary>
    /// Base of the service's JSON converters.
    /// </summary>
    public abstract class TwitterConverterBase : JsonConverter
    {
        protected static bool IsNullableType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }

    /// <summary>
    /// Reads a model as usual and keeps the JSON object it was read from in RawSource.
    /// </summary>
    internal class TwitterModelConverter : TwitterConverterBase
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return typeof(ITwitterModel).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            // Dates stay text here so that RawSource keeps them as sent; Populate parses them.
            var dateParseHandling = reader.DateParseHandling;
            reader.DateParseHandling = DateParseHandling.None;
            var json = JObject.Load(reader);
            reader.DateParseHandling = dateParseHandling;
            var model = (ITwitterModel)Activator.CreateInstance(objectType);
            // A converter's serializer does not set its date settings on a reader it is given.
            var properties = json.CreateReader();
            properties.DateFormatString = reader.DateFormatString;
            properties.DateTimeZoneHandling = reader.DateTimeZoneHandling;
            properties.Culture = reader.Culture;
            serializer.Populate(properties, model);
            model.RawSource = json.ToString(Formatting.None);
            return model;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
