using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace com.TalnoNor.Trading.controls.element
{
	/// <summary>
	/// The status bar's event log window: the event log's popup (Positions.EventsToolbarPanel, also shown from a
	/// toolbar) under the names the status bar uses; its settings are the popup's saved properties.
	/// </summary>
	internal static class EventLogWindow
	{
		public static bool IsOpen
		{
			get { return Positions.EventsToolbarPanel.IsOpen; }
		}

		/// <summary>Shows the popup with its bottom-right corner at the point (a second call hides it).</summary>
		public static void ShowAt(Point location, Form owner)
		{
			Positions.EventsToolbarPanel.ShowAt(location, owner);
		}

		public static XmlNode Settings
		{
			get { return Positions.EventsToolbarPanel.SavedProperties; }
			set { Positions.EventsToolbarPanel.SavedProperties = value; }
		}
	}
}
