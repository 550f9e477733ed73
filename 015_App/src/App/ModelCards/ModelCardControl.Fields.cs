namespace App.ModelCards
{
    using com.TalnoNor.Trading.controls.AdvancedStyle;

    partial class ModelCardControl
    {
        // The card's parts InitializeComponent makes: the header with the model's name and the open/remove
        // buttons, the description and the last update line.
        private AdvancedButton btnOpen;
        private AdvancedButton btnRemove;
        private AdvancedLabel lbModelName;
        private AdvancedLabel lbDescription;
        private AdvancedLabel lbUpdateTime;
        private AdvancedLabel lbLastUpdate;
        private Controls2.ThemedPanel modelDescriptionPanel;
        private System.Windows.Forms.Panel headerPanel;
        private System.Windows.Forms.Panel lastUpdatePanel;
        private System.ComponentModel.IContainer components;

        /// <summary>The model the card shows (Model).</summary>
        private ModelInfo model;

        /// <summary>The pointer is over the card (Hovered).</summary>
        private bool hovered;

        /// <summary>The text of the remove confirmation (set with the language).</summary>
        private string confirmationMessage;
    }
}
