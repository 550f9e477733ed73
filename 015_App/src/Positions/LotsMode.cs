namespace Positions
{
	/// <summary>
	/// How the market depth shows its sizes: as the user's lots setting says (General), always in
	/// lots, or always in real size (units). The panel's lots-mode combo stores the value as an int.
	/// </summary>
	public enum LotsMode
	{
		General,
		Lots,
		RealSize
	}
}
