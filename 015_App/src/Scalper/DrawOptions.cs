namespace Scalper
{
	/// <summary>
	/// How the renderer asks a mouse-trading tool to draw itself: its draw style (DrawStyle, the one value the tools
	/// read; with All a hovered order level draws without its SL/TP badges; a null options object draws them). The
	/// visual-trading overlay sets it as State and the renderer as toolTooltipRender: nothing else reads those, so
	/// they are the same style.
	/// </summary>
	internal class DrawOptions
	{
		public ToolDrawStyle DrawStyle { get; set; }
	}
}
