using System.Drawing;
using System.Windows.Forms;
using System;

namespace Positions
{
	/// <summary>
	/// The fields of QuotePanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class QuotePanel
	{
		private Charting.InfoPresenter presenter;
	}
}
