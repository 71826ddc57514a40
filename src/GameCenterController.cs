/*
 * Caches the Play Games adapter singleton in Awake and forwards the two show requests to it.
 */
using UnityEngine;

public class GameCenterController : MonoBehaviour {
    public static PlayGameServicesAdapter Adapter;

	// Use this for initialization
	void Awake () {
        Adapter = PlayGameServicesAdapter.Instance;
	}

    public void ShowLeaderboards()
    {
        Adapter.ShowLeaderboards();
    }

    public void ShowAchievements()
    {
        Adapter.ShowAchievements();
    }
}
