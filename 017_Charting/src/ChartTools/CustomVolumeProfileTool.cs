/*
 * Wraps chart items and secondary tools as a two-point volume profile drawing. Properties and
 * LoadSchemeDefaultProperties merge the first chart item's properties into the tool's own list.
 * callBack forwards edits to every chart item, or keeps them in pendingProperties while no item
 * exists. ThemeChanged passes theme changes on to each secondary tool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Localization;

namespace ChartTools
{
    /// <summary>
    /// Custom Volume Profile
    /// </summary>
    public partial class CustomVolumeProfileTool : ChartDrawingTool
    {
        public override int MaxPointsCount => 2;

        public override int MinPointsCount => 2;

        public CustomVolumeProfileTool()
        {
            ToolType = DataCacheToolToolType.CustomVolumeProfile;
            AllocatePoints(2);
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();
            // New lists are created on every InitBlock, so reinitialising drops any existing chart
            // items and secondary tools.
            chartItems = new List<IChartItem>();
            secondaryTools = new List<ISecondaryTool>();
            drawLabels = true;
            drawPriceLabels = false;
            snapToCandles = false;
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                // Only the first item's properties are added, so with several items the list
                // describes the first one.
                if (chartItems.Count > 0)
                {
                    properties.AddRange(chartItems[0].Properties);
                }
                if (anchorPoints != null)
                {
                    for (int i = 0; i < anchorPoints.Length; i++)
                    {
                        DynProperty dynProperty = DynProperty.FindProperty(properties, "Y" + i);
                        if (dynProperty != null)
                        {
                            dynProperty.EnableEditVariant = true;
                        }
                    }
                }
                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // When items exist, each one gets the same list and any stored pending list is
            // cleared. Otherwise the list is kept so it can be applied once items are present. In
            // both cases the tool's own settings are updated afterwards.
            if (chartItems.Count > 0)
            {
                foreach (IChartItem item in chartItems)
                {
                    item.callBack(properties);
                }
                pendingProperties = null;
            }
            else
            {
                pendingProperties = properties;
            }
            base.callBack(properties);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // This guards against a missing list, and an empty list simply does nothing.
            if (secondaryTools == null)
            {
                return;
            }
            {
                foreach (ISecondaryTool item in secondaryTools)
                {
                    item.ThemeChanged();
                }
                return;
            }
        }

        public override ArrayList LoadSchemeDefaultProperties()
        {
            try
            {
                // The clone is reset with InitBlock so that its properties hold default values
                // rather than the current ones.
                ChartDrawingTool tool = (ChartDrawingTool)Clone();
                tool.InitBlock();
                ArrayList properties = tool.Properties;
                if (chartItems.Count > 0)
                {
                    // The chart item properties come from this tool rather than from the reset
                    // clone, whose InitBlock gave it an empty item list.
                    properties.AddRange(chartItems[0].Properties);
                }
                if (schemeProperties != null)
                {
                    // When a scheme exists, its saved values are copied over the defaults.
                    DynProperty.CopyDynPropertiesValues(properties, schemeProperties);
                }
                return properties;
            }
            catch (Exception ex)
            {
                Utils.LogError(ex);
                // Failures are logged and return null, so callers must handle a null list.
                return null;
            }
        }
    }
}
