using System.Collections.Generic;
using System.Drawing;

namespace Charting
{
    /// <summary>
    /// How the data box is shown (its displayVariants setting) and its members under the names the
    /// action processor and the ruler use.
    /// </summary>
    public partial class DataBoxWindow
    {
        /// <summary>In its own box on the chart (docked or floating), following the cursor, or not at all.</summary>
        public enum DisplayVariant
        {
            SeparateWindow = 0,
            AttachedToCursor = 1,
            Hidden = 2,
            /// <summary>A box of its own on the chart (rulers keep clear of it).</summary>
            Floating = SeparateWindow,
        }

        /// <summary>The action processor's three modes: a box of its own (Default), following the cursor (Floated), hidden.</summary>
        public enum InfoWindowDisplayMode
        {
            Default = 0,
            Floated = 1,
            Hidden = 2,
        }

        protected internal DisplayVariant displayVariants;

        public InfoWindowDisplayMode DisplayMode
        {
            get
            {
                switch (displayVariants)
                {
                    case DisplayVariant.AttachedToCursor: return InfoWindowDisplayMode.Floated;
                    case DisplayVariant.Hidden: return InfoWindowDisplayMode.Hidden;
                    default: return InfoWindowDisplayMode.Default;
                }
            }
            set
            {
                switch (value)
                {
                    case InfoWindowDisplayMode.Floated: displayVariants = DisplayVariant.AttachedToCursor; break;
                    case InfoWindowDisplayMode.Hidden: displayVariants = DisplayVariant.Hidden; break;
                    default: displayVariants = DisplayVariant.SeparateWindow; break;
                }
            }
        }

        /// <summary>
        /// Which rows the box shows: all the bar's values, the quote rows of a tick chart, the
        /// option Greeks, or the rows of the drawdown and balance charts.
        /// </summary>
        public enum ItemGroup
        {
            All,
            Cash,
            Options,
            Drawdown,
            Balance,
            None,
        }

        /// <summary>The box's rows by kind, and the group of rows shown now.</summary>
        protected Dictionary<InfoWindowItemType, InfoWindowItem> drawItems;
        protected internal ItemGroup lastDataType;
        protected internal ref Rectangle csb => ref bounds;

        protected partial class InfoWindowItem
        {
            /// <summary>The font of the row (the box sets it on a theme change).</summary>
            public Font Font { get; set; }
        }

        /// <summary>Puts the box back at its start place in the window (docked at the top left).</summary>
        public void ResetLocation(ChartWindow window)
        {
            if (window != null)
                DockTo(window);
        }
    }
}
