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
        private static ConsoleForm instance;
        private static Regex PathRegex;
        /// <summary>
        /// Minutes between two sendings of the collected error reports: set in the console and
        /// from the settings (MainForm's errorSendingMaxDelay), read by the main window's periodic
        /// tick (CycleLength).
        /// </summary>
        private static int errorSendingDelay;
        private System.ComponentModel.IContainer components;

        public static int errorSendingMaxDelay
        {
            get { return errorSendingDelay; }
            set { errorSendingDelay = value; }
        }

        private AdvancedNumeric errorSendingDelayNumeric;
        private Controls2.DoubleBufferedPanel notAllowedPanel;
        private AdvancedNumeric instrumentTimeoutNumeric;
        private AdvancedNumeric updateIntervalNumeric;
        private AdvancedCheckBox delayNonFixedSymbolCheckBox;
        private AdvancedCheckBox chartHistoryLogsCheckBox;
        private AdvancedCheckBox allMessageLoggingCheckBox;
        private AdvancedCheckBox showAllLocalizationCheckBox;
        private AdvancedCheckBox saveKeysCheckBox;
        private AdvancedComboBox saveKeysComboBox;
        private AdvancedCheckBox layoutManagerCheckBox;
        private AdvancedButton saveIniButton;
        private AdvancedNumeric maxBarsNumeric;
        private AdvancedNumeric pingTimeoutNumeric;
        private AdvancedNumeric pingPeriodNumeric;
        private AdvancedCheckBox displayAllSymbolsCheckBox;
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
