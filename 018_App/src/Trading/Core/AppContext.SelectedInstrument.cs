namespace Charting
{
	public partial class AppContext
	{
		/// <summary>The instrument selected in the session (null while none is selected).</summary>
		public global::Trading.Orders.IInstrument SelectedInstrument { get; set; }
	}
}
