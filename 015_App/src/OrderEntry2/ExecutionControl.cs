/*
 * Builds a two-row settings panel: an order-algorithm combo box and an on-behalf-of owner combo
 * box, each with a label to its left. The constructor creates the controls, sets the label text
 * and lays them out, then fills both combos through OrderExecutionHelper and selects the first
 * entry of each. Changing the algorithm selection decides whether the owner row is shown and
 * whether it can be edited, then lays the control out again. That layout pass raises
 * UpdateRequested so the host can react to the new height. The Properties getter turns the current
 * selections into order properties through the same helper.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Instruments2;
using Resources;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using ExecutionOptions = OrderTypes.OrderExecutionHelper;

namespace OrderEntry2
{
    /// <summary>
    /// Execution settings: Order Algorithm and On Behalf of.
    /// Allows user define the Order Algorithm.
    /// Additionally the user can select the OWNER user.
    /// </summary>
    internal class ExecutionControl : UserControl, IPasswordEntry, IThemeable, IPropertyProvider
    {
        private AdvancedLabel labewelroTolgorithm;
        private AdvancedLabel labelOwner;
        private AdvancedComboBox comboOrderAlgorithm;
        private AdvancedComboBox comboOwner;

        #region Events

        /// <summary>
        /// Raised after the layout of the control is updated.
        /// </summary>
        public event Action UpdateRequested;

        #endregion

        public ExecutionControl()
        {
            // Both combos are created before FillComboItems runs, because selecting the first
            // algorithm raises ComboOrderAlgorithm_SelectedIndexChanged, which reads comboOwner
            // and labelOwner.
            labewelroTolgorithm = new AdvancedLabel() { ShowToolTip = false };
            labelOwner = new AdvancedLabel() { ShowToolTip = false };
            comboOrderAlgorithm = new AdvancedComboBox();
            comboOrderAlgorithm.SelectedIndexChanged += ComboOrderAlgorithm_SelectedIndexChanged;
            comboOwner = new AdvancedComboBox();

            Controls.Add(labewelroTolgorithm);
            Controls.Add(comboOrderAlgorithm);
            Controls.Add(labelOwner);
            Controls.Add(comboOwner);

            // Localize runs before FillComboItems, so at construction the owner combo is still
            // empty and only the two labels get text. A later Localize call also renames the owner
            // entry whose value is -1.
            Localize();
            UpdateControls();
            ThemeChanged();
            FillComboItems();
        }

        private void FillComboItems()
        {
            if (comboOrderAlgorithm != null)
            {
                comboOrderAlgorithm.Items.Clear();
                ExecutionOptions.GetAlgorithmItems().ForEach(x => comboOrderAlgorithm.Items.Add(x));
                // Index 0 needs at least one item, or the ComboBox throws
                // ArgumentOutOfRangeException. With items present, this raises
                // SelectedIndexChanged, which sets the owner row's visibility and the layout for
                // the first time.
                comboOrderAlgorithm.SelectedIndex = 0;
            }

            if (comboOwner != null)
            {
                comboOwner.Items.Clear();
                ExecutionOptions.GetOnBehalfOfItems().ForEach(x => comboOwner.Items.Add(x));
                comboOwner.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Each ComboItem.value is unboxed as int, and a boxed value of another type throws
        /// InvalidCastException. The algorithm value is then cast to ExecutionForManualAlgorithm. A
        /// missing selection leaves the matching argument null instead of defaulting it.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ExecutionForManualAlgorithm? execType = null;
                if (comboOrderAlgorithm != null && comboOrderAlgorithm.SelectedItem != null)
                {
                    execType = (ExecutionForManualAlgorithm)(int)((ComboItem)comboOrderAlgorithm.SelectedItem).value;
                }

                int? owner = null;
                if (comboOwner != null && comboOwner.SelectedItem != null)
                {
                    owner = (int)((ComboItem)comboOwner.SelectedItem).value;
                }

                return ExecutionOptions.CreateOrderProperties(execType, owner);
            }
        }

        public void callBack(ArrayList properties)
        {
        }

        public void ThemeChanged()
        {
        }

        public void Localize()
        {
            labewelroTolgorithm.Text = Charting.Localization2.Translate("controls.ExecutionControl.OrderAlgorithm");
            labelOwner.Text = Charting.Localization2.Translate("controls.ExecutionControl.OnBehalfOf");
            if (comboOwner != null)
            {
                // object.Equals compares against a boxed int, so only an entry whose value is the
                // int -1 matches; a long or string -1 is not found.
                ComboItem item = comboOwner.Items.OfType<ComboItem>().FirstOrDefault(x => object.Equals(x.value, -1));
                if (item != null)
                {
                    item.Text = Charting.Localization2.Translate("controls.ExecutionControl.NotSelected");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (comboOrderAlgorithm != null)
            {
                // Detaches the only handler this control subscribed, before the base class
                // disposes the child controls.
                comboOrderAlgorithm.SelectedIndexChanged -= ComboOrderAlgorithm_SelectedIndexChanged;
            }

            base.Dispose(disposing);
        }

        #region Incoming events

        private void ComboOrderAlgorithm_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection, the algorithm is treated as value 0 of
            // ExecutionForManualAlgorithm.
            ExecutionForManualAlgorithm execType = (ExecutionForManualAlgorithm)(comboOrderAlgorithm.SelectedItem != null ? (int)((ComboItem)comboOrderAlgorithm.SelectedItem).value : 0);
            // Visibility depends only on OrderExecutionHelper, not on the selected algorithm. The
            // algorithm only decides whether the owner can be edited, and that is true just for
            // Manual.
            labelOwner.Visible = comboOwner.Visible = ExecutionOptions.IsOwnerSelectionAvailable();
            comboOwner.Enabled = execType == ExecutionForManualAlgorithm.Manual;
            // The layout is redone because the owner row's visibility may have changed the
            // control's height.
            UpdateControls();
        }

        #endregion

        #region Doing well

        public virtual void UpdateControls()
        {
            // Fixed grid: labels at x 0 and 165 wide, combos at x 165 and 200 wide, rows 25 high
            // with 8 between them, so the second row starts at y 33.
            int labelWidth = 165;
            int comboWidth = 200;
            int controlHeight = 25;
            int spacing = 8;
            int leftMargin = 0;
            int secondControlLeft = labelWidth;
            int firstRowTop = 0;
            int secondRowTop = controlHeight * 1 + spacing;

            labewelroTolgorithm.Bounds = new System.Drawing.Rectangle(leftMargin, firstRowTop, labelWidth, controlHeight);
            comboOrderAlgorithm.Bounds = new System.Drawing.Rectangle(secondControlLeft, firstRowTop, comboWidth, controlHeight);

            // When the owner row is hidden, its controls keep their previous bounds but take up no
            // height.
            bool showSecondRow = labelOwner.Visible && comboOwner.Visible;
            if (showSecondRow)
            {
                labelOwner.Bounds = new System.Drawing.Rectangle(leftMargin, secondRowTop, labelWidth, controlHeight);
                comboOwner.Bounds = new System.Drawing.Rectangle(secondControlLeft, secondRowTop, comboWidth, controlHeight);
            }

            // Worked numbers: two rows give 25 * 2 + 8 = 58 and one row gives 25; the width is
            // always 165 + 200 = 365.
            int totalHeight = showSecondRow ? controlHeight * 2 + spacing : controlHeight;

            // Minimum and maximum are set equal so the host cannot resize the control away from
            // the computed size.
            this.MinimumSize = this.MaximumSize = new System.Drawing.Size(labelWidth + comboWidth, totalHeight);
            this.Height = totalHeight;

            // Raised on every layout pass, including the one in the constructor, where no handler
            // can be attached yet.
            UpdateRequested?.Invoke();
        }

        #endregion
    }
}
