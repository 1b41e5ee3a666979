/*
 * Turns an object into a string and reports the content type and encoding for it.
 */
using System;
using System.Text;

namespace Hammock.Serialization
{
    public interface ISerializer
    {
        String Serialize(object instance, Type type);

        String ContentType { get; }

        Encoding ContentEncoding { get; }
    }
}
