/*
 * Turns a response into an object of a runtime type, a generic type, or a dynamic value.
 */
using System;

namespace Hammock.Serialization
{
    public interface IDeserializer
    {
        object Deserialize(RestResponseBase response, Type type);

        T Deserialize<T>(RestResponseBase response);

        object DeserializeDynamic(RestResponseBase response);
    }
}
