namespace AnimationOrTween
{
	/// <summary>
	/// Animation direction. Forward, reverse, or let it toggle automatically.
	/// Note that the values are important to stay the same, as they may be used as arithmetic modifiers.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Toggle sits at 0, between the two signed directions.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
