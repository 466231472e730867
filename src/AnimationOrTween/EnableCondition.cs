namespace AnimationOrTween
{
	/// <summary>
	/// What to do the animation (or tween) is disabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		/// <summary>
		/// Zero means no action, so default values do nothing.
		/// </summary>
		EnableThenPlay = 1,
	}
}
