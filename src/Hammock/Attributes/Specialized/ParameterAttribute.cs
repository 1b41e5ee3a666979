/*
 * Property attribute that holds a parameter name, fixed at construction and exposed through
 * INamedAttribute; it has the same shape as the header attribute and differs only in its type.
 */
using System;
using Hammock.Extensions;
using Hammock.Validation;

namespace Hammock.Attributes.Specialized
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ParameterAttribute : Attribute, INamedAttribute
    {
        public ParameterAttribute(string name)
        {
            Name = name;
        }

        public virtual string Name
        {
            get;
            private set;
        }
    }
}
