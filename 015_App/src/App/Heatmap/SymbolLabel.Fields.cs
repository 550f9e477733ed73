using System;
using System.Drawing;
using com.TalnoNor.Trading.util;
using Theming;
using BrokerModels;
using HeatmapFonts;

namespace App.Heatmap
{
    partial class SymbolLabel
    {
        private SymbolFontRequest fontRequest;
    }
}
