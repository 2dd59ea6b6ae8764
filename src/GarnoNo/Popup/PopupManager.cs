using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo.Popup
{
    /// <summary>
    /// Puts popups under the popup canvas and counts each as active until it closes.
    /// </summary>
    public class PopupManager : MonoSingleton<PopupManager>
    {
        /// <summary>
        /// Parent of shown popups; this object when unset.
        /// </summary>
        public Transform PopupCanvas;

        private readonly List<PopupBase> activePopups = new List<PopupBase>();

        /// <summary>
        /// The popup is active when this returns, so callers may Init it at once. Every caller passes
        /// delay 0 and the flag false, and neither changes anything.
        /// </summary>
        public void Show(PopupBase popup, float delay = 0, bool flag = false)
        {
            popup.transform.SetParent(PopupCanvas != null ? PopupCanvas : transform, false);
            popup.gameObject.SetActive(true);
            activePopups.Add(popup);
            popup.OnClose += closed => activePopups.Remove(closed);
        }

        public bool HasActivePopup()
        {
            activePopups.RemoveAll(p => p == null);
            return activePopups.Count > 0;
        }
    }
}
