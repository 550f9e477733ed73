using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace OrderEntry
{
    partial class OrderMarketDataControl
    {
        private bool vwapDirty;
        private bool quoteDirty;
        private bool showVwap;
        private bool vwapPanelVisible;
        private bool highlighted;
        private PriceProcessor priceProcessor;
        private Calendar.IOrderProcessor orderProcessor;
        private Account account;
        private string notAvailableText;
        private Color defaultBackColor;
        private Color hoverBackColor;
        private Cursor hoverCursor;
        private Action showVwapChanged;
        private System.ComponentModel.IContainer components;
    }
}
