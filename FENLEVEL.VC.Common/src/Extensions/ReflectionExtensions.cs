/*
 * Extension methods for reading attributes: HasAttribute on a type or member, GetAttribute on an
 * assembly (the first attribute of the type, or null).
 */
using System;
using System.Linq;
using System.Reflection;

namespace FENLEVEL.VC.Common.Extensions
{
    public static class ReflectionExtensions
    {
        public static bool HasAttribute<T>(this MemberInfo member, bool inherit = true) where T : Attribute
        {
            return member.IsDefined(typeof(T), inherit);
        }

        public static T GetAttribute<T>(this Assembly assembly, bool inherit = true) where T : Attribute
        {
            return assembly.GetCustomAttributes(typeof(T), inherit).OfType<T>().FirstOrDefault();
        }
    }
}
