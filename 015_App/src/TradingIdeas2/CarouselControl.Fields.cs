using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using Core2;

namespace TradingIdeas2
{
    partial class CarouselControl<T>
    {
        private bool isRelayouting;
        private int scrollOffset;
        private bool hoveredItem;
        private Dictionary<Rectangle, cl.afk<T>> visibleItems;
        private List<cl.afk<T>> items;
        private Rectangle leftArrowBounds;
        private System.ComponentModel.IContainer components;
    }
}
