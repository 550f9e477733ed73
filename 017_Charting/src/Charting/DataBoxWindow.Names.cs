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

        public DisplayVariant Variant { get => displayVariants; set => displayVariants = value; }
        public DisplayVariant crx => displayVariants;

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

        /// <summary>Puts the box back at its start place in the window (docked at the top left).</summary>
        public void ResetLocation(ChartWindow window)
        {
            if (window != null)
                DockTo(window);
        }
    }
}
