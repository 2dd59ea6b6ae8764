// Stand-in for Unity's message dispatch: methods found by name on the runtime type, private and base ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private sealed class Entry
        {
            internal MethodInfo method;
            internal Type parameter;
        }

        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string, int), Entry> cache = new Dictionary<(Type, string, int), Entry>();

        internal static MethodInfo Find(Type type, string name, int argc) => Lookup(type, name, argc)?.method;

        /// <summary>Walks from the most derived type up; the first method with that name and parameter count wins.</summary>
        private static Entry Lookup(Type type, string name, int argc)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name, argc), out Entry entry))
                {
                    return entry;
                }

                for (Type t = type; t != null && entry == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Declared))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (m.Name == name && ps.Length == argc && !m.ContainsGenericParameters)
                        {
                            entry = new Entry { method = m, parameter = argc == 1 ? ps[0].ParameterType : null };
                            break;
                        }
                    }
                }

                cache[(type, name, argc)] = entry;
                return entry;
            }
        }

        internal static void Call(object target, string name) => Invoke(target, Find(target.GetType(), name, 0), null);

        /// <summary>
        /// Calls the method with the value (a method without parameters gets none); a number is converted to the
        /// parameter's number type. Returns whether the target has such a method.
        /// </summary>
        internal static bool Send(object target, string name, object value, bool hasValue)
        {
            Type type = target.GetType();
            Entry entry = hasValue ? Lookup(type, name, 1) ?? Lookup(type, name, 0) : Lookup(type, name, 0) ?? Lookup(type, name, 1);
            if (entry == null)
            {
                return false;
            }

            object[] args = null;
            if (entry.parameter != null)
            {
                Type p = entry.parameter;
                object v = value;
                if (v == null)
                {
                    v = p.IsValueType ? Activator.CreateInstance(p) : null;
                }
                else if (!p.IsInstanceOfType(v))
                {
                    if (!v.GetType().IsPrimitive || !p.IsPrimitive)
                    {
                        Debug.LogError("Failed to call " + type.Name + "." + name + ": " + v.GetType().Name + " is not " + p.Name);
                        return true;
                    }

                    v = Convert.ChangeType(v, p);
                }

                args = new[] { v };
            }

            Invoke(target, entry.method, args);
            return true;
        }

        /// <summary>An exception in a message is logged and the frame goes on, as in Unity.</summary>
        private static void Invoke(object target, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return;
            }

            try
            {
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine && target is MonoBehaviour behaviour)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
