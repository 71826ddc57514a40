/*
 * Implements the adapter for Android by forwarding each call to the FlurryAndroid bridge. It
 * converts the shared FlurryAdPlace value into a FlurryAdPlacement first. EnableAds is empty, and
 * the ad calls also write a debug log.
 */
using UnityEngine;

public class FlurryAndroidAdapter : BaseFlurryAdapter<FlurryAndroidAdapter>
{
    public override void StartSession()
    {
        // The test and the onStartSession call use the same literal key, so changing the key means
        // editing both places.
        if (!string.IsNullOrEmpty("YOUR_FLURRY_API_KEY"))
        {
            FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", true, false);
        }
        else
        {
            Debug.Log("FlurryAndroidAdapter: Set apiKey in Configs");
        }
    }

    public override void LogEvent(string eventName)
    {
        FlurryAndroid.logEvent(eventName);
    }

    /// <summary>
    /// Overridden with an empty body so calls do nothing here instead of throwing from the base
    /// class.
    /// </summary>
    public override void EnableAds(bool enableTestAds = false)
    {
    }

    public override void IsAdAvailableForSpace(string space, FlurryAdPlace adPlace)
    {
        FlurryAndroid.checkIfAdIsAvailable(space, AdPlaceToAdPlacement(adPlace), 1);
    }

    public override void DisplayAdForSpace(string space, FlurryAdPlace adPlace)
    {
        // This method and FetchAndDisplayAdForSpace both call displayAd, and differ only in the
        // last argument.
        FlurryAndroid.displayAd(space, AdPlaceToAdPlacement(adPlace), 1000);
        Debug.Log("----------------------> DISPLAYING AD FOR SPACE !!!! <----------------------");
    }

    public override void FetchAdForSpace(string space, FlurryAdPlace adPlace)
    {      
        FlurryAndroid.fetchAdsForSpace(space, AdPlaceToAdPlacement(adPlace));
        
        Debug.Log("----------------------> FETCHING AD FOR SPACE !!!! <----------------------");
    }

    public override void FetchAndDisplayAdForSpace(string space, FlurryAdPlace adPlace)
	{
		FlurryAndroid.displayAd(space, AdPlaceToAdPlacement(adPlace), 1);
		
		Debug.Log("----------------------> DISPLAYING AD !!!! <----------------------");
	}

    public override void RemoveAd(string adSpace)
    {
        FlurryAndroid.removeAd(adSpace);

        Debug.Log("----------------------> REMOVING AD !!!! <----------------------");
    }
    
    /// <summary>
    /// Maps the shared enum to the Android placement type. Top gives FlurryAdTypeTopBanner,
    /// Fullscreen gives FlurryAdTypeFullscreen, and any other value falls back to
    /// FlurryAdTypeInApp.
    /// </summary>
    private FlurryAdPlacement AdPlaceToAdPlacement(FlurryAdPlace adPlace)
    {
        FlurryAdPlacement placement = FlurryAdPlacement.FlurryAdTypeInApp;

        switch (adPlace)
        {
            case FlurryAdPlace.Top:
                placement = FlurryAdPlacement.FlurryAdTypeTopBanner;
                break;

            case FlurryAdPlace.Fullscreen:
                placement = FlurryAdPlacement.FlurryAdTypeFullscreen;
                break;
        }

        return placement;
    }
}
