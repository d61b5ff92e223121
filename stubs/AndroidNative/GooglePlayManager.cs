// Stand-in for the Android Native plugin's GooglePlayManager and its GP* types: achievements and leaderboards kept by a play service in memory, answered on the next frame, only while the player is connected.
using System;
using System.Collections.Generic;

public enum GPAchievementType
{
	STANDARD,
	INCREMENTAL
}

public enum GPAchievementState
{
	STATE_REVEALED,
	STATE_UNLOCKED
}

public enum GPBoardTimeSpan
{
	ALL_TIME
}

public enum GPCollectionType
{
	GLOBAL
}

public class GooglePlayResult
{
	public bool isSuccess { get; private set; }
	public string message { get; private set; }

	public GooglePlayResult(bool isSuccess, string message)
	{
		this.isSuccess = isSuccess;
		this.message = message;
	}
}

public class GPAchievement
{
	public string id;
	public GPAchievementType type;
	public GPAchievementState state;
	public int currentSteps;
}

public class GPScore
{
	public long score;
}

public class GPLeaderBoard
{
	// the player's best; one time span and one collection only, so one score (0 until the player scores)
	private GPScore _playerScore = new GPScore();

	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan timeSpan, GPCollectionType collection)
	{
		return _playerScore;
	}

	internal void Submit(long score)
	{
		if (score > _playerScore.score)
			_playerScore.score = score;
	}
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
	public Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();
	private Dictionary<string, GPLeaderBoard> _leaderBoards = new Dictionary<string, GPLeaderBoard>();

	// the native screens the game asked for, in order
	public List<string> shownUI = new List<string>();

	private static bool isConnected { get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; } }

	public void loadAchievements()
	{
		NextFrame(() => dispatch("achievements_loaded", Result()));
	}

	public void reportAchievementById(string id)
	{
		UpdateAchievement(id, GPAchievementType.STANDARD, ach => ach.state = GPAchievementState.STATE_UNLOCKED);
	}

	public void incrementAchievementById(string id, int numsteps)
	{
		UpdateAchievement(id, GPAchievementType.INCREMENTAL, ach => ach.currentSteps += numsteps);
	}

	public void loadLeaderBoards()
	{
		NextFrame(() => dispatch("leaderboards_loeaded", Result()));
	}

	public GPLeaderBoard GetLeaderBoard(string leaderboardId)
	{
		GPLeaderBoard board;
		_leaderBoards.TryGetValue(leaderboardId, out board);
		return board;
	}

	public void submitScoreById(string leaderboardId, long score)
	{
		if (!isConnected)
			return;

		GPLeaderBoard board = GetLeaderBoard(leaderboardId);
		if (board != null)
			board.Submit(score);
	}

	public void showAchivmentsUI()
	{
		shownUI.Add("achievements");
	}

	public void showLeaderBoardsUI()
	{
		shownUI.Add("leaderboards");
	}

	// host and test control: a leaderboard the game's service page declares
	public void TestAddLeaderBoard(string leaderboardId)
	{
		if (GetLeaderBoard(leaderboardId) == null)
			_leaderBoards[leaderboardId] = new GPLeaderBoard();
	}

	private GooglePlayResult Result()
	{
		return isConnected ? new GooglePlayResult(true, "Loaded.") : new GooglePlayResult(false, "The player is not connected.");
	}

	private void UpdateAchievement(string id, GPAchievementType type, Action<GPAchievement> change)
	{
		if (!isConnected)
			return;

		GPAchievement ach;
		if (!achievements.TryGetValue(id, out ach))
			achievements[id] = ach = new GPAchievement { id = id, type = type };
		change(ach);
		NextFrame(() => dispatch("achievement_updated", new GooglePlayResult(true, "Updated " + id)));
	}
}
