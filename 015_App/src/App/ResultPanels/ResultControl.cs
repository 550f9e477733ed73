/*
 * Lays out a results view made of three child panels: a parameter/value table across the top and,
 * below it, two side-by-side change panels, each with a caption label above it. All three panels
 * are built around one shared data cache and the current user's session settings. The control
 * passes theme, localization, refresh, async update and total recalculation calls on to each panel
 * in the same order: main table, market change, auction change. Settings are saved and restored as
 * three named XML wrappers, one per panel, which GetXmlSettingsTemplates produces and
 * ApplyXmlSettings reads back by name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AppSettings;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Localization;
using MarketData;

namespace App.ResultPanels
{
	public class ResultControl : UserControl, IThemeSubscriber, ILocalizable
	{
		private IContainer components;
		/// <summary>
		/// Must be assigned before InitializeLayout runs, because every child panel receives this
		/// same cache in its constructor.
		/// </summary>
		private BovespaDataCache bovespaDataCache;
		private ResultTablePanel mainPanel;
		private IbovespaPanel pnlMarketChange;
		private IbovespaPanel pnlAuctAuctChange;
		private TableLayoutPanel tableLayoutPanel;
		private AdvancedPanel panel2;
		private AdvancedPanel panel3;
		private AdvancedLabel MarketChangeLabel;
		private AdvancedLabel AuctAuctChangeLabel;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ResultControl"/>.
		/// </summary>
		/// <param name="bovespaDataCache">Кэш данных борсы.</param>
		public ResultControl(BovespaDataCache bovespaDataCache)
		{
			this.bovespaDataCache = bovespaDataCache;
			this.InitializeLayout();
			// Runs after InitializeLayout because ThemeChanged and Localize use tableLayoutPanel
			// and both labels without null checks.
			this.ThemeChanged();
			this.Localize();
		}

		/// <summary>
		/// Применяет текущую тему.
		/// </summary>
		public void ThemeChanged()
		{
			this.BackColor = ThemeManager.Current2().ThemePalette.App_BackgroundColor;
			// The strip behind the two change panels takes the table header colour rather than the
			// general background.
			this.tableLayoutPanel.BackColor = ThemeManager.Current2().ThemePalette.TableHeaderBackColor;
			this.mainPanel?.ThemeChanged();
			this.pnlMarketChange?.ThemeChanged();
			this.pnlAuctAuctChange?.ThemeChanged();
		}

		/// <summary>
		/// Устанавливает локализацию.
		/// </summary>
		public void Localize()
		{
			this.mainPanel?.Localize();
			this.pnlMarketChange?.Localize();
			this.pnlAuctAuctChange?.Localize();

			this.MarketChangeLabel.Text = Localizer.Lang("panel.synolio.resultControl.marketChangeLabel.text");
			this.AuctAuctChangeLabel.Text = Localizer.Lang("panel.synolio.resultControl.auctionChangeLabel.text");
		}

		/// <summary>
		/// Обновляет состояние панелей.
		/// </summary>
		public void PopulateAll()
		{
			// Unlike ThemeChanged and Localize, this method and the two below it have no null
			// guards, so they need InitializeLayout to have created all three panels.
			this.mainPanel.populate();
			this.pnlMarketChange.populate();
			this.pnlAuctAuctChange.populate();
		}

		internal void UpdateItemsAsyncAll()
		{
			this.mainPanel.UpdateItemsAsync();
			this.pnlMarketChange.UpdateItemsAsync();
			this.pnlAuctAuctChange.UpdateItemsAsync();
		}

		internal void RecalculateAllTotals()
		{
			this.mainPanel.RecalculateTotal();
			this.pnlMarketChange.RecalculateTotal();
			this.pnlAuctAuctChange.RecalculateTotal();
		}

		/// <summary>
		/// Проставляет шаблоны xml настроек панелей.
		/// </summary>
		/// <param name="isCommon">True - если настройки общие для всех акций, False - если для одной.</param>
		/// <param name="allowHidden">True - to generate xml data for all hidden fields.</param>
		/// <returns>Шаблон Xml элемента настроек.</returns>
		internal List<XmlElement> GetXmlSettingsTemplates(bool isCommon, bool allowHidden)
		{
			// Always returns exactly three wrappers in the order mainPanel, marketChangePanel,
			// auctionChangePanel; a missing panel gives an empty wrapper rather than being left
			// out.
			List<XmlElement> values = new List<XmlElement>();

			XmlElement mainPanelElem = XmlDocumentFactory.Document.CreateElement("mainPanel");
			if (this.mainPanel != null)
			{
				// The main panel's current settings are copied in as markup text, so isCommon and
				// allowHidden have no effect on it; the two change panels build their own
				// templates from those flags.
				mainPanelElem.InnerXml = this.mainPanel.XmlSettings.OuterXml;
			}
			values.Add(mainPanelElem);

			XmlElement mcPanelElem = XmlDocumentFactory.Document.CreateElement("marketChangePanel");
			if (this.pnlMarketChange != null)
			{
				mcPanelElem.AppendChild(this.pnlMarketChange.GetXmlSettingsTemplate(isCommon, allowHidden));
			}
			values.Add(mcPanelElem);

			XmlElement aacPanelElem = XmlDocumentFactory.Document.CreateElement("auctionChangePanel");
			if (this.pnlAuctAuctChange != null)
			{
				aacPanelElem.AppendChild(this.pnlAuctAuctChange.GetXmlSettingsTemplate(isCommon, allowHidden));
			}
			values.Add(aacPanelElem);

			return values;
		}

		/// <summary>
		/// Проставляет xml настройки панели.
		/// </summary>
		/// <param name="value">Xml настройки.</param>
		internal void ApplyXmlSettings(XmlElement value)
		{
			// Dispatches on the wrapper names written by GetXmlSettingsTemplates and reads only
			// the first child; an element with any other name is ignored.
			if (value.Name == "mainPanel")
			{
				this.mainPanel.XmlSettings = (XmlElement)value.ChildNodes[0];
			}
			else if (value.Name == "marketChangePanel")
			{
				this.pnlMarketChange.SetXmlSettingsTemplate((XmlElement)value.ChildNodes[0]);
			}
			else if (value.Name == "auctionChangePanel")
			{
				this.pnlAuctAuctChange.SetXmlSettingsTemplate((XmlElement)value.ChildNodes[0]);
			}
		}

		/// <summary>
		/// Освобождает ресурсы, занятые объектом <see cref="ResultControl"/>.
		/// </summary>
		/// <param name="disposing">Необходимость освобождать управляемые ресурсы.</param>
		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on an explicit Dispose, not from a finalizer, before
			// the base control releases its own resources.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeLayout()
		{
			this.components = new System.ComponentModel.Container();
			this.Size = new System.Drawing.Size(400, 241);

			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();

			this.panel2 = new AdvancedPanel();
			this.panel3 = new AdvancedPanel();

			// Both change panels share the user, session settings and cache and differ only in
			// their change mode.
			this.pnlMarketChange = new IbovespaPanel(AppContext.CurrentUser(), AppContext.CurrentUser().GetSessionSettings(), this.bovespaDataCache, IbovespaChangeMode.MarketChange);
			this.pnlAuctAuctChange = new IbovespaPanel(AppContext.CurrentUser(), AppContext.CurrentUser().GetSessionSettings(), this.bovespaDataCache, IbovespaChangeMode.AuctionChange);
			this.mainPanel = new ResultTablePanel(AppContext.CurrentUser(), AppContext.CurrentUser().GetSessionSettings(), this.bovespaDataCache);

			this.MarketChangeLabel = new AdvancedLabel();
			this.AuctAuctChangeLabel = new AdvancedLabel();

			this.MarketChangeLabel.Dock = DockStyle.Top;
			this.MarketChangeLabel.Height = 25;
			this.MarketChangeLabel.TextAlign = ContentAlignment.MiddleCenter;

			this.pnlMarketChange.Dock = DockStyle.Top;
			// Label height 25 plus panel height 325 gives 350, the height given to the table
			// layout row that holds them.
			this.pnlMarketChange.Height = 325;

			// With Fill docking the 350 height is overridden by the table cell size.
			this.panel2.Dock = DockStyle.Fill;
			this.panel2.Height = 350;
			this.panel2.Margin = new Padding(0);
			this.panel2.Controls.Add(this.pnlMarketChange);
			// WinForms docks the most recently added control first, so the label takes the top
			// edge and the change panel is placed directly below it.
			this.panel2.Controls.Add(this.MarketChangeLabel);

			this.AuctAuctChangeLabel.Dock = DockStyle.Top;
			this.AuctAuctChangeLabel.Height = 25;
			this.AuctAuctChangeLabel.TextAlign = ContentAlignment.MiddleCenter;

			this.pnlAuctAuctChange.Dock = DockStyle.Top;
			this.pnlAuctAuctChange.Height = 325;

			this.panel3.Dock = DockStyle.Fill;
			this.panel3.Height = 350;
			this.panel3.Margin = new Padding(0);
			this.panel3.Controls.Add(this.pnlAuctAuctChange);
			this.panel3.Controls.Add(this.AuctAuctChangeLabel);

			this.tableLayoutPanel.Dock = DockStyle.Top;
			this.tableLayoutPanel.Height = 350;
			this.tableLayoutPanel.ColumnCount = 2;
			// Two 50 percent columns split the width evenly; at the initial width of 400 each
			// change panel gets 200 pixels.
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));

			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

			this.tableLayoutPanel.Controls.Add(this.panel2);
			this.tableLayoutPanel.Controls.Add(this.panel3);

			this.mainPanel.Dock = DockStyle.Top;
			// Overrides the height of 175 that the ResultTablePanel constructor sets on itself.
			this.mainPanel.Height = 225;

			this.Controls.Add(this.tableLayoutPanel);
			// Added after the table layout, so it is docked first and ends up above the two change
			// panels.
			this.Controls.Add(this.mainPanel);
		}
	}
}
