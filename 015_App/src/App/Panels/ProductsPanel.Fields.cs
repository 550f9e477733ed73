using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using BlotterTabs;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Entitlements;
using FormActivation;
using OrderEntry2;
using Resources;

namespace App.Panels
{
    partial class ProductsPanel
    {
        internal static bool showConfirmations;
        private BlotterTabControl tabHost;
        private ProductCatalogControl subscriptionsPanel;
        private Size InitialSize;
        private ProductRequestsPanel requestsPanel;
    }
}
