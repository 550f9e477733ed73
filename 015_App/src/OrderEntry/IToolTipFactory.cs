namespace OrderEntry
{
	/// <summary>A control that shows its own tooltip (the timer refresh circle); no caller asks anything of it through this interface.</summary>
	public interface IToolTipFactory
	{
	}
}
