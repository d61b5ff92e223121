namespace AnimationOrTween
{
	/// <summary>
	/// What to do when a tween gets enabled.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is 0, so it is the default.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay,
	}
}
