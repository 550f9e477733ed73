namespace OrderEntry2
{
	/// <summary>
	/// A control that is translated with its container: the container calls Localize() on the controls
	/// of this kind it holds (CollapsiblePanel, LabelHostPanel).
	/// </summary>
	public interface IPasswordEntry : Charting.ILocalizable
	{
	}
}
