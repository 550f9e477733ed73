using com.TalnoNor.Trading.cache;

namespace Trading.Orders;

public partial class InstrumentQuoteState3
{
	private readonly SnapshotPaneList snapshotPanes = new SnapshotPaneList();

	/// <summary>Panes are configured for the instrument's snapshot quote (none here: the server sends no such list).</summary>
	public bool HasSnapshotPanes() => snapshotPanes.Count > 0;

	public SnapshotPaneList GetSnapshotPanes() => snapshotPanes;
}
