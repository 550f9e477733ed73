using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace Screens
{
    partial class ConsoleForm
    {
        private int errorSendingDelay;
        private AdvancedNumeric errorSendingDelayNumeric;
        private Controls2.DoubleBufferedPanel notAllowedPanel;
        private AdvancedNumeric instrumentTimeoutNumeric;
        private AdvancedNumeric updateIntervalNumeric;
        private Controls2.AdvancedCheckBox delayNonFixedSymbolCheckBox;
        private Controls2.AdvancedCheckBox chartHistoryLogsCheckBox;
        private Controls2.AdvancedCheckBox allMessageLoggingCheckBox;
        private Controls2.AdvancedCheckBox showAllLocalizationCheckBox;
        private Controls2.AdvancedCheckBox saveKeysCheckBox;
        private AdvancedComboBox saveKeysComboBox;
        private Controls2.AdvancedCheckBox layoutManagerCheckBox;
        private AdvancedButton saveIniButton;
        private AdvancedNumeric maxBarsNumeric;
        private AdvancedNumeric pingTimeoutNumeric;
        private AdvancedNumeric pingPeriodNumeric;
        private Controls2.AdvancedCheckBox displayAllSymbolsCheckBox;
        private LinkLabel freeMemoryLabel;
        private AdvancedButton cancelButton;
        private AdvancedButton okButton;
        private AdvancedButton serverManagerButton;
        private AdvancedButton viewBinaryDbButton;
        private AdvancedButton fullLogsButton;
        private AdvancedButton sendErrorsButton;
        private AdvancedButton themeManagerButton;
        private AdvancedButton subscriptionsButton;
        private AdvancedLabel lastStatusLabel;
        private AdvancedButton notAllowedClearButton;
        private AdvancedLabel instrumentTimeoutLabel;
        private AdvancedLabel updateIntervalLabel;
        private AdvancedLabel errorSendingDelayLabel;
        private AdvancedLabel maxBarsLabel;
        private AdvancedLabel pingTimeoutLabel;
        private AdvancedLabel pingPeriodLabel;
    }
}
