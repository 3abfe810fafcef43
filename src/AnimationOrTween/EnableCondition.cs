namespace AnimationOrTween
{
	/// <summary>
	/// Conditional check to use when deciding whether to enable or disable.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}
}
