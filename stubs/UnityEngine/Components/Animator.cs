// Stand-in for Unity's Animator: no animation, it keeps the parameters set on it so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] private float m_Speed = 1f;

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed
        {
            get => m_Speed;
            set => m_Speed = value;
        }

        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;

        /// <summary>Nothing consumes a trigger here, so it stays set until ResetTrigger; GetBool reads it.</summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;

        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
    }
}
