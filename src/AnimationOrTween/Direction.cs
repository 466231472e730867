namespace AnimationOrTween
{
	/// <summary>
	/// Animation direction: Reverse, or Forward. Used for Tweens.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Values double as a sign, so a direction can be negated or multiplied.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
