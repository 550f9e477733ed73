namespace OrderEntry
{
	/// <summary>A panel whose layout is saved with the workspace (the order entry: through its Properties).</summary>
	public interface ILayoutPersistable
	{
	}
}
