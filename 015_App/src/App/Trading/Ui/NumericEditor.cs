using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Trading.Ui
{
    /// <summary>
    /// An amount box with preset buttons: the numeric itself (Numeric, also num_volume, a direct child, so the property
    /// form finds its binding on this editor) and, to its right, one button per preset amount that puts the amount in
    /// the box. The amount boxes are set up by their instrument's limits (UiHelper.ApplyNumericSettings), which then run
    /// the box's change handler with the start amount.
    /// </summary>
    public class NumericEditor : UserControl
    {
        private const int PresetWidth = 40;
        private readonly AdvancedNumeric numeric;
        private readonly FlowLayoutPanel presetPanel;

        public NumericEditor()
        {
            numeric = new AdvancedNumeric();
            numeric.Dock = DockStyle.Fill;
            presetPanel = new FlowLayoutPanel();
            presetPanel.Dock = DockStyle.Right;
            presetPanel.WrapContents = false;
            presetPanel.Margin = Padding.Empty;
            presetPanel.Padding = Padding.Empty;
            presetPanel.Width = 0;
            Controls.Add(numeric);
            Controls.Add(presetPanel);
            Height = numeric.Height;
        }

        /// <summary>The amount box.</summary>
        public AdvancedNumeric Numeric
        {
            get { return numeric; }
        }

        /// <summary>The amount the box starts with once it is set up (null: it keeps its value).</summary>
        public decimal? init_value;

        /// <summary>The amounts are in lots (their lot size changed with the instrument).</summary>
        public bool lotsSizeChanged;

        /// <summary>How many preset buttons the editor makes room for.</summary>
        public int PresetCount
        {
            get { return presetCount; }
            set
            {
                presetCount = Math.Max(0, value);
                presetPanel.Width = presetCount * PresetWidth;
            }
        }
        private int presetCount;

        /// <summary>Adds a button that puts the amount in the box.</summary>
        public void AddPreset(decimal amount)
        {
            var button = new Button();
            button.Text = amount.ToString("G29");
            button.Tag = amount;
            button.Width = PresetWidth;
            button.Height = Height;
            button.Margin = Padding.Empty;
            button.FlatStyle = FlatStyle.Flat;
            button.Click += (sender, e) => AdvancedNumeric.SetNumericValue(numeric, (double)(decimal)((Control)sender).Tag);
            presetPanel.Controls.Add(button);
            if (presetPanel.Controls.Count > presetCount)
                PresetCount = presetPanel.Controls.Count;
        }

        /// <summary>
        /// The box's bounds were set anew (for the instrument): it takes the start amount, when there is one, within
        /// them; otherwise it keeps its value.
        /// </summary>
        public void num_volume_ValueChanged(global::Trading.Orders.IInstrument instrument, decimal? initValue, bool amountsInLots)
        {
            lotsSizeChanged = amountsInLots;
            if (initValue.HasValue)
            {
                decimal value = Math.Min(numeric.Maximum, Math.Max(numeric.Minimum, initValue.Value));
                AdvancedNumeric.SetNumericValue(numeric, (double)value);
            }
        }
    }
}
