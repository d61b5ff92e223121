/*
 * Wraps one achievement. The constructor reads its saved done state by GUID.
 * ReportToAchievementManager sends the name and GUID to AchManager at most once, and skips
 * achievements that are already done or have an empty GUID.
 */
using UnityEngine;

public class Achievement
{
	#region Interface
	public string name
	{
		get;
		private set;
	}
	
	public void ReportToAchievementManager()
	{
		if(_reported == false && _isAchDone == false)
		{
			// Set before the GUID check, so a failed report is not retried either.
			_reported = true;
			
			if(_guid == string.Empty)
			{
				Debug.Log("Warning!! Achievement report failed: Guid: " + _guid);
				return;
			}

			AchManager.instance.UpdateAchievement(name, _guid);
		}
	}
	#endregion
	
	#region Cached Var
	private bool _reported = false;
	private bool _isAchDone;
	private string _guid;
	#endregion
	
	#region Methods
	public Achievement(string achName, string objectGUID)
	{
		_guid = objectGUID;
		
		_isAchDone = SaveManager.GetAchObjectState(objectGUID);
		
		name = achName;
	}
	#endregion
}
