/*
 * Throttles review prompts. CheckReviewRequest passes a request to ReviewManager only when more
 * than 200 seconds of game time have passed since the last one and the player is at level 3 or
 * above. Start zeroes ReviewManager's wait counters.
 */
using GarnoNo;
using GarnoNo.Rating;

using UnityEngine;

public class ReviewNagManager : MonoSingleton<ReviewNagManager>
{
    private float lastSpawnTime;
    [SerializeField] private PopupRating rateUsPopupTemplate;
    private readonly float nagSpawnInterval = 200;

    private void Start()
    {
        ReviewManager.ReviewPopupWaitCount = 0;
        ReviewManager.ReviewPopupFirstAppearanceWaitCount = 0;
    }

    public void CheckReviewRequest()
    {
        Debug.Log("Review requested!");
        // lastSpawnTime starts at 0, so the first request can pass only once Time.time exceeds 200
        // seconds.
        if (Time.time - lastSpawnTime > nagSpawnInterval)
            if (LevelManager.Instance.CurrentLevel >= 3)
            {
                lastSpawnTime = Time.time;

                RequestReview();
            }
    }

    private void RequestReview()
    {
        ReviewManager.CheckAndShowReviewNag(rateUsPopupTemplate, "https://itunes.apple.com/app/idYOUR_APP_ID");
    }
}
