// Stand-in for the Chartboost ad service: caches an interstitial on request and prints each one it shows.
using System;
using System.Collections.Generic;

public static class Chartboost
{
    public static event Action<string> didCacheInterstitialEvent;
    static readonly HashSet<string> cached = new HashSet<string>();
    public static int Shown { get; private set; }

    public static void Reset() { cached.Clear(); Shown = 0; didCacheInterstitialEvent = null; }

    public static void cacheInterstitial(string location)
    {
        cached.Add(location);
        didCacheInterstitialEvent?.Invoke(location);
    }

    public static bool hasCachedInterstitial(string location) => cached.Contains(location);

    public static void showInterstitial(string location)
    {
        if (!cached.Remove(location)) return;
        Shown++;
        Console.WriteLine("[Chartboost] interstitial shown at " + location);
    }
}
