/*
 * Restores a chart panel's layout from XML. The chart area's panel attributes load first, then the
 * base panel settings. Each named child section goes to the price chart or volume panel, or is
 * held in a field if that panel does not exist yet. LoadTemplate applies a common element and then
 * a style element through the same path, then redraws once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Windows.Forms;
using System.Xml;
using TradeLogic.frontend;
using TradeLogic.backend;
using TradeLogic.handlers;
using TradeLogic.misc;
using TradeLogic.orders;
using TradeLogic.frontend.language;
using TradeLogic.annotations;
using com.TalnoNor.Trading.util;

namespace App.Charts
{
    #region Advanced chart panel

    [DockingAbility("AdvancedChartPanel")]
    class AdvancedChartPanel : ChartPanel
    {
        #region XML

        public override void SetXmlSettings(XmlElement element)
        {
            try
            {
                chartArea.LoadPanelsAttributes(element);
                chartArea.LoadPanelAttributes(element);
                base.SetXmlSettings(element);
                // Only children that have child nodes are handled, and only their first child is
                // cast to XmlElement and used as the settings.
                for (var i = 0; i < element.ChildNodes.Count; i++)
                {
                    if (element.ChildNodes[i].ChildNodes.Count != 0)
                    {
                        if (element.ChildNodes[i].Name == "allPricePanel")
                        {
                            // When priceChart is still null, the element is kept in
                            // allPricePanelElement instead of being dropped.
                            if (priceChart != null)
                                priceChart.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
                            else
                                allPricePanelElement = (XmlElement)element.ChildNodes[i].ChildNodes[0];
                        }
                        else if (element.ChildNodes[i].Name == "tsPanel")
                        {
                            if (volumePanel != null)
                                volumePanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
                            else
                                tsPanelElement = (XmlElement)element.ChildNodes[i].ChildNodes[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so steps already run before the exception stay
                // applied.
                Utils.Log(ex);
            }
        }

        public void LoadTemplate(string templateName, XmlElement common, XmlElement style)
        {
            TemplateName = templateName;
            SetXmlSettings(common);
            // The style element runs after common, so it is applied second to the same panels.
            SetXmlSettings(style);
            // Drawing happens once, after both elements are applied.
            chartArea.Draw(false, false, false);
        }
        #endregion
    }
    #endregion
}
