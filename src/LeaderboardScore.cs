/*
 * Holds one leaderboard entry; the constructor sets five fields and the rest keep their defaults
 * until a caller assigns them, as AvatarPath is.
 */
using System;
using UnityEngine;

public class LeaderboardScore
{
	public string Category;
	public string FormattedValue;
	public long Value;
	public ulong Context;
	public DateTime Date;
	public string PlayerId;
	public int Rank;
	public bool IsFriend;
	public string Alias;
	public int MaxRange;
	public string AvatarPath;

	public LeaderboardScore (string category, string formattedValue, int rank, long value, string alias)
	{
		Category = category;
		FormattedValue = formattedValue;
		Value = value;
		Alias = alias;
		Rank = rank;
	}
}
