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
        private Items.IListItem<T> hoveredItem;
        private Rectangle rightArrowBounds;
        private bool hoveringLeftArrow;
        private bool hoveringRightArrow;
        private Dictionary<Rectangle, Items.IListItem<T>> visibleItems;
        private List<Items.IListItem<T>> items;
        private Rectangle leftArrowBounds;
        private System.ComponentModel.IContainer components;
    }
}
