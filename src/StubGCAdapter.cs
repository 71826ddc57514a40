/*
 * Placeholder adapter whose overrides do nothing and whose IsAuthenticated is always false;
 * ShowLeaderboards and ShowAchievements are not overridden, so they still throw from the base.
 */
using UnityEngine;

public class StubGCAdapter : BaseGameCenterAdapter<StubGCAdapter>
{
	public bool IsAuthenticated {
		get {
			return false;
		}
	}

	protected override void Start ()
	{
		base.Start ();
	}

	public override void Authenticate ()
	{
	}

	public override void ReportScore (string leaderboardId, long score)
	{
	}
	
	public override void GetLeaderboards (string[] leaderboardIds)
	{
	}
	
	void OnLeaderboardLoaded (object scores)
	{
	}
	
	public override void ReportAchievement (string achievementId, float percent)
	{
	}
	
	void OnPlayerAuthenticated ()
	{
	}
}
