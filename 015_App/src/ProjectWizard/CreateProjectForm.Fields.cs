using Resources;
using Controls2;
using Core2;
using ProjectModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Builder;
using Runtime.Script;
using Runtime.Shared;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Bindings2;
using OrderEntry2;
using com.TalnoNor.Trading.controls.builder.screens;
using com.TalnoNor.Trading.util;

namespace ProjectWizard
{
    partial class CreateProjectForm
    {
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton butSaveTo;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox textSaveTo;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox textName;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox customColumnPictureBox;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton rbCustomColumn;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox cbPanelType;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton rbIndicator;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton rbTradingSystem;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox indicatorPictureBox;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox tradingSystemPictureBox;
        private AdvancedPanel propertiesPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton butCreate;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labFundName;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labSaveTo;
        private AdvancedPanel buttonsPanel;
        private int clientHeight;
        private int propertiesPanelHeight;
        private System.Drawing.Image infoIconDefault;
        private System.Drawing.Image infoIconHover;
        private System.Windows.Forms.HelpProvider helpProvider1;
    }
}
