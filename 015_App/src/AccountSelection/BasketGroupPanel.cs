/*
 * A user control that sits above a basket of orders and holds a basket-size numeric, a
 * recalculation-mode combo, a Recalculate button and a Place All Orders button, plus a progress
 * bar, a status label and an error strip. It does no trading work itself: clicks are turned into
 * the Recalculated, ViewNextClicked and PlaceAllRequested events for the host to handle. During
 * placement the host calls BeginProcessing(max), then UpdateProgress once per order, possibly from
 * a worker thread, and the panel switches back to a status message when the count reaches max. The
 * progressbarNumericPanel flag, exposed as IsProcessing, is true only between BeginProcessing and
 * ShowStatus.
 */
namespace AccountSelection
{
    using Bindings2;
    using OrderEntry2;
    using System;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using Resources;
    using Controls2;
    using com.TalnoNor.Trading.util;
    using System.Drawing;
    using System.Windows.Forms;
    using Core2;
    using com.TalnoNor.Trading.controls;

    /// <summary>
    /// Контрол для панели групп корзинных ордеров
    /// </summary>
    public partial class BasketGroupPanel : UserControl, ILocalizable
    {
        /// <summary>
        /// Set by BeginProcessing and cleared by ShowStatus, so IsProcessing reports whether a
        /// placement run is still in progress.
        /// </summary>
        private bool progressbarNumericPanel;
        /// <summary>
        /// Backing field for Mode, written by RaiseRecalculated from the combo selection just
        /// before Recalculated fires.
        /// </summary>
        private RecalcMode recalcArg;

        public BasketGroupPanel()
        {
            InitializeComponent();

            nominalNumeric.GetNumericControl().TradingNumeric = true;

            placeAllOrdersButton.Text = Charting.Localization2.Translate("panel.BasketOrder.placeAllOrder");

            // Recalc
            ResetBasket();
            // Applies the current theme's background and info icon so the panel does not start
            // with designer colors.
            ThemeChanged();

            //Error label
            errorPanel.Visible = false;
            RefreshTexts();
        }

        public void RefreshTexts()
        {
            placeAllOrdersButton.Text = Charting.Localization2.Translate("panel.BasketOrder.placeAllOrder");

            if (nominalNumeric != null)
            {
                // Размер корзины
                TooltipTypes.ToolTipR.Instance().SetToolTip(nominalNumeric.GetNumericControl(), Charting.Localization2.Translate("panel.BasketOrder.totalAmountNumeric"), false, false);
            }

            // Only runs once ResetBasket has filled the combo; index 0 is the ratio mode and index
            // 1 the total mode, the same order RaiseRecalculated relies on.
            if (cbRecalcArg != null && cbRecalcArg.Items.Count == 2)
            {
                //Выбор центрального аргумента пересчета
                cbRecalcArg.Items[0] = Charting.Localization2.Translate("panel.BasketOrder.recalcByRatio");
                cbRecalcArg.Items[1] = Charting.Localization2.Translate("panel.BasketOrder.recalcByTotal");

                //Тултип выбора центрального аргумента
                TooltipTypes.ToolTipR.Instance().SetToolTip(cbRecalcArg, Charting.Localization2.Translate("panel.BasketOrder.cbRecalcArg.ToolTip"), false, false);
            }

            recalcButton.Text = Charting.Localization2.Translate("panel.BasketOrder.recalcButton");
        }

        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            pictureBox1.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_velnonix.notification_info_icon_14x14.png", false);

            nominalNumeric.ThemeChanged();
        }

        /// <summary>
        /// Кол-во лотов
        /// </summary>
        public decimal BasketTotal => nominalNumeric.NumericValue;

        public string ErrorText
        {
            get => errorLabel.Text; set
            {
                errorLabel.Text = value;
                // The error strip is visible only while the text is non-empty, so assigning null
                // or an empty string hides it.
                errorPanel.Visible = !string.IsNullOrEmpty(errorLabel.Text);
            }
        }

        public string ViewNextText
        {
            get => viewNextButton.Text; set
            {
                viewNextButton.Text = value;
            }
        }

        public event EventHandler Recalculated;

        private void viewNextButton_Click(object sender, EventArgs e)
        {
            if (ViewNextClicked != null)
                ViewNextClicked(sender, e);
        }

        public event EventHandler ViewNextClicked;

        public event RefreshHandler PlaceAllRequested;
        
        /// <summary>
        /// Выставить все ордера из корзины
        /// </summary>
        private void placeAllOrdersButton_Click(object sender, EventArgs e)
        {
            // Does nothing when no one is subscribed.
            PlaceAllRequested?.Invoke();
        }

