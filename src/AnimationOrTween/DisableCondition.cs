namespace AnimationOrTween
{
	/// <summary>
	/// What to do when the animation or tween finishes animating.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Values match Direction, so the condition compares with the finished direction.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
