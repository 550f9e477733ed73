namespace QuantityEnums
{
	/// <summary>
	/// How a quantity input of the order entries shows and takes its value: the arrangements of the quantity
	/// control (with the estimated quantity, with the total, as the instrument quantity), the styles the order
	/// entry switches between (cash quantity, risk amount, lots) and the locked state of a modify panel.
	/// </summary>
	public enum QuantityMode
	{
		InstrumentQuantity,
		QuantityControlWithEstimatedQty,
		QuantityControlWithTotal,
		CashQuantity,
		RiskAmount,
		Lots,
		Locked,
	}
}
