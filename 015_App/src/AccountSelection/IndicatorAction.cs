using System.Xml;

namespace AccountSelection
{
	/// <summary>The hotkeys page's "Quick add indicator" action: the indicator is added with the inputs set on the page.</summary>
	public class IndicatorAction : IndicatorUserAction
	{
		public IndicatorAction(XmlNode settings)
			: base(settings)
		{
		}

		/// <summary>The id of the indicator module (as the script picker returns it).</summary>
		public string IndicatorId
		{
			get { return ModuleId; }
			set { ModuleId = value; }
		}
	}
}