        /// <summary>
        /// Инициализация UI интерфейса
        /// </summary>
        public void ResetBasket()
        {
            // ResetBasket narrows the designer range of 0 to 1,000,000,000 to whole numbers from 1
            // to 10000, then passes the same minimum and step to SetInstrument with no instrument.
            nominalNumeric.Minimum = 1m;
            nominalNumeric.Maximum = 10000m;
            nominalNumeric.Increment = 1m;
            nominalNumeric.DecimalPlaces = 0;
            nominalNumeric.SetInstrument(null, nominalNumeric.Minimum, nominalNumeric.Increment);

            //Строковые значения аргументов расчета и центрального аргумента
            cbRecalcArg.Items.Clear();
            cbRecalcArg.Items.Add(Charting.Localization2.Translate("panel.BasketOrder.recalcByRatio"));
            cbRecalcArg.Items.Add(Charting.Localization2.Translate("panel.BasketOrder.recalcByTotal"));

            // Selecting the first item makes ratio mode the default for the next recalculation.
            cbRecalcArg.SelectedIndex = 0;
        }
        /// <summary>
        /// Установить шаг для размера корзиного ордера. 
        /// </summary>
        public void ApplyTotalAmount(decimal minimum, decimal increment)
        {
            try
            {
                decimal oldPrice = nominalNumeric.NumericValue;
                // The current value is kept only when the minimum is already 1; otherwise it is
                // reset to 1, for example a minimum of 5 with value 20 ends as value 1.
                if (nominalNumeric.Minimum != 1m)
                { 
                   oldPrice = 1m;
                }
                nominalNumeric.Minimum = 1m;
                nominalNumeric.Increment = 1m;
                // Any exception while updating the numeric is caught and dropped, so the control
                // keeps whatever settings were applied before it.
                AdvancedNumeric.SetNumericValue(nominalNumeric.GetNumericControl(), oldPrice);
            }
            catch { }
        }

        public bool IsProcessing => progressbarNumericPanel;
        /// <summary>
        /// Показать progress bar
        /// </summary>
        public void BeginProcessing(int max)
        {
            progressbarNumericPanel = true;
            // Value is zeroed before the range changes, so a smaller max does not leave the old
            // value outside the new range.
            progressBarX1.Value = 0;
            progressBarX1.Minimum = 0;
            progressBarX1.Maximum = max;
            statusLabel.Visible = false;
            progressBarX1.Visible = true;
            placeAllOrdersButton.Enabled = false;
            placeAllOrdersButton.Text = Charting.Localization2.Translate("panel.BasketOrder.processingRequest");
        }

        public void UpdateProgress()
        {
            // The delegate calls this method again on the UI thread, where InvokeRequired is
            // false. Invoke waits for it, so each call from a worker adds exactly one step.
            Action t = delegate () { UpdateProgress(); };

            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.Invoke(t);
                return;
            }

            progressBarX1.SetProgress(progressBarX1.Value + 1);
            // Example: after BeginProcessing(17), the seventeenth call brings Value to 17 and the
            // message reports 17 orders. The number comes from Maximum, not from a count of
            // confirmed orders.
            if (progressBarX1.Value == progressBarX1.Maximum)
            {
                string text = "<b>" + Charting.Localization2.Translate("panel.BasketOrder.operationFinished") + "</b> " + progressBarX1.Maximum + " " + Charting.Localization2.Translate("panel.BasketOrder.ordersPlacedSuccesfully");
                ShowStatus(text);
            }
        }

        /// <summary>
        /// Показать сообщение вместо progress bar
        /// </summary>
        public void ShowStatus(string text)
        {
            // Ends the processing state and restores the button whether UpdateProgress calls this
            // or the host calls it directly with its own message.
            progressbarNumericPanel = false;

            progressBarX1.Visible = false;
            statusLabel.Text = text;
            statusLabel.Visible = true;
            placeAllOrdersButton.Enabled = true;
            placeAllOrdersButton.Text = Charting.Localization2.Translate("panel.BasketOrder.placeAllOrder");
        }

        /// <summary>
        /// Аргумент рассчета: коэффициент (растет максимальный лот) или стоимость корзины
        /// </summary>
        public RecalcMode Mode
        {
            get => recalcArg;
            set => recalcArg = value;
        }

        private void nominalNumeric_ValueChanged(object sender, EventArgs e)
        {

        }

        private void cbRecalcArg_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        public void RaiseRecalculated()
        {
            try
            {
                // With nothing selected, neither Mode nor the event changes.
                if (cbRecalcArg.SelectedIndex < 0) return;

                if (cbRecalcArg.SelectedIndex == 0)
                {
                    Mode = RecalcMode.UnitArg;
                }
                else
                {
                    Mode = RecalcMode.BaseArg;
                }

                // Subscribers get a null sender and null args, so they must read the chosen mode
                // from Mode and the size from BasketTotal.
                Recalculated?.Invoke(null, null);
            }
            catch (Exception exception)
            {
                // Errors thrown by subscribers are passed to Utils.LogException rather than
                // escaping the button click.
                Utils.LogException(exception);
            }
        }

        private void recalcButton_Click_1(object sender, EventArgs e)
        {
            RaiseRecalculated();
        }
    }
}
