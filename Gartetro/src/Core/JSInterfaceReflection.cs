/*
 * Finds a type's methods by their attributes through reflection. GetMethods keeps the declared
 * methods that carry a given attribute, JSMethodAttribute by default. GetMethod returns the first
 * method whose JSMethodAttribute matches a name and an optional area, or null when none matches.
 * The two generic helpers read attribute instances off a single method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gartetro.Core.Extensions;

namespace Gartetro.Core
{
    public static class JSInterfaceReflection
    {
        public static IEnumerable<MethodInfo> GetMethods(Type t, Type attr = null)
        {
            if (attr == null)
                attr = typeof(JSMethodAttribute);

            // Only methods declared on the type itself are checked, and their attributes are read
            // without inheritance.
            return t.GetTypeInfo().DeclaredMethods.Where(
                memberInfo => memberInfo.GetCustomAttributes(attr, false).Any()
            );
        }

        public static MethodInfo GetMethod(Type t, string methodName, string area)
        {
            var methods = GetMethods(t);
            return methods.FirstOrDefault(
                (x) => IsMethod(x, methodName, area)
            );
        }

        public static bool IsMethod(MethodInfo method, string methodName, string area) {
            var attribute = method.GetCustomAttribute<JSMethodAttribute>();
            var areaMatches = true;

            // A blank area matches every method; otherwise the lowercased area must equal Area as
            // stored, so "Push" matches an Area of "push" but not one of "Push".
            if (!string.IsNullOrWhiteSpace(area))
                areaMatches = area.ToLower() == attribute.Area;

            return areaMatches && attribute.MethodName.ToLower() == methodName.ToLower();
        }

        public static T GetAttribute<T>(MethodInfo method) where T : Attribute
        {
            return (T)method.GetCustomAttribute(typeof(T));
        }

        public static List<T> GetAttributes<T>(MethodInfo method) where T : Attribute
        {
            var attrs = method.GetCustomAttributes(typeof(T)).ToList();

            var ret = new List<T>();

            foreach (var attr in attrs)
            {
                ret.Add((T)attr);
            }

            return ret;
        }
    }
}
