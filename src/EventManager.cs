/*
 * Sends each reported event to GameAnalytics as a design event and a progression start event
 * tagged with the current day, and sends nothing until the first-day key exists in PlayerPrefs.
 */
using GameAnalyticsSDK;
using GarnoNo;
using UnityEngine;

public class EventManager : MonoSingleton<EventManager>
{
    public void ReportEvent(string description, int amount)
    {
        if (!PlayerPrefs.HasKey(IDUserDataManager.FirstDayKey))
        {
            return;
        }

        string day = $"Day{GameManager.Instance.DayCount}";
        string value = $"{amount}";
        string eventName = $"{day}:{description}:{amount}";

        GameAnalytics.NewDesignEvent(eventName, amount);
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, day, description, value, amount);
    }
}
