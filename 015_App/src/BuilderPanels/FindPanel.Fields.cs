using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Panels;
using AccountSelection;
using Builder;
using Controls2;
using Core2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    partial class FindPanel
    {
        private bool replacing;
        private bool suppressRefresh;
        private bool suppressTextChange;
        private bool findInProgress;
        private bool initialized;
        private bool suppressTabChange;
        private bool allowReplaceMode;
        private bool allowFindAll;
        private bool findWrap;
        private AdvancedTabStrip tabStrip;
        private AdvancedComboBox findComboBox;
        private AdvancedComboBox replaceComboBox;
        private AdvancedButton findNextButton;
        private AdvancedCheckBox matchCaseCheckBox;
        private AdvancedCheckBox wholeWordCheckBox;
        private AdvancedCheckBox searchUpCheckBox;
        private ColoredPanel buttonPanel;
        private AdvancedLabel findLabel;
        private ColoredPanel topSeparatorPanel;
        private ColoredPanel replaceSeparatorPanel;
        private ColoredPanel bottomSeparatorPanel;
        private ColoredPanel mainBorderedPanel;
        private AdvancedLabel lookInLabel;
        private Panel findWhatPanel;
        private AdvancedLabel replaceLabel;
        private Panel replacePanel;
        private Panel lookInPanel;
        private AdvancedComboBox lookInComboBox;
        private Panel optionsGroupBox;
        private AdvancedButton replaceButton;
        private AdvancedButton replaceAllButton;
        private AdvancedButton findAllButton;
        private Padding panelPadding;
        private static List<string> FindHistory;
        private static List<string> ReplaceHistory;
        private static FindPanel current;
        private static bool lastMatchCase;
        private static bool lastWholeWord;
        private static bool lastSearchUp;
        private System.Drawing.Icon findPanelIcon;
        private System.Drawing.Image findPanelIconSmall;
        private System.Drawing.Image findPanelIconInverse;
    }
}
