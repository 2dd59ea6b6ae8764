using GarnoNo.Popup;
using UnityEngine;

namespace GarnoNo.Rating
{
    /// <summary>
    /// Asks the player to rate the game; Rate opens the store page and closes it.
    /// </summary>
    public class PopupRating : PopupBase
    {
        public string StoreUrl;

        public void OnRateButtonTap()
        {
            Application.OpenURL(StoreUrl);
            Close();
        }

        public void OnCloseButtonTap()
        {
            Close();
        }
    }
}
