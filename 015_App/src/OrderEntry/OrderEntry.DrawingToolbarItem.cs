/*
 * Describes one toolbar entry. It is either a plain tool carrying a ChartAction, or a group
 * identified by a DataCacheToolGroup that holds child entries and a current action.
 * RefreshFromProcessor derives image paths, images and the tooltip from the processor's state for
 * the current action, and Assign swaps that action and refreshes. Whether an item is a group
 * depends only on toolGroup not being Enabled.
 */
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using WidgetKit;

namespace OrderEntry
{
    public class DrawingToolbarItem : Localization.IRibbonEntry
    {
        internal ChartAction action;
        internal DataCacheToolGroup toolGroup;
        /// <summary>
        /// Created only by the group constructor, so it is null for plain items.
        /// </summary>
        internal List<DrawingToolbarItem> children;
        private Image normalImage;
        private Image hoverImage;
        private Image checkedImage;
        private string normalImagePath;
        private string hoverImagePath;
        private string checkedImagePath;
        private string toolTip;

        public bool IsToolGroup
        {
            get
            {
                return toolGroup != DataCacheToolGroup.Enabled;
            }
        }

        public Image NormalImage
        {
            get
            {
                return normalImage;
            }

            set
            {
                normalImage = value;
            }
        }

        public Image HoverImage
        {
            get
            {
                return hoverImage;
            }

            set
            {
                hoverImage = value;
            }
        }

        public Image CheckedImage
        {
            get
            {
                return checkedImage;
            }

            set
            {
                checkedImage = value;
            }
        }

        public string NormalImagePath
        {
            get
            {
                return normalImagePath;
            }

            set
            {
                normalImagePath = value;
            }
        }

        public string HoverImagePath
        {
            get
            {
                return hoverImagePath;
            }
            set
            {
                hoverImagePath = value;
            }
        }

        public string CheckedImagePath
        {
            get
            {
                return checkedImagePath;
            }

            set
            {
                checkedImagePath = value;
            }
        }

        public string ToolTip
        {
            get
            {
                return toolTip;
            }
            private set
            {
                toolTip = value;
            }
        }

        /// <summary>
        /// Group constructor. action stays null until Assign, so RefreshFromProcessor does nothing
        /// before then.
        /// </summary>
        public DrawingToolbarItem(DataCacheToolGroup group)
        {
            toolGroup = group;
            children = new List<DrawingToolbarItem>();
        }

        /// <summary>
        /// Plain-item constructor. The Enabled group value marks the item as not a group.
        /// </summary>
        public DrawingToolbarItem(ChartAction action)
        {
            toolGroup = DataCacheToolGroup.Enabled;
            this.action = action;
        }

        /// <summary>
        /// With a null processor only the action is stored, and images and the tooltip keep their
        /// earlier values.
        /// </summary>
        public void Assign(ChartAction action, IChartActionProcessor processor)
        {
            this.action = action;
            if (processor != null)
                RefreshFromProcessor(processor);
        }

        /// <summary>
        /// When the state's Arg is a string, the normal and hover paths are built from that name
        /// and the checked path adds _checked. For example, Arg line gives
        /// h_chart.new_toolbar.toolbar.line.png and h_chart.new_toolbar.toolbar.line_checked.png.
        /// Otherwise the paths come from the state's icon fields, and hoverImagePath keeps its
        /// previous value. Each image loads only when its path is not null, so a null path keeps
        /// the earlier image.
        /// </summary>
        public void RefreshFromProcessor(IChartActionProcessor processor)
        {
            if (action == null)
                return;
            var actionState = processor.GetAdvancedChartActionState(action);

            if (actionState.Arg is string toolName)
            {
                hoverImagePath = normalImagePath = "h_chart.new_toolbar.toolbar." + toolName + ".png";
                checkedImagePath = "h_chart.new_toolbar.toolbar." + toolName + "_checked.png";
            }
            else
            {
                normalImagePath = actionState.BitmapIconPath;
                checkedImagePath = actionState.BitmapEnableIconPath;
            }
            toolTip = actionState.Title;

            if (normalImagePath != null)
                normalImage = ThemeManager.Current2().ThemePalette.GetBitmap(normalImagePath, false);

            if (hoverImagePath != null)
                hoverImage = ThemeManager.Current2().ThemePalette.GetBitmap(hoverImagePath, false);

            // If the checked bitmap cannot be found, the hover image is used instead.
            if (checkedImagePath != null)
                checkedImage = ThemeManager.Current2().ThemePalette.GetBitmap(checkedImagePath, false) ?? hoverImage;
        }
    }
}
