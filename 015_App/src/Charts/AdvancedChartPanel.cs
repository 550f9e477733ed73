/*
 * Reads chart-panel settings from XML: border and grid settings first, then the base class's
 * settings, then the "allPricePanel" and "tsPanel" children, which go to those sub-panels. When a
 * sub-panel does not exist yet, its element is kept in a field instead. ApplyTemplate records the
 * template name, runs this reading for the common element and then the style element, and applies
 * the settings once at the end.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Drawing.Text;
using System.Windows.Forms.DataVisualization.Charting;

using Utils=com.TalnoNor.Trading.util.Utils;
using com.TalnoNor.Network;
using com.TalnoNor.Trading.model;
using com.TalnoNor.Trading.controls;

namespace Charts
{
	internal partial class AdvancedChartPanel:ChartPanelBase, IPropertiesSettingsReceiver, IChartPanel, IIconable<Image>, IExecutorTargetOwner<ChartsExecutorTarget>, IGraphicsSettingsReceiver
	{
        public override void SetXmlSettings(XmlElement element)
        {
            try {
                PanelSettings.SetBorderSettings(element);
                PanelSettings.SetGridSettings(element);

                base.SetXmlSettings(element);

                
                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    // Only children with child nodes count; their first child is taken as the
                    // settings element, and a non-element first child makes the cast throw, which
                    // the catch below handles.
                    if (element.ChildNodes[i].ChildNodes.Count != 0)
                    {
                        if (element.ChildNodes[i].Name == "allPricePanel")
                        {
                            if (allPricePanel != null)
                                allPricePanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
                            else
                                allPricePanelSettings = (XmlElement)element.ChildNodes[i].ChildNodes[0];
                        }
                        else if (element.ChildNodes[i].Name == "tsPanel")
                        {
                            if (tsPanel != null)
                                tsPanel.SetXmlSettings((XmlElement)element.ChildNodes[i].ChildNodes[0]);
                            else
                                tsPanelSettings = (XmlElement)element.ChildNodes[i].ChildNodes[0];
                        }
                    }
                }

            } catch (Exception e)
            {
                Utils.Output (e);
            }
        }

        public void ApplyTemplate(string templateName, XmlElement common, XmlElement style){
            currentTemplateName = templateName;
            SetXmlSettings(common);
            // Style is read after common, so a setting present in both is set from style last.
            SetXmlSettings(style);

            // Settings are applied once, after both elements have been read.
            PanelSettings.ApplySettings(false, false, false);
        }
	}
}
