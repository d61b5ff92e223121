/*
 * A beam receiver that plays the "hide" clip when activation starts, plays it in reverse if
 * activation breaks, and returns to "idle" on deactivation.
 */
using UnityEngine;

public class BanditController : BeamReciever
{
	public AnimationProxy animProxy;

	public override LevelObjectTypes objectType
	{
		get { return LevelObjectTypes.BANDIT; }
	}

	void Start()
	{
		animProxy.playClip("idle");
	}

	public override void OnActivate()
	{
	}

	public override void OnDeactivate()
	{
		animProxy.playClip("idle");
	}

	protected override void OnStartActivation()
	{
		animProxy.playClip("hide");
	}

	protected override void OnBreakActivation()
	{
		animProxy.playClip("hide", AnimPlayMode.REVERSE);
	}
}
