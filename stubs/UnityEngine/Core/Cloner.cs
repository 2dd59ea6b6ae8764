// Stand-in for Unity's Instantiate: a deep clone of a GameObject hierarchy copying every serialized field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies public and [SerializeField] fields (all fields of the engine's own types), not [NonSerialized] ones.
    /// References to objects inside the clone point at their clones; [Serializable] objects, arrays and lists are
    /// copied; delegates are dropped, except inside engine types (UnityEvent listeners), where a listener on a
    /// cloned object is bound to its clone.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                Messages.Call(copy, "Awake");
                Messages.Call(copy, "OnEnable");
                return copy;
            }

            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }

            root.name = source.name + "(Clone)";
            Transform s = source.tr;
            Transform d = root.tr;
            d.parentT = parent;
            (parent != null ? parent.children : World.roots).Add(d);
            if (worldStays)
            {
                d.position = s.position;
                d.rotation = s.rotation;
            }

            World.version++;
            if (!World.building && root.IsLive)
            {
                World.Activate(root);
            }

            return (Object)map[original];
        }

        /// <summary>The objects, components and transforms of the clone; their fields are copied afterwards.</summary>
        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var tr = (Transform)Activator.CreateInstance(source.tr.GetType(), true);
            var g = new GameObject(source.name, tr) { active = source.active, layer = source.layer, tag = source.tag };
            tr.CopyFrom(source.tr);
            map[source] = g;
            map[source.tr] = tr;
            foreach (Component c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                g.components.Add(copy);
                map[c] = copy;
            }

            foreach (Transform child in source.tr.children)
            {
                GameObject childCopy = CloneTree(child.go, map);
                childCopy.tr.parentT = tr;
                tr.children.Add(childCopy.tr);
            }

            return g;
        }

        // Component's own fields are engine state; a Transform's values are copied by CloneTree.
        private static bool Stop(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(ScriptableObject) || typeof(Transform).IsAssignableFrom(t);

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type t = source.GetType(); !Stop(t); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsNotSerialized || !own && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || !Copyable(f.FieldType, own))
                    {
                        continue;
                    }

                    f.SetValue(target, Copy(f.GetValue(source), map, own, depth));
                }
            }
        }

        private static bool Copyable(Type t, bool own)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engine)
            {
                return true;
            }

            if (typeof(Delegate).IsAssignableFrom(t))
            {
                return own;
            }

            // Nested collections pass these checks, so a list of lists or an array of arrays is
            // copied element by element, whereas Unity's serializer does not support such nested
            // collections and leaves them out of the clone.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Copyable(t.GetElementType(), own);
            }

            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Copyable(t.GetGenericArguments()[0], own);
            }

            return t.IsSerializable && !t.IsInterface && !(t.Namespace ?? "").StartsWith("System");
        }

        private static object Copy(object value, Dictionary<object, object> map, bool own, int depth)
        {
            if (value == null)
            {
                return null;
            }

            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType && t.Assembly == engine)
            {
                return value;
            }

            if (value is Object o)
            {
                return map.TryGetValue(o, out object clone) ? clone : o;
            }

            if (value is Delegate d)
            {
                return own ? Rebind(d, map) : null;
            }

            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, own, depth), i);
                }

                return copy;
            }

            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(Copy(item, map, own, depth));
                }

                return copy;
            }

            if (depth >= 10 || !Copyable(t, own))
            {
                return t.IsValueType ? value : null;
            }

            // The copy is made as the value's runtime type, so a derived instance held in a
            // base-typed field stays derived, whereas Unity's serializer, for a plain
            // [Serializable] field without [SerializeReference], keeps only the field's declared
            // type.
            object result = t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t)
                : Activator.CreateInstance(t, true);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        /// <summary>Each listener whose target is a cloned object is bound to that clone with the same method.</summary>
        private static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate bound = part.Target != null && map.TryGetValue(part.Target, out object clone)
                    ? Delegate.CreateDelegate(part.GetType(), clone, part.Method)
                    : part;
                result = Delegate.Combine(result, bound);
            }

            return result;
        }
    }
}
