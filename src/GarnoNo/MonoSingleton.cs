using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Lazily finds the scene's T (or a subclass) on first use and calls Init once per instance
    /// before handing it out. Gives null when there is none, and looks again once the cached
    /// instance is destroyed. Relies on no Unity message of its own.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>(true);
                    // Cached before Init, so Instance calls made inside Init get the same object.
                    if (instance != null)
                    {
                        instance.Init();
                    }
                }

                return instance;
            }
        }

        public virtual void Init()
        {
        }
    }
}
