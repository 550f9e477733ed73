namespace OrderEntry2
{
	/// <summary>A control of the terminal's order forms (the spread picker): a marker, nothing asks it for members.</summary>
	public interface ITerminalAwareControl
	{
	}
}
