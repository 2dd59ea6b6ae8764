using GarnoNo.Popup;
using UnityEngine;

namespace GarnoNo.Rating
{
    /// <summary>
    /// Shows the rating popup once enough requests have been skipped: the first time after
    /// ReviewPopupFirstAppearanceWaitCount requests, later after ReviewPopupWaitCount; with both 0
    /// every request shows it.
    /// </summary>
    public static class ReviewManager
    {
        private static int skippedRequests;
        private static bool hasShown;

        public static int ReviewPopupWaitCount { get; set; }

        public static int ReviewPopupFirstAppearanceWaitCount { get; set; }

        public static void CheckAndShowReviewNag(PopupRating template, string storeUrl)
        {
            int waitCount = hasShown ? ReviewPopupWaitCount : ReviewPopupFirstAppearanceWaitCount;
            if (skippedRequests < waitCount)
            {
                skippedRequests++;
                return;
            }

            skippedRequests = 0;
            hasShown = true;
            PopupRating popup = Object.Instantiate(template);
            popup.StoreUrl = storeUrl;
            PopupManager.Instance.Show(popup);
        }
    }
}
