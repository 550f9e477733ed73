/*
 * Reads panel configuration from XML. The common and style helpers run first, then the base class
 * settings. Child elements named allPricePanel or tsPanel go to the matching sub-panel, or are
 * stored for later if that sub-panel is still null. LoadTemplate records the template name,
 * applies the common XML and then the style XML through this same path, and calls Rebuild.
 */
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using System;
using System.Xml;

namespace AdvancedCharts
{
    [PanelName("AdvancedChartPanel")]
    class AdvancedChartPanel : ChartPanelBase, ITemplateHost, IXmlConfigurable, IPanelSettingsHolder<PanelSettings>, IExecutorTarget<ChartsExecutorTarget>
    {
        public override void SetXmlSettings(XmlElement element)
        {
            try
            {
                PanelXmlHelper.ReadCommonSettings(element);
                PanelXmlHelper.ReadStyleSettings(element);
                base.SetXmlSettings(element);
                for (int i = 0; i < element.ChildNodes.Count; i++ )
                {
                    // Only child elements that have children are handled. The first grandchild is
                    // cast to XmlElement and used as the sub-panel's settings root.
                    if (element.ChildNodes[i].ChildNodes.Count != 0)
                    {
                        if (element.ChildNodes[i].Name == "allPricePanel")
                        {
                            if (allPricePanel != null)
                            {
                                allPricePanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
                            }
                            else
                            {
                                // Held until the sub-panel exists. A later allPricePanel element
                                // replaces the stored one.
                                pendingAllPricePanelXml = (XmlElement)element.ChildNodes[i].ChildNodes[0];
                            }
                        }
                        else if (element.ChildNodes[i].Name == "tsPanel")
                        {
                            if (tsPanel != null)
                            {
                                tsPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
                            }
                            else
                            {
                                pendingTsPanelXml = (XmlElement)element.ChildNodes[i].ChildNodes[0];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast, is logged and not rethrown, so the
                // remaining children are skipped.
                Utils.LogException(ex);
            }
        }
        public void LoadTemplate(string templateName, XmlElement common, XmlElement style)
        {
            currentTemplateName = templateName;
            SetXmlSettings(common);
            // Style is applied after common, in a second full pass.
            SetXmlSettings(style);
            PanelXmlHelper.Rebuild(false, false, false);
        }
    }
}
