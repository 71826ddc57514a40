/*
 * Holds player settings and full-screen ad timing values in a component that publishes itself
 * through a static Instance. Awake sets Instance first and then calls Load, so Instance is already
 * assigned when Load runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// Marked Serializable, so Unity can show and store it as the SettingsData field on this
    /// component.
    /// </summary>
    [Serializable]
    public class Settings
    {
        public int Language = 0;
        public bool FullScreenAdvertisingEnabled = false;
        public bool IsSmthngBoughtInStore = false;
        public int TimesLaunched = 0;
        public bool FacebookAutoPostEnabled = false;
        public bool IsPublishActionsAlowed = false;
        public bool IsLaunchCountAchieved = false;
        public float SoundVolume = 0.5f;
        public float MusicVolume = 0.5f;
        public bool PushNotificationEnabled = true;
        public bool FlurryAnaliticsEnabled = true;
        public DateTime LastLaunchedDate = DateTime.MinValue;
        public DateTime LastFourDaysNotificationDate = DateTime.MinValue;
        public List<int> NotificationsIDs = new List<int>();
    }

    public DateTime FullScreenAdvertisingMainMenuTimeStamp;

    /// <summary>
    /// Both spans default to one minute, and each pairs with the time stamp declared just above it.
    /// </summary>
    public TimeSpan FullScreenAdvertisingMainMenuTimeSpan = new TimeSpan(0, 1, 0);

    public DateTime FullScreenAdvertisingCountScoresTimeStamp;

    public TimeSpan FullScreenAdvertisingCountScoresTimeSpan = new TimeSpan(0, 1, 0);

    public Settings SettingsData;
    public static GameSettings Instance;
    public bool IsDialogsWasShown;

    private void Awake()
    {
        Instance = this;
        Load();
    }

    private void Start()
    {

    }

    public void Load()
    {

    }

    public void Save()
    {

    }
}
