// Stand-in for the Play Game Services sign-in and leaderboard plug-in: signs in, keeps the best score per
// leaderboard and the unlocked achievements, and prints what its screens would show.
using System;
using System.Collections.Generic;
using System.Linq;

public enum GPGLeaderboardTimeScope { AllTime }

public class GPGScore
{
    public string leaderboardId;
    public string formattedScore;
    public long rank;
    public long value;
    public string displayName;
    public string avatarUrl;
}

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
    public static event Action<string> authenticationFailedEvent;
    public static event Action<List<GPGScore>> loadScoresSucceededEvent;
    public static event Action<string, string> loadScoresFailedEvent;
    public static event Action<string> profileImageLoadedAtPathEvent;

    internal static void AuthenticationSucceeded(string player) => authenticationSucceededEvent?.Invoke(player);
    internal static void ScoresLoaded(List<GPGScore> scores) => loadScoresSucceededEvent?.Invoke(scores);

    internal static void Reset()
    {
        authenticationSucceededEvent = null;
        authenticationFailedEvent = null;
        loadScoresSucceededEvent = null;
        loadScoresFailedEvent = null;
        profileImageLoadedAtPathEvent = null;
    }
}

public static class PlayGameServices
{
    public const string Player = "player";
    static bool _signedIn;
    public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
    public static readonly List<string> Achievements = new List<string>();

    public static void Reset()
    {
        _signedIn = false;
        Scores.Clear();
        Achievements.Clear();
        GPGManager.Reset();
    }

    public static bool isSignedIn() => _signedIn;

    public static void signOut() => _signedIn = false;

    /// <summary>
    /// Sign-in always succeeds and raises the success event before this returns, whereas Play Game
    /// Services signs in asynchronously and can raise the failure event instead.
    /// </summary>
    public static void authenticate()
    {
        _signedIn = true;
        Console.WriteLine("[PlayGameServices] signed in as " + Player);
        GPGManager.AuthenticationSucceeded(Player);
    }

    public static void submitScore(string leaderboardId, long score)
    {
        if (!Scores.TryGetValue(leaderboardId, out var best) || score > best) Scores[leaderboardId] = score;
        Console.WriteLine("[PlayGameServices] score " + score + " to " + leaderboardId);
    }

    public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
    {
        if (!Achievements.Contains(achievementId)) Achievements.Add(achievementId);
        Console.WriteLine("[PlayGameServices] achievement unlocked " + achievementId);
    }

    /// <summary>
    /// Gives at most one score, the locally kept best, with rank 1 whatever the time scope and
    /// social flags, and raises the event at once; the real call loads scores from Google's servers
    /// asynchronously.
    /// </summary>
    public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalBestOnly)
    {
        var scores = Scores.Where(s => s.Key == leaderboardId).Select(s => new GPGScore
        {
            leaderboardId = s.Key, value = s.Value, formattedScore = s.Value.ToString(), rank = 1, displayName = Player, avatarUrl = ""
        }).ToList();
        GPGManager.ScoresLoaded(scores);
    }

    public static void showLeaderboards() =>
        Console.WriteLine("[PlayGameServices] leaderboards: " + (Scores.Count == 0 ? "no scores" : string.Join(", ", Scores.Select(s => s.Key + " = " + s.Value))));

    public static void showAchievements() =>
        Console.WriteLine("[PlayGameServices] achievements: " + (Achievements.Count == 0 ? "none" : string.Join(", ", Achievements)));
}
