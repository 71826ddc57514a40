/*
 * Shared base for the game-service singletons. Each operation is virtual and throws
 * MissingMemberException until a subclass overrides it, and Leaderboards caches loaded boards by
 * ID for subclasses to fill.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseGameCenterAdapter<T> : Singleton<T> where T : class
{
	
	public LeaderboardScore Me;
	public Dictionary<string, Leaderboard> Leaderboards = new Dictionary<string, Leaderboard> ();

	public virtual void Authenticate ()
	{
		throw new System.MissingMemberException ();
	}
	
	public virtual void ReportScore (string leaderboardId, long score)
	{
		throw new System.MissingMemberException ();
	}
	
	public virtual void ShowLeaderboards ()
	{
		throw new System.MissingMemberException ();
	}
	
	public virtual void GetLeaderboards (string[] leaderboardIds)
	{
		throw new System.MissingMemberException ();
	}
	
	public virtual void ShowAchievements ()
	{
		throw new System.MissingMemberException ();
	}
	
	public virtual void ReportAchievement (string achievementId, float percent)
	{
		throw new System.MissingMemberException ();
	}
}
