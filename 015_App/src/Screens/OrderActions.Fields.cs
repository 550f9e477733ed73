using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.orders;
using com.TalnoNor.Trading.util;
using Resources;
using __n6d2962fbb52b06bc1e11cf67;
using Connection;
using System.Threading.Tasks;
using __n703841a823fdae69c88b983d;
using __n91b1ae632f1d7cfa6b0f5729;
using Bindings2;
using OrderEntry2;
using Core2;
using Instruments2;
using Controls2;
using __n0908984526987eec96e00687;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Prices;
using CancelRequest = OrderEntry.CancelRequest;

namespace Screens
{
    partial class OrderActions
    {
        private CancelRequest tds;
        private OrderTypes.ProtectiveOrder tdt;
        private PlacedFrom tdu;
    }
}
