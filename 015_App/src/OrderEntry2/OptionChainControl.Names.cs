using QuickTableControls;

namespace OrderEntry2
{
	/// <summary>
	/// The chain control's table and its selection-sync flag under the names the option chain (which
	/// drives the call and put tables together) calls them: agvq is the table (gridChain), agvu the
	/// flag set while the other table drives the selection, which keeps this one's handler quiet.
	/// </summary>
	public partial class OptionChainControl
	{
		internal QuickTable agvq => gridChain;

		internal bool agvu
		{
			get { return otPosSelChanged; }
			set { otPosSelChanged = value; }
		}
	}
}
