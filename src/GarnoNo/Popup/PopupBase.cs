using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo.Popup
{
    /// <summary>
    /// Base of every popup: Close waits the delay, raises OnClose and destroys the popup.
    /// </summary>
    public class PopupBase : MonoBehaviour
    {
        public UnityAction<PopupBase> OnClose;

        /// <summary>
        /// Root of the visible content.
        /// </summary>
        public GameObject popupContent;

        private bool isClosing;

        /// <summary>
        /// The delay runs in scaled time. Later calls are ignored once closing has begun.
        /// </summary>
        public virtual void Close(float delay = 0)
        {
            if (isClosing)
            {
                return;
            }

            isClosing = true;
            if (delay > 0 && gameObject.activeInHierarchy)
            {
                StartCoroutine(CloseAfter(delay));
            }
            else
            {
                FinishClose();
            }
        }

        private IEnumerator CloseAfter(float delay)
        {
            yield return new WaitForSeconds(delay);
            FinishClose();
        }

        private void FinishClose()
        {
            OnClose?.Invoke(this);
            Destroy(gameObject);
        }
    }
}
