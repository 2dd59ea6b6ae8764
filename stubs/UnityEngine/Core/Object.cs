// Stand-in for Unity's Object and ScriptableObject: names, destroyed objects equal null, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        private string objectName = "";
        internal bool destroyed;
        internal bool dying;

        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set
            {
                if (this is Component c)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Destroys at the end of the frame in which t seconds of scaled time have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                World.DestroyLater(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                World.DestroyNow(obj);
            }
        }

        /// <summary>Only a root object can be kept; the call keeps the object's root.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.persistent = true;
            }
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, true);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Instantiate((Object)original, parent, instantiateInWorldSpace);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => World.SceneObjects(typeof(T), includeInactive, false).ConvertAll(o => (T)o).ToArray();

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            List<Object> found = World.SceneObjects(type, includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Call(instance, "Awake");
            Messages.Call(instance, "OnEnable");
            return instance;
        }
    }
}
