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
        private NumericInput indexNumeric;
        private NumericInput expirationNumeric;
        private NumericInput interestRateNumeric;
        private NumericInput dividendsNumeric;
        private Label fairValueResultlabel;
        private Label overUnderResultlabel;
        private static FuturesFairValueScreen instance;
        private NumericInput futuresNumeric;
        private NumericInput dividendYieldNumeric;
        private BorderedPanel controlPanel;
        private AdvancedLabel fairValueLabel;
        private AdvancedLabel overUnderLabel;
        private BorderedPanel resultBorderPanel;
        private AdvancedButton calculateButton;
        private AdvancedLabel expirationLabel;
        private AdvancedLabel dividendYieldLabel;
        private AdvancedLabel dividendsLabel;
        private AdvancedLabel indexLabel;
        private AdvancedLabel interestRateLabel;
        private AdvancedLabel futuresLabel;
        private AdvancedButton resetButton;
        private BorderedPanel resultPanel;
    }
}
