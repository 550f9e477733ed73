using System.Xml;

namespace AccountSelection
{
	/// <summary>The hotkeys page's "Add indicator" action: the indicator is added with the inputs the chart asks for.</summary>
	public class ScriptAction : IndicatorUserAction
	{
		public ScriptAction(XmlNode settings)
			: base(settings)
		{
		}

		/// <summary>The id of the indicator script (as the script picker returns it).</summary>
		public string ScriptId
		{
			get { return ModuleId; }
			set { ModuleId = value; }
		}
	}
}
