/*
 * Decides when to show the rate popup and keeps its state in SaveManager. The popup needs ten or
 * more completed world-0 levels; after Later it waits for five counted transitions, and Done or
 * Rate switches it off for good.
 */
using UnityEngine;

/// <summary>
/// 稍后弹窗管理
/// 回调内记得疯狂调用这个类的方法
/// </summary>
public class RateManager : NonScriptableSingleton<RateManager>
{
	private bool _later;
	private bool _isDisabled;           
	
	private int _transitionCount = 0;

    private readonly int LEVELS_BEFORE_RATE = 10;
    private readonly int TRANSITION_INTERVAL = 5;

	public RateManager()
	{
		// When rating is already disabled, the later flag and the counter are not loaded and stay
		// false and zero.
		_isDisabled = SaveManager.GetRateState();
		if (!_isDisabled)
		{
			_later = SaveManager.IsAlreadyLaterPressed();
			_transitionCount = SaveManager.GetTransitionCount();
		}
	}

    public void IncreaseTransitionCounter()
    {       
        if (_later)
        {
            _transitionCount++;
            SaveManager.SaveTransitionCount(_transitionCount);
        }
    }

    public void Done()
	{
	    _isDisabled = true;
		SaveManager.SaveRateState();	
	}
	
	public void Rate()
	{
		Done();		
	
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.godoflightHD");
	}
	
	public void Later()
	{        
        _later = true;
		_transitionCount = 0;
		SaveManager.SaveTransitionCount(_transitionCount);
		
		SaveManager.SaveAlreadyLaterPressed();
	}
	
	public void CheckRatePopup()
	{
		if (!_isDisabled)
		{
			var levels = PlayerProfile.GetCompletedLevelsForWorld(0);
			if (levels.Length >= LEVELS_BEFORE_RATE)
			{
				// With no Later press the popup shows at once; after Later, four transitions still
				// wait and five show it.
				if (!_later || (_later && (_transitionCount >= TRANSITION_INTERVAL)))
                {
					PopupManager.instance.ShowPopup(PopupTypes.RATE, true);					
                    
                }

			}
		}
	}
}
