/*
 * Callback type invoked with one Layout.ILayoutNode.
 */
namespace Trading.Documents.Model
{
	public delegate void NodeVisitHandler(Layout.ILayoutNode node);
}
