/*
 * Persists a per-booster start time in PlayerPrefs as a UTC file-time string and derives the
 * remaining active time from it, since a booster runs for Setup.TimeAdd seconds after that stamp.
 * The stored stamp is read once and cached, and setting it writes through.
 */
using System;
using UnityEngine;

[Serializable]
public class Booster<T> where T : BoosterSetup
{
    public T Setup;

    static readonly string SaveKey = "BoosterStamp";
    string TimestampKey { get { return $"{SaveKey}{Setup.SaveKey}"; } }
    /// <summary>
    /// A year in the past, so a booster that was never saved starts out expired for any TimeAdd
    /// shorter than a year.
    /// </summary>
    DateTime InitialTimestamp { get { return DateTime.UtcNow.AddYears(-1); } }

    bool isTimestampLoaded;
    DateTime _timestamp;
    public DateTime timestamp
    {
        get
        {
            if (!isTimestampLoaded)
            {
                var timestamp = PlayerPrefs.GetString(TimestampKey, InitialTimestamp.ToFileTimeUtc().ToString());
                var ftime = Convert.ToInt64(timestamp);
                isTimestampLoaded = true;
                _timestamp = DateTime.FromFileTimeUtc(ftime);
            }
            return _timestamp;
        }
        set
        {
            PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
            _timestamp = value;
        }
    }

    public TimeSpan TimeLeftFrom(DateTime time)
    {
        // Example: TimeAdd 300 with a start 120 s ago gives 180 s; a start 400 s ago gives -100 s,
        // which is clamped to zero.
        var timeleft = new TimeSpan(0, 0, Setup.TimeAdd) - (time - timestamp);
        timeleft = timeleft.CompareTo(TimeSpan.Zero) < 0 ? TimeSpan.Zero : timeleft;
        return timeleft;
    }

    public bool IsActive { get { return TimeLeft.TotalSeconds > 0; } }
    public TimeSpan TimeLeft { get { return TimeLeftFrom(DateTime.UtcNow); } }

    public DateTime EndTimestamp
    {
        get
        {
            return timestamp.AddSeconds(Setup.TimeAdd);
        }
    }
}
