using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Label = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel;
using LorbeVik.Cache.Instruments;
using App.Panels;
using AccountLookup;
using TableItems;
using OrderEntry2;
using Bindings2;
using Screens;
using Controls2;
using Instruments2;
using Core2;
using Resources;
using AlertStorage;
using AccountsModel;
using ApplicationHost = Charting.UserSession;
using static com.TalnoNor.Trading.util.Utils;
using InfoLabel2 = InfoLabels.ValueLabel;

namespace App.Alerts
{
    partial class AlertScreen
    {
        private bool isOrderEntryBusy;
        private int buttonsWidthOffset;
        private bool isLoading;
        private bool quoteChanged;
        private static bool isOpen;
        // Whether an alert editor is open (the alerts list keeps itself open meanwhile).
        internal static bool IsOpen => isOpen;
        private InstrumentAlert alert;
        private bool isEdit;
        private string notAvailableText;
        private double lastAskPrice;
        private double lastBidPrice;
        private double lastLastPrice;
        private Color upColor;
        private Color downColor;
        private Color foreColor;
        private global::Trading.Orders.IInstrument instrumentSource;
        private AdvancedButton cancelButton;
        private AdvancedTextBox messageTextBox;
        private static AlertScreen currentScreen;
        private AdvancedSymbolLookup symbolLookup;
        private AccountLookup2 accountsLookup;
        private AdvancedControls.NumericControl valueNumeric;
        private MultiCheckBoxSelector notificationCombobox;
        private OvernightExecutionControl overnightExecutionControl;
        private AdvancedButton orderEntryButton;
        private AdvancedDateTimePicker expirationPicker;
        private Panel topPanel;
        private InfoLabel2 bidLabelControl;
        private InfoLabel2 askLabelControl;
        private InfoLabel2 lastLabelControl;
        private InfoLabel2 changeLabelControl;
        private InfoLabel2 volumeLabelControl;
        private AdvancedButton applyButton;
        private AdvancedComboBox alertTypeCombobox;
        private AdvancedComboBox conditionCombobox;
        private AdvancedComboBox afterExecuteCombobox;
        private InfoIconControl expirationInfoControl;
        private Label accountLabel;
        private Label symbolLabel;
        private Label actionLabel;
        private InfoCombobox actionCombobox;
        private Label notificationLabel;
        private Label orderParamsLabel;
        private Label alertTypeLabel;
        private Label conditionLabel;
        private Label valueLabel;
        private Label importanceLabel;
        private AdvancedComboBox importanceCombobox;
        private Label expirationLabel;
        private Label afterExecuteLabel;
        private Label messageLabel;
        /// <summary>The size of every input column (set once, by the static constructor).</summary>
        private static Size controlSize;
        /// <summary>The screen's designer components (disposed with the screen).</summary>
        private System.ComponentModel.IContainer components;
        private InfoIconControl orderEntryInfoControl;
        private Panel buttonsPanel;
        private Panel contentPanel;
    }
}
