namespace Charting
{
	/// <summary>
	/// A basket of orders was stored or removed under this name.
	/// </summary>
	public delegate void BasketListHandler(string basketName);
}
