using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of MoreActionButton that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class MoreActionButton
	{
		private List<ToolStripItem> trackedItems;
		private ChartActionToolStrip overflowMenu;
		private bool isHovered;
		private Image defaultImage;
		private Image hoverImage;
		private Brush defaultBrush;
		private Brush hoverBrush;
	}
}
