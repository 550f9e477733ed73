using System.Collections.Generic;
using System.Drawing;

namespace Scalper
{
	/// <summary>
	/// The state of the mouse-trading tools (declared nowhere, set and read in BaseOrderMouseTraidingTool.cs): the
	/// renderer a tool belongs to (given to its constructor), its state, the text format and brush ThemeChanged makes,
	/// the icon button's area and left edge, the active/inactive back brushes, the SL/TP badge brushes, a collection's
	/// tools, a split tool's order and position groups and a position tool's position.
	/// </summary>
	internal abstract partial class BaseTradingTool
	{
		protected ScalperRenderers.MouseTradingRenderer renderer;
		// The theme's images of the tools, loaded by LoadImages.
		protected static Image positionImage;
		protected static Image orderImage;
		protected static Image closeImage;
		protected static Image arrowImage;
		private ToolState state;
		protected StringFormat textFormat;
		protected SolidBrush textBrush;
	}

	internal abstract partial class IconTool
	{
		protected Rectangle buttonRect;
		// The overlay that lists a group's tools opens under the group's button (buttonRect, set when the tool is drawn).
		internal Rectangle ToolLocationOnScreen => buttonRect;
		protected int iconLeft;
		protected SolidBrush activeBrush;
		protected SolidBrush inactiveBrush;
		// Draws the tool's back in grey (off unless set).
		protected bool isGrayed;
		// Called when a group falls to one tool or none and stands no more as a group (a tool collection raises it); the
		// overlay that lists a group's tools subscribes to it as OnComplete to close itself then.
		protected System.Action OnCollapse;

		internal event System.Action OnComplete
		{
			add { OnCollapse += value; }
			remove { OnCollapse -= value; }
		}
	}

	internal abstract partial class OrderLevelTool
	{
		protected SolidBrush slTpBrush;
		protected SolidBrush slTpTextBrush;
	}

	internal abstract partial class ToolCollection<VisualTradingToolType>
	{
		protected List<VisualTradingToolType> tools = new List<VisualTradingToolType>();
	}

	internal partial class SplitTool
	{
		private ToolGroup orderTools;
		private PositionGroupTool positionTools;
	}

	internal partial class PositionTool
	{
		// Read by the base's ParentBaseOrderPosition and by a position group's close.
		internal OrderTypes.Position2 position;
	}
}
