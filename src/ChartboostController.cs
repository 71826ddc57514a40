using UnityEngine;

/// <summary>
/// Full-screen ads through Chartboost: an interstitial is cached at start and after each one shown.
/// </summary>
public class ChartboostController : MonoBehaviour
{
    private const string Location = "Default";

    public bool IsInterstitialLoaded;

    private void Awake()
    {
        Chartboost.didCacheInterstitialEvent += OnInterstitialCached;
        Chartboost.cacheInterstitial(Location);
    }

    private void OnDestroy()
    {
        Chartboost.didCacheInterstitialEvent -= OnInterstitialCached;
    }

    public void ShowFullScreenAD()
    {
        if (Chartboost.hasCachedInterstitial(Location))
        {
            Chartboost.showInterstitial(Location);
        }
        Chartboost.cacheInterstitial(Location);
    }

    private void OnInterstitialCached(string location)
    {
        IsInterstitialLoaded = true;
    }
}
