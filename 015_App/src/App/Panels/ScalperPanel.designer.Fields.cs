using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using AccountLookup;
using AccountSelection;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using Positions;
using Resources;
using Scalper;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
    partial class ScalperPanel
    {
        private bool canChangeAccount;
        private bool isInitialized;
        private bool linkAccountEnabled;
        private bool isPopulating;
        private bool linkSymbolEnabled;
        private bool linkingEnabled;
        private List<ActionInfo> hotKeysActions;
        internal ScalperControl scalperControl;
        private AdvancedButton dynamicCompression;
        private AdvancedButton autoCenter;
        private AdvancedButton autoTrading;
        private AdvancedButton mouseTrading;
        private AdvancedButton menuButton;
        private AdvancedSymbolLookup symbolLookup;
        private AccountLookup2 usersLookup;
        private ToolStripMenuItem miShowCumulative;
        private ToolStripMenuItem miCollapseSpread;
        private ToolStripMenuItem miShowClusters;
        private ToolStripMenuItem miShowImpuleIndicators;
        private ToolStripMenuItem miShowImpuleIndicators2;
        private ToolStripMenuItem miShowImpuleIndicators3;
        private ToolStripMenuItem miShowSizeChanges;
        private ToolStripMenuItem miSettings;
        private ButtonPanel buttonPanel;
        private global::Charting.UserSession accountData;
        private FormActivation.PanelState panelTabsState;

        // The toolbar buttons' images (normal, hover, pressed, disabled), loaded with the theme by the static LoadIcons3, shared by all scalper panels.
        private static Bitmap adcnShow;
        private static Bitmap adcnShowHover;
        private static Bitmap adcnShowDisabled;
        private static Bitmap adcnHide;
        private static Bitmap atcShow;
        private static Bitmap atcShowHover;
        private static Bitmap atcShowDisabled;
        private static Bitmap atcHide;
        private static Bitmap aktDefault;
        private static Bitmap aktHover;
        private static Bitmap aktEnabled;
        private static Bitmap aktDisabled;
        private static Bitmap adsettingsDefault;
        private static Bitmap adsettingsHover;
        private static Bitmap adsettingsEnabled;
        private static Bitmap adMoreDefault;
        private static Bitmap adMoreHover;
        private static Bitmap adMoreEnabled;
    }
}
