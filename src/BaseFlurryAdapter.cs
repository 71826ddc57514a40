/*
 * Provides a shared base for Flurry analytics and ad adapters, typed through Singleton<T>. Every
 * operation is virtual and throws MissingMemberException, so a platform subclass must override
 * each one its callers use. Ad callbacks arrive as calls to the On… methods. Each of these raises
 * the matching event with the ad space name unchanged.
 */
using UnityEngine;
using System;

public class BaseFlurryAdapter<T> : Singleton<T> where T : class
{
    private static bool IsFlurryStarted;

    /// <summary>
    /// Each virtual operation in this class has this same body, so any operation a subclass leaves
    /// out fails at runtime with MissingMemberException rather than doing nothing.
    /// </summary>
    public virtual void StartSession()
    {
        throw new MissingMemberException();
    }

    public virtual void LogEvent(string eventName)
    {
        throw new MissingMemberException();
    }

    public virtual void EnableAds(bool enableTestAds = false)
    {
        throw new MissingMemberException();
    }

    public virtual void FetchAdForSpace(string space, FlurryAdPlace adPlace)
    {
        throw new MissingMemberException();
    }

    public virtual void IsAdAvailableForSpace(string space, FlurryAdPlace adPlace)
    {
        throw new MissingMemberException();
    }

    public virtual void FetchAndDisplayAdForSpace(string space, FlurryAdPlace adPlace)
    {
        throw new MissingMemberException();
    }

    public virtual void DisplayAdForSpace(string space, FlurryAdPlace adPlace)
    {
        throw new MissingMemberException();
    }

    public virtual void RemoveAd(string adSpace)
    {
        throw new MissingMemberException();
    }

    //-----
    //Events handler
    public event Action<string> OnAdAvailableForSpaceEvent;
    public event Action<string> OnAdNotAvailableForSpaceEvent;
    public event Action<string> OnVideoDidFinishEvent;
    public event Action<string> OnSpaceDidReceiveAdEvent;
    public event Action<string> OnSpaceDidFailToReceiveAdEvent;
    public event Action<string> OnSpaceDidFailToRenderEvent;
    /// <summary>
    /// Because this event is static, its handlers are shared by all instances of one closed type
    /// such as BaseFlurryAdapter&lt;FlurryAndroidAdapter&gt;. Each different T still gets its own
    /// separate handler list.
    /// </summary>
    public static event Action<string> OnApplicationExitEvent;

    /// <summary>
    /// Each raise method checks for subscribers first, so a callback with no handlers attached is a
    /// no-op instead of a NullReferenceException.
    /// </summary>
    public void OnAdAvailableForSpace(string adSpace)
    {
        if (OnAdAvailableForSpaceEvent != null)
        {
            OnAdAvailableForSpaceEvent(adSpace);
        }
    }

    public void OnAdNotAvailableForSpace(string adSpace)
    {
        if (OnAdNotAvailableForSpaceEvent != null)
        {
            OnAdNotAvailableForSpaceEvent(adSpace);
        }
    }

    public void OnVideoDidFinish(string adSpace)
    {
        if (OnVideoDidFinishEvent != null)
        {
            OnVideoDidFinishEvent(adSpace);
        }
    }

    public void OnSpaceDidReceiveAd(string adSpace)
    {
        if (OnSpaceDidReceiveAdEvent != null)
        {
            OnSpaceDidReceiveAdEvent(adSpace);
        }
    }

    public void OnSpaceDidFailToReceiveAd(string adSpace)
    {
        if (OnSpaceDidFailToReceiveAdEvent != null)
        {
            OnSpaceDidFailToReceiveAdEvent(adSpace);
        }
    }

    public void OnSpaceDidFailToRender(string adSpace)
    {
        if (OnSpaceDidFailToRenderEvent != null)
        {
            OnSpaceDidFailToRenderEvent(adSpace);
        }
    }

    /// <summary>
    /// Raises the static exit event, passing its string argument through unchanged to every
    /// handler.
    /// </summary>
    public void OnApplicationExit(string adSpace)
    {
        if (OnApplicationExitEvent != null)
        {
            OnApplicationExitEvent(adSpace);
        }
    }
}
