namespace ScalperRenderers
{
	/// <summary>Which lines the ladder grid draws: none, the columns' edges, the rows' tops, or both.</summary>
	internal enum GridDrawType
	{
		None = 0,
		Vertical = 1,
		Horizontal = 2,
		VerticalHorizontal = 3
	}
}
