using System;
using System.Drawing;
using HeatMap;

namespace App.Heatmap
{
    partial class HeatmapAreaInfo
    {
        private InfoState mode;
        private IconResource infoIcon;
    }
}
