using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Keeps one pool per registered template, found by the template's class and an optional key.
    /// A free object is an inactive one; new ones are cloned under this object when none is free.
    /// </summary>
    public class ObjectPooler : MonoSingleton<ObjectPooler>
    {
        private readonly Dictionary<string, PoolableObject> templates = new Dictionary<string, PoolableObject>();
        private readonly Dictionary<string, List<PoolableObject>> pools = new Dictionary<string, List<PoolableObject>>();

        /// <summary>
        /// Registers a template under its own class and the key; a null or empty key is the pool
        /// asked for without a key.
        /// </summary>
        public void Register(PoolableObject template, string key = null)
        {
            string id = template.GetType().FullName + "/" + key;
            templates[id] = template;
            pools[id] = new List<PoolableObject>();
        }

        /// <summary>
        /// Returns an active object with Init already called, or null when nothing is registered
        /// for T and the key.
        /// </summary>
        public T GetPooledObject<T>(string key = "") where T : PoolableObject
        {
            string id = typeof(T).FullName + "/" + key;
            if (!templates.TryGetValue(id, out PoolableObject template))
            {
                return null;
            }

            // Pooled objects handed to other parents may have been destroyed with them.
            List<PoolableObject> pool = pools[id];
            pool.RemoveAll(o => o == null);
            PoolableObject pooled = pool.Find(o => !o.gameObject.activeSelf);
            if (pooled == null)
            {
                pooled = Instantiate(template, transform);
                pool.Add(pooled);
            }

            pooled.gameObject.SetActive(true);
            pooled.Init();
            return (T)pooled;
        }
    }
}
