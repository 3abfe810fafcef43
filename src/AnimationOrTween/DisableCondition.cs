namespace AnimationOrTween
{
	/// <summary>
	/// What to do after a reverse.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Sign matches Direction: negative for reverse, positive for forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
