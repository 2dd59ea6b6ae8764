/*
 * Keeps the moment the app was last active, persisted in PlayerPrefs as a UTC file-time string and
 * cached after the first read. Offline earnings read ElapsedSeconds and reset the clock with
 * SetTimestamp.
 */
using System;
using GarnoNo;
using UnityEngine;

public static class OfflineTimer
{
    private const string TimestampKey = "Timestamp";
    private static DateTime timestamp;
    private static bool isTimestampLoaded = false;
    
    public static DateTime Timestamp
    {
        get
        {
            if (!isTimestampLoaded)
            {
                // With no saved value the default is now, so a first launch counts about zero
                // offline seconds.
                var fileTimeString = PlayerPrefs.GetString(TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString());
                long fileTimeInt = Convert.ToInt64(fileTimeString);

                // Loaded only once; later reads use the cached value, which the setter keeps in
                // step.
                isTimestampLoaded = true;     
                timestamp = DateTime.FromFileTimeUtc(fileTimeInt);   
            }
            
            return timestamp;
        }
        
        set
        {
            PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
            timestamp = value;
        }
    }

    public static double ElapsedSeconds
    {
        get
        {
            DateTime previous = OfflineTimer.Timestamp;
            DateTime now = DateTime.UtcNow;
            TimeSpan span = now.Subtract(previous);
            double seconds = span.TotalSeconds;
            // Negative spans, such as after the device clock is set back, count as 0.
            return seconds > 0 ? seconds : 0;
        }
    }

    public static void SetTimestamp()
    {
        Timestamp = DateTime.UtcNow;
    }
}
