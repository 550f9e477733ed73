namespace Scalper
{
	/// <summary>
	/// How a mouse-trading tool or its tooltip is drawn: All (everything; a hovered order level then leaves out its
	/// SL/TP badges), NoRender (not drawn: the renderer's tooltip style while none is to be shown), DesignTool (the
	/// visual-trading overlay's style of the tool it drags).
	/// </summary>
	internal enum ToolDrawStyle
	{
		All,
		NoRender,
		DesignTool
	}
}
