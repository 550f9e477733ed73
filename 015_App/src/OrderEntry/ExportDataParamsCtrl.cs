/*
 * Edits an ExportDataSettings object through a panel with a separator box, date and time format
 * boxes, a same-field check box and three FieldOrderEditor strips for bar, tick and trade columns.
 * The constructor binds one settings object (a new one if none is given) to all three editors and
 * selects the stored separator. PopulateFormats then fills the format lists and check boxes from
 * that object, so it needs the constructor to have run first. Handlers write separator,
 * millisecond and same-field changes straight into the settings as the user edits. SaveSettings
 * completes the edit by gathering column order from the three editors and copying the format
 * texts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using z;
using com.TalnoNor.Trading.util;
using Localization;
using AppSettings;

namespace OrderEntry
{
	/// <summary>
	/// Control to setup fields order and export options.
	/// </summary>
	public class ExportDataParamsCtrl : UserControl, ILocalizableControl
	{
		#region fields

		/// <summary>
		/// Single settings instance shared with the three field editors; handlers write into it
		/// directly, while column order and date format are only copied by SaveSettings.
		/// </summary>
		private ExportDataSettings exportSettings;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panelTickAdditional;
		private AdvancedLabel labTickColumnsOrder;
		private FieldOrderEditor tickFieldsCtrl;
		private AdvancedCheckBox chUseTickMs;
		private AdvancedLabel fieldsOrderLabel;
		private AdvancedComboBox timeFormatComboBox;
		private AdvancedLabel separatorLabel;
		private AdvancedComboBox dateFormatComboBox;
		private AdvancedCheckBox saveDataTimeInSameFieldCheckBox;
		private AdvancedLabel timeFormatLabel;
		private FieldOrderEditor fieldsCtrl;
		private AdvancedLabel dateFormatLabel;
		private SeparatorComboBox comboSeparator;
		private System.Windows.Forms.Panel panelTrades;
		private AdvancedLabel tradesColumnsLabel;
		private FieldOrderEditor tradesFieldsCtrl;
		private AdvancedCheckBox advancedCheckBox1;
		private AdvancedLabel labIntradayColumnsOrder;

		#endregion fields

		#region properties

		/// <summary>
		/// Export data settings edited by the control.
		/// </summary>
		public ExportDataSettings Settings
		{
			get { return exportSettings; }
		}

		#endregion properties

		#region constructor and initialization

		/// <summary>
		/// Creates a new instance of the control with specified export data settings.
		/// </summary>
		/// <param name="settings">Export data settings to edit.</param>
		public ExportDataParamsCtrl(ExportDataSettings settings)
		{
            InitializeComponent();

			chUseTickMs.Visible = advancedCheckBox1.Visible = false;

			// A null argument gets default settings, so Settings is never null after construction.
			if (settings == null)
				settings = new ExportDataSettings();
			exportSettings = settings;

			// All three editors receive the same instance that the handlers below modify.
			tickFieldsCtrl.Settings = settings;
			fieldsCtrl.Settings = settings;
			tradesFieldsCtrl.Settings = settings;
			tickFieldsCtrl.DisplayMode = FieldDisplayMode.Compact;
			fieldsCtrl.DisplayMode = FieldDisplayMode.Compact;
			tradesFieldsCtrl.DisplayMode = FieldDisplayMode.Compact;

			// DropDown replaces the designer's DropDownList so a separator not in the list can be
			// typed; OnSeparatorTextChanged stores typed text verbatim.
			comboSeparator.DropDownStyle = ComboBoxStyle.DropDown;
			comboSeparator.Items.Clear();
			comboSeparator.Items.Add(Localizer.GetString("screen.ImportDataMgrScreen.Comma"));
			comboSeparator.Items.Add(Localizer.GetString("screen.ImportDataMgrScreen.Tab"));
			comboSeparator.Items.Add(Localizer.GetString("screen.ImportDataMgrScreen.Space"));
			comboSeparator.Items.Add(";");
			comboSeparator.Items.Add(":");
			comboSeparator.Items.Add("-");
			comboSeparator.Items.Add("|");
			comboSeparator.Items.Add(".");
			// Tab and space are stored as raw characters but listed under localized names, so they
			// are translated before selecting. Any other value is looked up as is, for example '|'
			// selects the '|' item.
			comboSeparator.SelectedItem = settings.Separator == "\t"
				? Localizer.GetString("screen.ImportDataMgrScreen.Tab")
				: settings.Separator == " "
					? Localizer.GetString("screen.ImportDataMgrScreen.Space")
					: settings.Separator;
			// A stored separator with no matching item leaves nothing selected. This includes ','
			// itself, because comma is listed only under its localized name. In that case the
			// first item, Comma, is chosen.
			if (comboSeparator.SelectedItem == null)
			{
				comboSeparator.SelectedIndex = 0;
			}
			// These final display modes replace the Compact modes set above: Compact for bars,
			// Tick and Trade. Each editor then takes its positions from the same full field order.
			fieldsCtrl.DisplayMode = FieldDisplayMode.Compact;
			fieldsCtrl.SetFieldPositions(settings.AllFieldsOrder);
			tickFieldsCtrl.DisplayMode = FieldDisplayMode.Tick;
			tickFieldsCtrl.SetFieldPositions(settings.AllFieldsOrder);
			tradesFieldsCtrl.DisplayMode = FieldDisplayMode.Trade;
			tradesFieldsCtrl.SetFieldPositions(settings.AllFieldsOrder);

			// Prefers the bar time format and falls back to the tick one; if neither is listed,
			// nothing is selected.
			if (timeFormatComboBox.Items.Contains(settings.TimeFormat))
				timeFormatComboBox.SelectedItem = settings.TimeFormat;
			else if (timeFormatComboBox.Items.Contains(settings.TickTimeFormat))
				timeFormatComboBox.SelectedItem = settings.TickTimeFormat;

			ApplyLabelTexts();
			ThemeChanged();
		}

		/// <summary>
		/// Only the bar column label gets the drag-and-drop hint appended in parentheses.
		/// </summary>
		public void ApplyLabelTexts()
		{
			separatorLabel.Text = Localizer.GetString("screen.ImportDataMgrScreen.Separator");
			dateFormatLabel.Text = Localizer.GetString("screen.ImportDataMgrScreen.DateFormat");
			timeFormatLabel.Text = Localizer.GetString("screen.ImportDataMgrScreen.TimeFormat");
			saveDataTimeInSameFieldCheckBox.Text = Localizer.GetString("screen.ImportDataMgrScreen.SameField");
			chUseTickMs.Text = Localizer.GetString("screen.ExportDataMgrScreen.UseMsTicksTimeFormat");
			string DragAndDrop = " ("  + Localizer.GetString("screen.ImportDataMgrScreen.DragAndDrop") + ")";
			labTickColumnsOrder.Text = Localizer.GetString("screen.ExportDataManagerScreen.TicksColumnsOrder");
			labIntradayColumnsOrder.Text = Localizer.GetString("screen.ExportDataManagerScreen.BarsColumnsOrder");

			fieldsOrderLabel.Text = Localizer.GetString("screen.ExportDataMgrScreen.FieldsOrderLabel") + DragAndDrop;
			tradesColumnsLabel.Text = Localizer.GetString("screen.ExportDataMgrScreen.TradesColumnsLabel");

			ToolTipHelper.ToolTipService().SetToolTip(
				comboSeparator, 
				Localizer.GetString("screen.ImportDataMgrScreen.comboSeparator.ToolTip"), 
				false, false);
		}

		public void RefreshLayout()
		{
		}

		/// <summary>
		/// Only the bar field editor is forwarded the theme change.
		/// </summary>
		public void ThemeChanged()
		{
			if (fieldsCtrl != null)
				fieldsCtrl.ThemeChanged();
		}

		public void PopulateFormats()
		{
			try
			{
				#region Date format combo box initialization

				// DropDown lets the user type a custom format; SaveSettings reads Text, not the
				// selection, so typed formats are kept.
				dateFormatComboBox.DropDownStyle = ComboBoxStyle.DropDown;
				dateFormatComboBox.Items.Clear();
				dateFormatComboBox.Items.Add("yyyy-MM-dd");
				dateFormatComboBox.Items.Add("MM/dd/yyyy");
				dateFormatComboBox.Items.Add("dd.MM.yyyy");
				dateFormatComboBox.Items.Add("yyyyMMdd");

				// A stored format not in the list, such as 'dd/MM/yy', selects nothing, so it is
				// shown as free text instead; a null or empty format leaves the box blank.
				dateFormatComboBox.SelectedItem = exportSettings.DateFormat;
				if (dateFormatComboBox.SelectedItem == null &&
					!string.IsNullOrEmpty(exportSettings.DateFormat))
					dateFormatComboBox.Text = exportSettings.DateFormat;
				#endregion

				#region Time format combo box initialization

				timeFormatComboBox.DropDownStyle = ComboBoxStyle.DropDown;
				timeFormatComboBox.Items.Clear();
				timeFormatComboBox.Items.Add("HH:mm:ss.FFF");
				timeFormatComboBox.Items.Add("HH:mm:ss");
				timeFormatComboBox.Items.Add("HHmmss");
				timeFormatComboBox.Items.Add("HH:mm");
				timeFormatComboBox.Items.Add("hh:mm tt");
				timeFormatComboBox.Items.Add("h:mm tt");
				timeFormatComboBox.Items.Add("H:mm");

				// Selection uses TickTimeFormat, but the free-text fallback uses TimeFormat, so an
				// unlisted tick format makes the box show the bar format instead.
				timeFormatComboBox.SelectedItem = exportSettings.TickTimeFormat;
				if (timeFormatComboBox.SelectedItem == null &&
					!string.IsNullOrEmpty(exportSettings.TimeFormat))
					timeFormatComboBox.Text = exportSettings.TimeFormat;
				#endregion

				string dateFormatToolTipText =
					"'d'    The day of the month\r\n" +
					"'dd'   The day of the month\r\n" +
					"'M'    The month of the year\r\n" +
					"'MM'   The month of the year\r\n" +
					"'yy'   The year, from 00 to 99\r\n" +
					"'yyyy' The year as a four-digit number";
				string timeFormatToolTipText =
					"'h'    The hour, using a 12-hour clock\r\n" +
					"'hh'   The hour, using a 12-hour clock\r\n" +
					"'H'    The hour, using a 24-hour clock\r\n" +
					"'HH'   The hour, using a 24-hour clock\r\n" +
					"'m'    The minute, from 0 through 59\r\n" +
					"'mm'   The minute, from 00 through 59\r\n" +
					"'s'    The second, from 0 through 59\r\n" +
					"'ss'   The second, from 00 through 59\r\n" +
					"'FFF'  The milliseconds in a time value\r\n" +
					"'tt'   The AM/PM designator";

				ToolTipHelper.ToolTipService().SetToolTip(
					dateFormatComboBox,
					dateFormatToolTipText,
					false, false);
				ToolTipHelper.ToolTipService().SetToolTip(
					timeFormatComboBox,
					timeFormatToolTipText,
					false, false);

				// When the value differs, setting Checked raises OnSameFieldCheckedChanged, which
				// writes the value back and refreshes all three editors.
				saveDataTimeInSameFieldCheckBox.Checked = exportSettings.DateAndTimeInSameField;

				if (exportSettings.TickTimeFormat != null)
				{
					// The handler is detached while syncing so loading the state does not rewrite
					// either time format. For example, a stored 'HH:mm:ss.FFF' checks the box
					// without the handler copying it into TimeFormat.
					chUseTickMs.CheckedChanged -= OnUseTickMsCheckedChanged;
					chUseTickMs.Checked = exportSettings.TickTimeFormat.Contains(".FFF");
					chUseTickMs.CheckedChanged += OnUseTickMsCheckedChanged;
				}
			}
			catch (Exception ex)
			{
				// Any failure is reported and the remaining population steps are skipped.
				Utils.UnExpectedErrorMessage(ex, "ExportDataParamsCtrl::Populate");
			}
		}
		#endregion constructor and initialization

		#region event handlers

		void OnSeparatorTextChanged(object sender, EventArgs e)
		{
			if (exportSettings == null)
				return;

			// Localized item names map back to their characters; any other text, listed or typed,
			// is stored verbatim, e.g. typing '#' stores '#'.
			if (comboSeparator.Text == Localizer.GetString("screen.ImportDataMgrScreen.Comma"))
				exportSettings.Separator = ",";
			else if (comboSeparator.Text == Localizer.GetString("screen.ImportDataMgrScreen.Tab"))
				exportSettings.Separator = "\t";
			else if (comboSeparator.Text == Localizer.GetString("screen.ImportDataMgrScreen.Space"))
				exportSettings.Separator = " ";
			else exportSettings.Separator = comboSeparator.Text;
		}

		void OnUseTickMsCheckedChanged(object sender, EventArgs e)
		{
			if (exportSettings == null)
				return;
			// Checking sets both formats to the millisecond pattern; unchecking copies the bar
			// time format into the tick format.
			if (chUseTickMs.Checked)
				exportSettings.TickTimeFormat = exportSettings.TimeFormat = "HH:mm:ss.FFF";
			else exportSettings.TickTimeFormat = exportSettings.TimeFormat;

			// The combo box is updated to match, falling back to free text when the format is not
			// listed.
			timeFormatComboBox.SelectedItem = exportSettings.TimeFormat;
			if (timeFormatComboBox.SelectedItem == null &&	!string.IsNullOrEmpty(exportSettings.TimeFormat))
				timeFormatComboBox.Text = exportSettings.TimeFormat;
		}

		void OnSameFieldCheckedChanged(object sender, EventArgs e)
		{
			if (exportSettings == null)
				return;
			exportSettings.DateAndTimeInSameField = saveDataTimeInSameFieldCheckBox.Checked;

			// All three editors are refreshed so each reflects the changed flag in the shared
			// settings.
			fieldsCtrl.UpdateFields();
			tickFieldsCtrl.UpdateFields();
			tradesFieldsCtrl.UpdateFields();
		}
		#endregion event handlers

		/// <summary>
		/// Concatenates the editors' orders as bars, then ticks, then trades; a field present in
		/// several editors is added once per editor. The list replaces the settings' order, and the
		/// settings' FieldsOrder is returned, not the local list.
		/// </summary>
		internal List<ExportField> CollectFieldsOrder()
		{
			var list = new List<ExportField>();

			var controls = new List<FieldOrderEditor>() { fieldsCtrl, tickFieldsCtrl, tradesFieldsCtrl };

			foreach (var control in controls)
			{
				var controlFields = control.FieldsOrder;
				foreach (var field in control.FieldsOrder)
				{
					if (controlFields.Contains(field))
					{
						list.Add(field);
					}
				}
			}

			exportSettings.SetExactFieldsOrder(list);
			return exportSettings.FieldsOrder;
		}

		internal void SaveSettings()
		{
			// Column order is collected first. Both time formats then take the same combo box
			// text, so after saving the tick and bar time formats are equal.
			CollectFieldsOrder();
			exportSettings.DateFormat = dateFormatComboBox.Text;
			exportSettings.TickTimeFormat = timeFormatComboBox.Text;
			exportSettings.TimeFormat = timeFormatComboBox.Text;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer layout: the format boxes start as DropDownList and chUseTickMs starts checked
		/// with its handler attached; the constructor and PopulateFormats change both later.
		/// </summary>
		private void InitializeComponent()
		{
            this.panelTickAdditional = new System.Windows.Forms.Panel();
            this.labTickColumnsOrder = new AdvancedLabel();
            this.tickFieldsCtrl = new FieldOrderEditor();
            this.chUseTickMs = new AdvancedCheckBox();
            this.fieldsOrderLabel = new AdvancedLabel();
            this.timeFormatComboBox = new AdvancedComboBox();
            this.separatorLabel = new AdvancedLabel();
            this.dateFormatComboBox = new AdvancedComboBox();
            this.saveDataTimeInSameFieldCheckBox = new AdvancedCheckBox();
            this.timeFormatLabel = new AdvancedLabel();
            this.fieldsCtrl = new FieldOrderEditor();
            this.dateFormatLabel = new AdvancedLabel();
            this.comboSeparator = new SeparatorComboBox();
            this.panelTrades = new System.Windows.Forms.Panel();
            this.tradesColumnsLabel = new AdvancedLabel();
            this.tradesFieldsCtrl = new FieldOrderEditor();
            this.advancedCheckBox1 = new AdvancedCheckBox();
            this.labIntradayColumnsOrder = new AdvancedLabel();
            this.panelTickAdditional.SuspendLayout();
            this.panelTrades.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTickAdditional
            // 
            this.panelTickAdditional.Controls.Add(this.labTickColumnsOrder);
            this.panelTickAdditional.Controls.Add(this.tickFieldsCtrl);
            this.panelTickAdditional.Location = new System.Drawing.Point(-5, 100);
            this.panelTickAdditional.Name = "panelTickAdditional";
            this.panelTickAdditional.Size = new System.Drawing.Size(629, 56);
            this.panelTickAdditional.TabIndex = 144;
            // 
            // labTickColumnsOrder
            // 
            this.labTickColumnsOrder.AutoSize = true;
            this.labTickColumnsOrder.CustomBackColor = System.Drawing.Color.Empty;
            this.labTickColumnsOrder.CustomForeColor = System.Drawing.Color.Empty;
            this.labTickColumnsOrder.CustomShadowColor = System.Drawing.Color.Empty;
            this.labTickColumnsOrder.Location = new System.Drawing.Point(3, 8);
            this.labTickColumnsOrder.Name = "labTickColumnsOrder";
            this.labTickColumnsOrder.Size = new System.Drawing.Size(111, 13);
            this.labTickColumnsOrder.TabIndex = 145;
            this.labTickColumnsOrder.Text = "Quotes columns order";
            this.labTickColumnsOrder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labTickColumnsOrder.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labTickColumnsOrder.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // tickFieldsCtrl
            // 
            this.tickFieldsCtrl.IsShowData = false;
            this.tickFieldsCtrl.Location = new System.Drawing.Point(4, 26);
            this.tickFieldsCtrl.Name = "tickFieldsCtrl";
            this.tickFieldsCtrl.Size = new System.Drawing.Size(616, 27);
            this.tickFieldsCtrl.TabIndex = 83;
            // 
            // chUseTickMs
            // 
            this.chUseTickMs.AutoSize = true;
            this.chUseTickMs.BackColor = System.Drawing.Color.Coral;
            this.chUseTickMs.Checked = true;
            this.chUseTickMs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chUseTickMs.Cursor = System.Windows.Forms.Cursors.Default;
            this.chUseTickMs.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chUseTickMs.Location = new System.Drawing.Point(484, 3);
            this.chUseTickMs.Name = "chUseTickMs";
            this.chUseTickMs.Size = new System.Drawing.Size(155, 17);
            this.chUseTickMs.TabIndex = 146;
            this.chUseTickMs.Text = "Use ms in ticks Time format";
            this.chUseTickMs.UseVisualStyleBackColor = false;
            this.chUseTickMs.CheckedChanged += new System.EventHandler(this.OnUseTickMsCheckedChanged);
            // 
            // labelX5
            // 
            this.fieldsOrderLabel.AutoSize = true;
            this.fieldsOrderLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.fieldsOrderLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.fieldsOrderLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.fieldsOrderLabel.Location = new System.Drawing.Point(-2, 45);
            this.fieldsOrderLabel.Name = "labelX5";
            this.fieldsOrderLabel.Size = new System.Drawing.Size(96, 13);
            this.fieldsOrderLabel.TabIndex = 138;
            this.fieldsOrderLabel.Text = "Bar columns order:";
            this.fieldsOrderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.fieldsOrderLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.fieldsOrderLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // timeFormatComboBox
            // 
            this.timeFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.timeFormatComboBox.DroppedDown = false;
            this.timeFormatComboBox.Location = new System.Drawing.Point(206, 19);
            this.timeFormatComboBox.MaxDisplayedItems = 10;
            this.timeFormatComboBox.MaxDropDownWidth = 400;
            this.timeFormatComboBox.MinDropDownWidth = 20;
            this.timeFormatComboBox.Name = "timeFormatComboBox";
            this.timeFormatComboBox.SelectedIndex = -1;
            this.timeFormatComboBox.SelectedItem = null;
            this.timeFormatComboBox.Size = new System.Drawing.Size(98, 21);
            this.timeFormatComboBox.TabIndex = 142;
            // 
            // labelX2
            // 
            this.separatorLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.separatorLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.separatorLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.separatorLabel.Location = new System.Drawing.Point(-2, 0);
            this.separatorLabel.Name = "labelX2";
            this.separatorLabel.Size = new System.Drawing.Size(90, 19);
            this.separatorLabel.TabIndex = 138;
            this.separatorLabel.Text = "Field separator:";
            this.separatorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.separatorLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.separatorLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // dateFormatComboBox
            // 
            this.dateFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dateFormatComboBox.DroppedDown = false;
            this.dateFormatComboBox.Location = new System.Drawing.Point(103, 19);
            this.dateFormatComboBox.MaxDisplayedItems = 10;
            this.dateFormatComboBox.MaxDropDownWidth = 400;
            this.dateFormatComboBox.MinDropDownWidth = 20;
            this.dateFormatComboBox.Name = "dateFormatComboBox";
            this.dateFormatComboBox.SelectedIndex = -1;
            this.dateFormatComboBox.SelectedItem = null;
            this.dateFormatComboBox.Size = new System.Drawing.Size(98, 21);
            this.dateFormatComboBox.TabIndex = 141;
            // 
            // saveDataTimeInsameFieldCheckBox
            // 
            this.saveDataTimeInSameFieldCheckBox.AutoSize = true;
            this.saveDataTimeInSameFieldCheckBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.saveDataTimeInSameFieldCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.saveDataTimeInSameFieldCheckBox.Location = new System.Drawing.Point(309, 21);
            this.saveDataTimeInSameFieldCheckBox.Name = "saveDataTimeInsameFieldCheckBox";
            this.saveDataTimeInSameFieldCheckBox.Size = new System.Drawing.Size(193, 17);
            this.saveDataTimeInSameFieldCheckBox.TabIndex = 17;
            this.saveDataTimeInSameFieldCheckBox.Text = "Date and Time are in the same field";
            this.saveDataTimeInSameFieldCheckBox.CheckedChanged += new System.EventHandler(this.OnSameFieldCheckedChanged);
            // 
            // labelX3
            // 
            this.timeFormatLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.timeFormatLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.timeFormatLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.timeFormatLabel.Location = new System.Drawing.Point(206, 0);
            this.timeFormatLabel.Name = "labelX3";
            this.timeFormatLabel.Size = new System.Drawing.Size(75, 19);
            this.timeFormatLabel.TabIndex = 139;
            this.timeFormatLabel.Text = "Time format:";
            this.timeFormatLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.timeFormatLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.timeFormatLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fieldsCtrl
            // 
            this.fieldsCtrl.IsShowData = false;
            this.fieldsCtrl.Location = new System.Drawing.Point(0, 79);
            this.fieldsCtrl.Name = "fieldsCtrl";
            this.fieldsCtrl.Size = new System.Drawing.Size(616, 27);
            this.fieldsCtrl.TabIndex = 82;
            // 
            // labelX1
            // 
            this.dateFormatLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.dateFormatLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.dateFormatLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.dateFormatLabel.Location = new System.Drawing.Point(102, 0);
            this.dateFormatLabel.Name = "labelX1";
            this.dateFormatLabel.Size = new System.Drawing.Size(75, 19);
            this.dateFormatLabel.TabIndex = 140;
            this.dateFormatLabel.Text = "Date format:";
            this.dateFormatLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dateFormatLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.dateFormatLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // comboSeparator
            // 
            this.comboSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSeparator.DroppedDown = false;
            this.comboSeparator.Location = new System.Drawing.Point(0, 19);
            this.comboSeparator.MaxDisplayedItems = 10;
            this.comboSeparator.MaxDropDownWidth = 400;
            this.comboSeparator.MinDropDownWidth = 20;
            this.comboSeparator.Name = "comboSeparator";
            this.comboSeparator.SelectedIndex = -1;
            this.comboSeparator.SelectedItem = null;
            this.comboSeparator.Size = new System.Drawing.Size(98, 21);
            this.comboSeparator.TabIndex = 23;
            this.comboSeparator.TextChanged += new System.EventHandler(this.OnSeparatorTextChanged);
            // 
            // panel1
            // 
            this.panelTrades.Controls.Add(this.tradesColumnsLabel);
            this.panelTrades.Controls.Add(this.tradesFieldsCtrl);
            this.panelTrades.Location = new System.Drawing.Point(-5, 148);
            this.panelTrades.Name = "panel1";
            this.panelTrades.Size = new System.Drawing.Size(629, 56);
            this.panelTrades.TabIndex = 145;
            // 
            // advancedLabel1
            // 
            this.tradesColumnsLabel.AutoSize = true;
            this.tradesColumnsLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.tradesColumnsLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.tradesColumnsLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.tradesColumnsLabel.Location = new System.Drawing.Point(3, 7);
            this.tradesColumnsLabel.Name = "advancedLabel1";
            this.tradesColumnsLabel.Size = new System.Drawing.Size(110, 13);
            this.tradesColumnsLabel.TabIndex = 145;
            this.tradesColumnsLabel.Text = "Trades columns order";
            this.tradesColumnsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tradesColumnsLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.tradesColumnsLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // tradesFieldsCtrl
            // 
            this.tradesFieldsCtrl.IsShowData = false;
            this.tradesFieldsCtrl.Location = new System.Drawing.Point(4, 26);
            this.tradesFieldsCtrl.Name = "tradesFieldsCtrl";
            this.tradesFieldsCtrl.Size = new System.Drawing.Size(616, 27);
            this.tradesFieldsCtrl.TabIndex = 83;
            // 
            // AdvancedCheckBox1
            // 
            this.advancedCheckBox1.AutoSize = true;
            this.advancedCheckBox1.BackColor = System.Drawing.Color.CornflowerBlue;
            this.advancedCheckBox1.Checked = true;
            this.advancedCheckBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.advancedCheckBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.advancedCheckBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.advancedCheckBox1.Location = new System.Drawing.Point(333, 3);
            this.advancedCheckBox1.Name = "AdvancedCheckBox1";
            this.advancedCheckBox1.Size = new System.Drawing.Size(155, 17);
            this.advancedCheckBox1.TabIndex = 146;
            this.advancedCheckBox1.Text = "Use ms in ticks Time format";
            this.advancedCheckBox1.UseVisualStyleBackColor = false;
            // 
            // labIntradayColumnsOrder
            // 
            this.labIntradayColumnsOrder.AutoSize = true;
            this.labIntradayColumnsOrder.CustomBackColor = System.Drawing.Color.Empty;
            this.labIntradayColumnsOrder.CustomForeColor = System.Drawing.Color.Empty;
            this.labIntradayColumnsOrder.CustomShadowColor = System.Drawing.Color.Empty;
            this.labIntradayColumnsOrder.Location = new System.Drawing.Point(-2, 63);
            this.labIntradayColumnsOrder.Name = "labIntradayColumnsOrder";
            this.labIntradayColumnsOrder.Size = new System.Drawing.Size(96, 13);
            this.labIntradayColumnsOrder.TabIndex = 138;
            this.labIntradayColumnsOrder.Text = "Bar columns order:";
            this.labIntradayColumnsOrder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labIntradayColumnsOrder.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labIntradayColumnsOrder.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // ExportDataParamsCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.chUseTickMs);
            this.Controls.Add(this.advancedCheckBox1);
            this.Controls.Add(this.panelTrades);
            this.Controls.Add(this.separatorLabel);
            this.Controls.Add(this.panelTickAdditional);
            this.Controls.Add(this.comboSeparator);
            this.Controls.Add(this.dateFormatLabel);
            this.Controls.Add(this.labIntradayColumnsOrder);
            this.Controls.Add(this.fieldsOrderLabel);
            this.Controls.Add(this.fieldsCtrl);
            this.Controls.Add(this.timeFormatComboBox);
            this.Controls.Add(this.timeFormatLabel);
            this.Controls.Add(this.saveDataTimeInSameFieldCheckBox);
            this.Controls.Add(this.dateFormatComboBox);
            this.Name = "ExportDataParamsCtrl";
            this.Size = new System.Drawing.Size(627, 200);
            this.panelTickAdditional.ResumeLayout(false);
            this.panelTickAdditional.PerformLayout();
            this.panelTrades.ResumeLayout(false);
            this.panelTrades.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
