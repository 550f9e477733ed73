/*
 * Hosts the order-entry spread editor: a combo chooses the spread type, and a numeric box with a
 * measure drop-down button (ticks, basis points or price) holds the value. Picking a type or a
 * measure updates the box limits, icon, tooltip and the control's height, and every layout pass
 * raises ControlsNeedUpdate so the host can re-layout. GetSpreadDefinition turns the current state
 * into a SpreadDefinition, while Properties and SetProperties save and restore the same state as
 * DynProperty entries. WideSpreadControl keeps all behaviour and only widens the label column.
 */
namespace OrderEntry
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.util;
    using Calendar;
    using AppSettings;
    using Localization;

    /// <summary>
    /// Every method that reads spreadTypeCombo.SelectedItem casts it directly, so the combo must
    /// always hold a selected Utils.ComboItem; FillSpreadTypes ensures this once it has filled the
    /// list.
    /// </summary>
    public class SpreadControl : UserControl, ILocalizable, IThemeAware
    {
        private Instrument2 instrument;
        protected AdvancedLabel spreadLabel;
        protected AdvancedLabel spreadValueLabel;
        protected AdvancedComboBox spreadTypeCombo;
        protected SpreadNumericBox spreadValueBox;
        /// <summary>
        /// Current unit of the spread value; it is changed only by the measure menu and
        /// SetProperties, and it drives the limits, icon and tooltip.
        /// </summary>
        private SpreadDefinition.SpreadMeasure spreadMeasure;

        public Instrument2 Instrument
        {
            get { return instrument; }
            set { instrument = value; } 
        }

        public event Action ControlsNeedUpdate;

        public SpreadControl()
        {
            // Maps each localized measure caption to its measure value for the drop-down menu of
            // the measure button.
            System.Collections.Generic.Dictionary<string, object> initial_selection = new System.Collections.Generic.Dictionary<string, object>();
            initial_selection.Add(Localizer.getTranslation("controls.SpreadControl.SpreadMeasure.Ticks"), SpreadDefinition.SpreadMeasure.Ticks);
            initial_selection.Add(Localizer.getTranslation("controls.SpreadControl.SpreadMeasure.BasisPoints"), SpreadDefinition.SpreadMeasure.BasisPoints);
            initial_selection.Add(Localizer.getTranslation("controls.SpreadControl.SpreadMeasure.Price"), SpreadDefinition.SpreadMeasure.Price);

            spreadLabel = new AdvancedLabel();
            spreadLabel.ShowToolTip = false;
            spreadValueLabel = new AdvancedLabel();
            spreadValueLabel.ShowToolTip = false;
            spreadTypeCombo = new AdvancedComboBox();
            // Attached before Localize fills the combo, so any selection change made there already
            // updates visibility and layout.
            spreadTypeCombo.SelectedIndexChanged += new EventHandler(BtnGroup_SelectedIndexChanged);
            spreadValueBox = new SpreadNumericBox();
            spreadValueBox.GetMeasureButton().DontDrawAutoExpandArrow = true;
            spreadValueBox.SetMeasureButtonVisible(true);
            spreadValueBox.SetMeasureItems(initial_selection, "");
            spreadValueBox.AddMeasureItemClickHandler(new EventHandler(AscSorting_Click));

            Controls.Add(spreadLabel);
            Controls.Add(spreadValueLabel);
            Controls.Add(spreadTypeCombo);
            Controls.Add(spreadValueBox);

            // Localize has to run before UpdateControls, because FillSpreadTypes is what puts the
            // items in the combo and selects one, and UpdateControls casts the selected item.
            Localize();
            UpdateControls();
            ApplyMeasureLimits();
            ThemeChanged();
        }

        /// <summary>
        /// Builds the definition from the selected combo type, the current measure and the box
        /// value. When fractional ticks apply, meaning an instrument is set, offset mode is New,
        /// the instrument allows fractional forex ticks and the measure is Ticks, the value is
        /// scaled by ten. For example, 2.5 in the box is returned as 25.
        /// </summary>
        public SpreadDefinition GetSpreadDefinition()
        {
            int decimals_corection;
            if ((Instrument != null) && (Utils.OffsetMode == OffsetModeView.New) && (instrument.AllowUseFractinalTicksForForex && (spreadMeasure == SpreadDefinition.SpreadMeasure.Ticks)))
            {
                decimals_corection = 1;
            }
            else
            {
                decimals_corection = 0;
            }

            double valueForSpreadControl = (double)(double)spreadValueBox.GetValue();
            if (decimals_corection != 0)
            {
                valueForSpreadControl = valueForSpreadControl * 10.0;
            }

            // Throws if the combo has no selected item, so this call is only valid after
            // FillSpreadTypes has run.
            return new SpreadDefinition((SpreadDefinition.SpreadType)((Utils.ComboItem)spreadTypeCombo.SelectedItem).value, spreadMeasure, valueForSpreadControl);
        }

        public void ThemeChanged()
        {
            UpdateMeasureIcon();

            // The numeric inside the box gets its own theme refresh; the measure icon is taken
            // from the current theme palette.
            spreadValueBox.GetNumeric().ThemeChanged();
        }

        public void Localize()
        {
            spreadLabel.Text = Localizer.getTranslation("controls.SpreadControl.Spread");
            spreadValueLabel.Text = Localizer.getTranslation("controls.SpreadControl.SpreadValue");

            UpdateToolTips();

            // Re-translates only the drop-down items tagged with a SpreadMeasure, building the key
            // from the enum name in the same way the tooltip does.
            if ((spreadValueBox.GetMeasureButton().DropDownItems != null) && (spreadValueBox.GetMeasureButton().DropDownItems.Count > 0))
            {
                foreach (ToolStripItem item in spreadValueBox.GetMeasureButton().DropDownItems)
                {
                    if (item.Tag is SpreadDefinition.SpreadMeasure)
                    {
                        item.Text = Localizer.getTranslation(@"controls.SpreadControl.SpreadMeasure." + ((SpreadDefinition.SpreadMeasure)item.Tag).ToString());
                    }
                }
            }

            // Refills the combo last, so the type captions follow the language change while the
            // current selection is kept.
            FillSpreadTypes();
        }

        protected override void Dispose(bool disposing)
        {
            spreadValueBox.RemoveMeasureItemClickHandler(new EventHandler(AscSorting_Click));
            base.Dispose(disposing);
        }

        /// <summary>
        /// Restores state in a fixed order: the type index, then the measure (with its limits),
        /// then the value, so the value is checked against the limits of the restored measure. Any
        /// failure, such as an index out of range, a value outside the box's minimum and maximum,
        /// or a stored value that is not a boxed double, is logged and ends the restore at that
        /// point.
        /// </summary>
        public void SetProperties(ArrayList properties)
        {
            try
            {
                DynProperty p = DynProperty.FindProperty(properties, "Spread");
                if (p != null)
                {
                    if (p.Value is int)
                    {
                        if (spreadTypeCombo != null)
                        {
                            int v = (int)p.Value;
                            int index = v;
                            // The stored int is used as a raw index, so it matches only while
                            // FillSpreadTypes keeps adding the items in the same order.
                            spreadTypeCombo.SelectedIndex = index;
                        }
                    }
                }

                // This key holds the measure, not the spread type, and it mirrors what the
                // Properties getter writes.
                p = DynProperty.FindProperty(properties, "property.SpreadType");
                if (p != null)
                {
                    if (p.Value is int)
                    {
                        if (spreadValueBox != null)
                        {
                            int v = (int)p.Value;
                            spreadMeasure = (SpreadDefinition.SpreadMeasure)v;
                            ApplyMeasureLimits();
                        }
                    }
                }

                p = DynProperty.FindProperty(properties, "SpreadValue");
                if (p != null)
                {
                    if (spreadValueBox != null)
                    {
                        // The raw box value is restored without the ticks-by-ten scaling that
                        // GetSpreadDefinition applies, because Properties saves the raw value too.
                        decimal dec_val = (decimal)(double)p.Value;
                        ((NumericUpDown)spreadValueBox.GetNumeric()).Value = dec_val;
                    }
                }
            }
            catch (System.Exception e1)
            {
                Utils.ExceptionLog(e1, "SpreadControl::Properties");
            }
        }

        /// <summary>
        /// Serialises the type index, the raw box value and the measure as hidden properties. If an
        /// exception occurs, it is logged and the entries gathered so far are still returned.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList properties = new ArrayList();
                try
                {
                    if ((spreadTypeCombo != null) && (spreadTypeCombo.SelectedItem != null))
                    {
                        properties.Add(new DynProperty("Spread", spreadTypeCombo.SelectedIndex, 0, "property.hidden"));
                    }

                    if (spreadValueBox != null)
                    {
                        properties.Add(new DynProperty("SpreadValue", (double)(double)spreadValueBox.GetValue(), 1, "property.hidden"));
                    }

                    properties.Add(new DynProperty("property.SpreadType", (int)spreadMeasure, 0, "property.hidden"));

                    return properties;
                }
                catch (System.Exception e1)
                {
                    Utils.ExceptionLog(e1, "SpreadControl::Properties");
                    return properties;
                }
            }
        }

        /// <summary>
        /// Only the Value type shows the second row with the value label and box; the other types
        /// hide it, and UpdateControls then shrinks the control to one row.
        /// </summary>
        private void BtnGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((SpreadDefinition.SpreadType)((Utils.ComboItem)spreadTypeCombo.SelectedItem).value == SpreadDefinition.SpreadType.Value)
            {
                spreadValueBox.Visible = true;
                spreadValueLabel.Visible = true;
            }
            else
            {
                spreadValueBox.Visible = false;
                spreadValueLabel.Visible = false;
            }
            UpdateControls();

        }

        /// <summary>
        /// Handles clicks on the measure menu items; an item without a SpreadMeasure tag falls back
        /// to Ticks.
        /// </summary>
        private void AscSorting_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem tsi = sender as ToolStripMenuItem;

                spreadMeasure = tsi.Tag is SpreadDefinition.SpreadMeasure ? (SpreadDefinition.SpreadMeasure)tsi.Tag : SpreadDefinition.SpreadMeasure.Ticks;

                ApplyMeasureLimits();
            }
        }

        private void UpdateToolTips()
        {
            // The type combo gets the value tooltip key, while the numeric and the measure button
            // get the tooltip of the current measure.
            ToolTipHelper.ToolTipService().SetToolTip(spreadTypeCombo, Localizer.getTranslation(@"controls.SpreadControl.SpreadValue.ToolTip"), false, false);

            UpdateMeasureToolTip();
        }

        private void UpdateMeasureToolTip()
        {
            ToolTipHelper.ToolTipService().SetToolTip(spreadValueBox.GetNumeric(), Localizer.getTranslation(@"controls.SpreadControl.SpreadMeasure." + spreadMeasure.ToString()), false, false);

            spreadValueBox.GetMeasureButton().Tooltip = Localizer.getTranslation(@"controls.SpreadControl.SpreadMeasure." + spreadMeasure.ToString());
        }

        /// <summary>
        /// Sets the step, maximum, decimals, minimum and default value for the current measure.
        /// Basis points and price share one set of limits: one unit in the last of PIP_VALUE
        /// decimal places. Ticks step by 1 with no decimals, or by 0.1 with one decimal under the
        /// same fractional-tick condition that GetSpreadDefinition checks. The value is then
        /// written back through AdvancedNumeric.SetNumericValue, and the icon and tooltip are
        /// refreshed.
        /// </summary>
        public void ApplyMeasureLimits()
        {
            switch (spreadMeasure)
            {
                case (SpreadDefinition.SpreadMeasure.BasisPoints):
                    spreadValueBox.SetIncrement((decimal)Math.Pow(10, -NumberFormat.PIP_VALUE));
                    spreadValueBox.SetMaximum(9999999999);
                    spreadValueBox.SetDecimalPlaces(NumberFormat.PIP_VALUE);

                    spreadValueBox.SetMinimum((decimal)Math.Pow(10, -NumberFormat.PIP_VALUE));
                    spreadValueBox.SetDefaultValue((decimal)Math.Pow(10, -NumberFormat.PIP_VALUE));
                    break;
                case (SpreadDefinition.SpreadMeasure.Price):
                    spreadValueBox.SetIncrement((decimal)Math.Pow(10, -NumberFormat.PIP_VALUE));
                    spreadValueBox.SetMaximum(9999999999);
                    spreadValueBox.SetDecimalPlaces(NumberFormat.PIP_VALUE);

                    spreadValueBox.SetMinimum((decimal)Math.Pow(10, -NumberFormat.PIP_VALUE));
                    spreadValueBox.SetDefaultValue((decimal)Math.Pow(10, -NumberFormat.PIP_VALUE));
                    break;
                case (SpreadDefinition.SpreadMeasure.Ticks):
                // Any unknown measure is treated like Ticks.
                default:
                    bool fractinal_ticks = (this.Instrument != null) && (Utils.OffsetMode == OffsetModeView.New) && (instrument.AllowUseFractinalTicksForForex);
                    spreadValueBox.SetIncrement(fractinal_ticks ? (decimal)0.1 : 1);
                    spreadValueBox.SetMaximum(9999999999);
                    spreadValueBox.SetDecimalPlaces(fractinal_ticks ? 1 : 0);

                    spreadValueBox.SetMinimum(fractinal_ticks ? (decimal)0.1 : 1);
                    spreadValueBox.SetDefaultValue(fractinal_ticks ? (decimal)0.1 : 1);
                    break;
            }

            // Writes the current value back to the numeric after its limits have changed.
            AdvancedNumeric.SetNumericValue((NumericUpDown)spreadValueBox.GetNumeric(), spreadValueBox.GetDoubleValue());
            UpdateMeasureIcon();

            UpdateMeasureToolTip();
        }

        /// <summary>
        /// Remembers the selected type (NoSpread if none), clears the combo and adds NoSpread,
        /// UserSpread and Value with the current translations. It then reselects the remembered
        /// type, or falls back to the first item if that fails.
        /// </summary>
        private void FillSpreadTypes()
        {
            SpreadDefinition.SpreadType item;
            if ((spreadTypeCombo != null) && (spreadTypeCombo.SelectedItem != null))
            {
                item = (SpreadDefinition.SpreadType)((Utils.ComboItem)spreadTypeCombo.SelectedItem).value;
            }
            else
            {
                item = SpreadDefinition.SpreadType.NoSpread;
            }

            if (spreadTypeCombo != null)
            {
                spreadTypeCombo.Items.Clear();
            }

            if (spreadTypeCombo != null)
            {
                spreadTypeCombo.Items.Add(new Utils.ComboItem(Localizer.getTranslation("controls.SpreadControl.SpreadType.NoSpread"), SpreadDefinition.SpreadType.NoSpread));
                spreadTypeCombo.Items.Add(new Utils.ComboItem(Localizer.getTranslation("controls.SpreadControl.SpreadType.UserSpread"), SpreadDefinition.SpreadType.UserSpread));
                spreadTypeCombo.Items.Add(new Utils.ComboItem(Localizer.getTranslation("controls.SpreadControl.SpreadValue"), SpreadDefinition.SpreadType.Value));
            }

            if ((spreadTypeCombo != null) && (!Ui2.ComboHelper.SelectItemByValue(spreadTypeCombo, item)) && (spreadTypeCombo.Items.Count > 0))
            {
                spreadTypeCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lays out two rows, each 21 pixels high plus 10 pixels of padding, with labels in a
        /// 100-pixel column and the inputs in a 200-pixel column. Only the Value type counts two
        /// rows, so the control is fixed at 300×62, or else at 300×31. Minimum and maximum size are
        /// both set, so the host cannot resize it.
        /// </summary>
        public virtual void UpdateControls()
        {
            int widthLabel = 100;
            int widthCombo = 200;
            int height = 21;
            int heightPadding = 10;
            int leftLabelPosition = 0;
            int leftComboPosition = 100;
            int topLablePosition = 0;
            int topLablePositionLine2 = 30;

            int countEnabledElement = (SpreadDefinition.SpreadType)((Utils.ComboItem)spreadTypeCombo.SelectedItem).value == SpreadDefinition.SpreadType.Value ? 2 : 1;
            this.MaximumSize = new Size(widthLabel + widthCombo, (height + heightPadding) * countEnabledElement);
            this.MinimumSize = new Size(widthLabel + widthCombo, (height + heightPadding) * countEnabledElement);
            //changing height
            this.Height = (height + heightPadding) * countEnabledElement;

            spreadLabel.Bounds = new Rectangle(leftLabelPosition, topLablePosition, widthLabel, height);
            spreadValueLabel.Bounds = new Rectangle(leftLabelPosition, topLablePositionLine2, widthLabel, height);
            spreadTypeCombo.Bounds = new Rectangle(leftComboPosition, topLablePosition, widthCombo, height);
            spreadValueBox.Bounds = new Rectangle(leftComboPosition, topLablePositionLine2, widthCombo, height);

            // Called at the end of every layout pass, so subscribers can re-layout after any
            // height change.
            RaiseNeedUpdate();
        }

        protected void RaiseNeedUpdate()
        {
            // The null check lets the event be raised with no subscribers.
            if (ControlsNeedUpdate != null)
            {
                ControlsNeedUpdate();
            }
        }

        private void UpdateMeasureIcon()
        {
            string icon_name;
            // Picks the icon name for the bitmap key in the theme palette; unknown measures use
            // the ticks icon.
            switch (spreadMeasure)
            {
                case (SpreadDefinition.SpreadMeasure.Ticks):
                    icon_name = @"ticks";
                    break;
                case (SpreadDefinition.SpreadMeasure.Price):
                    icon_name = @"price";
                    break;
                case (SpreadDefinition.SpreadMeasure.BasisPoints):
                    icon_name = @"basic_points";
                    break;
                default:
                    icon_name = @"ticks";
                    break;
            }

            Image ic = ThemeManager.Current2().ThemePalette.GetBitmap(@"components.numeric.spread." + icon_name + @".1_toolbar_split_button.png", false);

            spreadValueBox.GetMeasureButton().Image = ic;
        }
    }

    /// <summary>
    /// Same control with a 153-pixel label column, which gives 353×31 or 353×62.
    /// </summary>
    public class WideSpreadControl : SpreadControl
    {
        public WideSpreadControl()
        {
        }

        public override void UpdateControls()
        {
            int widthLabel = 153;
            int widthCombo = 200;
            int height = 21;
            int heightPadding = 10;
            int leftLabelPosition = 0;
            int leftComboPosition = 153;
            int topLablePosition = 0;
            int topLablePositionLine2 = 30;

            int countEnabledElement = (SpreadDefinition.SpreadType)((Utils.ComboItem)spreadTypeCombo.SelectedItem).value == SpreadDefinition.SpreadType.Value ? 2 : 1;
            this.MaximumSize = new Size(widthLabel + widthCombo, (height + heightPadding) * countEnabledElement);
            this.MinimumSize = new Size(widthLabel + widthCombo, (height + heightPadding) * countEnabledElement);
            //changing height
            this.Height = (height + heightPadding) * countEnabledElement;

            spreadLabel.Bounds = new Rectangle(leftLabelPosition, topLablePosition, widthLabel, height);
            spreadValueLabel.Bounds = new Rectangle(leftLabelPosition, topLablePositionLine2, widthLabel, height);
            spreadTypeCombo.Bounds = new Rectangle(leftComboPosition, topLablePosition, widthCombo, height);
            spreadValueBox.Bounds = new Rectangle(leftComboPosition, topLablePositionLine2, widthCombo, height);

            RaiseNeedUpdate();
        }
    }
}
