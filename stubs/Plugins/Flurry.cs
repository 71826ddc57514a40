// Stand-in for the Flurry analytics plug-in for Android: keeps the session and each event, and prints them.
using System;
using System.Collections.Generic;

public enum FlurryAdPlacement
{
    FlurryAdTypeTopBanner,
    FlurryAdTypeFullscreen,
    FlurryAdTypeInApp
}

public static class FlurryAndroid
{
    public static string SessionApiKey { get; private set; }
    public static readonly List<string> Events = new List<string>();

    public static void Reset() { SessionApiKey = null; Events.Clear(); }

    public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
    {
        SessionApiKey = apiKey;
        Console.WriteLine("[Flurry] session started");
    }

    public static void logEvent(string eventName)
    {
        Events.Add(eventName);
        Console.WriteLine("[Flurry] event " + eventName);
    }

    public static void checkIfAdIsAvailable(string space, FlurryAdPlacement placement, long timeout) =>
        Console.WriteLine("[Flurry] checking for an ad in " + space);

    public static void fetchAdsForSpace(string space, FlurryAdPlacement placement) =>
        Console.WriteLine("[Flurry] fetching ad for " + space);

    /// <summary>
    /// Only prints the placement and space and ignores the timeout, whereas the Flurry plug-in
    /// would show an ad in that space.
    /// </summary>
    public static void displayAd(string space, FlurryAdPlacement placement, long timeout) =>
        Console.WriteLine("[Flurry] ad " + placement + " in " + space);

    public static void removeAd(string space) => Console.WriteLine("[Flurry] ad removed from " + space);
}
