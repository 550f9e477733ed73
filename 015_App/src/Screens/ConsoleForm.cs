/*
 * Shows a console window of diagnostic tools and advanced settings that copies the current values
 * of several static settings into its controls and writes them back only when OK is pressed. The
 * error-sending delay and the non-fixed-symbol delay are the exceptions and apply as soon as they
 * change. ShowInstance keeps a single shared window, and closing it disposes that window and
 * clears the reference. A panel paints the trade-check denial log and repaints whenever that log
 * reports a change. The INI export first saves the live settings, then reloads the file as XML,
 * blanks credentials, accounts and local paths, and lets the user save the scrubbed copy
 * elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
// The console's theme manager is the themes' export / import window.
using ThemeManagerForm = Screens.ExportImportThemesForm;

namespace Screens
{
	[Controls2.ScreenNameAttribute("ConsoleScreen")]
	public partial class ConsoleForm : AdvancedForm, Resources.IThemeable
	{
		/// <summary>
		/// The default error-sending delay is 5. PathRegex matches a drive letter and a colon, then
		/// one or two backslashes, then one or more letter-only folder names each followed by one
		/// or two backslashes, then any character. For example "C:\Users\x" matches, but "C:\My
		/// Files\a" does not, because the space breaks the folder run.
		/// </summary>
		static ConsoleForm()
		{
			errorSendingDelay = 5;
			instance = null;
			PathRegex = new Regex("[A-Za-z]{1}:(\\\\{1,2})([A-Za-z]+\\\\{1,2})+.");
		}
		public ConsoleForm()
		{
			this.InitializeComponent();
			// The value is loaded before the handler is attached, so filling the control does not
			// raise OnErrorSendingDelayChanged. The delay checkbox below follows the same order.
			this.errorSendingDelayNumeric.Value = (decimal)ConsoleForm.errorSendingDelay;
			this.errorSendingDelayNumeric.ValueChanged += new EventHandler(this.OnErrorSendingDelayChanged);
			// This is a static event. Dispose unsubscribes from it, because otherwise the event
			// would keep a reference to the disposed form.
			TradeHistory.TradeAllowance.LogChanged += new EventHandler(this.OnStatusChanged); // (the trade checks' denial log: ReasonLog, LogChanged)
			this.notAllowedPanel.Paint += new PaintEventHandler(this.OnNotAllowedPanelPaint);
			this.instrumentTimeoutNumeric.Value = (decimal)Utils.InstrumentTimeout;
			this.updateIntervalNumeric.Value = (decimal)RssManagement.UpdateChecker.CheckInterval;
			this.delayNonFixedSymbolCheckBox.Checked = Utils.DelayNonFixedSymbol;
			this.delayNonFixedSymbolCheckBox.CheckedChanged += new EventHandler(this.OnDelayNonFixedSymbolChanged);
			this.chartHistoryLogsCheckBox.Checked = Core2.ChartHostRegistry.HistoryLogsEnabled;
			this.allMessageLoggingCheckBox.Checked = Utils.AllMessageLogging;
			this.showAllLocalizationCheckBox.Checked = Localization.Localizer.IsShowingAllKeys();
			// Exporting localization keys is off by default, and the locale list stays disabled
			// until the checkbox enables it.
			this.saveKeysCheckBox.Checked = false;
			this.saveKeysComboBox.Enabled = false;
			this.layoutManagerCheckBox.Checked = Utils.LayoutManagerEnabled;
			this.saveKeysComboBox.Items.Clear();
			// Each visible locale becomes an item that shows its translated language name and
			// carries the locale code as its value. The OK export later passes that code to
			// MergeLocaleLines.
			string[] array = Charting.Localization2.GetVisibleLocales();
			for (int i = 0; i < array.Length; i++)
			{
				this.saveKeysComboBox.Items.Add(new Utils.ComboItem(Charting.Localization2.Translate(Localization.Localizer.GetLanguageKey(array[i])), array[i]));
			}
			this.saveKeysComboBox.SelectedIndex = 0;
			// The button label shows the real INI file name in place of the designer text.
			this.saveIniButton.Text = "Save " + Charting.AppContext.Instance.GetIniFileName();
			AdvancedNumeric.SetNumericValue(this.maxBarsNumeric, Charting3.ChartHost.MaxBarsInRequest);
			AdvancedNumeric.SetNumericValue(this.pingTimeoutNumeric, Connections.PingMonitor.PingInterval);
			AdvancedNumeric.SetNumericValue(this.pingPeriodNumeric, Connections.PingMonitor.PingPeriod);
			this.displayAllSymbolsCheckBox.Checked = Positions.WatchlistSettings.DisplayAllSymbols;
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.displayAllSymbolsCheckBox, "Need relogin", false, false);
			this.ThemeChanged();
		}
		private void OnErrorSendingDelayChanged(object sender, EventArgs e)
		{
			// This is written at once rather than on OK, and the cast truncates the decimal value.
			ConsoleForm.errorSendingDelay = (int)((AdvancedNumeric)sender).Value;
		}
		private void OnDelayNonFixedSymbolChanged(object sender, EventArgs e)
		{
			Utils.DelayNonFixedSymbol = this.delayNonFixedSymbolCheckBox.Checked;
		}
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			base.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			this.freeMemoryLabel.LinkColor = AppContext2.Instance.ThemeColors.Colors.LinkColor;
			this.notAllowedPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Chart_BackgroundColor;
			// Only direct child controls that implement IThemeable are re-themed here.
			foreach (Resources.IThemeable current in base.Controls.OfType<Resources.IThemeable>())
			{
				current.ThemeChanged();
			}
		}
		private void OnStatusChanged(object sender, EventArgs e)
		{
			this.notAllowedPanel.Invalidate();
		}
		private void OnNotAllowedPanelPaint(object sender, PaintEventArgs e)
		{
			// Entries are drawn 10 px apart starting at y = 10, so three reasons land at y = 10,
			// 20 and 30. Only the values are drawn, not the keys.
			Graphics graphics = e.Graphics;
			int num = 10;
			graphics.Clear(AppContext2.Instance.ThemeColors.Colors.Chart_BackgroundColor);
			try
			{
				// Drawing works on a snapshot copy of the log. Any exception is swallowed, which
				// leaves the panel cleared but blank.
				Dictionary<string, string> dictionary = new Dictionary<string, string>(TradeHistory.TradeAllowance.ReasonLog);
				foreach (KeyValuePair<string, string> current in dictionary)
				{
					graphics.DrawString(current.Value, new Font(AppContext2.Instance.GetFonts().GetDefaultFont(), FontStyle.Regular), Brushes.Red, new Point(5, num));
					num += 10;
				}
			}
			catch
			{
			}
		}
		protected override void OnClosed(EventArgs e)
		{
			// Clearing the shared reference makes the next ShowInstance build a fresh form, and
			// that form reloads the current settings.
			base.OnClosed(e);
			ConsoleForm.instance.Dispose();
			ConsoleForm.instance = null;
		}
		/// <summary>
		/// Settings are applied in order, and the language is reapplied through the builder's main
		/// window or through MainForm, depending on the application type. When an export runs, the
		/// merge is awaited on the thread pool and the method continues on the UI thread. The
		/// remaining settings and the close therefore happen only after the export finishes or its
		/// dialog is cancelled.
		/// </summary>
		private async void OnOkClick(object sender, EventArgs e)
		{
			Utils.InstrumentTimeout = (int)this.instrumentTimeoutNumeric.Value;
			RssManagement.UpdateChecker.CheckInterval = (int)this.updateIntervalNumeric.Value;
			Core2.ChartHostRegistry.HistoryLogsEnabled = ConsoleForm.instance.chartHistoryLogsCheckBox.Checked;
			Utils.AllMessageLogging = ConsoleForm.instance.allMessageLoggingCheckBox.Checked;
			Localization.Localizer.SetShowAllKeys(ConsoleForm.instance.showAllLocalizationCheckBox.Checked);
			Utils.LayoutManagerEnabled = ConsoleForm.instance.layoutManagerCheckBox.Checked;
			if (Utils.IsBuilderApplication)
			{
				Charting.AppContext.MainWindow.ApplyLanguage(global::Charting.Localization2.CurrentLocale);
			}
			else
			{
				MainForm.Instance.ApplyLanguage(global::Charting.Localization2.CurrentLocale);
			}
			// The export runs only when it is enabled and a locale is selected. The suggested file
			// name is the displayed language name.
			if (this.saveKeysCheckBox.Checked && this.saveKeysComboBox.SelectedItem != null)
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.AddExtension = true;
				saveFileDialog.Filter = "Text (*.txt)|*.txt";
				saveFileDialog.FileName = ((Utils.ComboItem)this.saveKeysComboBox.SelectedItem).Text;
				saveFileDialog.DefaultExt = "txt";
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					List<string> array = await Task.Run<List<string>>(() => Charting.Localization2.MergeLocaleLines(((Utils.ComboItem)this.saveKeysComboBox.SelectedItem).value.ToString()));
					List<string> list = array;
					// A null merge result writes no file.
					if (list != null)
					{
						File.WriteAllLines(saveFileDialog.FileName, array.ToArray());
					}
				}
			}
			// Convert.ToInt32 rounds to the nearest integer, whereas the casts above truncate.
			Charting3.ChartHost.MaxBarsInRequest = Convert.ToInt32(this.maxBarsNumeric.Value);
			Connections.PingMonitor.PingInterval = Convert.ToInt32(this.pingTimeoutNumeric.Value);
			Connections.PingMonitor.PingPeriod = Convert.ToInt32(this.pingPeriodNumeric.Value);
			Positions.WatchlistSettings.DisplayAllSymbols = this.displayAllSymbolsCheckBox.Checked;
			base.DialogResult = DialogResult.OK;
			base.Close();
		}
		private void OnCancelClick(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}
		private void OnFreeMemoryClick(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Collecting, waiting for finalizers and collecting again also reclaims objects that
			// were freed only by their finalizers.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}
		public static void ShowInstance()
		{
			// The window is created lazily. Show and BringToFront re-activate it when it is
			// already open.
			if (ConsoleForm.instance == null)
			{
				ConsoleForm.instance = new ConsoleForm();
			}
			ConsoleForm.instance.Show();
			ConsoleForm.instance.BringToFront();
		}
		private void OnSaveKeysCheckedChanged(object sender, EventArgs e)
		{
			this.saveKeysComboBox.Enabled = this.saveKeysCheckBox.Checked;
		}
		private void OnFullLogsClick(object sender, EventArgs e)
		{
			AccountLookup.ActionRegistry.ActionDispatcher.OpenPanel("PANELS_NAME_FULL_LOGS_PANEL");
		}
		private void OnSubscriptionsClick(object sender, EventArgs e)
		{
			AccountLookup.ActionRegistry.ActionDispatcher.OpenPanel("PANELS_NAME_SUBSCRIPTIONS_INFO_PANEL");
		}
		private void OnThemeManagerClick(object sender, EventArgs e)
		{
			using (ThemeManagerForm themeManagerForm = new ThemeManagerForm())
			{
				themeManagerForm.ShowDialog();
			}
		}
		private void OnViewBinaryDbClick(object sender, EventArgs e)
		{
			AccountLookup.ActionRegistry.ActionDispatcher.OpenPanel("PANELS_NAME_VIEW_BINARY_DB_PANEL");
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			// The handlers are removed whatever the value of disposing is.
			this.notAllowedPanel.Paint -= new PaintEventHandler(this.OnNotAllowedPanelPaint);
			TradeHistory.TradeAllowance.LogChanged -= new EventHandler(this.OnStatusChanged);
			base.Dispose(disposing);
		}
		private void OnClearStatusClick(object sender, EventArgs e)
		{
			TradeHistory.TradeAllowance.ReasonLog.Clear();
			this.notAllowedPanel.Invalidate();
		}
		private void OnSaveIniClick(object sender, EventArgs e)
		{
			try
			{
				if (Utils.IsBuilderApplication)
				{
					// The live settings are saved to disk first, so the file loaded next reflects
					// the current state. Only the in-memory XML is scrubbed, and it is written
					// solely to the path the user picks. Any failure shows a generic error dialog.
					Charting.AppContext.MainWindow.Save(false);
				}
				else
				{
					MainForm.Instance.Save(false);
				}
				XmlDocument xmlDocument = Charting.SettingsXmlStore.LoadDocument(System.IO.Path.Combine(Resources.ProjectPaths.AppDataAppFolder, Charting.AppContext.Instance.GetIniFileName()));
				if (Utils.IsBuilderApplication)
				{
					// Builder applications blank only four properties, while other applications
					// get the full scrub.
					ConsoleForm.ClearStandaloneIniData(xmlDocument);
				}
				else
				{
					ConsoleForm.ClearIniData(xmlDocument);
				}
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = "ini files | *.ini";
				saveFileDialog.FileName = System.IO.Path.GetFileNameWithoutExtension(Charting.AppContext.Instance.GetIniFileName());
				saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					xmlDocument.Save(saveFileDialog.FileName);
				}
			}
			catch
			{
				OrderEntry2.AdvancedMessageBox.ShowErrorDialog("Error", null);
			}
		}
		/// <summary>
		/// Each call blanks the value attribute of the first property element whose name matches.
		/// </summary>
		private static void ClearStandaloneIniData(XmlDocument iniFile)
		{
			ConsoleForm.ClearPropertyValue(iniFile, "property", "name", "snapshotPath", "value");
			ConsoleForm.ClearPropertyValue(iniFile, "property", "name", "builder.RecentFiles", "value");
			ConsoleForm.ClearPropertyValue(iniFile, "property", "name", "property.layout.defaultWrkDirecctory", "value");
			ConsoleForm.ClearPropertyValue(iniFile, "property", "name", "builder.LastFolder", "value");
		}
		/// <summary>
		/// Paths are masked only when exactly one settings element exists. Login and password
		/// attributes are blanked on every element with the given tag. Three store elements have
		/// their contents emptied, and workspace file entries are reset to the masked default path.
		/// </summary>
		private static void ClearIniData(XmlDocument iniFile)
		{
			XmlNodeList elementsByTagName = iniFile.GetElementsByTagName("settings");
			if (elementsByTagName.Count == 1)
			{
				ConsoleForm.VisitNodes(elementsByTagName.Item(0), delegate(XmlNode node)
				{
					// Text and comment nodes have no attribute collection.
					if (node.Attributes != null)
					{
						foreach (XmlNode xmlNode in node.Attributes)
						{
							// Match searches anywhere in the string, so an attribute that merely
							// contains a drive path is passed whole to HidePath.
							if (ConsoleForm.PathRegex.Match(xmlNode.Value).Success)
							{
								xmlNode.Value = Utils.HidePath(xmlNode.Value);
							}
						}
					}
					// Element nodes have a null Value. Text-bearing nodes such as text and
					// comments are checked here.
					if (node.Value != null && ConsoleForm.PathRegex.Match(node.Value).Success)
					{
						node.Value = Utils.HidePath(node.Value);
					}
				});
			}
			ConsoleForm.ClearAttributes(iniFile, "orders", new string[]
			{
				"OrdersLogin",
				"OrdersPassword"
			});
			ConsoleForm.ClearAttributes(iniFile, "quotes", new string[]
			{
				"QuotesLogin",
				"QuotesPassword"
			});
			ConsoleForm.ClearAttributes(iniFile, "history", new string[]
			{
				"HistoryLogin",
				"HistoryPassword"
			});
			ConsoleForm.ClearAttributes(iniFile, "Account", new string[]
			{
				"Value"
			});
			ConsoleForm.ClearPropertyValue(iniFile, "property", "name", "routing.account", "value");
			ConsoleForm.ClearPropertyValue(iniFile, "property", "name", "property.general.accountgroups", "value");
			ConsoleForm.ClearPropertyValue(iniFile, "property", "name", "property.general.multiSymbols", "value");
			ConsoleForm.ClearPropertyValue(iniFile, "property", "name", "ScriptConsoleVersion.lastPath", "value");
			ConsoleForm.ClearInnerXml(iniFile, "LinkingAccountStoreXml");
			ConsoleForm.ClearInnerXml(iniFile, "LinkingSymbolStoreXml");
			ConsoleForm.ClearInnerXml(iniFile, "ToolsCache");
			XmlNodeList elementsByTagName2 = iniFile.GetElementsByTagName("workspaseMgr");
			if (elementsByTagName2 != null && elementsByTagName2.Count == 1)
			{
				// Only direct children of workspaseMgr are checked. Contains is case-sensitive, so
				// a name like "lastfile" matches and "File" does not.
				foreach (XmlNode xmlNode in elementsByTagName2[0])
				{
					XmlNode xmlNode2 = xmlNode.Attributes?.GetNamedItem("name");
					if (xmlNode2 != null && xmlNode2.Value.Contains("file"))
					{
						XmlNode xmlNode3 = xmlNode.Attributes.GetNamedItem("value");
						if (xmlNode3 != null)
						{
							xmlNode3.Value = Utils.HidePath(global::Charting.Localization2.DefaultWorkspacesPath);
						}
					}
				}
			}
			elementsByTagName = iniFile.GetElementsByTagName("connectionList");
			if (elementsByTagName.Count == 1)
			{
				ConsoleForm.VisitNodes(elementsByTagName.Item(0), delegate(XmlNode node)
				{
					// Inside connectionList, only nodes named "user" or "password" have their
					// value attribute blanked.
					if (node == null)
					{
						return;
					}
					XmlNode namedItem = node.Attributes?.GetNamedItem("name");
					if (namedItem != null)
					{
						if (namedItem.Value == "user" || namedItem.Value == "password")
						{
							ConsoleForm.ClearNodeAttributes(node, new string[]
							{
								"value"
							});
						}
					}
				});
			}
		}
		/// <summary>
		/// The traversal is depth-first, visiting a parent before its children. Attributes are not
		/// child nodes, which is why the settings visitor loops over Attributes itself.
		/// </summary>
		private static void VisitNodes(XmlNode node, Action<XmlNode> action)
		{
			if (node == null || action == null)
			{
				return;
			}
			action(node);
			if (node.HasChildNodes)
			{
				foreach (XmlNode node2 in node.ChildNodes)
				{
					ConsoleForm.VisitNodes(node2, action);
				}
			}
		}
		private static void ClearAttributes(XmlDocument doc, string tagName, params string[] attrNames)
		{
			foreach (XmlNode node in doc.GetElementsByTagName(tagName))
			{
				ConsoleForm.ClearNodeAttributes(node, attrNames);
			}
		}
		/// <summary>
		/// Requested attributes that are absent are skipped.
		/// </summary>
		private static void ClearNodeAttributes(XmlNode node, params string[] attrNames)
		{
			if (node == null)
			{
				return;
			}
			string[] array = attrNames;
			for (int i = 0; i < array.Length; i++)
			{
				string name = array[i];
				XmlNode namedItem = node.Attributes.GetNamedItem(name);
				if (namedItem != null)
				{
					namedItem.Value = string.Empty;
				}
			}
		}
		/// <summary>
		/// This returns the first element in document order whose attribute equals attrValue
		/// exactly, or null if there is none. Later duplicates are therefore left as they are.
		/// </summary>
		private static XmlNode FindNode(XmlDocument doc, string nodeName, string attrName, string attrValue)
		{
			XmlNodeList elementsByTagName = doc.GetElementsByTagName(nodeName);
			if (elementsByTagName != null)
			{
				foreach (XmlNode xmlNode in elementsByTagName)
				{
					XmlNode namedItem = xmlNode.Attributes.GetNamedItem(attrName);
					if (namedItem != null && namedItem.Value == attrValue)
					{
						return xmlNode;
					}
				}
			}
			return null;
		}
		private static void ClearPropertyValue(XmlDocument doc, string nodeName, string attrName, string attrValue, string clearAttrName = "value")
		{
			XmlNode xmlNode = ConsoleForm.FindNode(doc, nodeName, attrName, attrValue);
			if (xmlNode != null)
			{
				XmlNode namedItem = xmlNode.Attributes.GetNamedItem(clearAttrName);
				if (namedItem != null)
				{
					namedItem.Value = string.Empty;
				}
			}
		}
		/// <summary>
		/// The contents are emptied only when exactly one element has this name. With zero or
		/// several matches the document is left untouched.
		/// </summary>
		private static void ClearInnerXml(XmlDocument doc, string nodeName)
		{
			XmlNodeList elementsByTagName = doc.GetElementsByTagName(nodeName);
			if (elementsByTagName != null && elementsByTagName.Count == 1)
			{
				elementsByTagName[0].InnerXml = string.Empty;
			}
		}
		/// <summary>
		/// When the key includes the Control, Alt and E flags, a test exception is thrown and
		/// caught so that it carries a stack trace. It is then reported and the unexpected-error
		/// screen opens.
		/// </summary>
		protected override void ProcessKey(Keys key)
		{
			base.ProcessKey(key);
			if (key.HasFlag(Keys.Control) && key.HasFlag(Keys.Alt) && key.HasFlag(Keys.E))
			{
				try
				{
					throw new NotImplementedException("\"exception\\exception\"exception\\\\exception\"\"");
				}
				catch (Exception ex)
				{
					ErrorHandling.ErrorReporter.Report(true, ex, null);
					UnexpectedErrorScreen.ShowScreen();
				}
			}
		}
		/// <summary>
		/// Numeric ranges are defined here, for example an update interval of at least 1, max bars
		/// from 100000 to 10000000, and ping fields that step by 500.
		/// </summary>
		private void InitializeComponent()
		{
			this.chartHistoryLogsCheckBox = new AdvancedCheckBox();
			this.allMessageLoggingCheckBox = new AdvancedCheckBox();
			this.showAllLocalizationCheckBox = new AdvancedCheckBox();
			this.freeMemoryLabel = new LinkLabel();
			this.saveKeysCheckBox = new AdvancedCheckBox();
			this.saveKeysComboBox = new AdvancedComboBox();
			this.cancelButton = new AdvancedButton();
			this.okButton = new AdvancedButton();
			this.layoutManagerCheckBox = new AdvancedCheckBox();
			this.serverManagerButton = new AdvancedButton();
			this.viewBinaryDbButton = new AdvancedButton();
			this.fullLogsButton = new AdvancedButton();
			this.sendErrorsButton = new AdvancedButton();
			this.themeManagerButton = new AdvancedButton();
			this.subscriptionsButton = new AdvancedButton();
			this.lastStatusLabel = new AdvancedLabel();
			this.notAllowedPanel = new Controls2.DoubleBufferedPanel();
			this.notAllowedClearButton = new AdvancedButton();
			this.delayNonFixedSymbolCheckBox = new AdvancedCheckBox();
			this.instrumentTimeoutNumeric = new AdvancedNumeric();
			this.errorSendingDelayNumeric = new AdvancedNumeric();
			this.updateIntervalNumeric = new AdvancedNumeric();
			this.instrumentTimeoutLabel = new AdvancedLabel();
			this.updateIntervalLabel = new AdvancedLabel();
			this.saveIniButton = new AdvancedButton();
			this.errorSendingDelayLabel = new AdvancedLabel();
			this.maxBarsLabel = new AdvancedLabel();
			this.maxBarsNumeric = new AdvancedNumeric();
			this.pingTimeoutNumeric = new AdvancedNumeric();
			this.pingTimeoutLabel = new AdvancedLabel();
			this.pingPeriodNumeric = new AdvancedNumeric();
			this.pingPeriodLabel = new AdvancedLabel();
			this.displayAllSymbolsCheckBox = new AdvancedCheckBox();
			((ISupportInitialize)this.cancelButton).BeginInit();
			((ISupportInitialize)this.okButton).BeginInit();
			((ISupportInitialize)this.serverManagerButton).BeginInit();
			((ISupportInitialize)this.viewBinaryDbButton).BeginInit();
			((ISupportInitialize)this.fullLogsButton).BeginInit();
			((ISupportInitialize)this.sendErrorsButton).BeginInit();
			((ISupportInitialize)this.themeManagerButton).BeginInit();
			((ISupportInitialize)this.subscriptionsButton).BeginInit();
			((ISupportInitialize)this.notAllowedClearButton).BeginInit();
			((ISupportInitialize)this.instrumentTimeoutNumeric).BeginInit();
			((ISupportInitialize)this.errorSendingDelayNumeric).BeginInit();
			((ISupportInitialize)this.updateIntervalNumeric).BeginInit();
			((ISupportInitialize)this.saveIniButton).BeginInit();
			((ISupportInitialize)this.maxBarsNumeric).BeginInit();
			((ISupportInitialize)this.pingTimeoutNumeric).BeginInit();
			((ISupportInitialize)this.pingPeriodNumeric).BeginInit();
			base.SuspendLayout();
			this.chartHistoryLogsCheckBox.Location = new Point(12, 12);
			this.chartHistoryLogsCheckBox.Name = "chartHistoryLogs";
			this.chartHistoryLogsCheckBox.Size = new Size(315, 23);
			this.chartHistoryLogsCheckBox.TabIndex = 87;
			this.chartHistoryLogsCheckBox.Text = "Chart history logs";
			this.allMessageLoggingCheckBox.Location = new Point(12, 39);
			this.allMessageLoggingCheckBox.Name = "allMessageLoggin";
			this.allMessageLoggingCheckBox.Size = new Size(315, 23);
			this.allMessageLoggingCheckBox.TabIndex = 88;
			this.allMessageLoggingCheckBox.Text = "All message logging";
			this.showAllLocalizationCheckBox.Location = new Point(12, 66);
			this.showAllLocalizationCheckBox.Name = "showAllLocalization";
			this.showAllLocalizationCheckBox.Size = new Size(315, 23);
			this.showAllLocalizationCheckBox.TabIndex = 89;
			this.showAllLocalizationCheckBox.Text = "Show all localization keys";
			this.freeMemoryLabel.AutoSize = true;
			this.freeMemoryLabel.Location = new Point(236, 12);
			this.freeMemoryLabel.Name = "freeMemoryLabel";
			this.freeMemoryLabel.Size = new Size(79, 14);
			this.freeMemoryLabel.TabIndex = 90;
			this.freeMemoryLabel.TabStop = true;
			this.freeMemoryLabel.Text = "Free memory";
			this.freeMemoryLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnFreeMemoryClick);
			this.saveKeysCheckBox.Location = new Point(12, 93);
			this.saveKeysCheckBox.Name = "SaveKeysCheckBox";
			this.saveKeysCheckBox.Size = new Size(200, 23);
			this.saveKeysCheckBox.TabIndex = 91;
			this.saveKeysCheckBox.Text = "Save localization keys to file";
			this.saveKeysCheckBox.CheckedChanged += new EventHandler(this.OnSaveKeysCheckedChanged);
			this.saveKeysComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.saveKeysComboBox.DroppedDown = false;
			this.saveKeysComboBox.Location = new Point(216, 93);
			this.saveKeysComboBox.MaxDisplayedItems = 10;
			this.saveKeysComboBox.MaxDropDownWidth = 400;
			this.saveKeysComboBox.MinDropDownWidth = 20;
			this.saveKeysComboBox.Name = "SaveKeysComboBox";
			this.saveKeysComboBox.SelectedIndex = -1;
			this.saveKeysComboBox.SelectedItem = null;
			this.saveKeysComboBox.Size = new Size(98, 21);
			this.saveKeysComboBox.TabIndex = 92;
			this.saveKeysComboBox.ToolStripItemGroupIndex = -1;
			this.saveKeysComboBox.ToolStripItemText = "";
			this.cancelButton.AccessibleRole = AccessibleRole.PushButton;
			this.cancelButton.Checked = false;
			this.cancelButton.Cursor = Cursors.Default;
			this.cancelButton.DialogResult = DialogResult.None;
			this.cancelButton.Group = null;
			this.cancelButton.Image = null;
			this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.cancelButton.ImageCheked = null;
			this.cancelButton.LinkArea = new LinkArea(0, 0);
			this.cancelButton.Location = new Point(207, 633);
			this.cancelButton.MinimumDropDownSize = new Size(0, 0);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.NotAllowedReasonMainButtons = null;
			this.cancelButton.Size = new Size(98, 25);
			this.cancelButton.TabIndex = 82;
			this.cancelButton.Style = AdvancedButtonStyle.Standard;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.ToolStripItemGroupIndex = -1;
			this.cancelButton.ToolStripItemText = "Cancel";
			this.cancelButton.Tooltip = null;
			this.cancelButton.TooltipSubButton = null;
			this.cancelButton.Click += new EventHandler(this.OnCancelClick);
			this.okButton.AccessibleRole = AccessibleRole.PushButton;
			this.okButton.Checked = false;
			this.okButton.Cursor = Cursors.Default;
			this.okButton.DialogResult = DialogResult.None;
			this.okButton.Group = null;
			this.okButton.Image = null;
			this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.okButton.ImageCheked = null;
			this.okButton.LinkArea = new LinkArea(0, 0);
			this.okButton.Location = new Point(91, 633);
			this.okButton.MinimumDropDownSize = new Size(0, 0);
			this.okButton.Name = "okButton";
			this.okButton.NotAllowedReasonMainButtons = null;
			this.okButton.Size = new Size(98, 25);
			this.okButton.TabIndex = 81;
			this.okButton.Style = AdvancedButtonStyle.Standard;
			this.okButton.Text = "OK";
			this.okButton.ToolStripItemGroupIndex = -1;
			this.okButton.ToolStripItemText = "OK";
			this.okButton.Tooltip = null;
			this.okButton.TooltipSubButton = null;
			this.okButton.Click += new EventHandler(this.OnOkClick);
			this.layoutManagerCheckBox.Location = new Point(12, 120);
			this.layoutManagerCheckBox.Name = "layoutManagerCheckBox";
			this.layoutManagerCheckBox.Size = new Size(315, 23);
			this.layoutManagerCheckBox.TabIndex = 93;
			this.layoutManagerCheckBox.Text = "Layout Manager";
			this.serverManagerButton.Checked = false;
			this.serverManagerButton.DialogResult = DialogResult.None;
			this.serverManagerButton.Group = null;
			this.serverManagerButton.Image = null;
			this.serverManagerButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.serverManagerButton.ImageCheked = null;
			this.serverManagerButton.LinkArea = new LinkArea(0, 0);
			this.serverManagerButton.Location = new Point(15, 183);
			this.serverManagerButton.MinimumDropDownSize = new Size(0, 0);
			this.serverManagerButton.Name = "serverMngBtn";
			this.serverManagerButton.NotAllowedReasonMainButtons = null;
			this.serverManagerButton.Size = new Size(175, 21);
			this.serverManagerButton.TabIndex = 95;
			this.serverManagerButton.Style = AdvancedButtonStyle.Standard;
			this.serverManagerButton.Text = "Add Server manager panel";
			this.serverManagerButton.ToolStripItemGroupIndex = -1;
			this.serverManagerButton.ToolStripItemText = "Add Server manager panel";
			this.serverManagerButton.Tooltip = null;
			this.serverManagerButton.TooltipSubButton = null;
			this.viewBinaryDbButton.Checked = false;
			this.viewBinaryDbButton.DialogResult = DialogResult.None;
			this.viewBinaryDbButton.Group = null;
			this.viewBinaryDbButton.Image = null;
			this.viewBinaryDbButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.viewBinaryDbButton.ImageCheked = null;
			this.viewBinaryDbButton.LinkArea = new LinkArea(0, 0);
			this.viewBinaryDbButton.Location = new Point(15, 152);
			this.viewBinaryDbButton.MinimumDropDownSize = new Size(0, 0);
			this.viewBinaryDbButton.Name = "viewBinaryDbBtn";
			this.viewBinaryDbButton.NotAllowedReasonMainButtons = null;
			this.viewBinaryDbButton.Size = new Size(175, 21);
			this.viewBinaryDbButton.TabIndex = 95;
			this.viewBinaryDbButton.Style = AdvancedButtonStyle.Standard;
			this.viewBinaryDbButton.Text = "View Binary DataBase";
			this.viewBinaryDbButton.ToolStripItemGroupIndex = -1;
			this.viewBinaryDbButton.ToolStripItemText = "View Binary DataBase";
			this.viewBinaryDbButton.Tooltip = null;
			this.viewBinaryDbButton.TooltipSubButton = null;
			this.viewBinaryDbButton.Click += new EventHandler(this.OnViewBinaryDbClick);
			this.fullLogsButton.Checked = false;
			this.fullLogsButton.DialogResult = DialogResult.None;
			this.fullLogsButton.Group = null;
			this.fullLogsButton.Image = null;
			this.fullLogsButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.fullLogsButton.ImageCheked = null;
			this.fullLogsButton.LinkArea = new LinkArea(0, 0);
			this.fullLogsButton.Location = new Point(15, 183);
			this.fullLogsButton.MinimumDropDownSize = new Size(0, 0);
			this.fullLogsButton.Name = "fullLogsBtn";
			this.fullLogsButton.NotAllowedReasonMainButtons = null;
			this.fullLogsButton.Size = new Size(175, 21);
			this.fullLogsButton.TabIndex = 95;
			this.fullLogsButton.Style = AdvancedButtonStyle.Standard;
			this.fullLogsButton.Text = "Add Full logs panel";
			this.fullLogsButton.ToolStripItemGroupIndex = -1;
			this.fullLogsButton.ToolStripItemText = "Add Full logs panel";
			this.fullLogsButton.Tooltip = null;
			this.fullLogsButton.TooltipSubButton = null;
			this.fullLogsButton.Click += new EventHandler(this.OnFullLogsClick);
			this.themeManagerButton.Checked = false;
			this.themeManagerButton.DialogResult = DialogResult.None;
			this.themeManagerButton.Group = null;
			this.themeManagerButton.Image = null;
			this.themeManagerButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.themeManagerButton.ImageCheked = null;
			this.themeManagerButton.LinkArea = new LinkArea(0, 0);
			this.themeManagerButton.Location = new Point(210, 152);
			this.themeManagerButton.MinimumDropDownSize = new Size(0, 0);
			this.themeManagerButton.Name = "themeManagerBtn";
			this.themeManagerButton.NotAllowedReasonMainButtons = null;
			this.themeManagerButton.Size = new Size(175, 21);
			this.themeManagerButton.TabIndex = 95;
			this.themeManagerButton.Style = AdvancedButtonStyle.Standard;
			this.themeManagerButton.Text = "Open theme manager";
			this.themeManagerButton.ToolStripItemGroupIndex = -1;
			this.themeManagerButton.ToolStripItemText = "Opens theme manager";
			this.themeManagerButton.Tooltip = null;
			this.themeManagerButton.TooltipSubButton = null;
			this.themeManagerButton.Visible = true;
			this.themeManagerButton.Click += new EventHandler(this.OnThemeManagerClick);
			this.subscriptionsButton.Location = new Point(210, 183);
			this.subscriptionsButton.Name = "subscriptionsBtn";
			this.subscriptionsButton.Size = new Size(175, 21);
			this.subscriptionsButton.TabIndex = 96;
			this.subscriptionsButton.Style = AdvancedButtonStyle.Standard;
			this.subscriptionsButton.Text = "Subscriptions";
			this.subscriptionsButton.Visible = true;
			this.subscriptionsButton.Click += new EventHandler(this.OnSubscriptionsClick);
			this.sendErrorsButton.Checked = false;
			this.sendErrorsButton.DialogResult = DialogResult.None;
			this.sendErrorsButton.Group = null;
			this.sendErrorsButton.Image = null;
			this.sendErrorsButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.sendErrorsButton.ImageCheked = null;
			this.sendErrorsButton.LinkArea = new LinkArea(0, 0);
			this.sendErrorsButton.Location = new Point(15, 240);
			this.sendErrorsButton.MinimumDropDownSize = new Size(0, 0);
			this.sendErrorsButton.Name = "fullLogsBtn";
			this.sendErrorsButton.NotAllowedReasonMainButtons = null;
			this.sendErrorsButton.Size = new Size(175, 21);
			this.sendErrorsButton.TabIndex = 95;
			this.sendErrorsButton.Style = AdvancedButtonStyle.Standard;
			this.sendErrorsButton.Text = "Send errors to server";
			this.sendErrorsButton.ToolStripItemGroupIndex = -1;
			this.sendErrorsButton.ToolStripItemText = "Sending errors to server";
			this.sendErrorsButton.Tooltip = null;
			this.sendErrorsButton.TooltipSubButton = null;
			this.sendErrorsButton.Click += new EventHandler(this.OnSendErrorsClick);
			this.lastStatusLabel.AutoSize = true;
			this.lastStatusLabel.CustomBackColor = Color.Empty;
			this.lastStatusLabel.CustomForeColor = Color.Empty;
			this.lastStatusLabel.CustomShadowColor = Color.Empty;
			this.lastStatusLabel.Location = new Point(15, 277);
			this.lastStatusLabel.Name = "advancedLabel1";
			this.lastStatusLabel.ShowToolTip = false;
			this.lastStatusLabel.Size = new Size(127, 14);
			this.lastStatusLabel.TabIndex = 98;
			this.lastStatusLabel.Text = "Last is allowed status:";
			this.lastStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.lastStatusLabel.TextAlignment = StringAlignment.Near;
			this.lastStatusLabel.TextLineAlignment = StringAlignment.Center;
			this.notAllowedPanel.Location = new Point(18, 295);
			this.notAllowedPanel.Name = "NotAllowedPanel";
			this.notAllowedPanel.Size = new Size(364, 120);
			this.notAllowedPanel.TabIndex = 99;
			this.notAllowedClearButton.AutoSize = true;
			this.notAllowedClearButton.Checked = false;
			this.notAllowedClearButton.DialogResult = DialogResult.None;
			this.notAllowedClearButton.Group = null;
			this.notAllowedClearButton.Image = null;
			this.notAllowedClearButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.notAllowedClearButton.ImageCheked = null;
			this.notAllowedClearButton.LinkArea = new LinkArea(0, 0);
			this.notAllowedClearButton.Location = new Point(319, 273);
			this.notAllowedClearButton.MinimumDropDownSize = new Size(0, 0);
			this.notAllowedClearButton.Name = "NotAllowedClearButoon";
			this.notAllowedClearButton.NotAllowedReasonMainButtons = null;
			this.notAllowedClearButton.Padding = new Padding(15, 2, 15, 2);
			this.notAllowedClearButton.Size = new Size(63, 18);
			this.notAllowedClearButton.TabIndex = 100;
			this.notAllowedClearButton.Style = AdvancedButtonStyle.Standard;
			this.notAllowedClearButton.Text = "Clear";
			this.notAllowedClearButton.ToolStripItemGroupIndex = -1;
			this.notAllowedClearButton.ToolStripItemText = "Clear";
			this.notAllowedClearButton.Tooltip = null;
			this.notAllowedClearButton.TooltipSubButton = null;
			this.notAllowedClearButton.Click += new EventHandler(this.OnClearStatusClick);
			this.delayNonFixedSymbolCheckBox.AutoSize = true;
			this.delayNonFixedSymbolCheckBox.Location = new Point(18, 420);
			this.delayNonFixedSymbolCheckBox.Name = "delayNon_fixedSymbol";
			this.delayNonFixedSymbolCheckBox.Size = new Size(216, 18);
			this.delayNonFixedSymbolCheckBox.TabIndex = 101;
			this.delayNonFixedSymbolCheckBox.Text = "Delay in receiving non-fixed symbol";
			this.delayNonFixedSymbolCheckBox.UseVisualStyleBackColor = true;
			this.instrumentTimeoutNumeric.AltInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.instrumentTimeoutNumeric.AutoSize = true;
			this.instrumentTimeoutNumeric.Coefficient = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.instrumentTimeoutNumeric.CorrectValue = true;
			this.instrumentTimeoutNumeric.CtrlInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.instrumentTimeoutNumeric.CustomForeColor = Color.Empty;
			this.instrumentTimeoutNumeric.EvenOddMode = EvenOddMode.None;
			this.instrumentTimeoutNumeric.Increment = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.instrumentTimeoutNumeric.Location = new Point(282, 440);
			this.instrumentTimeoutNumeric.LocationStyle = AdvancedButtonGroupLocation.Default;
			this.instrumentTimeoutNumeric.Maximum = new decimal(new int[]
			{
				100,
				0,
				0,
				0
			});
			this.instrumentTimeoutNumeric.Minimum = new decimal(new int[]
			{
				0,
				0,
				0,
				0
			});
			this.instrumentTimeoutNumeric.Name = "getRealInstrumentTimeoutNumeric";
			this.instrumentTimeoutNumeric.Size = new Size(98, 21);
			this.instrumentTimeoutNumeric.TabIndex = 103;
			this.instrumentTimeoutNumeric.TradingNumeric = false;
			this.updateIntervalNumeric.AltInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.updateIntervalNumeric.AutoSize = true;
			this.updateIntervalNumeric.Coefficient = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.updateIntervalNumeric.CorrectValue = true;
			this.updateIntervalNumeric.CtrlInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.updateIntervalNumeric.CustomForeColor = Color.Empty;
			this.updateIntervalNumeric.EvenOddMode = EvenOddMode.None;
			this.updateIntervalNumeric.Increment = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.updateIntervalNumeric.Location = new Point(282, 464);
			this.updateIntervalNumeric.LocationStyle = AdvancedButtonGroupLocation.Default;
			this.updateIntervalNumeric.Maximum = new decimal(new int[]
			{
				100,
				0,
				0,
				0
			});
			this.updateIntervalNumeric.Minimum = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.updateIntervalNumeric.Name = "updateIntervalNumeric";
			this.updateIntervalNumeric.Size = new Size(98, 21);
			this.updateIntervalNumeric.TabIndex = 105;
			this.updateIntervalNumeric.TradingNumeric = false;
			this.updateIntervalNumeric.Value = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.instrumentTimeoutLabel.AutoSize = true;
			this.instrumentTimeoutLabel.CustomBackColor = Color.Empty;
			this.instrumentTimeoutLabel.CustomForeColor = Color.Empty;
			this.instrumentTimeoutLabel.CustomShadowColor = Color.Empty;
			this.instrumentTimeoutLabel.Location = new Point(18, 440);
			this.instrumentTimeoutLabel.Name = "getRealInstrumentTimeoutLabel";
			this.instrumentTimeoutLabel.ShowToolTip = false;
			this.instrumentTimeoutLabel.Size = new Size(138, 14);
			this.instrumentTimeoutLabel.TabIndex = 102;
			this.instrumentTimeoutLabel.Text = "Get instrument timeout";
			this.instrumentTimeoutLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.instrumentTimeoutLabel.TextAlignment = StringAlignment.Near;
			this.instrumentTimeoutLabel.TextLineAlignment = StringAlignment.Center;
			this.errorSendingDelayNumeric.AltInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.errorSendingDelayNumeric.AutoSize = true;
			this.errorSendingDelayNumeric.Coefficient = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.errorSendingDelayNumeric.CorrectValue = true;
			this.errorSendingDelayNumeric.CtrlInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.errorSendingDelayNumeric.CustomForeColor = Color.Empty;
			this.errorSendingDelayNumeric.EvenOddMode = EvenOddMode.None;
			this.errorSendingDelayNumeric.Increment = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.errorSendingDelayNumeric.Location = new Point(282, 566);
			this.errorSendingDelayNumeric.LocationStyle = AdvancedButtonGroupLocation.Default;
			this.errorSendingDelayNumeric.Maximum = new decimal(new int[]
			{
				100,
				0,
				0,
				0
			});
			this.errorSendingDelayNumeric.Minimum = new decimal(new int[]
			{
				0,
				0,
				0,
				0
			});
			this.errorSendingDelayNumeric.Name = "errorSendingDelayNumeric";
			this.errorSendingDelayNumeric.Size = new Size(98, 21);
			this.errorSendingDelayNumeric.TabIndex = 103;
			this.errorSendingDelayNumeric.TradingNumeric = false;
			this.updateIntervalLabel.AutoSize = true;
			this.updateIntervalLabel.CustomBackColor = Color.Empty;
			this.updateIntervalLabel.CustomForeColor = Color.Empty;
			this.updateIntervalLabel.CustomShadowColor = Color.Empty;
			this.updateIntervalLabel.Location = new Point(18, 464);
			this.updateIntervalLabel.Name = "updateIntervalLabel";
			this.updateIntervalLabel.ShowToolTip = false;
			this.updateIntervalLabel.Size = new Size(149, 14);
			this.updateIntervalLabel.TabIndex = 106;
			this.updateIntervalLabel.Text = "Set update check interval";
			this.updateIntervalLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.updateIntervalLabel.TextAlignment = StringAlignment.Near;
			this.updateIntervalLabel.TextLineAlignment = StringAlignment.Center;
			this.errorSendingDelayLabel.AutoSize = true;
			this.errorSendingDelayLabel.CustomBackColor = Color.Empty;
			this.errorSendingDelayLabel.CustomForeColor = Color.Empty;
			this.errorSendingDelayLabel.CustomShadowColor = Color.Empty;
			this.errorSendingDelayLabel.Location = new Point(18, 566);
			this.errorSendingDelayLabel.Name = "errorSendingDelayLabel";
			this.errorSendingDelayLabel.ShowToolTip = false;
			this.errorSendingDelayLabel.Size = new Size(149, 14);
			this.errorSendingDelayLabel.TabIndex = 106;
			this.errorSendingDelayLabel.Text = "Set frequency of logs sending";
			this.errorSendingDelayLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.errorSendingDelayLabel.TextAlignment = StringAlignment.Near;
			this.errorSendingDelayLabel.TextLineAlignment = StringAlignment.Center;
			this.saveIniButton.Checked = false;
			this.saveIniButton.DialogResult = DialogResult.None;
			this.saveIniButton.Group = null;
			this.saveIniButton.Image = null;
			this.saveIniButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.saveIniButton.ImageCheked = null;
			this.saveIniButton.LinkArea = new LinkArea(0, 0);
			this.saveIniButton.Location = new Point(15, 213);
			this.saveIniButton.MinimumDropDownSize = new Size(0, 0);
			this.saveIniButton.Name = "saveIniBtn";
			this.saveIniButton.NotAllowedReasonMainButtons = null;
			this.saveIniButton.Size = new Size(175, 21);
			this.saveIniButton.TabIndex = 104;
			this.saveIniButton.Style = AdvancedButtonStyle.Standard;
			this.saveIniButton.Text = "Save program.ini";
			this.saveIniButton.ToolStripItemGroupIndex = -1;
			this.saveIniButton.ToolStripItemText = "Save program.ini";
			this.saveIniButton.Tooltip = null;
			this.saveIniButton.TooltipSubButton = null;
			this.saveIniButton.Click += new EventHandler(this.OnSaveIniClick);
			this.maxBarsLabel.AutoSize = true;
			this.maxBarsLabel.CustomBackColor = Color.Empty;
			this.maxBarsLabel.CustomForeColor = Color.Empty;
			this.maxBarsLabel.CustomShadowColor = Color.Empty;
			this.maxBarsLabel.Location = new Point(18, 489);
			this.maxBarsLabel.Name = "lblMaxBarsInRequest";
			this.maxBarsLabel.ShowToolTip = false;
			this.maxBarsLabel.Size = new Size(154, 14);
			this.maxBarsLabel.TabIndex = 108;
			this.maxBarsLabel.Text = "Max bars in history request";
			this.maxBarsLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.maxBarsLabel.TextAlignment = StringAlignment.Near;
			this.maxBarsLabel.TextLineAlignment = StringAlignment.Center;
			this.maxBarsNumeric.AltInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.maxBarsNumeric.AutoSize = true;
			this.maxBarsNumeric.Coefficient = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.maxBarsNumeric.CorrectValue = true;
			this.maxBarsNumeric.CtrlInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.maxBarsNumeric.CustomForeColor = Color.Empty;
			this.maxBarsNumeric.EvenOddMode = EvenOddMode.None;
			this.maxBarsNumeric.Increment = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.maxBarsNumeric.Location = new Point(282, 489);
			this.maxBarsNumeric.LocationStyle = AdvancedButtonGroupLocation.Default;
			this.maxBarsNumeric.Maximum = new decimal(new int[]
			{
				10000000,
				0,
				0,
				0
			});
			this.maxBarsNumeric.Minimum = new decimal(new int[]
			{
				100000,
				0,
				0,
				0
			});
			this.maxBarsNumeric.Name = "tnMaxBarsInRequest";
			this.maxBarsNumeric.Size = new Size(98, 21);
			this.maxBarsNumeric.TabIndex = 109;
			this.maxBarsNumeric.TradingNumeric = false;
			this.maxBarsNumeric.Value = new decimal(new int[]
			{
				100000,
				0,
				0,
				0
			});
			this.pingTimeoutNumeric.AltInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.pingTimeoutNumeric.AutoSize = true;
			this.pingTimeoutNumeric.Coefficient = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.pingTimeoutNumeric.CorrectValue = true;
			this.pingTimeoutNumeric.CtrlInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.pingTimeoutNumeric.CustomForeColor = Color.Empty;
			this.pingTimeoutNumeric.EvenOddMode = EvenOddMode.None;
			this.pingTimeoutNumeric.Increment = new decimal(new int[]
			{
				500,
				0,
				0,
				0
			});
			this.pingTimeoutNumeric.Location = new Point(282, 515);
			this.pingTimeoutNumeric.LocationStyle = AdvancedButtonGroupLocation.Default;
			this.pingTimeoutNumeric.Maximum = new decimal(new int[]
			{
				10000000,
				0,
				0,
				0
			});
			this.pingTimeoutNumeric.Minimum = new decimal(new int[]
			{
				1000,
				0,
				0,
				0
			});
			this.pingTimeoutNumeric.Name = "tnPingTimeOut";
			this.pingTimeoutNumeric.Size = new Size(98, 21);
			this.pingTimeoutNumeric.TabIndex = 111;
			this.pingTimeoutNumeric.TradingNumeric = false;
			this.pingTimeoutNumeric.Value = new decimal(new int[]
			{
				100000,
				0,
				0,
				0
			});
			this.pingTimeoutLabel.AutoSize = true;
			this.pingTimeoutLabel.CustomBackColor = Color.Empty;
			this.pingTimeoutLabel.CustomForeColor = Color.Empty;
			this.pingTimeoutLabel.CustomShadowColor = Color.Empty;
			this.pingTimeoutLabel.Location = new Point(18, 515);
			this.pingTimeoutLabel.Name = "lblPingTimeOut";
			this.pingTimeoutLabel.ShowToolTip = false;
			this.pingTimeoutLabel.Size = new Size(112, 14);
			this.pingTimeoutLabel.TabIndex = 110;
			this.pingTimeoutLabel.Text = "Ping TimeOut (ms)";
			this.pingTimeoutLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.pingTimeoutLabel.TextAlignment = StringAlignment.Near;
			this.pingTimeoutLabel.TextLineAlignment = StringAlignment.Center;
			this.pingPeriodNumeric.AltInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.pingPeriodNumeric.AutoSize = true;
			this.pingPeriodNumeric.Coefficient = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.pingPeriodNumeric.CorrectValue = true;
			this.pingPeriodNumeric.CtrlInc = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.pingPeriodNumeric.CustomForeColor = Color.Empty;
			this.pingPeriodNumeric.EvenOddMode = EvenOddMode.None;
			this.pingPeriodNumeric.Increment = new decimal(new int[]
			{
				500,
				0,
				0,
				0
			});
			this.pingPeriodNumeric.Location = new Point(282, 542);
			this.pingPeriodNumeric.LocationStyle = AdvancedButtonGroupLocation.Default;
			this.pingPeriodNumeric.Maximum = new decimal(new int[]
			{
				10000000,
				0,
				0,
				0
			});
			this.pingPeriodNumeric.Minimum = new decimal(new int[]
			{
				100,
				0,
				0,
				0
			});
			this.pingPeriodNumeric.Name = "tnPingPeriod";
			this.pingPeriodNumeric.Size = new Size(98, 21);
			this.pingPeriodNumeric.TabIndex = 113;
			this.pingPeriodNumeric.TradingNumeric = false;
			this.pingPeriodNumeric.Value = new decimal(new int[]
			{
				100000,
				0,
				0,
				0
			});
			this.pingPeriodLabel.AutoSize = true;
			this.pingPeriodLabel.CustomBackColor = Color.Empty;
			this.pingPeriodLabel.CustomForeColor = Color.Empty;
			this.pingPeriodLabel.CustomShadowColor = Color.Empty;
			this.pingPeriodLabel.Location = new Point(18, 542);
			this.pingPeriodLabel.Name = "lblPingPeriod";
			this.pingPeriodLabel.ShowToolTip = false;
			this.pingPeriodLabel.Size = new Size(98, 14);
			this.pingPeriodLabel.TabIndex = 112;
			this.pingPeriodLabel.Text = "Ping Period (ms)";
			this.pingPeriodLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.pingPeriodLabel.TextAlignment = StringAlignment.Near;
			this.pingPeriodLabel.TextLineAlignment = StringAlignment.Center;
			this.displayAllSymbolsCheckBox.AutoSize = true;
			this.displayAllSymbolsCheckBox.Location = new Point(18, 589);
			this.displayAllSymbolsCheckBox.Name = "chkDisplayAllSymbolsWL";
			this.displayAllSymbolsCheckBox.Size = new Size(189, 18);
			this.displayAllSymbolsCheckBox.TabIndex = 114;
			this.displayAllSymbolsCheckBox.Text = "Display all symbols in Watchlist";
			this.displayAllSymbolsCheckBox.UseVisualStyleBackColor = true;
			base.ClientSize = new Size(404, 691);
			base.Controls.Add(this.displayAllSymbolsCheckBox);
			base.Controls.Add(this.pingPeriodNumeric);
			base.Controls.Add(this.pingPeriodLabel);
			base.Controls.Add(this.pingTimeoutNumeric);
			base.Controls.Add(this.pingTimeoutLabel);
			base.Controls.Add(this.maxBarsNumeric);
			base.Controls.Add(this.maxBarsLabel);
			base.Controls.Add(this.saveIniButton);
			base.Controls.Add(this.instrumentTimeoutLabel);
			base.Controls.Add(this.instrumentTimeoutNumeric);
			base.Controls.Add(this.updateIntervalLabel);
			base.Controls.Add(this.delayNonFixedSymbolCheckBox);
			base.Controls.Add(this.updateIntervalNumeric);
			base.Controls.Add(this.notAllowedClearButton);
			base.Controls.Add(this.notAllowedPanel);
			base.Controls.Add(this.lastStatusLabel);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.Controls.Add(this.viewBinaryDbButton);
			base.Controls.Add(this.fullLogsButton);
			base.Controls.Add(this.sendErrorsButton);
			base.Controls.Add(this.themeManagerButton);
			base.Controls.Add(this.subscriptionsButton);
			base.Controls.Add(this.layoutManagerCheckBox);
			base.Controls.Add(this.saveKeysComboBox);
			base.Controls.Add(this.saveKeysCheckBox);
			base.Controls.Add(this.freeMemoryLabel);
			base.Controls.Add(this.showAllLocalizationCheckBox);
			base.Controls.Add(this.allMessageLoggingCheckBox);
			base.Controls.Add(this.chartHistoryLogsCheckBox);
			base.Controls.Add(this.errorSendingDelayLabel);
			base.Controls.Add(this.errorSendingDelayNumeric);
			this.DoubleBuffered = true;
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.MaximizeBox = false;
			this.MinimumSize = new Size(334, 286);
			base.Name = "ConsoleScreen";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Console";
			((ISupportInitialize)this.cancelButton).EndInit();
			((ISupportInitialize)this.okButton).EndInit();
			((ISupportInitialize)this.serverManagerButton).EndInit();
			((ISupportInitialize)this.viewBinaryDbButton).EndInit();
			((ISupportInitialize)this.fullLogsButton).EndInit();
			((ISupportInitialize)this.sendErrorsButton).EndInit();
			((ISupportInitialize)this.themeManagerButton).EndInit();
			((ISupportInitialize)this.subscriptionsButton).EndInit();
			((ISupportInitialize)this.notAllowedClearButton).EndInit();
			((ISupportInitialize)this.instrumentTimeoutNumeric).EndInit();
			((ISupportInitialize)this.errorSendingDelayNumeric).EndInit();
			((ISupportInitialize)this.updateIntervalNumeric).EndInit();
			((ISupportInitialize)this.saveIniButton).EndInit();
			((ISupportInitialize)this.maxBarsNumeric).EndInit();
			((ISupportInitialize)this.pingTimeoutNumeric).EndInit();
			((ISupportInitialize)this.pingPeriodNumeric).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		private void OnSendErrorsClick(object sender, EventArgs e)
		{
			// Collected errors are sent immediately.
			ErrorHandling.ErrorReporter.SendErrors(true);
		}
		private List<string> GetLocalizationKeys()
		{
			// This performs the same merge as the OK export but synchronously. It needs a selected
			// item, or reading its value throws.
			return Charting.Localization2.MergeLocaleLines(((Utils.ComboItem)this.saveKeysComboBox.SelectedItem).value.ToString());
		}
	}
}
