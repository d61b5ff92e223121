namespace AnimationOrTween
{
	/// <summary>
	/// Condition determining what happens to objects when a tween disables them.
	/// Note that the values are important to stay the same, as they may be used as arithmetic modifiers.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The signs match Direction: -1 goes with Reverse and +1 with Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
