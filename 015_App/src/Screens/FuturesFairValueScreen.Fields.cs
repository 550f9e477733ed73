using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Core2;
using Controls2;
using Resources;

namespace Screens
{
    partial class FuturesFairValueScreen
    {
        private decimal calculatedDividend;
        private AdvancedNumeric activeDividendInput;
        private System.ComponentModel.IContainer components;
        private bool suppressUpdates;
        private AdvancedControls.NumericControl indexNumeric;
        private AdvancedControls.NumericControl expirationNumeric;
        private AdvancedControls.NumericControl interestRateNumeric;
        private AdvancedControls.NumericControl dividendsNumeric;
        private Label fairValueResultlabel;
        private Label overUnderResultlabel;
        private static FuturesFairValueScreen instance;
        private AdvancedControls.NumericControl futuresNumeric;
        private AdvancedControls.NumericControl dividendYieldNumeric;
        private AdvancedControls.AdvancedPanel controlPanel;
        private AdvancedLabel fairValueLabel;
        private AdvancedLabel overUnderLabel;
        private AdvancedControls.AdvancedPanel resultBorderPanel;
        private AdvancedButton calculateButton;
        private AdvancedLabel expirationLabel;
        private AdvancedLabel dividendYieldLabel;
        private AdvancedLabel dividendsLabel;
        private AdvancedLabel indexLabel;
        private AdvancedLabel interestRateLabel;
        private AdvancedLabel futuresLabel;
        private AdvancedButton resetButton;
        private AdvancedControls.AdvancedPanel resultPanel;
    }
}
