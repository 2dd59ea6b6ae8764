// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lookups, enabled, coroutines, Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool enableDelivered;
        internal bool started;
        internal bool startQueued;

        /// <summary>
        /// A destroyed component still returns its object here, where Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public GameObject gameObject => go;
        public Transform transform => go.tr;
        internal virtual bool IsEnabled => true;

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get => on;
            set => World.SetEnabled(this, value);
        }

        public bool isActiveAndEnabled => on && go.IsLive;
        internal override bool IsEnabled => on;
    }

    /// <summary>Coroutines stop when the object is deactivated or destroyed, not when the behaviour is disabled.</summary>
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(co => ReferenceEquals(co.owner, this) && co.routine == routine);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(co => co == routine);
        public void StopAllCoroutines() => Coroutines.Stop(co => ReferenceEquals(co.owner, this));

        public Coroutine StartCoroutine(string methodName)
        {
            var routine = Messages.Find(GetType(), methodName, 0)?.Invoke(this, null) as IEnumerator;
            return Coroutines.Start(this, routine, methodName);
        }

        /// <summary>Stops only coroutines started with StartCoroutine(string), as Unity.</summary>
        public void StopCoroutine(string methodName) => Coroutines.Stop(co => ReferenceEquals(co.owner, this) && co.methodName == methodName);

        /// <summary>Calls the method (private ones too) after time seconds of scaled time, unless destroyed first.</summary>
        public void Invoke(string methodName, float time) => World.invokes.Add(new World.Invocation { owner = this, method = methodName, due = Time.now + time });

        public void CancelInvoke() => World.CancelInvokes(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) => World.CancelInvokes(i => ReferenceEquals(i.owner, this) && i.method == methodName);
    }
}
