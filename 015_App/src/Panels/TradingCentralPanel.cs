using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System.Xml;
using TradingCentralSignals;
using AppSettings;
using Localization;
using Theming;

namespace Panels
{
	/// <summary>Represents a control for displaying Trading Central data.</summary>
	[ControlName("TradingCentralInfoControl")]
	public class TradingCentralInfoControl : UserControl, IThemeListener, ILocalizedControl, IContentControl
	{
		private AdvancedPanel toolbarPanel;
		private AdvancedComboBox combobox;
		private ScrollablePanel contentPanel;
		private OpenAllSignalsPanel signalsPanel;
		private Dictionary<DateTime, List<QuoteLabel>> labelsByDate;
		private IDisposable disposableResource;
		private readonly string guid;
		private bool placeholderShown;
		/// <summary>Occurs when the selected data items changes.</summary>
		public event Action<DateTime> DataItemsChanged;
		/// <summary>Gets the unique identifier of the control.</summary>
		public string Guid => guid;
		/// <summary>Gets or sets whether the placeholder panel is shown instead of the content.</summary>
		public bool IsPlaceholderShown
		{
			get
			{
				return placeholderShown;
			}
			set
			{
				placeholderShown = value;
				UpdatePlaceholderVisibility();
			}
		}
		/// <summary>Creates a new instance of the control.</summary>
		public TradingCentralInfoControl()
		{
			labelsByDate = new Dictionary<DateTime, List<QuoteLabel>>();
			guid = IdGenerator.NewId();
			InitializeComponent();
		}
		/// <summary>Adds a new content to the control.</summary>
		/// <param name="dateTime">The date time.</param>
		/// <param name="labelsParams">The labels parameters.</param>
		public void AddLabels(DateTime dateTime, List<InfoRow> labelsParams)
		{
			// Updates can come from a background thread. BeginInvoke returns without waiting, so
			// the labels may not exist yet when the call returns.
			if (base.InvokeRequired)
			{
				BeginInvoke(new Action<DateTime, List<InfoRow>>(AddLabels), dateTime, labelsParams);
			}
			else
			{
				if (!labelsByDate.TryGetValue(dateTime, out var value))
				{
					value = new List<QuoteLabel>();
					labelsByDate.Add(dateTime, value);
				}
				if (!combobox.Items.Contains(dateTime))
				{
					combobox.Items.Add(dateTime);
				}
				// The caller's list is reversed in place, so it is changed after the call. With
				// DockStyle.Top the last control added sits at the top, so reversing here makes
				// the first row appear at the top of the panel.
				labelsParams.Reverse();
				foreach (InfoRow item in labelsParams)
				{
					QuoteLabel label = new QuoteLabel();
					label.SuspendLayout();
					label.Dock = DockStyle.Top;
					label.Padding = new Padding(6);
					label.SetTitle(Localizer.GetString(item.Title));
					label.SetValue(item.Value);
					label.Tag = item.ValueColor;
					ApplyLabelTheme(label);
					// Color.Empty means the row has no color of its own, so the white value color
					// set by ApplyLabelTheme stays.
					if (item.ValueColor != Color.Empty)
					{
						label.SetValueColor(item.ValueColor);
					}
					// Passing false skips an immediate layout pass; the label is laid out when the
					// content panel resumes layout after it is added.
					label.ResumeLayout(false);
					value.Add(label);
				}
				// Only the first date added is selected automatically. Setting SelectedItem raises
				// SelectedIndexChanged, which fills the content panel. Later dates are added
				// without changing what is shown.
				if (combobox.SelectedItem == null)
				{
					combobox.SelectedItem = dateTime;
				}
				// The date selector is hidden while there is at most one date, because there is
				// nothing to switch between.
				toolbarPanel.Visible = combobox.Items.Count > 1;
			}
		}
		/// <summary>Clears the control content.</summary>
		public void Clear2()
		{
			// Unlike AddLabels, this waits for the UI thread with Invoke, so the content is
			// already cleared when the call returns.
			if (base.InvokeRequired)
			{
				Invoke(new Action(Clear2));
				return;
			}
			// The labels are removed from the panel before they are disposed, so the panel never
			// holds a disposed control.
			contentPanel.ContentControls().Clear();
			foreach (KeyValuePair<DateTime, List<QuoteLabel>> item in labelsByDate)
			{
				item.Value.ForEach(delegate(QuoteLabel label)
				{
					label.Dispose();
				});
			}
			labelsByDate.Clear();
			combobox.Items.Clear();
			toolbarPanel.Visible = false;
		}
		/// <summary>Called when the current theme is changed.</summary>
		public void ThemeChanged()
		{
			var colorScheme = ThemeManager.Current2().ThemePalette;
			contentPanel.SetBackColor(colorScheme.TableRowBackColor);
			combobox?.ThemeChanged();
			foreach (KeyValuePair<DateTime, List<QuoteLabel>> item in labelsByDate)
			{
				item.Value.ForEach(ApplyLabelTheme);
			}
			signalsPanel?.ThemeChanged();
		}
		/// <summary>Called when localized strings are required. Used for setting up control header.</summary>
		public void Localize()
		{
			signalsPanel?.Localize();
		}
		private void ApplyLabelTheme(QuoteLabel label)
		{
			var colorScheme = ThemeManager.Current2().ThemePalette;
			label.SetTitleFont(colorScheme.Font_12px_bold);
			label.SetValueFont(colorScheme.Font_12px_bold);
			label.SetTitleColor(colorScheme.TableTotalForeColor);
			// The per-row value color from InfoRow.ValueColor is kept across theme changes;
			// rows without one use white.
			label.SetValueColor(label.Tag is Color valueColor && valueColor != Color.Empty ? valueColor : Color.White);
			label.SetBorderPen(colorScheme.AppWindow_BackgroundColorPen);
		}
		private void OnComboboxSelectedIndexChanged(object sender, EventArgs e)
		{
			// Selecting an index can leave SelectedItem null, or it can hold a date that has no
			// labels yet. In both cases the current content stays as it is.
			if (combobox.SelectedItem != null && labelsByDate.TryGetValue((DateTime)combobox.SelectedItem, out var value))
			{
				contentPanel.ContentControls().Clear();
				// Layout is suspended while the labels are added, so the docked rows are arranged
				// in one pass instead of once for each label.
				contentPanel.SuspendLayout();
				contentPanel.ContentControls().AddRange(value.ToArray());
				contentPanel.ResumeLayout(true);
				DataItemsChanged?.Invoke((DateTime)combobox.SelectedItem);
			}
		}
		private void UpdatePlaceholderVisibility()
		{
			// Because the IsPlaceholderShown setter calls this method, the setter can be used from
			// any thread.
			if (InvokeRequired)
			{
				Invoke(new Action(UpdatePlaceholderVisibility));
				return;
			}
			contentPanel.Visible = !placeholderShown;
			signalsPanel.Visible = placeholderShown;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && disposableResource != null)
			{
				disposableResource.Dispose();
			}
			if (disposing)
			{
				foreach (List<QuoteLabel> labels in labelsByDate.Values)
				{
					labels.ForEach(delegate(QuoteLabel label)
					{
						label.Dispose();
					});
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			toolbarPanel = new AdvancedPanel();
			combobox = new AdvancedComboBox();
			contentPanel = new ScrollablePanel();
			signalsPanel = new OpenAllSignalsPanel();
			toolbarPanel.SuspendLayout();
			base.SuspendLayout();
			toolbarPanel.Controls.Add(combobox);
			toolbarPanel.Dock = DockStyle.Top;
			toolbarPanel.Location = new Point(0, 0);
			toolbarPanel.Name = "toolbarPanel";
			toolbarPanel.Size = new Size(224, 30);
			toolbarPanel.TabIndex = 0;
			toolbarPanel.Visible = false;
			combobox.DropDownStyle = ComboBoxStyle.DropDownList;
			combobox.DroppedDown = false;
			combobox.Location = new Point(0, 2);
			combobox.MaxDisplayedItems = 10;
			combobox.MaxDropDownWidth = 400;
			combobox.MinDropDownWidth = 20;
			combobox.Name = "combobox";
			combobox.SelectedIndex = -1;
			combobox.SelectedItem = null;
			combobox.Size = new Size(162, 25);
			combobox.TabIndex = 0;
			combobox.ToolStripItemGroupIndex = -1;
			combobox.ToolStripItemText = "";
			combobox.TooltipDirection = TooltipDirection2.BOTTOM;
			combobox.UseVisualStyleBackColor = true;
			combobox.SelectedIndexChanged += new EventHandler(OnComboboxSelectedIndexChanged);
			contentPanel.AutoScroll = true;
			contentPanel.Dock = DockStyle.Fill;
			contentPanel.SetSmoothScrolling(value: true);
			contentPanel.Location = new Point(0, 30);
			contentPanel.Name = "contentPanel";
			contentPanel.Size = new Size(224, 120);
			contentPanel.TabIndex = 1;
			base.Controls.Add(signalsPanel);
			base.Controls.Add(contentPanel);
			base.Controls.Add(toolbarPanel);
			base.Name = "TradingCentralInfoControl";
			base.Size = new Size(224, 150);
			toolbarPanel.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
	/// <summary>Represents the Trading Central panel control.</summary>
	/// <seealso cref="ApplicationPanel" />
	[ControlName("TradingCentralPanel")]
	public class TradingCentralPanel : ApplicationPanel
	{
		private TradingCentralView tradingCentralView;
		private bool? tradingCentralAllowed;
		/// <summary>Gets the header title.</summary>
		/// <value>The header title.</value>
		public override string PanelHeader => Localizer.GetString("panel.tradingCentral");
		/// <summary>Gets the additional panel properties.</summary>
		/// <value>The panel properties.</value>
		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				// The selected instrument is saved as a hidden property, so callBack can restore
				// it.
				properties.Add(new DynProperty("tradingCentralPanel.Instrument", tradingCentralView.SelectedInstrument, 55, "property.hidden"));
				return properties;
			}
			set
			{
				base.Properties = value;
			}
		}
		/// <summary>Creates a new instance of the panel control.</summary>
		public TradingCentralPanel(AppContext2.AppContext application, bool isSatelite)
			: base(application, isSatelite)
		{
			ShowToolBar = false;
			lnkSupported = false;
			simple = true;
			standard = true;
			// Permissions() may return null, which leaves the flag null. Any later non-null value
			// then counts as a change in UpdateSettings.
			tradingCentralAllowed = AppContext2.AppContext.CurrentUser().Permissions()?.TradingCentralAllowed();
			tradingCentralView = new TradingCentralView(application)
			{
				Dock = DockStyle.Fill
			};
			base.Controls.Add(tradingCentralView);
			// The theme and strings are applied once while building the panel, before the view is
			// marked as initialized.
			ThemeChanged();
			Localize();
			tradingCentralView.IsInitialized = true;
		}
		/// <summary>Returns a <see cref="T:System.String" /> that represents this instance.</summary>
		/// <returns>A <see cref="T:System.String" /> that represents this instance.</returns>
		public override string ToString()
		{
			return "NAME_TRADING_CENTRAL_PANEL";
		}
		/// <summary>Additional callbacks to be applied.</summary>
		/// <param name="properties">New properties</param>
		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			DynProperty propertyByName = DynProperty.FindProperty(properties, "tradingCentralPanel.Instrument");
			if (propertyByName != null)
			{
				// The "as" cast gives null if the saved value is not an InstrumentDescription.
				tradingCentralView.SelectedInstrument = propertyByName.Value as LorbeVik.Cache.Instruments.InstrumentDescription;
			}
		}
		/// <summary>Called when the theme of the application changes.</summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			tradingCentralView?.ThemeChanged();
		}
		/// <summary>Called when localized strings are required. Used for setting up control header.</summary>
		public override void Localize()
		{
			base.Localize();
			tradingCentralView?.Localize();
		}
		/// <summary>Populates the data. In this method you should execute all the function you need only once when the control is loaded.</summary>
		public override void populate()
		{
			base.populate();
			tradingCentralView.RefreshContent();
		}
		/// <summary>Updates the application settings.</summary>
		/// <param name="showLots">if set to <c>true</c> [show lots].</param>
		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);
			// Reports are reloaded only when the permission value has actually changed. Because of
			// the nullable comparison, a change from null also counts.
			if (tradingCentralAllowed != AppContext2.AppContext.CurrentUser().Permissions()?.TradingCentralAllowed())
			{
				tradingCentralAllowed = AppContext2.AppContext.CurrentUser().Permissions()?.TradingCentralAllowed();
				tradingCentralView.RefreshReportsInBackground();
			}
		}
		/// <summary>Changes the current symbol depending on the looking in symbol only event syncing.</summary>
		/// <param name="symbol">Changed symbol.</param>
		/// <param name="app">The source panel.</param>
		public override void SymbolLinking_In(LorbeVik.Cache.Instruments.InstrumentDescription symbol, ApplicationPanel app = null)
		{
			tradingCentralView.SelectedInstrument = symbol;
		}
		/// <summary>Returns the xml settings template for saving in database.</summary>
		/// <param name="isCommon"><c>True</c> for common settings. <c>False</c> for window settings.</param>
		/// <returns>Settings.</returns>
		public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
		{
			XmlElement xmlSettingsTemplate = base.GetXmlSettingsTemplate(isCommon, allowHidden);
			XmlElement settingsElement = xmlSettingsTemplate.OwnerDocument.CreateElement("TradingCentralPanelSettings");
			settingsElement.AppendChild(tradingCentralView.SaveXmlSettings(isCommon, allowHidden));
			xmlSettingsTemplate.AppendChild(settingsElement);
			return xmlSettingsTemplate;
		}
		/// <summary>Sets the settings from the database.</summary>
		/// <param name="element">Saved settings.</param>
		public override void SetXmlSettingsTemplate(XmlElement element)
		{
			// A null element returns early, so the base settings are not applied either.
			if (element == null)
			{
				return;
			}
			base.SetXmlSettingsTemplate(element);
			XmlNodeList xmlNodeList = element.GetElementsByTagName("TradingCentralPanelSettings");
			if (xmlNodeList == null || xmlNodeList.Count == 0)
			{
				return;
			}
			// Only the first TradingCentralPanelSettings element is read. Within it, only child
			// elements named TradingCentralControlSettings are passed to the view.
			foreach (XmlElement item in xmlNodeList[0])
			{
				if (item.Name == "TradingCentralControlSettings")
				{
					tradingCentralView.LoadXmlSettings(item);
				}
			}
		}
	}
}
