using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.ConnectionSetup;
using TalnoNor.Workspaces;
using ControlLayout;
using App.Grid;
using App.Trading.Ui;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using GridCellEditors;
using Color = System.Drawing.Color;
using Control = System.Windows.Forms.Control;
using FormStartPosition = System.Windows.Forms.FormStartPosition;
using Point = System.Drawing.Point;
using Timer = System.Windows.Forms.Timer;

namespace App.Binding
{
    using QuickTable = QuickTableControls.QuickTable;
    partial class PropertiesForm
    {
        private ISettingsGroup settingsSource;
        private object owner;
        private QuickTable groupTable;
        private AdvancedControls.AdvancedPanel categoriesPanel;
        private AdvancedControls.AdvancedPanel buttonsPanel;
        /// <summary>The menu strip of the form's caption (drawn with the themed menu renderer).</summary>
        private MenuStrip menuStrip;
        /// <summary>The scrolling area the editors of the shown category are built in.</summary>
        private Forms2.ScrollablePanel contentPanel;
        /// <summary>The hotkeys page, while the hotkeys category has been shown.</summary>
        private AccountSelection.HotkeyManager hotkeysPanel;
        /// <summary>The RSS sources page, while the RSS category has been shown.</summary>
        private RssManagement.RssManagerPanel rssPanel;
        /// <summary>The category button whose settings are shown.</summary>
        private AdvancedButton selectedCategoryButton;
    }
}
