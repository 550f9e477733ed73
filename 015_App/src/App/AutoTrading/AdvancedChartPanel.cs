/*
 * Loads a chart panel's state from XML by reading layout and theme settings, then the base panel
 * settings, then nested sections for the all-price and time-and-sales subpanels. Those sections go
 * to the subpanel if it exists, or are held in a pending field otherwise. A named template is
 * applied by loading its common and then its style settings and refreshing the layout.
 */
using System;
using System.Xml;

namespace App.AutoTrading {
	[PanelRegistration("AdvancedChartPanel")]
	internal partial class AdvancedChartPanel : BasePanel, IXmlSettingsHost, IChartPanelSettings, IChartPanelListener<ChartPanelNotification>, IExecutorTargetBinding<com.TalnoNor.Trading.controls.ChartsExecutorTarget>, IChartPanelCommands {
    
    	public override void SetXmlSettings(System.Xml.XmlElement element) {
	
		try {
	
		    ChartLayoutHelper.ReadLayoutSettings(element);
		    ChartLayoutHelper.ReadThemeSettings(element);
	
		    base.SetXmlSettings(element);
	
		    for (int i = 0; i < element.ChildNodes.Count; i++) {
			// Only children that have child nodes are used, and only their first child is passed
			// on as the settings element.
			if (element.ChildNodes[i].ChildNodes.Count == 0)
			    continue;
	
			if (element.ChildNodes[i].Name == "allPricePanel") {
			    // When the subpanel is not created yet, its settings are kept in a pending field.
			    if (this.allPricePanel != null)
				this.allPricePanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
			    else
				pendingAllPricePanelSettings = (XmlElement)element.ChildNodes[i].ChildNodes[0];
			}
			else if (element.ChildNodes[i].Name == "tsPanel") {
			    if (this.timeSalesPanel != null)
				this.timeSalesPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
			    else
				pendingTimeSalesPanelSettings = (XmlElement)element.ChildNodes[i].ChildNodes[0];
			}
		    }
		} catch (Exception xe) {
		    // Exceptions go to the global handler instead of the caller, so settings read before
		    // the failure stay applied.
		    com.TalnoNor.Trading.util.Utils.HandleGlobalError(xe);
		}
	
           }
	
           public void ApplyTemplate(string templateName, System.Xml.XmlElement common, System.Xml.XmlElement style) {
	
		currentTemplateName = templateName;
	
		SetXmlSettings(common);
		// The style settings are read after the common ones.
		SetXmlSettings(style);
		ChartLayoutHelper.Refresh(false, false, false);
           }
    }
}
