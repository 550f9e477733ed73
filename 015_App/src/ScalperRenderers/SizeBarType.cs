namespace ScalperRenderers
{
	/// <summary>
	/// How the size column draws its bars: None draws the sizes as text only; Custom (the default, the settings
	/// combo's first item "relative by volume") scales the bars to the ladder's largest level; VolumeUsingMaxVolumeSize
	/// (the combo's value 2, "relative by max volume") scales them to the custom maximum volume times the lot size.
	/// </summary>
	internal enum SizeBarType
	{
		None = 0,
		Custom = 1,
		VolumeUsingMaxVolumeSize = 2
	}
}
