namespace AnimationOrTween
{
	/// <summary>
	/// Animation and tweening direction.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Values are signs used to pick the play direction; Toggle flips the current one.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
