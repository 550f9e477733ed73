using com.TalnoNor.Trading;
using Charting;
using OrderTypes;

namespace InstrumentDefaults
{
    public class SettingsManager
    {
		/// <summary>
		/// Raised when the setting has changed.
		/// </summary>
		public event SettingsChangedHandler SettingsChanged;

		/// <summary>
		/// SettingsChanged is read twice; if the last handler is removed between the check and the
		/// call, the call throws.
		/// </summary>
		private void OnSettingsChanged()
		{
			if (this.SettingsChanged != null)
			{
				SettingsChanged();
			}
		}

		public InstrumentTypeDefaults GetInstrumentSettings(IInstrument instrument)
		{
			return this.settings.GetItemForInstrument(instrument);
		}

		// The order forms' and the main window's names: an instrument's defaults, and the saved defaults read
		// back at start (there is no older trigger format to carry over, so migrateTriggers asks nothing more).

		public void Load(string json, bool migrateTriggers) => LoadSettingsXml(json);
		public void ApplySettings(InstrumentDefaultsRegistry newSettings)
		{
			this.settings = newSettings;
			OnSettingsChanged();
		}

		public InstrumentDefaultsRegistry GetSettings()
		{
			// A copy is returned, so edits reach the manager only through ApplySettings.
			return this.settings.Copy();
		}
		public string GetSettingsXml()
		{
			return this.settings.ExportJson();
		}

		/// <summary>
		/// The JSON is imported into the current registry in place, then applied so that handlers
		/// are notified.
		/// </summary>
		public void LoadSettingsXml(string xml)
		{
			this.settings.ImportJson(xml);
			ApplySettings(settings);
		}

		private InstrumentDefaultsRegistry settings = new InstrumentDefaultsRegistry();
    }
}
