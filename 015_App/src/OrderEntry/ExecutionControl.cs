/*
 * Shows a fixed-size panel with an order algorithm combo box and an on-behalf-of combo box, each
 * with a localized label, and fills both lists from ExecutionDataProvider. Choosing an algorithm
 * asks the provider whether the on-behalf-of row is shown, enables that row only for the Normal
 * algorithm, and then lays the panel out again. The layout pins the panel size and raises
 * ControlsUpdateRequested so a parent can react. Properties passes the selected values to the
 * provider, which builds the result.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Runtime.CompilerServices;
using static com.TalnoNor.Trading.util.Utils;
using AppSettings;
using Calendar;
using Localization;

namespace OrderEntry
{
    internal class ExecutionControl : UserControl, ILocalizable, IThemeSupport, IThemeable
    {
        #region variables
        private AdvancedLabel _algoLabel;
        private AdvancedComboBox _algo;
        private AdvancedLabel _obLabel;
        private AdvancedComboBox _onBehalfOf;
        #endregion

        #region events
        /// <summary>
        /// Raised at the end of each UpdateControls call, after the panel height is set, when there
        /// are subscribers.
        /// </summary>
        public event Action ControlsUpdateRequested;
        #endregion

        #region consructors
        public ExecutionControl()
            : base()
        {
            _algoLabel = new AdvancedLabel();
            _algoLabel.ShowToolTip = false;
            _obLabel = new AdvancedLabel();
            _obLabel.ShowToolTip = false;

            _algo = new AdvancedComboBox();            
            _algo.SelectedIndexChanged += _algoSelectedIndexChanged;
            _onBehalfOf = new AdvancedComboBox();

            Controls.Add(_algoLabel);
            Controls.Add(_algo);
            Controls.Add(_obLabel);
            Controls.Add(_onBehalfOf);

            Localize();
            // This first layout runs before any selection exists; selecting an algorithm in
            // AlgoChange fires the selection handler, which lays the panel out again with the
            // on-behalf-of row's actual visibility.
            UpdateControls();
            ThemeChanged();
            AlgoChange();
        }

        private void AlgoChange()
        {
            if (_algo != null)
            {
                _algo.Items.Clear();
                ExecutionDataProvider.GetAlgo().ForEach(x =>
                    {
                        _algo.Items.Add(x);
                    });
                // The list was just cleared, so this changes the index and raises
                // SelectedIndexChanged, which applies the on-behalf-of visibility and enabled
                // state.
                _algo.SelectedIndex = 0;
            }
            if (_onBehalfOf != null)
            {
                _onBehalfOf.Items.Clear();
                ExecutionDataProvider.GetOnBehalfOfs().ForEach(x =>
                    {
                        _onBehalfOf.Items.Add(x);
                    });
                // An empty on-behalf-of list leaves nothing selected.
                if (_onBehalfOf.Items.Count > 0)
                    _onBehalfOf.SelectedIndex = 0;
            }
        }

        #endregion

        #region IProperty Members

        public ArrayList Properties
        {
            get
            {
                var properties = new ArrayList();

                OrderAlgorithmKind? algoType = null;
                if (_algo != null && _algo.SelectedItem != null)
                {
                    // Each item's value is unboxed to int before the enum conversion, so it must
                    // be a boxed int; a missing control or selection leaves the argument null.
                    algoType = (OrderAlgorithmKind)(int)((ComboItem)_algo.SelectedItem).value;
                }

                int? onBehalfOf = null;
                if (_onBehalfOf != null && _onBehalfOf.SelectedItem != null)
                {
                    onBehalfOf = (int)((ComboItem)_onBehalfOf.SelectedItem).value;
                }

                return ExecutionDataProvider.GetProperties(algoType, onBehalfOf);
            }
        }

        public void callBack(ArrayList properties)
        {
            
        }
        #endregion

        #region Available for overriding

        public void ThemeChanged()
        {

        }

        public void Localize()
        {
            _algoLabel.Text = Localizer.GetMessageString("controls.ExecutionControl.OrderAlgorithm");
            _obLabel.Text = Localizer.GetMessageString("controls.ExecutionControl.OnBehalfOf");
            // Tooltips are applied here with the labels, so both of them follow the current
            // language.
            ApplyToolTip();
        }

        #endregion

        #region services
        protected override void Dispose(bool disposing)
        {
            if (_algo != null)
                _algo.SelectedIndexChanged -= _algoSelectedIndexChanged;
            base.Dispose(disposing);
        }
        private void ApplyToolTip()
        {
            ToolTipHelper.ToolTipService().AddToolTip(_algo, Localizer.GetMessageString("controls.ExecutionControl.OrderAlgorithm.ToolTip"), false, false);
            ToolTipHelper.ToolTipService().AddToolTip(_onBehalfOf, Localizer.GetMessageString("controls.ExecutionControl.OnBehalfOf.ToolTip"), false, false);
        }

        private void _algoSelectedIndexChanged(object sender, EventArgs e)
        {
            // A missing selection counts as Normal, which keeps the on-behalf-of box enabled.
            OrderAlgorithmKind algoType = (_algo.SelectedItem == null) ? OrderAlgorithmKind.Normal : (OrderAlgorithmKind)(int)((ComboItem)_algo.SelectedItem).value;
            // Visibility comes only from the provider, whatever algorithm is chosen; the algorithm
            // decides only whether the box is enabled.
            _obLabel.Visible = _onBehalfOf.Visible = ExecutionDataProvider.IsOnBehalfOfAvailable();
            _onBehalfOf.Enabled = (algoType == OrderAlgorithmKind.Normal);

            UpdateControls();
        }

        public virtual void UpdateControls()
        {
            // Each row counts 21 plus 10 pixels: with the second row the panel is pinned to 353 by
            // 62, and without it to 353 by 31; the second row starts at y 30.
            int lebelWidth = 153;
            int controlWidth = 200;
            int controlHeight = 21;
            int marginsBetweenHeight = 10;

            int left = 0;
            int controlLeft = 153;
            int top = 0;
            int topMargin = 30;

            _algoLabel.Bounds = new Rectangle(left, top, lebelWidth, controlHeight);
            _algo.Bounds = new Rectangle(controlLeft, top, controlWidth, controlHeight);

            bool isOBLabelVisible = _obLabel.Visible && _onBehalfOf.Visible;
            // The second row is positioned only while both its label and its box report visible;
            // otherwise it keeps its previous bounds.
            if (isOBLabelVisible)
            {
                _obLabel.Bounds = new Rectangle(left, topMargin, lebelWidth, controlHeight);
                _onBehalfOf.Bounds = new Rectangle(controlLeft, topMargin, controlWidth, controlHeight);
            }

            int controlsCount = isOBLabelVisible ? 2 : 1;

            // Equal minimum and maximum sizes fix the panel at the computed size, and Height is
            // set to the same value.
            MinimumSize = MaximumSize = new Size(lebelWidth + controlWidth, (controlHeight + marginsBetweenHeight) * controlsCount);

            Height = (controlHeight + marginsBetweenHeight) * controlsCount;

            if (ControlsUpdateRequested != null)
                ControlsUpdateRequested();
        }
        private void AddAlgoItem(ComboItem x)
        {
            _algo.Items.Add(x);
        }
        private void AddOnBehalfOfItem(ComboItem x)
        {
            _onBehalfOf.Items.Add(x);
        }

        #endregion
    }
}
