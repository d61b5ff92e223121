/*
 * Counts the active beams per colour for the colours achievement. Increase and Decrease keep one
 * count per colour and drop a colour when its count reaches zero. ReportAch passes the number of
 * distinct colours to AchManager.CheckAchievement; when that passes, it marks the achievement done
 * and stops counting.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeamCounter : NonScriptableSingleton<BeamCounter>
{
	#region Cached Var
	private const string COLORS_ACH_NAME = "AchColors";
	private bool _colorsDone;
	
	private Dictionary<BeamColor, int> _colors = new Dictionary<BeamColor, int>();
	#endregion
	
	#region Methods
	public BeamCounter()
	{
		// An achievement that is already done when the counter is built disables counting for the
		// whole session.
		_colorsDone = AchManager.instance.IsAchievementDone(COLORS_ACH_NAME);
	}
	
	public void Increase(BeamObject beam)
	{
		if(!_colorsDone)
		{
			if( !_colors.ContainsKey(beam.Colour) )
			{
				_colors.Add(beam.Colour, 0);
			}
			
			_colors[beam.Colour] ++;
		}
	}
	
	public void Decrease(BeamObject beam)
	{
		if(!_colorsDone)
		{
			_colors[beam.Colour] --;
		
			if(_colors[beam.Colour] == 0)
			{
				_colors.Remove(beam.Colour);
			}
		}
	}
	
	public void ReportAch()
	{
		if(AchManager.instance.CheckAchievement(COLORS_ACH_NAME, _colors.Keys.Count))
		{
			AchManager.instance.AchievementDone(COLORS_ACH_NAME);
			
			_colorsDone = true;
			
			_colors.Clear();
		}
	}
	#endregion
}
