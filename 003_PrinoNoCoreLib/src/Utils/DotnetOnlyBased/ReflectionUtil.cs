/*
 * Lists the types from every assembly loaded in the current AppDomain that are assignable to a
 * given type. The type itself is excluded, but interfaces and abstract types are included, and
 * filtering runs lazily when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    public static class ReflectionUtil
    {
        public static IEnumerable<Type> GetAssignableTo<T>()
        {
            return GetAssignableTo(typeof(T));
        }
        
        /// <summary>
        /// Http://stackoverflow.com/a/2159956
        /// </summary>
        public static IEnumerable<Type> GetAssignableTo(Type type)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetTypes()).Where(t => t != type && type.IsAssignableFrom(t));
        }
        
    }
}
