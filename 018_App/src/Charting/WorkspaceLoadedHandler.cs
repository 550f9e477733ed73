/*
 * Callback given an XmlElement and whether it is the current workspace.
 */
using System.Xml;

namespace Charting
{
	public delegate void WorkspaceLoadedHandler(XmlElement xmlElem, bool isCurrentWorkspace);
}
