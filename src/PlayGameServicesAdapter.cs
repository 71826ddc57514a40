/*
 * Connects the game's iOS-style leaderboard and achievement IDs to the Google Play Game Services
 * plugin. Start subscribes to the plugin's GPGManager events and then starts sign-in. Outgoing
 * calls translate each ID through the switch tables at the end of the class and do nothing, or
 * only start sign-in, when the player is not signed in. Loaded scores come back through
 * loadScoresSucceededEvent and are stored in the inherited Leaderboards dictionary under the
 * iOS-style ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayGameServicesAdapter : BaseGameCenterAdapter<PlayGameServicesAdapter>
{
    /// <summary>
    /// Asks the plugin on every read; no sign-in state is kept here.
    /// </summary>
    public bool IsAuthenticated
    {
        get
        {
            return PlayGameServices.isSignedIn(); 
        }
    }

    protected override void Start()
    {
        // Handlers are attached before Authenticate runs so its result events have a listener;
        // loadScoresSucceededEvent gets two handlers, and both run for each load.
        GPGManager.authenticationSucceededEvent += OnPlayerAuthenticated;
        GPGManager.loadScoresSucceededEvent += OnLeaderboardLoaded;
        GPGManager.authenticationFailedEvent += OnAuthFailedHandler;
        GPGManager.loadScoresFailedEvent += OnLoadScoresFailedHandler;
        GPGManager.loadScoresSucceededEvent += OnLoadScoresSuccededHandler;
        GPGManager.profileImageLoadedAtPathEvent += OnLoadedImagePathHandler;
            

        this.Authenticate();
        base.Start();
    }
    
    
    public override void Authenticate()
    {
        if (!IsAuthenticated)
        {
            PlayGameServices.authenticate(); 
        }
       
            
    }

    /// <summary>
    /// When not signed in this only starts sign-in; the board UI does not open afterwards, so the
    /// caller has to ask again.
    /// </summary>
    public override void ShowLeaderboards()
    {
        if (!IsAuthenticated)
        {
            PlayGameServices.authenticate();
        }
        else
        {
            PlayGameServices.showLeaderboards();
        }
    }

    public override void ShowAchievements()
    {
        if (!IsAuthenticated)
        {
            PlayGameServices.authenticate();
        }
        else
        {
            PlayGameServices.showAchievements();
        }
    }

    public override void ReportScore(string leaderboardId, long score)
    {
        // The ID is translated before the sign-in check; an unknown ID becomes an empty string
        // with a warning and is still passed to submitScore.
        leaderboardId = GetLeaderboardIDFromIOS(leaderboardId);

        if (!IsAuthenticated)
        {
            return;
        }

        PlayGameServices.submitScore(leaderboardId, score);
    }

    public override void GetLeaderboards(string[] leaderboardIds)
    {
        if (!IsAuthenticated)
        {
            Debug.Log("Not authed!");
            return;
        }
        // Sends one load request per ID; results do not return here but through the event into
        // OnLeaderboardLoaded. A null array throws NullReferenceException.
        for (int i = 0; i < leaderboardIds.Length; i++)
        {
            Debug.Log(leaderboardIds[i]);
            // Callers pass iOS-style IDs, as for ReportScore.
            PlayGameServices.loadScoresForLeaderboard(GetLeaderboardIDFromIOS(leaderboardIds[i]), GPGLeaderboardTimeScope.AllTime, false, false);
        }
    }

    /// <summary>
    /// Turns one load result into LeaderboardScore objects, with Category set to the iOS-style ID
    /// and rank cast to int. The dictionary key comes from the last score, so each result is taken
    /// to hold one board; for example, scores from PLACEHOLDER_LEADERBOARD_ID_1 are stored under
    /// "notewar.leaderboard.1". An empty list, or an unknown ID, leaves the key empty, and nothing
    /// is stored.
    /// </summary>
    void OnLeaderboardLoaded(List<GPGScore> scores)
    {
        List<LeaderboardScore> AndroidScores = new List<LeaderboardScore>();
        string iosID = string.Empty;
        string id = string.Empty;
        foreach (var score in scores)
        {
            iosID = GetLeaderboardIOSID(score.leaderboardId);
            id = score.leaderboardId;
            LeaderboardScore newScore = new LeaderboardScore(GetLeaderboardIOSID(score.leaderboardId), score.formattedScore, (int)score.rank, score.value, score.displayName);
            newScore.AvatarPath = score.avatarUrl;
            AndroidScores.Add(newScore);
        }

        if (!string.IsNullOrEmpty(iosID))
        {
            if (Leaderboards.ContainsKey(iosID))
            {
                // For a known board only the score list is replaced, and the existing title is
                // kept.
                Leaderboards[iosID].LeaderboardScores = AndroidScores;
            }
            else
            {
                // A new board takes the Play Games ID as its title, not the iOS-style key.
                Leaderboards.Add(iosID, new Leaderboard(id, AndroidScores));
            }
        }
    }

    void OnLoadedImagePathHandler(string obj)
    {
    }

    public override void ReportAchievement(string achievementId, float percent)
    {
        // Unlocks the achievement outright; percent is not read.
        achievementId = GetAchievementIDFromIOS(achievementId);

        if (!IsAuthenticated)
        {
            return;
        }

        PlayGameServices.unlockAchievement(achievementId, true);

    }

    void OnLoadScoresFailedHandler(string arg1, string arg2)
    {
        Debug.Log("FAILED TO LOAD LEADERBOARDS : " + arg1 + " --- " + arg2);
    }

    void OnLoadScoresSuccededHandler(List<GPGScore> obj)
    {
        Debug.Log("LEADERBOARDS LOADED.");
    }

    void OnPlayerAuthenticated(string param)
    {
        Debug.Log("Google Auth OK: " + param);
    }

    void OnAuthFailedHandler(string obj)
    {
        Debug.Log("Google Auth Failed: " + obj);
    }

    #region SupportMethods

    /// <summary>
    /// Maps a Play Games leaderboard ID to its iOS-style ID; an unknown ID logs a warning and
    /// returns an empty string, which OnLeaderboardLoaded checks for.
    /// </summary>
    string GetLeaderboardIOSID(string androidID)
    {
        string iosID = string.Empty;
        switch (androidID)
        {
            case "PLACEHOLDER_LEADERBOARD_ID_1":
                iosID = "notewar.leaderboard.1";
                break;
            case "PLACEHOLDER_LEADERBOARD_ID_2":
                iosID = "notewar.leaderboard.2";
                break;
            default:
                Debug.LogWarning("BAD ANDROID LEADERBOARD ID PASSED. " + androidID);
                break;
        }

        return iosID;
    }

    /// <summary>
    /// Reverse of GetLeaderboardIDFromIOS's partner table above, so a pair added to one must also
    /// be added to the other.
    /// </summary>
    string GetLeaderboardIDFromIOS(string iosID)
    {
        string androidID = string.Empty;
        switch (iosID)
        {
            case "notewar.leaderboard.1":
                androidID = "PLACEHOLDER_LEADERBOARD_ID_1";
                break;
            case "notewar.leaderboard.2":
                androidID = "PLACEHOLDER_LEADERBOARD_ID_2";
                break;
            default:
                Debug.LogWarning("BAD ANDROID (iosID) LEADERBOARD ID PASSED. " + iosID);
                break;
        }

        return androidID;
    }

    /// <summary>
    /// Maps the five iOS-style achievement IDs; an unknown ID returns an empty string, and its
    /// warning does not include the ID.
    /// </summary>
    private string GetAchievementIDFromIOS(string iosID)
    {
        string androidID = string.Empty;
        switch (iosID)
        {
            case "notewar.achievement.1":
                androidID = "PLACEHOLDER_ACHIEVEMENT_ID_1";
                break;
            case "notewar.achievement.2":
                androidID = "PLACEHOLDER_ACHIEVEMENT_ID_2";
                break;
            case "notewar.achievement.3":
                androidID = "PLACEHOLDER_ACHIEVEMENT_ID_3";
                break;
            case "notewar.achievement.4":
                androidID = "PLACEHOLDER_ACHIEVEMENT_ID_4";
                break;
            case "notewar.achievement.5":
                androidID = "PLACEHOLDER_ACHIEVEMENT_ID_5";
                break;
            default:
                Debug.LogWarning("BAD IOS ACHIEVEMENT ID PASSED.");
                break;
        }

        return androidID;
    }
    #endregion
}
