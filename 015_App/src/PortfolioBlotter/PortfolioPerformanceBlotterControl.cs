/*
 * Hosts three portfolio panels (drawdowns, returns and a metrics summary) as tabs of one tab
 * control that fills its parent, and passes every lifecycle call on to them. The owner drives
 * refresh through PopulateAll, UpdateTotalAll, RecalculateAll, UpdateItemsAll and the similar
 * methods, each forwarding to the three panels in the order drawdowns, returns, summary; only
 * Localize and ThemeChanged also reach the tab control. Settings are saved as one XML element with
 * a named wrapper per panel and restored by matching those wrapper names, and ApplyAccountToAll
 * pushes one account to all three panels.
 */
using System.Windows.Forms;
using System;
using System.Xml;
using com.TalnoNor.Trading.cache;

using ILocalize = Charting.ILocalizable;
using IThemeSetting = Resources.IThemeable;
namespace PortfolioBlotter
{
    partial class PortfolioPerformanceBlotter : Control, ILocalize, IThemeSetting
    {
		public PortfolioPerformanceBlotter(Charting.AppContext application)
		{
			Dock = DockStyle.Fill;
			Height = 550;

			drawDownsPanel = new App.PortfolioDrawDowns.PortfolioDrawDownsPanel(application);
			returnsPanel = new App.Portfolio.PortfolioReturnsPanel(application);
			summaryPanel = new PortfolioViews.PortfolioMetricsPanel(application);
			metricsLayout = new BlotterTabs.BlotterTabControl();
			// The tab control is added to Controls before any tab is added; tabs appear in the
			// order summary, returns, drawdowns, which differs from the drawdowns-first order the
			// forwarding methods use.
			Controls.Add(metricsLayout);

			metricsLayout.AddTab(summaryPanel, "panel.PortfolioManagement.SummaryPanel.Header", null);
			metricsLayout.AddTab(returnsPanel, "panel.PortfolioManagement.ReturnsPanel.Header", null);
			metricsLayout.AddTab(drawDownsPanel, "panel.PortfolioManagement.DrawDownsPanel.Header", null);
		}

		/// <summary>
        /// Локализация контрола
        /// </summary>
        public void Localize()
        {
            drawDownsPanel?.Localize();
            returnsPanel?.Localize();
            summaryPanel?.Localize();
            metricsLayout?.Localize();
        }

        /// <summary>
        /// Обновление темы
        /// </summary>
        public void ThemeChanged()
		{
            drawDownsPanel?.ThemeChanged();
            returnsPanel?.ThemeChanged();
            summaryPanel?.ThemeChanged();
            metricsLayout?.ThemeChanged();
        }

		public void PopulateAll()
        {
			drawDownsPanel?.populate();
			returnsPanel?.populate();
			summaryPanel?.populate();
		}

		public void UpdateTotalAll()
        {
			drawDownsPanel?.UpdateTotal();
			returnsPanel?.UpdateTotal();
			summaryPanel?.UpdateTotal();
		}

		public void RecalculateAll()
        {
            drawDownsPanel?.RecalculateTotal();
            returnsPanel?.RecalculateTotal();
            summaryPanel?.RecalculateTotal();
		}

		public void UpdateSettingsAll(bool showlots)
        {
            drawDownsPanel?.UpdateSettings(showlots);
            returnsPanel?.UpdateSettings(showlots);
            summaryPanel?.UpdateSettings(showlots);
        }

		public void UpdateItemsAll()
        {
			drawDownsPanel?.UpdateItems();
			returnsPanel?.UpdateItems();
			summaryPanel?.UpdateItems();
		}

		public void UpdateItemsAsyncAll()
        {
			drawDownsPanel?.UpdateItemsAsync();
			returnsPanel?.UpdateItemsAsync();
			summaryPanel?.UpdateItemsAsync();
		}

		protected override void Dispose(bool disposing)
        {
            drawDownsPanel?.Dispose();
            returnsPanel?.Dispose();
            summaryPanel?.Dispose();

            // The three panels are disposed first; base.Dispose then disposes, when disposing is
            // true, the controls still in Controls, including the tab control.
            base.Dispose(disposing);
        }

		public XmlElement GetPerformanceSettings(bool isCommon, bool allowHidden, bool isTemplate)
		{
			// Builds the shape PortfolioPerformanceBlotterControlSettings, then one wrapper per
			// panel, then that panel's own settings element; every node comes from the shared
			// XmlDocumentProvider document, since System.Xml only lets nodes of the same document
			// be appended to one another.
			var panelDoc = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PortfolioPerformanceBlotterControlSettings");

			var xDrawDowns = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PortfolioDrawDownsPanelSettings");
			xDrawDowns.AppendChild(drawDownsPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
			panelDoc.AppendChild(xDrawDowns);

			var xPortfolioReturns = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PortfolioReturnsPanelSettings");
			xPortfolioReturns.AppendChild(returnsPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
			panelDoc.AppendChild(xPortfolioReturns);

			var xPortfolioSummary = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PortfolioSummaryPanelSettings");
			xPortfolioSummary.AppendChild(summaryPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
			panelDoc.AppendChild(xPortfolioSummary);

			return panelDoc;
		}

		public void SetPerformanceSettings(XmlElement element)
        {
			// An element with any other name is ignored as a whole; inside it children are matched
			// by name, so wrapper order does not matter and unknown wrappers are skipped, and each
			// panel receives the wrapper's first child, which is null when the wrapper is empty or
			// that child is not an element.
			if (element.Name == "PortfolioPerformanceBlotterControlSettings")
			{
				for (int i = 0; i < element.ChildNodes.Count; i++)
				{
					switch (element.ChildNodes[i].Name)
					{
						case "PortfolioDrawDownsPanelSettings":
							drawDownsPanel.SetXmlSettings(element.ChildNodes[i].FirstChild as XmlElement);
							break;
						case "PortfolioReturnsPanelSettings":
							returnsPanel.SetXmlSettings(element.ChildNodes[i].FirstChild as XmlElement);
							break;
						case "PortfolioSummaryPanelSettings":
							summaryPanel.SetXmlSettings(element.ChildNodes[i].FirstChild as XmlElement);
							break;
					}
				}
			}
		}

		public void SaveDefaultSettingsAll(bool applySettings = true)
        {
			drawDownsPanel?.SaveDeafaultSettings(applySettings);
			returnsPanel?.SaveDeafaultSettings(applySettings);
			summaryPanel?.SaveDeafaultSettings(applySettings);
		}

		public void ApplyAccountToAll(Account account)
        {
			drawDownsPanel.SetAccount(account);
			returnsPanel.SetAccount(account);
			// The summary panel takes the account through ApplyAccount while the other two use
			// SetAccount.
			summaryPanel.ApplyAccount(account);
		}
	}
}
