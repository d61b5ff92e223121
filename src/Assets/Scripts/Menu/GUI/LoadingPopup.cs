/*
 * Shows loading progress by holding the "Progress" animation still at a point set by SetProgress.
 */
using UnityEngine;

public class LoadingPopup : PopupBase
{
	public Animation animModel;
	
	public void SetProgress(float rate)
	{
		// Speed 0 freezes the clip, so rate 0.5 on a 2 second clip holds it at time 1.
		float time = animModel["Progress"].length * rate ;
		
		animModel["Progress"].enabled = true;
		animModel["Progress"].time = time;
		animModel["Progress"].speed = 0f;
		
		animModel.Blend("Progress");
	}
}
