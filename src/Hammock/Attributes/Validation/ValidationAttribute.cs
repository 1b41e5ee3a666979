/*
 * Base for validating attributes: TransformValue returns the value's string form, and subclasses
 * override it to check or reformat before falling back here.
 */
using System;
using System.Reflection;
using Hammock.Extensions;
using Hammock.Validation;

namespace Hammock.Attributes.Validation
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ValidationAttribute : Attribute, IValidatingAttribute
    {
        public virtual string TransformValue(PropertyInfo property, object value)
        {
            return value.ToString();
        }
    }
}
