using System.Collections;
using System.Xml;
using App.Panels;

namespace AccountSelection
{
	/// <summary>
	/// A hotkey action the user adds on the hotkeys page: its key puts an indicator (a script module, by its id)
	/// on the chart panel the key is pressed in. Name is the text the page shows ("RSI (a1)"); Parameters are the
	/// indicator's inputs set ahead (null: the chart asks for them as it adds the indicator).
	/// </summary>
	public abstract class IndicatorUserAction : ActionInfo, Resources.IPropertyProvider
	{
		/// <param name="settings">The action's saved node (attributes id, name, key), or null for a new action.</param>
		protected IndicatorUserAction(XmlNode settings)
		{
			if (settings?.Attributes == null)
				return;
			ModuleId = settings.Attributes["id"]?.Value;
			Name = settings.Attributes["name"]?.Value;
			HotKey = settings.Attributes["key"]?.Value;
		}

		public string Name { get; set; }

		public ArrayList Parameters { get; set; }

		/// <summary>The id of the script module the action adds.</summary>
		protected string ModuleId { get; set; }

		/// <summary>An action with inputs set ahead can have them edited.</summary>
		public override bool IsEditable
		{
			get { return Parameters != null; }
		}

		public override int GetID()
		{
			return (GetType().Name + "|" + ModuleId + "|" + Name).GetHashCode();
		}

		public override string GetName()
		{
			return Name ?? string.Empty;
		}

		public override string ToString()
		{
			return GetName();
		}

		/// <summary>Shows the action's inputs in the property editor; on OK they replace the stored ones (callBack).</summary>
		public void Edit()
		{
			if (Parameters != null)
				App.Binding.PropertiesForm.ShowModal(new ObjectEditRequest(Parameters, this, EditMode.Default));
		}

		public void callBack(ArrayList properties)
		{
			Parameters = properties;
		}

		/// <summary>Adds the indicator to the chart panel the key was pressed in; other panels take no indicator.</summary>
		public override void Action(ApplicationPanelBase panel)
		{
			AdvancedChartPanel2 chart = panel as AdvancedChartPanel2;
			if (chart == null || string.IsNullOrEmpty(ModuleId))
				return;
			Indicators.ScriptIndicator module = global::Charting.UserSession.Current.GetIndicatorModule(ModuleId) as Indicators.ScriptIndicator;
			if (module == null)
				return;
			if (Parameters != null)
				module.callBack(Parameters);
			chart.addIndicator(module, Parameters == null);
		}
	}
}
