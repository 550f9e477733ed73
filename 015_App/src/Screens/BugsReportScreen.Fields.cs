using F = System.Collections.Generic;

namespace Screens
{
    partial class BugReportForm
    {
        private System.ComponentModel.IContainer components;
        private int screenshotNumber;
        private string itemId;
        private string title;
        private AccountSelection.ColumnParams[] columns;
        private QuickTableControls.QuickTable attachmentsTable;
        private Controls2.ColoredPanel topSeparator;
        private Controls2.ColoredPanel bottomSeparator;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton okButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox commentText;
        private System.Windows.Forms.Panel tablePanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton loadButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox typeComboBox;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel typeLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel commentLabel;
    }
}
