using Instruments2;
using Core2;
using __naa27f2c88c766c94e1d58d31;
using System.Threading.Tasks;
using App.Trees;
using __nea952cebd9d84b68f296905b;
using Resources;
using LorbeVik.Cache.Instruments;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Controls2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Drawing;
using System.ComponentModel;
using System.Timers;
using __nd2716bc18dd2c4f79f2704ca;
using InstrumentsDefaultsStorage = InstrumentDefaults.InstrumentDefaultsRegistry;

namespace AccountLookup
{
    partial class InstrumentsDefaultsLookup
    {
        /// <summary>The defaults of the selected tree node (an instrument's or a type's), null for none.</summary>
        public delegate void SelectionChangedHandler(global::InstrumentDefaults.InstrumentTypeDefaults item);

        /// <summary>The instrument types the add dialog offers.</summary>
        private HashSet<InstrumentTypeEnum> allowedInstrumentTypes;
        /// <summary>Ticks every 100 ms; a tick refreshes the tree when the search text changed since the last one.</summary>
        private System.Timers.Timer filterTimer;
        private string searchText;
        /// <summary>The instrument the tree selects after a refresh (the last one selected or loaded).</summary>
        private Trading.Orders.IInstrument selectedInstrument;
        /// <summary>The tag of the type node selected last ("instrument_type" + the type name).</summary>
        private string selectedInstrumentType;
        private bool searchTextChanged;
        private bool isLoading;
        private List<Trading.Orders.IInstrument> selectedInstruments;
        private HashSet<InstrumentTypeEnum> instrumentTypeFilter;
        private InstrumentsDefaultsStorage storage;
        private InstrumentQuickTree qtreeInstruments;
        private object filterLock;
        private InstrumentComparer instrumentComparer;
        private CancellationTokenSource cancellationTokenSource;
        private ChartActionToolStrip contextMenu;
        private AdvancedTextBox tbSymbolSearch;
        private AdvancedButton btnAddInstrument;
        private Dictionary<string, Trading.Orders.IInstrument> instrumentsByName;
        private AdvancedPictureBox loadingPicture;
        private System.ComponentModel.IContainer components;
        private UnifiedControl headerPanel;
    }
}
