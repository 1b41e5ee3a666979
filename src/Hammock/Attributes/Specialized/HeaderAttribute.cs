/*
 * Property attribute that stores a name, set once in the constructor and readable through
 * INamedAttribute; at most one per property, and overrides inherit it.
 */
using System;

namespace Hammock.Attributes.Specialized
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class HeaderAttribute : Attribute, INamedAttribute
    {
        public HeaderAttribute(string name)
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
