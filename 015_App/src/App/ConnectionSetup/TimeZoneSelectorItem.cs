/*
 * Orders time zones for the selector's list, and defines TooltipPlacement, which stores a
 * tooltiper with an index and two rectangles that start at zero.
 */
using System;
using System.Collections.Generic;

using System.Drawing;


namespace App.ConnectionSetup {
    public class TimeZoneInfoComparer : System.Collections.Generic.IComparer<System.TimeZoneInfo>
    {
        public int Compare(TimeZoneInfo left, TimeZoneInfo right)
        {
            int comparison = left.BaseUtcOffset.CompareTo(right.BaseUtcOffset);
            // Offsets decide first, so UTC-05:00 comes before UTC+01:00; equal offsets fall back
            // to an ordinal compare of display names.
            return comparison != 0 ? comparison : string.CompareOrdinal(left.DisplayName, right.DisplayName);
        }
    }

    internal partial class TooltipPlacement
    {
        public int Index = 0;

        public System.Drawing.Rectangle Bounds = new System.Drawing.Rectangle(0, 0, 0, 0);

        public System.Drawing.Rectangle TextBounds = new System.Drawing.Rectangle(0, 0, 0, 0);

        public TooltipPlacement(Screens.Tooltiper tooltiper) {
            Tooltiper = tooltiper;
        }
    }
}
