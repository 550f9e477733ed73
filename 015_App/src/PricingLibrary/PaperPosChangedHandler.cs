namespace PricingLibrary
{
	/// <summary>A chain row's paper changed: the paper and what happened to it.</summary>
	public delegate void PaperPosChangedHandler(global::Trading.Orders.PaperOrder paper, PaperChangeType change);
}
