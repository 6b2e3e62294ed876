// Stand-in for Unity 5's message sending (UnityEngine.StandIn.Messages): finds a behaviour's method by name (private ones too) and calls it, logging what it throws.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>
        /// The instance method of the name on the type or a base type: one without parameters,
        /// else one with a single parameter.
        /// </summary>
        private static MethodInfo Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo method;
            if (!_methods.TryGetValue(key, out method))
            {
                for (var parameters = 0; parameters <= 1 && method == null; parameters++)
                {
                    for (var t = type; t != null && method == null; t = t.BaseType)
                    {
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
                    }
                }
                _methods[key] = method;
            }
            return method;
        }

        /// <summary>
        /// Calls the named method if the target has one; false if it has none.
        /// </summary>
        public static bool Send(object target, string name, object value)
        {
            object result;
            return TryCall(target, name, value, out result);
        }

        /// <summary>
        /// Calls the named method and returns what it returns (null if there is none).
        /// </summary>
        public static object Call(object target, string name, object value)
        {
            object result;
            if (!TryCall(target, name, value, out result))
            {
                Debug.LogError("No method " + name + " on " + target.GetType().Name);
            }
            return result;
        }

        public static bool TryCall(object target, string name, object value, out object result)
        {
            result = null;
            var method = Find(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
            return true;
        }
    }
}
