using UnityEngine.Events;

namespace GarnoNo
{
    /// <summary>
    /// An object handed out by ObjectPooler. The pool calls Init when it hands the object out;
    /// Deactivate hands it back.
    /// </summary>
    public abstract class PoolableObject : RGMonoBehaviour
    {
        /// <summary>
        /// A plain field, not an event, and never cleared: holders add and remove their own handlers.
        /// </summary>
        public UnityAction<PoolableObject> OnDeactivate;

        public abstract void Init();

        public abstract void CleanUp();

        /// <summary>
        /// Cleans up, tells the listeners and goes inactive, which makes the object free in its pool.
        /// Does nothing when it is already inactive, so a second call does not notify twice.
        /// </summary>
        public void Deactivate()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            CleanUp();
            OnDeactivate?.Invoke(this);
            gameObject.SetActive(false);
        }
    }
}
