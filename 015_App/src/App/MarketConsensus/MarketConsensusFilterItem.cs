using com.TalnoNor.Trading;
using System;
using System.Drawing;

namespace App.MarketConsensus
{
    /// <summary>
    /// Represents a filter item for the MarketConsensus panel, encapsulating display and comparison behavior
    /// </summary>
    public sealed class MarketConsensusFilterItem : FilterItemBase<AlgorithmType>, IComparable<FilterItemBase<AlgorithmType>>, IEquatable<FilterItemBase<AlgorithmType>>, IFilterItem<AlgorithmType>
    {
        /// <summary>
        /// Static brushes shared by every filter item. They are null until LoadColors has run, so
        /// LoadColors must be called before any item is painted.
        /// </summary>
        private static Brush defaultBrush;
        private static Brush selectedBrush;

        public int Count { get; set; }

        public int SelectedLineThickness { get { return 2; } }

        public string Text { get { return Type.GetName(); } }

        /// <summary>
        /// Gets or sets the underlying algorithm type associated with this filter option
        /// </summary>
        public AlgorithmType Type { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this filter is currently selected
        /// </summary>
        public bool Selected { get; set; }

        public MarketConsensusFilterItem(AlgorithmType algorithm)
        {
            // A new item starts with a count of 1.
            Count = 1;

            Type = algorithm;
        }

        /// <summary>
        /// Call this again after a theme change. Every item sees the new brushes because the fields
        /// are static.
        /// </summary>
        public static void LoadColors()
        {
            var colors = AppContext2.GetInstance().Theme.Colors;

            defaultBrush = Resources.BrushCache.GetBrush(colors.MarketConsensusPanel_FilterPanelForegroundDefaultColor);
            selectedBrush = Resources.BrushCache.GetBrush(colors.MarketConsensusPanel_FilterPanelForegroundSelectedColor);
        }

        public int CompareTo(FilterItemBase<AlgorithmType> other)
        {
            var item = other as MarketConsensusFilterItem;
            if(item != null)
            {
                // Sorts alphabetically by display name, using culture-sensitive string comparison.
                return Text.CompareTo(item.Text);
            }

            // Items of any other type count as equal in sort order.
            return 0;
        }

        public bool Equals(FilterItemBase<AlgorithmType> other)
        {
            var item = other as MarketConsensusFilterItem;
            if(item != null)
            {
                // Two items are equal when their algorithm Ids match, even if their names differ.
                return Type.Id.Equals(item.Type.Id);
            }

            return false;
        }

        /// <summary>
        /// Returns the brush used to paint the item canvas, depending on selection and hover state
        /// </summary>
        public System.Drawing.Brush GetBrush(bool isSelected, bool isHovered)
        {
            // When selected or hovered return a selected brush
            if (isSelected || isHovered)
            {
                return selectedBrush;
            }

            // Otherwise, we default to an unselected brush
            return defaultBrush;
        }

        /// <summary>
        /// Returns the image to be displayed on the item, depending on the hover state. Return Null to display no image
        /// </summary>
        public System.Drawing.Image GetImage(bool isHovered)
        {
            return null;
        }
    }
}
