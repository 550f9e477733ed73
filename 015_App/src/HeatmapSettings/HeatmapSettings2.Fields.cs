using Rectangle = System.Drawing.Rectangle;
using System.Collections;
using System;
using System.Drawing;
using AppPaths;
using __ncf88a5bc985c1d716010ee63;
using System.Xml;

namespace HeatmapSettings
{
    partial class HeatmapSettings2
    {
        private HeatmapSettings3 acha;
        private HeatmapInfoWindowSettings achb;
    }
}
