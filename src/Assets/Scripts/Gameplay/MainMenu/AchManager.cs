/*
 * Keeps local achievement progress, syncs it with Google Play, and shows earned achievements one
 * at a time. Load builds the table from an XML asset, applies saved progress and connects. The
 * first connection loads server achievements, and UpdateAllAchievements reconciles both sides and
 * sets _isAchGot, which gates every push to the server. Until then, updates are saved locally
 * only. Finished achievements go into a queue that ShowAchievments drains through a chain of tween
 * and Invoke callbacks, held while showing is blocked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


public class AchievementDescription
{
    public AchievementDescription(string name, string id, int required, bool isCumulative)
	{
		this.name = name;
		this.id = id;
        this.required = required;
		this.isCumulative = isCumulative;
	}

	public string name { get; private set; }
	public string id { get; private set; }//just important for CG services
	public int progress { get; private set; }
	public int required { get; private set; }
	public bool isCumulative { get; private set; }

	/// <summary>
	/// A required count of zero or less makes the achievement done from the start.
	/// </summary>
	public bool isDone { get { return progress >= required; } }


	public void SetProgress(int value)
	{
		progress = value;
	}

	public void IncreaseProgress()
	{
		progress++;
	}
}

public enum AchievementState
{
	NONE,
	REPORTED,
	INCREMENTED
}

public class AchManager : SingleScript<AchManager>
{
	#region children
	public class AchievementProxy
	{
		public string name;
		public string id; //GC
		public string gid; //GP
		public string aid; //AMZN
		public int icon;
		public int required;
		public bool isCum;
	}
	#endregion

	#region vars
	public AchievmentsGUI achievmentGui;

	/// <summary>
	/// isShowing is true from the slide-in until ShowFinish; blockShowing holds the queue until a
	/// scene other than the loader loads.
	/// </summary>
	private bool isShowing;
    private bool blockShowing;

	private Queue<AchievementDescription> _achievmentsToShow = new Queue<AchievementDescription>();

	private Dictionary<string, AchievementDescription> _achievmentsDB;
	private Dictionary<string, string> _idToName;

	private float _achievmentShowTime = 2.78f;
	private float _levelLabelDelayTime = 3.5f;
	private bool _isAchGot;
	#endregion


	public Dictionary<string, AchievementDescription> achievmentsDB
	{
		get
		{
			return _achievmentsDB;
		}
	}

	public AchievementDescription[] allAchievments
	{
		get
		{
			return _achievmentsDB.Values.ToArray();
		}
	}

	public AchievementDescription[] doneAchievements
	{
		get { return _achievmentsDB.Values.Where(x => x.isDone).ToArray(); }
	}


	private void Awake()
	{
		InitialiseInstance();

		GooglePlayConnection.instance.addEventListener("player_connected", OnPlayerConnected);
		GooglePlayManager.instance.addEventListener("achievements_loaded", UpdateAllAchievements);

		SceneLoader.StartScene_Event += SceneLoadHandler;
	}

	private void OnDestroy()
	{
	}

	public static void OnPause(bool pause)
	{
		if (pause)
		{
			// Pausing forces a fresh server sync before progress is pushed again, since only a
			// successful load in UpdateAllAchievements sets _isAchGot back to true.
			instance._isAchGot = false;
		}
	}

    public void BlockShowing()
    {
        blockShowing = true;
    }

	private void LoadAchievmentsDB(TextAsset dbAsset)
	{
		List<AchievementProxy> achProxys = FileEditor.LoadFromXml<List<AchievementProxy>>(dbAsset);

		_achievmentsDB = new Dictionary<string, AchievementDescription>(achProxys.Count);

        foreach (AchievementProxy pr in achProxys)
        {
            // Entries are keyed by name and carry the gid value as their id; duplicate names make
            // Add throw, and the reverse map built below throws on duplicate gid values.
            _achievmentsDB.Add(pr.name, new AchievementDescription(pr.name, pr.gid, pr.required, pr.isCum));
        }

        _idToName = _achievmentsDB.Values.ToDictionary((itm) => itm.id, (itm) => itm.name);
	}

	private void LoadEarnedAchievments()
	{
		foreach (var pair in _achievmentsDB)
		{
			pair.Value.SetProgress(SaveManager.GetAchProgress(pair.Value.name));
		}
	}

	public void ResetAchievments()
	{
	}

	#region control
	public bool CheckAchievement(string name, int amount)
	{
		// Exact equality: with required 5, an amount of 6 returns false.
		return amount == _achievmentsDB[name].required;
	}

	public bool IsAchievementDone(string name)
	{
		return _achievmentsDB[name].isDone;
	}

	public bool IsAchievementCum(string name)
	{
		return _achievmentsDB[name].isCumulative;
	}
	#endregion
	
	public void UpdateAchievement(string name, string guid = null)//ach - only 4 game
	{
		UpdateAchievement(1, name, guid);
	}
	
	public void UpdateAchievement(int amount, string name, string guid = null)//ach - only 4 game
	{
		// Unknown names throw from the dictionary; finished achievements ignore further updates.
		if (!_achievmentsDB[name].isDone)
		{
			// Example: required 5, progress 3, amount 2 gives 5, which makes it done and queues it
			// for display.
			int toSave = _achievmentsDB[name].progress + amount;
            SaveAchievementLocaly(name, toSave);

            if (guid != null)
            {
                SaveManager.SaveAchObjectState(guid);
            }

			if (_isAchGot)//if not loaded yet - update it only in DB, don't show
			{
				IncrementAchivko(_achievmentsDB[name].id, amount);
			}

			if (_achievmentsDB[name].isDone)
			{
				_achievmentsToShow.Enqueue(_achievmentsDB[name]);
				ShowAchievments();
			}

			CheckEverythig();
		}
	}

	public void AchievementDone(string name)
	{
		if (!_achievmentsDB[name].isDone)
		{
			SaveAchievementLocaly(name, _achievmentsDB[name].required);

			if (_isAchGot)//if not loaded yet - update it only in DB, don't show
			{
				ReportAchievement(_achievmentsDB[name].id);
			}

			_achievmentsToShow.Enqueue(_achievmentsDB[name]);
			ShowAchievments();

			CheckEverythig();//for achEverything
		}
	}

	private void CheckEverythig()
	{
		string name = "AchEverything";

		if (!IsAchievementDone(name))
		{
			bool allOthersDone = true;
			foreach (var ach in _achievmentsDB.Values)
			{
				if (ach.name != name && !ach.isDone)
				{
					allOthersDone = false;
					break;
				}
			}

			// Completing AchEverything re-enters CheckEverythig, which then stops because it is
			// done.
			if (allOthersDone)
				AchManager.instance.AchievementDone(name);
		}
	}

	private void SaveAchievementLocaly(string name, int amount)
	{
        // For these names any amount is stored as 1000000, so a single update marks them done
        // whenever required is at most that.
        if (name.Contains("AllEnergyWorld") || name.Contains("AllStar"))
        {
            amount = 1000000;
        }

		_achievmentsDB[name].SetProgress(amount);
		SaveManager.SaveAchProgress(_achievmentsDB[name].progress, name);
	}

	private void IncrementAchivko(string id, int amount = 1)
	{
		// Without network or connection the call is skipped; the gap is closed by the next
		// UpdateAllAchievements, which pushes local progress that is above the server's.
		if (Application.internetReachability != NetworkReachability.NotReachable &&
			GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			Singleton<GooglePlayManager>.instance.incrementAchievementById(id, amount);//inc
		}
	}

	private void ReportAchievement(string id)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable &&
			GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
            //all energy\all stars
            if (_idToName[id].Contains("AllEnergyWorld") || _idToName[id].Contains("AllStar"))
            {
                IncrementAchivko(id, 1000000);
            }
            else
            {
                Singleton<GooglePlayManager>.instance.reportAchievementById(id);
            }
		}
	}

	#region unlock handlers

	private void OnPlayerConnected()//when auto connect
	{
		// Removing the listener means only the first connection triggers a load; later loads rely
		// on entering the menu while unsynced.
		GooglePlayConnection.instance.removeEventListener("player_connected", OnPlayerConnected);
		Singleton<GooglePlayManager>.instance.loadAchievements();
	}

    //called only on achievements loading
    private void UpdateAllAchievements(CEvent e)//on update when connected already
    {
        GooglePlayResult result = e.data as GooglePlayResult;

        if (result.isSuccess)
        {
            foreach (var pair in Singleton<GooglePlayManager>.instance.achievements)
            {
                GPAchievement ach = pair.Value;

                // Server entries with no local counterpart are skipped.
                if (!_idToName.ContainsKey(ach.id))
                {
                    continue;
                }

                var loc = _achievmentsDB[_idToName[ach.id]];

                if (ach.type == GPAchievementType.STANDARD)
                {
                    // Standard achievements: a server unlock is copied locally, and a local unlock
                    // missing on the server is reported.
                    if(!loc.isDone &&
                        ach.state == GPAchievementState.STATE_UNLOCKED)//serv - unlocked
                    {
                        SaveAchievementLocaly(loc.name, loc.required);
                    }
                    else if(loc.isDone && 
                            ach.state != GPAchievementState.STATE_UNLOCKED)
					{//if locked
						ReportAchievement(loc.id);
					}
                }
                else if (ach.type == GPAchievementType.INCREMENTAL)
                {//local < serv
                    // Incremental ones take the larger count: local 7 and server 4 send an
                    // increment of 3; server 7 and local 4 save 7 locally.
                    if (loc.progress < ach.currentSteps)
                    {
                        SaveAchievementLocaly(loc.name, ach.currentSteps);
                    }
                    else if(loc.progress > ach.currentSteps)
                    {//local > serv
                        IncrementAchivko(loc.id, loc.progress - ach.currentSteps);
                    }
                }
            }

            _isAchGot = true;
		}
		else
		{
			Debug.LogError("OnAchivmentsLoaded ahtung: " + result.message);
		}
	}
	#endregion

	public void Load()
	{
		LoadAchievmentsDB(GlobalConfig.achievmentsDB);
		LoadEarnedAchievments();

        // The table and saved progress must be in place before connecting, because the connection
        // leads to UpdateAllAchievements, which reads both.
        GooglePlayConnection.instance.connect();
	}
	
	private void SceneLoadHandler(SceneType sceneType, SceneType prevType)
	{
		if (sceneType == SceneType.MENU)
		{
			// Retries the server load on each menu entry, only while connected, until one sync has
			// succeeded.
			if (!_isAchGot)
			{
				if (Application.internetReachability != NetworkReachability.NotReachable &&
					GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
				{
					Singleton<GooglePlayManager>.instance.loadAchievements();
				}
			}
		}
	}

	#region show_handle
	private void OnLevelWasLoaded(int level)
	{
        // The loader scene is skipped; in any other scene, queued achievements appear after
        // _levelLabelDelayTime seconds.
        if (Application.loadedLevelName != "SceneLoader")
        {
			blockShowing = false;
            if(_achievmentsToShow.Count > 0)
            {
				Invoke("ShowAchievments", _levelLabelDelayTime);
            }
        }
	}

	private void ShowHud()
	{
		Invoke("HideHud", _achievmentShowTime);
	}

	private void HideHud()
	{
		// Slides the panel back by the 450 units ShowAchievments moved it, then ShowFinish runs
		// the next one.
		Vector3 pos = achievmentGui.transform.localPosition + new Vector3(0f, 0f, 450f);
		AdvancedTweener.Begin(achievmentGui.gameObject, 0.5f, pos, this.gameObject, "ShowFinish").method = UITweener.Method.EaseInOut;
	}

	private void ShowFinish()
	{
		isShowing = false;
		if(_achievmentsToShow.Count > 0)
		{
			ShowAchievments();
		}
	}

	private void ShowAchievments()
	{
        // One popup at a time: slide in over 0.5 s, stay for _achievmentShowTime through ShowHud's
        // Invoke, slide out in HideHud, then ShowFinish dequeues the next.
        if (!isShowing && !blockShowing)
        {
            SoundManager.PlaySound("AchSplash");
            isShowing = true;

            achievmentGui.gameObject.SetActive(true);

            AchievementDescription ach = _achievmentsToShow.Dequeue();
            achievmentGui.Setup(ach.name);

            Vector3 pos = achievmentGui.transform.localPosition + new Vector3(0f, 0f, -450f);
            AdvancedTweener.Begin(achievmentGui.gameObject, 0.5f, pos, this.gameObject, "ShowHud").method = UITweener.Method.EaseInOut;
        }
	}
	#endregion
}
