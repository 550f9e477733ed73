using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using QuantityEnums;
using Resources;
using TableItems;
using LorbeVik.Cache.Instruments;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace OrderEntry
{
    partial class ModifyOrderPanel2
    {
        private AdvancedLabel orderTypeValueLabel;
        private AdvancedComboBox bindToComboBox;
        private AdvancedButton setMarketPriceButton;
        private AdvancedPictureBox overnightPictureBox;
        private Panel marketPricePanel;
    }
}
