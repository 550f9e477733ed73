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

namespace AccountLookup
{
    partial class InstrumentsDefaultsLookup
    {
        private bool searchTextChanged;
        private bool isLoading;
        private List<GAIB> selectedInstruments;
        private HashSet<InstrumentTypeEnum> instrumentTypeFilter;
        private InstrumentsDefaultsStorage storage;
        private InstrumentQuickTree qtreeInstruments;
        private object filterLock;
        private VAsB.XAsB instrumentComparer;
        private CancellationTokenSource cancellationTokenSource;
        private ChartActionToolStrip contextMenu;
        private AdvancedTextBox tbSymbolSearch;
        private AdvancedButton btnAddInstrument;
        private Dictionary<string, GAIB> instrumentsByName;
        private AdvancedPictureBox loadingPicture;
        private System.ComponentModel.IContainer components;
        private UnifiedControl headerPanel;
    }
}
