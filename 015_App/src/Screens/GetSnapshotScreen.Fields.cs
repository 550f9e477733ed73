using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Message = com.TalnoNor.Trading.message.Message;

namespace Screens
{
    partial class GetSnapshotScreen
    {
        private Trading.Orders.IInstrument instrument;
        private int? availableRequests;
        private string notAvailableText;
        private string getSnapshotText;
        private DateTime snapshotTime;
        private Color upColor;
        private Color downColor;
        private Color neutralColor;
        private AdvancedLabel lblLastPrice;
        private AdvancedLabel lblBidPrice;
        private AdvancedLabel lblAskPrice;
        private AdvancedLabel lblLast;
        private AdvancedLabel lblBid;
        private AdvancedLabel lblAsk;
        private AdvancedLabel lblPrice;
        private AdvancedLabel lblSize;
        private AdvancedLabel lblChange;
        private AdvancedLabel lblChangePercent;
        private AdvancedLabel lblTodayHigh;
        private AdvancedLabel lblTodayVolume;
        private AdvancedLabel lblTodayLow;
        private AdvancedButton btnGetSnapshot;
        private AdvancedButton btnCancel;
        private AdvancedLabel lblLastSize;
        private AdvancedLabel lblBidSize;
        private AdvancedLabel lblAskSize;
        private AdvancedLabel lblTodayHighValue;
        private AdvancedLabel lblTodayLowValue;
        private AdvancedLabel lblTodayVolumeValue;
        private AdvancedLabel lblChangePercentValue;
        private AdvancedLabel lblChangeValue;
        private Controls2.ThemedPanel mainPanel;
    }
}
