namespace AccountLookup
{
    using System;
    using com.TalnoNor.Trading.controls.AdvancedStyle;

    partial class NumericButtonPanel
    {
        private System.ComponentModel.IContainer components;
        private AdvancedControls.NumericControl advancedAccNumeric;
        private AdvancedButton advancedButton;

        /// <summary>Gives the value the refresh button puts in the number box (run off the UI thread).</summary>
        public Func<decimal> ValueProvider { get; set; }
    }
}
