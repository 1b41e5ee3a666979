/*
 * Property attribute holding a content type, fixed at "text/xml" by the constructor, and an
 * encoding that starts as UTF-8 and can be changed.
 */
using System;
using System.Text;
using Hammock.Extensions;
using Hammock.Validation;

namespace Hammock.Attributes.Specialized
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class EntityAttribute : Attribute
    {
        public EntityAttribute()
        {
            ContentType = "text/xml";
            ContentEncoding = Encoding.UTF8;
        }

        public virtual string ContentType
        {
            get;
            // The private setter means the "text/xml" value set in the constructor cannot be
            // changed from outside the class.
            private set;
        }

        public virtual Encoding ContentEncoding
        {
            get;
            set;
        }
    }
}
