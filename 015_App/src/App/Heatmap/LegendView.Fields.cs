using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using AppPaths;
using HeatMap;

namespace App.Heatmap
{
    partial class LegendView
    {
        private SolidBrush sectorBackgroundBrush;
        private SolidBrush sectorFontBrush;
        private SolidBrush symbolFontBrush;
        private SolidBrush backgroundBrush;
    }
}
