/*
 * Holds a board title and its score list, storing the given list reference.
 */
using System.Collections.Generic;

public class Leaderboard
{
	public string Title;
	public List<LeaderboardScore> LeaderboardScores;

	public Leaderboard (string title, List<LeaderboardScore> leaderboardScores)
	{
		Title = title;
		LeaderboardScores = leaderboardScores;
	}
}
