/*
 * Serves as a no-op adapter: session, logging, ad enabling, display and removal do nothing.
 * FetchAdForSpace and IsAdAvailableForSpace are not overridden, so they still throw from the base
 * class.
 */
using UnityEngine;

public class FlurryStubAdapter : BaseFlurryAdapter<FlurryStubAdapter>
{
    protected override void Start()
    {
        base.Start();
    }

    public override void StartSession()
    {
        
    }

    public override void LogEvent(string eventName)
    {
        
    }

    public override void EnableAds(bool enableTestAds = false)
    {
        
    }

    public override void FetchAndDisplayAdForSpace(string space, FlurryAdPlace adPlace)
    {
    }

    public override void DisplayAdForSpace(string space, FlurryAdPlace adPlace)
    {
    }

    public override void RemoveAd(string adSpace)
    {
    } 
}
