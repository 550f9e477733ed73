using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using System.Xml;
using AccountSelection;
using Bindings2;
using Controls2;
using Core2;
using FormActivation;
using Resources;
using RssManagement;
using Serialization;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Task = System.Threading.Tasks.Task;

namespace App.Panels
{
    partial class GridPanel
    {
        private GridControl m_panel;
        private AdvancedButton m_refreshButton;
        private GridSizeMenuItem mi_Epanel;
        private ToolStripMenuItem mi_recreatePanel;
        private AdvancedLabel m_loadingLabel;
        /// <summary>The bar above the grid with the refresh and grid-size buttons.</summary>
        private new Panel toolBar;
        private AdvancedButton m_certainButton;
        /// <summary>The panels of the grid, row by row.</summary>
        private List<ApplicationPanelBase> panels = new List<ApplicationPanelBase>();
        private List<ActionInfo> m_actions = new List<ActionInfo>();
        /// <summary>The grid's size.</summary>
        private int m_row;
        private int m_column;
        /// <summary>The panel holds other panels and passes the links on to them.</summary>
        private bool m_isContainer;
        private bool m_hasLinking;
        /// <summary>Symbols restored from the layout before the panels exist, given to them by position.</summary>
        private List<LorbeVik.Cache.Instruments.InstrumentDescription> m_pendingSymbols;
        private Thread populateThread;
    }
}
