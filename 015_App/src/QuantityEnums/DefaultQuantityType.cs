namespace QuantityEnums
{
	/// <summary>
	/// What the quantity box of the order entry is entered in by default: a quantity of the instrument, or a
	/// volume (lots). The quantity control lists them in this order and selects by the value.
	/// </summary>
	public enum DefaultQuantityType
	{
		Quantity = 0,
		Volume = 1,
	}
}
