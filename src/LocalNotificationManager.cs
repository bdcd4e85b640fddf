using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// Keeps one local "come back and play" reminder scheduled for a day after the player was last on
/// the main menu. There is no device notification service here, so the schedule is kept in
/// ScheduledNotifications and logged.
/// </summary>
public class LocalNotificationManager
{
    private static LocalNotificationManager _Instance = null;
    public static LocalNotificationManager Instance {
        get {
            if (_Instance == null) {
                _Instance = new LocalNotificationManager();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Localization key of the reminder text.
    /// </summary>
    private const string kReminderTextKey = "LocalNotificationReminder";

    private static readonly TimeSpan kReminderDelay = TimeSpan.FromDays(1);
    private static readonly TimeSpan kRescheduleInterval = TimeSpan.FromMinutes(1);

    public class Notification
    {
        public Notification(DateTime inFireTime, string inText)
        {
            FireTime = inFireTime;
            Text = inText;
        }

        public DateTime FireTime { get; private set; }
        public string Text { get; private set; }
    }

    private List<Notification> _Scheduled = new List<Notification>();
    private DateTime _LastScheduleTime = DateTime.MinValue;

    private LocalNotificationManager()
    {
    }

    public ReadOnlyCollection<Notification> ScheduledNotifications
    {
        get { return _Scheduled.AsReadOnly(); }
    }

    public void EnsureLoaded()
    {
        // Method exists purely to make sure accessing this singleton loads the instance
    }

    /// <summary>
    /// Called every frame by the main menu. Moves the reminder to a day from now, at most once a
    /// minute.
    /// </summary>
    public void Update()
    {
        DateTime now = DateTime.Now;
        if (now - _LastScheduleTime < kRescheduleInterval)
        {
            return;
        }
        _LastScheduleTime = now;

        CancelAll();
        Schedule(new Notification(now + kReminderDelay, LM.Localize(kReminderTextKey)));
    }

    private void Schedule(Notification inNotification)
    {
        _Scheduled.Add(inNotification);
        Debug.Log("LocalNotificationManager: scheduled '" + inNotification.Text + "' for " + inNotification.FireTime);
    }

    private void CancelAll()
    {
        if (_Scheduled.Count > 0)
        {
            Debug.Log("LocalNotificationManager: cancelled " + _Scheduled.Count + " notification(s)");
            _Scheduled.Clear();
        }
    }
}
