/*
 * Attributes that describe a type to the user and to the services that create it:
 * TypeDescriptionAttribute gives a readable description (shown when a logger is added),
 * SingleInstanceAttribute allows only one registered instance of the type at a time.
 */
using System;

namespace FENLEVEL.VC.Common.Util
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = true)]
    public class TypeDescriptionAttribute : Attribute
    {
        public TypeDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SingleInstanceAttribute : Attribute
    {
    }
}
