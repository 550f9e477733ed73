using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using AccountLookup;
using Bindings2;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using Screens;
using TableAlerts;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.Util.FullLogs;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using RawMessage = App.Content2.MessageRecord;

namespace App.Panels
{
    partial class FullLogsPanel
    {
        private bool populatingAccounts;
        private bool loggingEnabled;
        private AdvancedSymbolLookup symbolFilterBox;
        private QuickTable logGrid;
        private AdvancedCheckBox useSymbolFilterCheck;
        private AdvancedComboBox routeComboBox;
        private AdvancedCheckBox useRouteFilterCheck;
        private AccountLookup2 accountComboBox;
        private AdvancedCheckBox useUserFilterCheck;
        private AdvancedCheckBox useFilterAsExcludeCheck;
        private AdvancedCheckBox showUncompressedCheck;
        private AdvancedCheckBox useStatisticsCheck;
        private AdvancedButton viewStatisticsButton;
        private ConcurrentDictionary<string, bool> uncompressedMessageIds;
        private ConcurrentDictionary<FulLogMessagesType, MessageStatistics> statisticsByMessageId;
        private Panel toolbarPanel = new Panel();
        private ContextMenuStrip menuToolStrip = new ContextMenuStrip();
        private AdvancedButton logToggleButton = new AdvancedButton();
        private AdvancedButton addFilterButton = new AdvancedButton();
        private AdvancedButton clearLogsButton = new AdvancedButton();
        private AdvancedComboBox messageIdCombo = new AdvancedComboBox();
        private AdvancedLabel messageIdLabel = new AdvancedLabel();
        private AdvancedTextBox messageFilterTextBox = new AdvancedTextBox();
        private Utilities.EventQueue<RawMessage> messageQueue;
        private List<FulLogMessagesType> filterMessageIds = new List<FulLogMessagesType>();
        private Dictionary<int, string> messageNames;
        private AdvancedSymbolLookup selectedSymbol;
        private bool statisticsEnabled;
        private bool useFilterAsExclude;
        private bool showUncompressed;
    }
}
