// Stand-in for Unity's GameObject: components, activation, layer, tag, messages, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool active = true;
        internal bool template;
        internal bool persistent;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, (Type[])null)
        {
        }

        /// <summary>Listing typeof(RectTransform) gives the object a RectTransform instead of a Transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            World.Setup(this, name, rect ? new RectTransform() : new Transform());
            World.roots.Add(tr);
            World.version++;
            foreach (Type type in components ?? Type.EmptyTypes)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, Transform transform) => World.Setup(this, name, transform);

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, and CompareTag only compares strings,
        /// whereas Unity throws when a tag not defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>Active in the scene: not destroyed, active in hierarchy, not (inside) a template.</summary>
        internal bool IsLive
        {
            get
            {
                for (GameObject g = this; ; g = g.tr.parentT.go)
                {
                    if (g.destroyed || !g.active || g.template)
                    {
                        return false;
                    }

                    if (g.tr.parentT == null)
                    {
                        return true;
                    }
                }
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;
        public void SetActive(bool value) => World.SetActive(this, value);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => World.AddComponent(this, componentType);
        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public static GameObject Find(string name) => World.FindByPath(name, 0);

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }

            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }

            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                World.Tree(this, !includeInactive).ForEach(g => found.AddRange(g.GetComponents<T>()));
            }

            return found.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = tr; t != null; t = t.parentT)
            {
                T c = includeInactive || t.go.activeInHierarchy ? t.go.GetComponent<T>() : default;
                if (c != null)
                {
                    return c;
                }
            }

            return default;
        }

        public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);

        /// <summary>Every component of a live object with such a method (private and base ones too) gets the call.</summary>
        private void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            if (!IsLive)
            {
                return;
            }

            bool received = false;
            foreach (Component c in components.ToArray())
            {
                received |= Messages.Send(c, methodName, value, hasValue);
            }

            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
