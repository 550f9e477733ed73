using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Execution;
using Instruments2;
using OrderEntry;
using OrderEntry2;
using Resources;
using LorbeVik.Cache.Orders;

namespace Screens
{
    partial class ModifyOrderScreen
    {
        private bool cancelRequested;
        private string additionalError;
        private Controls2.ColoredPanel additionalErrorPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel additionalErrorLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox additionalErrorsPictureBox;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton modifyBtn;
        private System.Windows.Forms.Panel buttonGroupBox;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton CloseBtn;
        private ModifyOrderPanel modifyPanel;
        private OrderTypes.PositionBase orderPosition;
        private CancelRequest cancelRequest;
        private Action closeAction;
    }
}
