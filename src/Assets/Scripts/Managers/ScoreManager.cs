/*
 * Computes a score for each world from the player's stars and level completion times, and submits
 * it to Google Play leaderboards. Load reads the reference-time table and allocates the score
 * array, so it must run before any UpdateScore call. A world's total is its stars times
 * SCORE_FOR_STAR plus a time bonus for each completed level. UpdateScore keeps the previous total
 * so that ScoreHasChanged and reporting can detect an increase. Leaderboards are fetched when the
 * player connects, or when the menu loads with no sync done; local totals above the stored ones
 * are then submitted, and later increases are reported right away.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

public class ScoreManager : NonScriptableSingleton<ScoreManager>
{
    #region Consts

    public const int SCORE_FOR_STAR = 100;
    public const int TIME_SCORE_LIMIT = 300;

    #endregion

    #region Fields

    /// <summary>
    /// Set once a leaderboard fetch has been handled while reporting was possible, and cleared on
    /// pause so that the next menu load fetches again. It also gates direct reporting in
    /// UpdateScore.
    /// </summary>
    private bool _isScoreGot;
    private Scores[] _scores;
    /// <summary>
    /// Reference times indexed as [world][level]; GetScoreForTime divides these by the player's
    /// time.
    /// </summary>
    private List<float[]> _levelTimeDB;

    /// <summary>
    /// Leaderboard ids indexed by world: index i receives the total held in _scores[i].
    /// </summary>
    private readonly string[] lbIDs =
    {
        "LEADERBOARD_ID_1", "LEADERBOARD_ID_2", "LEADERBOARD_ID_3",
        "LEADERBOARD_ID_4", "LEADERBOARD_ID_5",
    };

    #endregion


    public struct Scores
    {
        public int prevScore;
        public int curScore;
    }

    #region Properties

    /// <summary>
    /// Reporting needs both network reachability and a connected Google Play session, and it is
    /// checked again right before each submit.
    /// </summary>
    private bool canReport
    {
        get
        {
            return Application.internetReachability != NetworkReachability.NotReachable
                   && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
        }
    }

    public Scores this[int world]
    {
        get { return _scores[world]; }
    }

    #endregion


    #region MonoBheaviour

    /// <summary>
    /// Subscriptions are made at construction, so the leaderboard and scene handlers are live as
    /// soon as the singleton exists.
    /// </summary>
    public ScoreManager()
    {
        Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", PlayerAuthenticatedHandler);
        Singleton<GooglePlayManager>.instance.addEventListener("leaderboards_loeaded", OnLeaderBoardsLoaded);


        SceneLoader.StartScene_Event += SceneLoadHandler;
    }

    #endregion


    #region Public methods

    public void Load()
    {
        _scores = new Scores[PlayerProfile.WORLDS_AMOUNT];
        var data = (TextAsset) Resources.Load("Data/" + GlobalConfig.TIMES_DB_PATH);
        _levelTimeDB = FileEditor.LoadFromXml<List<float[]>>(data);

        UpdateScore();
    }


    public static void Terminate()
    {
    }

    /// <summary>
    /// Pausing clears the sync flag, so UpdateScore stops reporting until the next successful
    /// leaderboard load.
    /// </summary>
    public static void OnPause(bool pause)
    {
        if (pause) instance._isScoreGot = false;
    }


    public void UpdateScore()
    {
        for (var i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
            UpdateScore(i);
    }

    public void UpdateScore(int world)
    {
        // The old total is saved before recomputing, so prevScore holds the value from the last
        // update.
        _scores[world].prevScore = _scores[world].curScore;
        _scores[world].curScore = GetScoreForStars(PlayerProfile.GetStarsForWorld(world));
        var levels = PlayerProfile.GetCompletedLevelsForWorld(world);
        // Each level's time bonus is truncated to int on its own. For example, 6 stars give 600,
        // and two levels scoring 200.0 and 141.4 add 200 and 141, for a total of 941.
        for (var i = 0; i < levels.Length; i++) _scores[world].curScore += (int) GetScoreForTime(levels[i].time, world, i);
        // Only increases are submitted, and only after the first leaderboard sync has happened.
        if (_isScoreGot && _scores[world].curScore > _scores[world].prevScore)
            ReportScore(_scores[world].curScore, lbIDs[world]);
    }

    #endregion


    #region Private methods

    public bool ScoreHasChanged(int world)
    {
        if (_scores[world].curScore > _scores[world].prevScore)
            return true;
        return false;
    }

    public static int GetScoreForLevel(int stars, float time, KeyValuePair<int, int> level)
    {
        return GetScoreForStars(stars) + (int) GetScoreForTime(time, level);
    }

    /// <summary>
    /// The bonus is 200 times sqrt(reference/time). Matching the reference time gives 200, taking
    /// four times as long gives 100, and finishing in a quarter of the time gives 400. Both indices
    /// must be valid for the loaded table.
    /// </summary>
    public static float GetScoreForTime(float time, int world, int level)
    {
        return 200f * Mathf.Sqrt(instance._levelTimeDB[world][level] / time);
    }

    /// <summary>
    /// Key is the world and Value is the level index.
    /// </summary>
    public static float GetScoreForTime(float time, KeyValuePair<int, int> level)
    {
        return GetScoreForTime(time, level.Key, level.Value);
    }

    public static int GetScoreForStars(int stars)
    {
        return stars * SCORE_FOR_STAR;
    }


    private static void PlayerAuthenticatedHandler()
    {
        Singleton<GooglePlayManager>.instance.loadLeaderBoards();
    }

    private static void OnLeaderBoardsLoaded(CEvent e)
    {
        instance._onLeaderBoardsLoaded(e);
    }

    private void _onLeaderBoardsLoaded(CEvent e)
    {
        var result = e.data as GooglePlayResult;
        if (result.isSuccess)
        {
            // Compares each world's local total with the player's all-time global leaderboard
            // score and submits only when the local one is higher; boards the plugin doesn't
            // return are skipped.
            for (var i = 0; i < lbIDs.Length; i++)
            {
                var lb = Singleton<GooglePlayManager>.instance.GetLeaderBoard(lbIDs[i]);
                if (lb == null) continue;

                var currentPlayerScore = lb.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
                if (_scores[i].curScore > currentPlayerScore.score)
                    ReportScore(_scores[i].curScore, lbIDs[i]);
                // The sync flag is set only after at least one board was found, and only if
                // reporting is possible right now.
                _isScoreGot = canReport;
            }
        }
        else
        {
            Debug.LogError("OnLeaderBoardsLoaded error: " + result.message);
        }
    }

    private void SceneLoadHandler(SceneType scene, SceneType prev)
    {
        // Retries the leaderboard fetch on reaching the menu while no sync has succeeded, for
        // example after a pause or a failed load.
        if ((scene == SceneType.MENU) && !_isScoreGot && (Application.internetReachability != NetworkReachability.NotReachable) && (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED))
            Singleton<GooglePlayManager>.instance.loadLeaderBoards();
    }

    public void ResetScore()
    {
    }

    private void ReportScore(int scores, string leaderBoard)
    {
        if (canReport)
            Singleton<GooglePlayManager>.instance.submitScoreById(leaderBoard, scores);
    }

    #endregion
}
