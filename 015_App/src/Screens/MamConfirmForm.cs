/*
 * A modal dialog for confirming an operation on an account group. It shows the group in an
 * embedded MamAccountManagerPanel, lets the user change the total quantity and the allocation
 * type, and on OK writes per-account quantity limits into the caller's list of GroupOperation
 * entries. The constructor sets the quantity spinner's limits for the current session mode, fills
 * the allocation combo and splits the confirm message into two labels. A thread-pool timer then
 * recalculates margin every half second and marshals the OK-button and warning refresh onto the UI
 * thread. Closing the form disposes the timer and detaches the panel's handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using Core2;
using Resources;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Instruments2;
using System.Resources;
using Array = System.Array;
using System.Threading;
using LorbeVik.Cache.Instruments;
using Controls2;
using OrderEntry2;
using AccountGroup = OrderTypes.AccountGroup;

namespace Screens
{
    /// <summary>
    /// Confirmation dialog for mam accounts
    /// </summary>
    [ScreenName( "MamConfirmScr" )]
    public class MamConfirmForm : AdvancedForm, IThemeable
    {
        /// <summary>
        /// The steps run in a fixed order: controls exist only after InitializeComponent, mamGroup
        /// must be set before the panel and the spinner use it, updatingMAMSettings is cleared
        /// before updateMamData writes the spinner, and the timer starts last so its first tick
        /// sees a fully built form.
        /// </summary>
        public MamConfirmForm(AccountGroup group, String confirmMessage, List<OrderTypes.GroupOperation> accs)
        {
            InitializeComponent();

            this.Text = Charting.Localization2.Translate("mamConfirmScreen.Text");
            advancedButton1.Text = Charting.Localization2.Translate("mamConfirmScreen.OK");
            butCancel.Text = Charting.Localization2.Translate("mamConfirmScreen.Cancel");

            // Edits made in this dialog go to the object returned by Clone(), not to the caller's
            // group; the combo is seeded from the caller's group a few lines below.
            mamGroup = group.Clone();
            message = confirmMessage;
            accounts = accs;

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MinimumSize = new Size( 400, 300 );
            this.Size        = new Size(800, 350);
            panelTop.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            panelCenter.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            panelBottom.BackColor = Color.Transparent;

            advAccDetHolder = new MamAccountManagerPanel(null);
            advAccDetHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            advAccDetHolder.ThemeChanged();
            // The panel receives the warning strip, its label and the navigation buttons; this
            // form attaches no click handlers to those buttons itself.
            advAccDetHolder.BindWarningControls(panelIncorrectAcc, errorLabel, viewButton, prevButton, nextButton, excludeButton);

            // Column index 15 of the panel's table is hidden only in this dialog, so the index
            // depends on the panel's column order.
            advAccDetHolder.TableView.tableColumns[15].Hidden = true;

            panelCenter.Padding = new Padding(5, 0, 5, 3);

            panelCenter.Controls.Add(advAccDetHolder);
            advAccDetHolder.AccountGroup = mamGroup;

            // If the group or its instrument is null, the spinner keeps its designer limits
            // (maximum 9999999, two places shown by default), and the local defaults below are not
            // applied.
            if (mamGroup != null)
            {
                if (mamGroup.Instrument != null)
                {
                    decimal max = 1000000000.0m;
                    decimal min = 0m;
                    decimal inc = 1.0m;
                    // The number of decimal places depends on the session mode, in the same way as
                    // the limits below.
                    int decimals = Trading.Orders.LotLimits.GetRoundedLotAmount(mamGroup.Instrument, Charting.AppContext.Instance.GetSession().IsEnabled, mamGroup.Product, null);

                    // With the session enabled the spinner works in lots; otherwise every limit is
                    // multiplied by LotSize so the spinner shows units. Example: a minimum of 0.01
                    // lots with LotSize 100000 gives a minimum of 1000 and a step of 1000 for a
                    // 0.01 step.
                    if (Charting.AppContext.Instance.GetSession().IsEnabled)
                    {
                        min = (decimal)Trading.Orders.LotLimits.GetMinOrderLots(mamGroup.Instrument, null, mamGroup.Product);
                        max = (decimal)Trading.Orders.LotLimits.GetMaxOrderLots(mamGroup.Instrument, null, mamGroup.Product);
                        inc = (decimal)Trading.Orders.LotLimits.GetLotStepDouble(mamGroup.Instrument, mamGroup.Product, null);
                    }
                    else
                    {
                        min = (decimal)Trading.Orders.LotLimits.GetMinOrderLots(mamGroup.Instrument, null, mamGroup.Product) * (decimal)mamGroup.Instrument.LotSize;
                        max = (decimal)Trading.Orders.LotLimits.GetMaxOrderLots(mamGroup.Instrument, null, mamGroup.Product) * (decimal)mamGroup.Instrument.LotSize;
                        inc = (decimal)Trading.Orders.LotLimits.GetLotStepDouble(mamGroup.Instrument, mamGroup.Product, null) * (decimal)mamGroup.Instrument.LotSize;
                    }
                    numQuantity.Maximum = max;
                    numQuantity.Minimum = min;
                    numQuantity.DecimalPlaces = decimals;
                    numQuantity.Increment = inc;
                }
            }

            // Each item pairs a translated label, looked up by the enum name, with its
            // AllocationType value, which the selection handler casts back from ComboItem.value.
            cbAllocationType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbAllocationType.DropDownWidth = 170;            
            cbAllocationType.Items.Clear(); 
            cbAllocationType.Items.Add(new ComboItem(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType." + AllocationType.EQUAL_QUANTITY.ToString()), AllocationType.EQUAL_QUANTITY));
            cbAllocationType.Items.Add(new ComboItem(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType." + AllocationType.EQUAL_WEIGHT.ToString()), AllocationType.EQUAL_WEIGHT));
            cbAllocationType.Items.Add(new ComboItem(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType." + AllocationType.PRO_RATA.ToString()), AllocationType.PRO_RATA));
            cbAllocationType.Items.Add(new ComboItem(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType." + AllocationType.WEIGHTED_BY_QUANTITY.ToString()), AllocationType.WEIGHTED_BY_QUANTITY));
            labAllocationType.Text = Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType");

            Bindings2.ComboBoxHelper.SelectValue(cbAllocationType, group.Allocation);
            ThemeChanged();

            // While this flag is false, numQuantity_ValueChanged ignores changes, so the value
            // that updateMamData puts into the spinner is not written back to the group.
            updatingMAMSettings = false;
            updateMamData();

            // The callback first runs after 100 ms and then every 500 ms on a thread-pool thread,
            // which is why updateMamRejectMessage checks InvokeRequired.
            updateContractStatusTimer = new System.Threading.Timer(new TimerCallback(updateContractStatusTimerReq), null, 100, 500);
        }

        /// <summary>
        /// A null or non-ComboItem selection fails the `is` test and leaves the group's allocation
        /// unchanged.
        /// </summary>
        private void cbAllocationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (mamGroup == null || !(cbAllocationType.SelectedItem is ComboItem))
                {
                    return;
                }

                mamGroup.Allocation = ( AllocationType )(( ComboItem )cbAllocationType.SelectedItem).value;
            }
            catch ( Exception ex )
            {
                com.TalnoNor.Trading.util.Utils.LogException( ex );
            }
        }

        /// <summary>
        /// Each field is nulled after release, so a second call does nothing. The timer is disposed
        /// first so that later ticks cannot start work on the panel.
        /// </summary>
        public void ReleaseResources()
        {
            if (updateContractStatusTimer != null)
            {
                updateContractStatusTimer.Dispose();
                updateContractStatusTimer = null;
            }

            if (advAccDetHolder != null)
            {
                advAccDetHolder.DetachHandlers();
                advAccDetHolder = null;
            }

            mamGroup = null;
        }
        /// <summary>
        /// The null checks let this run from the constructor and after ReleaseResources has cleared
        /// the panel.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            pictureBox1.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_warning.png", false);

            if (numQuantity != null)
            {
                numQuantity.ThemeChanged();
            }

            if (advAccDetHolder != null)
            {
                advAccDetHolder.ThemeChanged();
            }
        }

        /// <summary>
        /// The resources are released when the form closes; ShowMamConfirmation's using block
        /// disposes the form afterwards.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            ReleaseResources();
        }

        /// <summary>
        /// Enter and Escape are handled here before the focused control sees them. Enter runs the
        /// OK path when OK is enabled and Escape runs Cancel.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter is consumed even while OK is disabled, so the focused control never receives
            // it.
            if (keyData == Keys.Return)
            {
                if (advancedButton1.Enabled)
                {
                    butOK_Click(this, EventArgs.Empty);
                }

                return true;
            }
            else if (keyData == Keys.Escape)
            {
                butCancel_Click(this, EventArgs.Empty);

                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null) {components.Dispose();}
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form is built from four docked panels: the top panel holds the allocation, quantity
        /// and label controls, the center panel is filled later with the account panel, and the
        /// warning strip and the button bar sit at the bottom. The fill panel is added first so it
        /// is laid out last and takes the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.butCancel              = new AdvancedButton();
            this.advancedButton1        = new AdvancedButton();
            this.panelTop               = new Panel();
            this.cbAllocationType        = new AdvancedComboBox();
            this.lab2                   = new AdvancedLabel();
            this.numQuantity            = new AdvancedNumeric();
            this.labAllocationType       = new AdvancedLabel();
            this.lab1                   = new AdvancedLabel();
            this.panelCenter            = new Panel();
            this.panelBottom            = new Panel();
            this.pictureBox1            = new AdvancedPictureBox();
            this.errorLabel             = new AdvancedLabel();
            this.panelIncorrectAcc      = new Panel();
            this.viewButton = new AdvancedButton();
            this.excludeButton = new AdvancedButton();
            this.nextButton = new AdvancedButton();
            this.prevButton = new AdvancedButton();
            ((ISupportInitialize)(this.butCancel)).BeginInit();
            ((ISupportInitialize)(this.advancedButton1)).BeginInit();
            this.panelTop.SuspendLayout();
            ((ISupportInitialize)(this.numQuantity)).BeginInit();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelIncorrectAcc.SuspendLayout();
            ((ISupportInitialize)(this.viewButton)).BeginInit();
            ((ISupportInitialize)(this.excludeButton)).BeginInit();
            ((ISupportInitialize)(this.nextButton)).BeginInit();
            ((ISupportInitialize)(this.prevButton)).BeginInit();
            this.SuspendLayout();
            // 
            // butCancel
            // 
            this.butCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.Checked = false;
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.butCancel.Image = null;
            this.butCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCancel.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.butCancel.Location = new System.Drawing.Point(280, 13);
            this.butCancel.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(98, 25);
            this.butCancel.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.CancelButton;
            this.butCancel.TabIndex = 3;
            this.butCancel.Text = "Cancel";
            this.butCancel.Tooltip = null;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // advancedButton1
            // 
            this.advancedButton1.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.advancedButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.advancedButton1.Checked = false;
            this.advancedButton1.DialogResult = System.Windows.Forms.DialogResult.None;
            this.advancedButton1.Image = null;
            this.advancedButton1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.advancedButton1.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.advancedButton1.Location = new System.Drawing.Point(178, 13);
            this.advancedButton1.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.advancedButton1.Name = "butOK";
            this.advancedButton1.Size = new System.Drawing.Size(98, 25);
            this.advancedButton1.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Blue;
            this.advancedButton1.TabIndex = 2;
            this.advancedButton1.Text = "OK";
            this.advancedButton1.Tooltip = null;
            this.advancedButton1.Click += new System.EventHandler(this.butOK_Click);
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.cbAllocationType);
            this.panelTop.Controls.Add(this.lab2);
            this.panelTop.Controls.Add(this.numQuantity);
            this.panelTop.Controls.Add(this.labAllocationType);
            this.panelTop.Controls.Add(this.lab1);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(674, 31);
            this.panelTop.TabIndex = 44;
            // 
            // cbAllocationType
            // 
            this.cbAllocationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAllocationType.DroppedDown = false;
            this.cbAllocationType.Location = new System.Drawing.Point(125, 7);
            this.cbAllocationType.MaxDisplayedItems = 10;
            this.cbAllocationType.MaxDropDownWidth = 400;
            this.cbAllocationType.MinDropDownWidth = 20;
            this.cbAllocationType.Name = "cbAllocationType";
            this.cbAllocationType.SelectedIndex = -1;
            this.cbAllocationType.SelectedItem = null;
            this.cbAllocationType.Size = new System.Drawing.Size(98, 21);
            this.cbAllocationType.TabIndex = 60;
            this.cbAllocationType.UseVisualStyleBackColor = true;
            this.cbAllocationType.SelectedIndexChanged += new System.EventHandler(this.cbAllocationType_SelectedIndexChanged);
            // 
            // lab2
            // 
            this.lab2.AutoSize = true;
            this.lab2.CustomBackColor = Color.Empty;
            this.lab2.CustomForeColor = Color.Empty;
            this.lab2.CustomShadowColor = Color.Empty;
            this.lab2.Location = new System.Drawing.Point(384, 10);
            this.lab2.Name = "lab2";
            this.lab2.Size = new System.Drawing.Size(28, 14);
            this.lab2.TabIndex = 59;
            this.lab2.Text = "Buy";
            this.lab2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lab2.TextAlignment = System.Drawing.StringAlignment.Near;
            this.lab2.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // numQuantity
            // 
            this.numQuantity.AltInc = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numQuantity.CtrlInc = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numQuantity.Location = new System.Drawing.Point(279, 7);
            this.numQuantity.Maximum = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
            this.numQuantity.Name = "numQuantity";
            this.numQuantity.Size = new System.Drawing.Size(99, 21);
            this.numQuantity.TabIndex = 58;
            this.numQuantity.ValueChanged += new System.EventHandler(this.numQuantity_ValueChanged);
            // 
            // labAllocationType
            // 
            this.labAllocationType.CustomBackColor = Color.Empty;
            this.labAllocationType.CustomForeColor = Color.Empty;
            this.labAllocationType.CustomShadowColor = Color.Empty;
            this.labAllocationType.Location = new System.Drawing.Point(5, 9);
            this.labAllocationType.Name = "labAllocationType";
            this.labAllocationType.Size = new System.Drawing.Size(116, 16);
            this.labAllocationType.TabIndex = 56;
            this.labAllocationType.Text = "Allocation type";
            this.labAllocationType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labAllocationType.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labAllocationType.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // lab1
            // 
            this.lab1.AutoSize = true;
            this.lab1.CustomBackColor = Color.Empty;
            this.lab1.CustomForeColor = Color.Empty;
            this.lab1.CustomShadowColor = Color.Empty;
            this.lab1.Location = new System.Drawing.Point(232, 10);
            this.lab1.Name = "lab1";
            this.lab1.Size = new System.Drawing.Size(28, 14);
            this.lab1.TabIndex = 56;
            this.lab1.Text = "Buy";
            this.lab1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lab1.TextAlignment = System.Drawing.StringAlignment.Near;
            this.lab1.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // panelCenter
            // 
            this.panelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCenter.Location = new System.Drawing.Point(0, 31);
            this.panelCenter.Name = "panelCenter";
            this.panelCenter.Size = new System.Drawing.Size(674, 238);
            this.panelCenter.TabIndex = 45;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.advancedButton1);
            this.panelBottom.Controls.Add(this.butCancel);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 315);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(674, 46);
            this.panelBottom.TabIndex = 46;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(8, 5);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // errorLabel
            // 
            this.errorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.errorLabel.CustomBackColor = Color.Empty;
            this.errorLabel.CustomForeColor = Color.Empty;
            this.errorLabel.CustomShadowColor = Color.Empty;
            this.errorLabel.Location = new System.Drawing.Point(42, 7);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new System.Drawing.Size(30, 29);
            this.errorLabel.TabIndex = 4;
            this.errorLabel.Text = "advancedLabel1";
            this.errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.errorLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.errorLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // panelIncorrectAcc
            // 
            this.panelIncorrectAcc.Controls.Add(this.viewButton);
            this.panelIncorrectAcc.Controls.Add(this.errorLabel);
            this.panelIncorrectAcc.Controls.Add(this.excludeButton);
            this.panelIncorrectAcc.Controls.Add(this.nextButton);
            this.panelIncorrectAcc.Controls.Add(this.prevButton);
            this.panelIncorrectAcc.Controls.Add(this.pictureBox1);
            this.panelIncorrectAcc.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelIncorrectAcc.Location = new System.Drawing.Point(0, 269);
            this.panelIncorrectAcc.Name = "panelIncorrectAcc";
            this.panelIncorrectAcc.Size = new System.Drawing.Size(674, 40);
            this.panelIncorrectAcc.TabIndex = 47;
            // 
            // viewButton
            // 
            this.viewButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.viewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.viewButton.Checked = false;
            this.viewButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.viewButton.Image = null;
            this.viewButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.viewButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.viewButton.Location = new System.Drawing.Point(177, 10);
            this.viewButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.viewButton.Name = "viewButton";
            this.viewButton.Size = new System.Drawing.Size(98, 21);
            this.viewButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.viewButton.TabIndex = 6;
            this.viewButton.Text = "View";
            this.viewButton.Tooltip = null;
            // 
            // excludeButton
            // 
            this.excludeButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.excludeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.excludeButton.Checked = false;
            this.excludeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.excludeButton.Image = null;
            this.excludeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.excludeButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.excludeButton.Location = new System.Drawing.Point(280, 10);
            this.excludeButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.excludeButton.Name = "excludeButton";
            this.excludeButton.Size = new System.Drawing.Size(98, 21);
            this.excludeButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.excludeButton.TabIndex = 3;
            this.excludeButton.Text = "Exclude";
            this.excludeButton.Tooltip = null;
            // 
            // nextButton
            // 
            this.nextButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nextButton.Checked = false;
            this.nextButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.nextButton.Image = null;
            this.nextButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.nextButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.nextButton.Location = new System.Drawing.Point(177, 10);
            this.nextButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(98, 21);
            this.nextButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.nextButton.TabIndex = 3;
            this.nextButton.Text = "Next";
            this.nextButton.Tooltip = null;
            // 
            // prevButton
            // 
            this.prevButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.prevButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.prevButton.Checked = false;
            this.prevButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.prevButton.Image = null;
            this.prevButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.prevButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.prevButton.Location = new System.Drawing.Point(74, 10);
            this.prevButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.prevButton.Name = "prevButton";
            this.prevButton.Size = new System.Drawing.Size(98, 21);
            this.prevButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.prevButton.TabIndex = 3;
            this.prevButton.Text = "Prev";
            this.prevButton.Tooltip = null;
            // 
            // MamConfirmForm
            // 
            this.ClientSize = new System.Drawing.Size(674, 361);
            this.Controls.Add(this.panelCenter);
            this.Controls.Add(this.panelIncorrectAcc);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelTop);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MamConfirmScr";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mam confirmation screen";
            ((ISupportInitialize)(this.butCancel)).EndInit();
            ((ISupportInitialize)(this.advancedButton1)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((ISupportInitialize)(this.numQuantity)).EndInit();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelIncorrectAcc.ResumeLayout(false);
            ((ISupportInitialize)(this.viewButton)).EndInit();
            ((ISupportInitialize)(this.excludeButton)).EndInit();
            ((ISupportInitialize)(this.nextButton)).EndInit();
            ((ISupportInitialize)(this.prevButton)).EndInit();
            this.ResumeLayout(false);

        }
        
        /// <summary>
        /// This is the inverse of updateMamData's conversion. With the session disabled, the
        /// spinner value is divided by LotSize; for example, 250000 with LotSize 100000 stores
        /// Quantity 2.5.
        /// </summary>
        private void numQuantity_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (!updatingMAMSettings)
                {
                    return;
                }
                if (mamGroup != null && mamGroup.Instrument != null)
                {
                    mamGroup.Quantity = Charting.AppContext.Instance.GetSession().IsEnabled ? 
                        (double)this.numQuantity.Value : 
                        (double)this.numQuantity.Value / mamGroup.Instrument.LotSize;
                }
            }
            catch ( Exception ex )
            {
                com.TalnoNor.Trading.util.Utils.LogException( ex );
            }
        }

        /// <summary>
        /// Runs on the timer thread; the flag makes a tick return at once while an earlier tick is
        /// still inside RecalculateMargin, and any exception is logged so the timer keeps firing.
        /// </summary>
        private void updateContractStatusTimerReq(object obj)
        {
            if (isUpdatingContractStatus == true)
            {
                return;
            }

            isUpdatingContractStatus = true;
            try
            {
                if (advAccDetHolder != null)
                {
                    advAccDetHolder.RecalculateMargin();
                    updateMamRejectMessage();
                }
            }
            catch ( Exception ex )
            {
                com.TalnoNor.Trading.util.Utils.LogException( ex );
            }
            isUpdatingContractStatus = false;
        }

        #region Update MAM data

        /// <summary>
        /// Loads the group's quantity into the spinner and fills the two labels from the message.
        /// With the session disabled, lots are converted to units, so Quantity 2.5 with LotSize
        /// 100000 shows 250000.
        /// </summary>
        private void updateMamData()
        {
            try
            {
                if (mamGroup == null || mamGroup.Instrument == null)
                {
                    return;
                }

                //trading mode dependant
                decimal quantity = Charting.AppContext.Instance.GetSession().IsEnabled ? 
                    (decimal)mamGroup.Quantity : 
                    (decimal)mamGroup.Quantity * (decimal)mamGroup.Instrument.LotSize;
                
                AdvancedNumeric.SetNumericValue(numQuantity, quantity);

                string marketAction = "";
                string instrumentName = "";
                try
                {
                    // After the two placeholder tokens are removed, the first word becomes the
                    // action and the text after the second space becomes the instrument, with the
                    // first parenthesised part removed. For example, "Buy 2 EURUSD (FX)" gives
                    // "Buy" and "EURUSD " (with a trailing space). With only one space the
                    // instrument label stays empty, and with no space both labels stay empty.
                    message = message.Replace("$market$buy", "");
                    message = message.Replace("$market$sell", "");
                    int index = message.IndexOf(' ');
                    if (index >= 0)
                    {
                        marketAction = message.Substring(0, index);
                        string message1 = message.Substring(index + 1);
                        int index1 = message1.IndexOf(' ');
                        if (index1 >= 0)
                        {
                            instrumentName = message1.Substring(index1 + 1, message1.Length - index1 - 1);
                        }

                        index = instrumentName.IndexOf('(');
                        if (index >= 0)
                        {
                            index1 = instrumentName.IndexOf(')');
                            if (index1 >= 0 && index1 > index)
                            {
                                message1 = instrumentName.Substring(index, index1 - index + 1);
                                // Replace removes every occurrence of the bracketed text, not only
                                // the first one.
                                instrumentName = instrumentName.Replace(message1, "");
                            }
                        }
                    }
                }
                catch ( Exception ex )
                {
                    com.TalnoNor.Trading.util.Utils.LogException( ex );
                }

                lab1.Text = marketAction;
                lab2.Text = instrumentName;

                // Quantity edits start reaching the group only from here. If the group or its
                // instrument is null, this is never reached and spinner changes are ignored for
                // the dialog's lifetime.
                updatingMAMSettings = true;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Called from the timer thread, so it re-posts itself to the UI thread through the OK
        /// button's BeginInvoke and returns. On the UI thread it enables OK only when no account is
        /// incorrect and at least one is valid.
        /// </summary>
        private void updateMamRejectMessage()
        {
            try
            {
                if (mamGroup == null)
                {
                    return;
                }

                if (this.advancedButton1.InvokeRequired)
                {
                    this.advancedButton1.BeginInvoke(new RefreshHandler(updateMamRejectMessage));
                    return;
                }

                advancedButton1.Enabled = (mamGroup.IncorrectAccountCount == 0) && (mamGroup.ValidAccountsCount > 0);

                if (mamGroup.IncorrectAccountCount > 0)
                {
                    // The mixed-type warning takes precedence over the count message; for example,
                    // three incorrect accounts without mixed types show "(3) " followed by the
                    // translated text.
                    if (mamGroup.HasMixedTypes == true)
                    {
                        errorLabel.Text = Charting.Localization2.Translate("panel.MamAccountMrg.Warning.MixingType");
                    }
                    else
                    {
                        errorLabel.Text = "(" + mamGroup.IncorrectAccountCount.ToString() + ") " + Charting.Localization2.Translate("panel.MamAccountMrg.Warning.NoMatchCondition");
                    }
                    pictureBox1.Visible = true;
                }
                else
                {
                    errorLabel.Text = "";
                    pictureBox1.Visible = false;
                }
            }
            catch ( Exception ex )
            {
                com.TalnoNor.Trading.util.Utils.LogException( ex );
            }
        }
        #endregion Update MAM data

        #region Static Functions

        /// <summary>
        /// Shows a MAM confirmation dialog. The dialog manages the validation and the messages.
        /// </summary>
        public static DialogResult ShowMamConfirmation(
            AccountGroup group, 
            String confirmMessage, List<OrderTypes.GroupOperation> accs)
        {
            // Returns Yes after OK, or Cancel after Cancel or Escape, or when the group or its
            // instrument is null at confirmation.
            DialogResult res;
            using (MamConfirmForm dlg = new MamConfirmForm(group, confirmMessage, accs))
            {
                res = dlg.ShowDialog();
            }            
            return res;
        }

        /// <summary>
        /// Applies the group's allocated quantities to the accounts and closes the dialog.
        /// </summary>
        public void ConfirmAllocations()
        {
            // For each operation whose account resolves, the matching group entry is found by
            // comparing references between GetAccount() and LinkedAccount. A selected,
            // non-excluded entry with a positive quantity sets that quantity as the limit for
            // every instrument key in the operation's balances; any other matching entry clears
            // the balances. Operations with no matching entry are left unchanged.
            try
            {
                if (mamGroup == null || mamGroup.Instrument == null)
                {
                    // Without a group or instrument, the whole caller list is emptied before the
                    // dialog cancels.
                    accounts.Clear();

                    DialogResult = DialogResult.Cancel;
                    return;
                }

                if (advAccDetHolder != null)
                {
                    // Margin is recalculated once more on the UI thread before quantities are
                    // read, instead of relying on the last timer tick.
                    advAccDetHolder.RecalculateMargin();
                }

                for (int i = 0; i < accounts.Count; ++i)
                {
                    if (accounts[i].account == null || accounts[i].account.GetAccount() == null)
                    {
                        continue;
                    }

                    for (int j = 0; j < mamGroup.Accounts.Count; ++j)
                    {
                        if (accounts[i].account.GetAccount() == mamGroup.Accounts[j].LinkedAccount)
                        {
                            if (mamGroup.Accounts[j].IsSelected && !mamGroup.Accounts[j].IsExcluded && mamGroup.Accounts[j].GetQuantity() > 0.0)
                            {
                                // The keys are copied to an array first, so changes that
                                // AddDescriptionLimit makes to balances cannot break the
                                // enumeration.
                                InstrumentDescription[] dscs = new InstrumentDescription[accounts[i].balances.Count];
                                accounts[i].balances.Keys.CopyTo(dscs, 0);

                                for (int s = 0; s < dscs.Length; ++s)
                                {
                                    accounts[i].AddDescriptionLimit(dscs[s], mamGroup.Accounts[j].GetQuantity(), mamGroup.Accounts[j].GetQuantity(), 1.0, null); 
                                }                                
                            }
                            else
                            {   
                                //uncheck account
                                accounts[i].balances.Clear();
                            }
                            // Only the first group entry that matches an account is used.
                            break;
                        }
                    }
                }                
            }
            catch ( Exception ex )
            {
                com.TalnoNor.Trading.util.Utils.LogException( ex );
            }
            // On a modal form, setting DialogResult closes it. This line is also reached after a
            // logged exception in the loop, so the caller still gets Yes.
            DialogResult = DialogResult.Yes;
        }

        private void butOK_Click(object sender, EventArgs e)
        {
            ConfirmAllocations();
        }
        
        private void butCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        #endregion Static Functions

        private MamAccountManagerPanel advAccDetHolder;
        /// <summary>
        /// Holds the object returned by Clone(); it is nulled by ReleaseResources, which is why
        /// every handler checks for null.
        /// </summary>
        private AccountGroup mamGroup;
        /// <summary>
        /// Parsed once in updateMamData, which overwrites it with the placeholder-stripped text.
        /// </summary>
        private string message = "";
        private System.Threading.Timer updateContractStatusTimer;
        /// <summary>
        /// Gate for numQuantity_ValueChanged; it is set only at the end of a successful
        /// updateMamData.
        /// </summary>
        private bool updatingMAMSettings;
        /// <summary>
        /// The caller's list, changed in place by ConfirmAllocations.
        /// </summary>
        private List<OrderTypes.GroupOperation> accounts;
        /// <summary>
        /// Set and cleared only by the timer callback, around each recalculation.
        /// </summary>
        private bool isUpdatingContractStatus;
        private System.ComponentModel.IContainer components = null;
        private AdvancedButton butCancel;
        private AdvancedButton advancedButton1;
        private Panel panelTop;
        private AdvancedNumeric numQuantity;
        private AdvancedLabel lab1;
        private Panel panelCenter;
        private Panel panelBottom;
        private AdvancedLabel lab2;
        private AdvancedLabel errorLabel;
        private AdvancedPictureBox pictureBox1;
        private AdvancedComboBox cbAllocationType;
        private AdvancedLabel labAllocationType;
        private Panel panelIncorrectAcc;
        private AdvancedButton excludeButton;
        private AdvancedButton nextButton;
        private AdvancedButton prevButton;
        private AdvancedButton viewButton;
    } // end class MamConfirmForm  
}
