using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Hammock
{
    /// <summary>
    /// Reads the service's JSON: snake_case keys fill PascalCase properties, dates such as
    /// "Wed Aug 27 13:08:45 +0000 2008" are read as UTC, and a null value is read as an absent one.
    /// A body that does not fit T gives default(T).
    /// </summary>
    public class JsonSerializer
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            DateFormatString = "ddd MMM dd HH:mm:ss zzz yyyy",
            Culture = CultureInfo.InvariantCulture,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            NullValueHandling = NullValueHandling.Ignore,
        };

        public T DeserializeJson<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, _settings);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
