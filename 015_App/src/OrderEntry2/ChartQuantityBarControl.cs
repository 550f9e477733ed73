/*
 * Shows a floating bar over a chart that gathers order-entry inputs (quantity, time in force,
 * optional leverage, an overnight toggle and single/OCO mode) and has a settings button. The bar
 * hides while the chart starts loading new history, and shows again once loading ends, as
 * ControlVisible asks, but only if the chart has data. LayoutControls places the children from
 * left to right and sets the bar's width to the settings button's right edge. Each paint then
 * repositions the bar inside the chart's plot area unless the user is dragging it by its left-edge
 * handle. Callers fill the bar through SetLeverages, LoadTifOptions and ApplyInstrumentSettings,
 * and read the choices back through the public properties. ExpireDate is shared by LoadTifOptions,
 * the TIF combo handler and ProcessCommand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
    /// <summary>
    /// Receives combo-box commands both as the typed AdvancedComboBoxCommand and by name, through
    /// the string ProcessCommand that parses the name into that enum.
    /// </summary>
    public class ChartQuantityBarControl : UserControl, IThemeable, ICommandTarget, App.Shared.ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost
    {
        /// <summary>
        /// Raised with the button's own sender and arguments whenever the single or OCO button
        /// changes its checked state; the bar adds no data of its own.
        /// </summary>
        public event EventHandler SingleOcoCheckedChanged;

        private readonly Charting.AdvancedChartControl chart;
        private AdvancedComboBox tifComboBox;
        private LeverageListControl leverageListControl;
        private NumericComboCtrl quantityNumeric;
        private Panel orderButtonsPanel;
        private AdvancedButton singleOrderButton;
        private AdvancedButton ocoOrderButton;
        private AdvancedButton settingsButton;
        private AdvancedButton overnightButton;
        /// <summary>
        /// True from a mouse-down inside the drag handle until the next mouse-up; while it is set,
        /// OnPaint skips ResetPosition so the drag is not undone.
        /// </summary>
        private bool isDragging = false;
        private Pen separatorPen;
        /// <summary>
        /// Mouse point, in bar coordinates, where the drag began; MoveTo subtracts it so the bar
        /// keeps the same offset under the cursor, and ResetPosition clears it to Point.Empty.
        /// </summary>
        private Point dragStartPoint;
        /// <summary>
        /// A strip 10 pixels wide down the bar's left edge, rebuilt on each resize; only a press
        /// inside it starts a drag.
        /// </summary>
        private Rectangle dragHandleRectangle;
        /// <summary>
        /// Area, in parent coordinates, that MoveTo clamps the bar into; ResetPosition recomputes
        /// it.
        /// </summary>
        private Rectangle boundsRectangle;
        /// <summary>
        /// The visibility the owner asked for; the real Visible follows it only while the chart has
        /// data.
        /// </summary>
        private bool controlVisible = false;
        /// <summary>
        /// DateTime.MinValue means no expire date has been chosen yet, and LoadTifOptions then
        /// allows the default date to be applied.
        /// </summary>
        private DateTime expireDate = DateTime.MinValue;
        private bool showOrderButtons;
        private bool leverageVisible;
        private bool overnightVisible;
        /// <summary>
        /// When true, MoveTo ignores the mouse and centres the bar horizontally at VerticalOffset
        /// from the top; a new parent sets it, and starting a drag clears it so a dropped bar stays
        /// where it was put.
        /// </summary>
        private bool autoPosition;
        private int verticalOffset = 15;
        public bool ControlVisible
        {
            get
            {
                return this.controlVisible;
            }

            // The requested value is always stored, but Visible is set only when the chart has
            // data; otherwise OnChartDataLoaded applies it after loading.
            set
            {
                this.controlVisible = value;
                if (!this.chart.IsDataEmpty)
                {
                    this.Visible = value;
                }
            }
        }

        public DateTime ExpireDate
        {
            get
            {
                return this.expireDate;
            }

            set
            {
                this.expireDate = value;
            }
        }

        public bool ShowOrderButtons
        {
            get
            {
                return this.showOrderButtons;
            }

            set
            {
                // Relayout is needed because LayoutControls gives a hidden panel a width of 0,
                // which moves the settings button and shrinks the bar.
                this.showOrderButtons = value;
                this.orderButtonsPanel.Visible = value;
                this.LayoutControls();
            }
        }

        public void SetLeverageVisible(bool value)
        {
            // Sets both the field that LayoutControls reads and the control's Visible in one
            // statement, then relayouts so the controls after it shift.
            this.leverageListControl.Visible = this.leverageVisible = value;
            this.LayoutControls();
        }

        public bool IsOcoChecked
        {
            get
            {
                // OCO counts only while the order buttons are shown; a checked OCO button inside a
                // hidden panel reads as false.
                return this.ShowOrderButtons && this.ocoOrderButton != null && this.ocoOrderButton.Checked;
            }
        }

        public decimal Quantity
        {
            get
            {
                return this.quantityNumeric.NumericValue;
            }
        }

        public bool? OvernightChecked
        {
            get
            {
                // null means the overnight option is not offered, which differs from an unchecked
                // false.
                if (!this.OvernightVisible) return null;
                return this.overnightButton.Checked;
            }
        }

        public int SelectedTif
        {
            get
            {
                // Needs a selected item to exist; LoadTifOptions falls back to the first item when
                // the wanted value is not in the list.
                return (int)((Utils.ComboItem)this.tifComboBox.SelectedItem).value;
            }
        }

        public short? Leverage
        {
            get
            {
                return this.leverageListControl.SelectedLeverage;
            }
        }

        public int VerticalOffset
        {
            get
            {
                return this.verticalOffset;
            }

            set
            {
                this.verticalOffset = value;
            }
        }

        public bool OvernightVisible
        {
            get
            {
                return this.overnightVisible;
            }

            set
            {
                this.overnightVisible = value;
                this.overnightButton.Visible = value;
                this.LayoutControls();
            }
        }

        /// <summary>
        /// The order matters: InitializeControls creates the children that LayoutControls positions
        /// and that ThemeChanged styles. The 10-pixel left padding leaves room for the drag handle,
        /// and the 30-pixel height matches the settings button.
        /// </summary>
        public ChartQuantityBarControl(Charting.AdvancedChartControl advancedChart)
        {
            DoubleBuffered = true;
            this.Padding = new Padding(10, 3, 0, 2);
            Size panelSizeDefault = new Size(0, 30);
            MinimumSize = panelSizeDefault;
            Size = panelSizeDefault;
            Dock = DockStyle.None;

            this.chart = advancedChart;
            // Loading new history hides the bar at once through OnChartDataCleared.
            this.chart.LoadHistoryNewStarted += this.OnChartDataCleared;
            // Shown again once the chart has finished loading its data (AllLoadingFinished).
            this.chart.AllLoadingFinished += this.OnChartDataLoaded;
            this.chart.AddLayoutChangedHandler(this.OnChartLayoutChanged);
            this.InitializeControls();
            this.LayoutControls();
            this.ThemeChanged();
        }

        private void OnChartLayoutChanged()
        {
            // The chart lays its windows out on its history load thread too: the bar is redrawn on its own thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(this.OnChartLayoutChanged));
                return;
            }
            // The chart has no float windows (a float price scale would reserve space above the bar),
            // so the bar keeps its offset of 15.
            var nextFloatWindowReservedSpace = 0;
            this.VerticalOffset = 15 + nextFloatWindowReservedSpace;
            // Invalidate leads to OnPaint, whose ResetPosition moves the bar to the new offset
            // unless a drag is in progress.
            this.Invalidate();
        }

        private void OnChartDataLoaded()
        {
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the raising thread waits until the UI thread has
                // applied the visibility.
                Invoke(new Action(this.OnChartDataLoaded));
                return;
            }

            // A chart that loaded no bars leaves visibility unchanged.
            if (this.chart != null && !this.chart.IsDataEmpty)
                Visible = this.controlVisible;
        }

        private void OnChartDataCleared()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(this.OnChartDataCleared));
                return;
            }
            // Hides the bar whatever ControlVisible says; the stored request is kept for
            // OnChartDataLoaded.
            Visible = false;
        }

        public void SetLeverages(List<short> leverages)
        {
            this.leverageListControl.SetLeverages(leverages);
        }

        public void LoadTifOptions(ArrayListCustom items, int defaultTiffType, DateTime defaultDateTime, int? currentTif = null, bool setExpireTime = true)
        {
            // Raising the flag makes TifComboBox_SelectedIndexChanged ignore the selection changes
            // made below.
            this.isUpdatingTif = true;

            if (items == null || items.Count == 0)
            {
                return;
            }

            try
            {
                var newItems = new ArrayListCustom();

                foreach (Utils.ComboItem item in items)
                {
                    var newItem = item.MemberWizeClone();
                    newItems.Add(newItem);
                }

                // Each item goes through MemberWizeClone into a new list, and that list becomes
                // the combo's items.
                this.tifComboBox.Items = newItems;

                int newSelectedTif = defaultTiffType;
                // If the combo still reports a selected item after its items were replaced, that
                // value wins over defaultTiffType.
                if (this.tifComboBox.SelectedItem != null)
                    newSelectedTif = (int)((Utils.ComboItem)this.tifComboBox.SelectedItem).value;

                // If the wanted value is not in the list, the first item is selected instead.
                if (!Bindings2.ComboBoxHelper.SelectValue(this.tifComboBox, newSelectedTif) && this.tifComboBox.Items.Count > 0)
                    this.tifComboBox.SelectedIndex = 0;

                // Keeps setExpireTime only if it was requested and either no expire date is set
                // yet or the instrument is a future whose last trade date falls before the stored
                // date. For example, a future whose last trade date is before a stored ExpireDate
                // gets defaultDateTime again.
                setExpireTime = (setExpireTime && (this.ExpireDate == DateTime.MinValue || (this.chart.CurrentInstrument.isFutureSymbol() && this.chart.CurrentInstrument.LastTradeDate < this.ExpireDate)));

                // Only the TIF values 11003 and 11005 take the default date.
                if (setExpireTime && this.tifComboBox.SelectedItem != null)
                    if ((int)((Utils.ComboItem)this.tifComboBox.SelectedItem).value == 11003 || (int)((Utils.ComboItem)this.tifComboBox.SelectedItem).value == 11005)
                        this.ExpireDate = defaultDateTime;
            }
            catch (Exception)
            {

            }
            finally
            {
                // The combo's date entries are rebuilt from ExpireDate, and the flag is lowered,
                // even when the body throws.
                OrderEntry.AdvancedOrderEntry.AppendTifDatesToCombo(this.ExpireDate, this.tifComboBox);
                this.isUpdatingTif = false;
            }
        }
        /// <summary>
        /// Starts true, so TIF selection events raised before the first LoadTifOptions finishes
        /// skip ApplyExpireTimeToTif.
        /// </summary>
        private bool isUpdatingTif = true;
        /// <summary>
        /// Creates and sizes the children to fit the 30-pixel bar; positions are left to
        /// LayoutControls.
        /// </summary>
        private void InitializeControls()
        {
            this.quantityNumeric = new NumericComboCtrl();
            this.quantityNumeric.ControlName = "ChartQuantityBar.quantityNumeric";
            this.quantityNumeric.Size = new Size(112, 25);
            this.quantityNumeric.GetNumericControl().TradingNumeric = true;

            // Панель для отдельного позиционирования контроллов однооких/однотипных заявоок
            this.orderButtonsPanel = new Panel();
            this.orderButtonsPanel.Size = new Size(86, 25);
            // Hands back both order-type buttons with OrderTypeButton_CheckedChanged already
            // attached.
            OrderEntry.NewStyleOrderEntryPanel.CreateSingleOcoButtons(out this.singleOrderButton, out this.ocoOrderButton, OrderTypeButton_CheckedChanged);
            singleOrderButton.Name = "ChartQuantityBar.singleOrderButton";
            singleOrderButton.Size = new Size(43, 25);
            singleOrderButton.MinimumSize = new Size(0, 25);
            singleOrderButton.AutoSize = true;
            singleOrderButton.Dock = DockStyle.Left;
            ocoOrderButton.Name = "ChartQuantityBar.ocoOrderButton";
            ocoOrderButton.Size = new Size(43, 25);
            ocoOrderButton.MinimumSize = new Size(0, 25);
            ocoOrderButton.AutoSize = true;
            ocoOrderButton.Dock = DockStyle.Left;
            // Docking to the left starts with the control added last, so the single button ends up
            // to the left of the OCO button.
            this.orderButtonsPanel.Controls.Add(this.ocoOrderButton);
            this.orderButtonsPanel.Controls.Add(this.singleOrderButton);

            this.tifComboBox = new AdvancedComboBox();
            this.tifComboBox.Name = "ChartQuantityBar.tiffComboBox";
            this.tifComboBox.SelectedIndexChanged += TifComboBox_SelectedIndexChanged;
            // Choosing the already selected TIF again also runs the handler, so the expire-time
            // step can be repeated.
            this.tifComboBox.OnSameItemSelected += TifComboBox_SelectedIndexChanged;
            this.tifComboBox.Size = new Size(110, 23);

            this.leverageListControl = new LeverageListControl();
            this.leverageListControl.Name = "ChartQuantityBar.leverageListControl";
            this.leverageListControl.SetLabelVisible(false);
            this.leverageListControl.Size = new Size(110, 25);
            this.leverageListControl.Visible = false;

            this.settingsButton = new AdvancedButton();
            this.settingsButton.Name = "ChartQuantityBar.settingsButton";
            this.settingsButton.Size = new Size(30, 30);
            this.settingsButton.ImageAlign = ContentAlignment.MiddleCenter;
            // A button on its own, not part of a group (Single).
            this.settingsButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            this.settingsButton.Click += SettingsButton_Click;

            this.overnightButton = new AdvancedButton();
            this.overnightButton.Name = "ChartQuantityBar.overnightButton";
            this.overnightButton.Size = new Size(25, 25);
            this.overnightButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.overnightButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            this.overnightButton.AutoCheckOnClick = true;
            // Starts checked when Utils.isInNightSession is true at the moment the bar is built.
            this.overnightButton.Checked = Utils.isInNightSession;

            this.Controls.Add(this.tifComboBox);
            this.Controls.Add(this.leverageListControl);
            this.Controls.Add(this.orderButtonsPanel);
            this.Controls.Add(this.quantityNumeric);
            this.Controls.Add(this.settingsButton);
            this.Controls.Add(this.overnightButton);
        }

        /// <summary>
        /// At the initial sizes, the quantity control spans 10 to 122 and the TIF combo 132 to 242.
        /// With no leverage or overnight and the buttons shown, the 86-pixel panel spans 252 to
        /// 338, the settings button starts at 343, and the bar becomes 373 wide.
        /// </summary>
        private void LayoutControls()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(this.LayoutControls));
                return;
            }

            const int controlSpace = 10;

            int nextControlX = this.Padding.Left;

            this.quantityNumeric.Location = new Point(nextControlX, this.Padding.Top);
            nextControlX = this.quantityNumeric.Right + controlSpace;

            this.tifComboBox.Location = new Point(nextControlX, this.Padding.Top);
            nextControlX = this.tifComboBox.Right + controlSpace;

            if (this.leverageVisible == true)
            {
                this.leverageListControl.Location = new Point(nextControlX, this.Padding.Top);
                // The leverage control lays out its own children before its Right edge is read.
                this.leverageListControl.LayoutControls(0, 0, 0, 110);
                nextControlX = this.leverageListControl.Right + controlSpace;
            }

            if (this.OvernightVisible)
            {
                this.overnightButton.Location = new Point(nextControlX, this.Padding.Top);
                nextControlX = this.overnightButton.Right + controlSpace;
            }

            this.orderButtonsPanel.Location = new Point(nextControlX, this.Padding.Top);
            this.orderButtonsPanel.Width = this.showOrderButtons ? (this.ocoOrderButton.Width + this.singleOrderButton.Width) : 0;
            // Only half the gap is used here. When the panel is hidden it has width 0, so the
            // settings button sits 5 pixels after where the panel starts.
            nextControlX = this.orderButtonsPanel.Right + controlSpace / 2;

            // Placed at Y 0 rather than Padding.Top because the button is the bar's full 30-pixel
            // height.
            this.settingsButton.Location = new Point(nextControlX, 0);

            // если если много элементов в компоненте, то на панели их не будет видно, поэтому устанавливаем максимальную длину панели
            this.Width = this.settingsButton.Right;
        }
        /// <summary>
        /// Builds a rounded outline from four corner arcs in 7-pixel squares and closes it.
        /// Anything outside this Region is neither drawn nor hit by the mouse, and OnResize calls
        /// this so the outline tracks the size.
        /// </summary>
        private void UpdateRegion()
        {
            const int Radius = 7;

            var FormRectangle = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);

            using (var GP = new System.Drawing.Drawing2D.GraphicsPath())
            {
                GP.AddArc(FormRectangle.X, FormRectangle.Y, Radius, Radius, 180, 100);
                GP.AddArc(FormRectangle.X + FormRectangle.Width - Radius, FormRectangle.Y, Radius, Radius, 270, 100);
                GP.AddArc(FormRectangle.X + FormRectangle.Width - Radius, FormRectangle.Y + FormRectangle.Height - Radius, Radius, Radius, 0, 90);
                GP.AddArc(FormRectangle.X, FormRectangle.Y + FormRectangle.Height - Radius, Radius, Radius, 90, 100);
                GP.CloseAllFigures();
                this.Region = new Region(GP);
            }

            Invalidate();
        }

        public void ApplyInstrumentSettings(Trading.Orders.IInstrument instrument, Account account, SessionSettings sessionSettings, Dictionary<string, OrderEntry.ControlParameter> controlsParams, OrderEntry.DefaultValueUpdate updateToDefaultValue)
        {
            // When the UPDATE_QUANTITY flag is set, the starting value comes from the "Quantity"
            // parameter; otherwise the current value is kept. controlsParams must have a
            // "Quantity" key, or the indexer throws.
            double quantityOld = (updateToDefaultValue & OrderEntry.DefaultValueUpdate.UPDATE_QUANTITY) == OrderEntry.DefaultValueUpdate.UPDATE_QUANTITY ? (double)controlsParams["Quantity"].noQoute : (double)this.quantityNumeric.NumericValue;

            // The value is captured before ProcessCodeParams reconfigures the control for the
            // instrument, and written back right after.
            Bindings2.ComboBoxHelper.ProcessCodeParams(this.quantityNumeric, instrument, sessionSettings, account);

            AdvancedNumeric.SetNumericValue(this.quantityNumeric.GetNumericControl(), quantityOld);

            // The step of the quantity control is the "Quantity" parameter's step.
            this.quantityNumeric.Increment = controlsParams["Quantity"].maxIncrement;
        }

        #region OnPaint

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Repositioning happens on every paint, so chart layout and size changes are
                // applied here unless the user is dragging.
                if (!this.isDragging)
                    this.ResetPosition(e.Graphics);
                base.OnPaint(e);
                // These two short lines at x 3 and 6 mark the grip inside the 10-pixel drag
                // handle.
                e.Graphics.DrawLine(this.separatorPen, new Point(3, 3), new Point(3, 26));
                e.Graphics.DrawLine(this.separatorPen, new Point(6, 3), new Point(6, 26));
                // Draws a separator 5 pixels right of each visible child, in the middle of the
                // 10-pixel gap; for example, the quantity control ends at 122, so its line is at
                // 127.
                if (this.separatorPen != null)
                    for (var i = 0; i < this.Controls.Count; i++)
                        if (this.Controls[i].Visible)
                            e.Graphics.DrawLine(this.separatorPen, new Point(this.Controls[i].Right + 5, 0), new Point(this.Controls[i].Right + 5, Height));
            }
            catch (Exception Ex)
            {
                // Errors while painting are logged and do not escape the paint call.
                Utils.LogException(Ex);
            }
        }

        #endregion 

        #region On [Control]

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the SizeAll cursor that OnMouseMove may have set over the handle.
            Cursor = null;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!this.dragHandleRectangle.Contains(e.Location))
                return;
            this.orderButtonsPanel.Focus();
            this.isDragging = true;
            // Turning off auto positioning makes later repositioning only clamp the dropped bar,
            // never centre it again.
            this.autoPosition = false;
            this.dragStartPoint = e.Location;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.isDragging = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor = this.dragHandleRectangle.Contains(e.Location) ? Cursors.SizeAll : null;
            if (this.isDragging)
            {
                // e.Location is in bar coordinates, which move with the bar, so each move adds
                // only the change since the grab. Grabbed at (4,10) with the mouse now at (9,12),
                // the bar shifts 5 right and 2 down.
                MoveTo(e.Location);
                Invalidate();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Each new parent resets the bar to auto positioning, and BringToFront keeps it drawn
            // above the chart's other children.
            this.autoPosition = true;
            BringToFront();
            if (this.Parent != null)
                this.Parent.ClientSizeChanged += this.Parent_ClientSizeChanged;
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // The handle is rebuilt at the new height, and the rounded region is redrawn for the
            // new size.
            this.dragHandleRectangle = new Rectangle(Point.Empty, new Size(10, Height));
            this.UpdateRegion();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Recomputes the position with no Graphics, so GetChartDisplayRectangle makes a
            // temporary one.
            this.ResetPosition(null);
            if (!this.Visible)
            {
                // A hidden bar closes the quantity dropdown so it is not left open by itself.
                this.quantityNumeric.CloseDropDown();
            }

            base.OnVisibleChanged(e);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Detaches from the parent and chart events so they stop calling into this control once it
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.Parent != null)
            {
                this.Parent.ClientSizeChanged -= this.Parent_ClientSizeChanged;
            }

            if (this.chart != null)
            {
                this.chart.LoadHistoryNewStarted -= this.OnChartDataCleared;
                this.chart.AllLoadingFinished -= this.OnChartDataLoaded;
                this.chart.RemoveLayoutChangedHandler(this.OnChartLayoutChanged);
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Utils

        /// <summary>
        /// Takes the chart's plot area as bounds, or the parent's client rectangle if the plot area
        /// is wider or taller than that. Clearing dragStartPoint and moving to Point.Empty keeps
        /// the current Location unless auto positioning applies, so the bar is only clamped.
        /// </summary>
        private void ResetPosition(Graphics graphics)
        {
            this.boundsRectangle = this.GetChartDisplayRectangle(graphics);
            if (this.Parent != null)
                if (this.boundsRectangle.Width > this.Parent.ClientRectangle.Width || this.boundsRectangle.Height > this.Parent.ClientRectangle.Height)
                    this.boundsRectangle = this.Parent.ClientRectangle;
            this.dragStartPoint = Point.Empty;
            this.MoveTo(Point.Empty);
        }

        /// <summary>
        /// Adds the mouse offset from dragStartPoint to the current Location, or in auto mode
        /// computes a centred spot, and then clamps the result into boundsRectangle.
        /// </summary>
        private void MoveTo(Point newLocation)
        {
            int newX = Location.X - this.dragStartPoint.X + newLocation.X;
            int newY = Location.Y - this.dragStartPoint.Y + newLocation.Y;

            if (this.autoPosition)
            {
                // Centring is measured from 0, not from boundsRectangle.X, and the clamping below
                // corrects it. Bounds 800 wide and a bar 373 wide give 400 - 186 = 214; Y is
                // VerticalOffset unless Height plus the offset exceeds the bounds height, then 0.
                newX = Math.Max(this.boundsRectangle.Width / 2 - this.Width / 2, 0);
                newY = this.Height + this.VerticalOffset > boundsRectangle.Height ? 0 : this.VerticalOffset;
            }

            if (newX < this.boundsRectangle.X)
            {
                // A bar wider than the bounds is right-aligned, so it overflows on the left side.
                if (this.boundsRectangle.Width < Width)
                {
                    newX = this.boundsRectangle.Right - Width;
                }
                else
                {
                    newX = this.boundsRectangle.X;
                }
            }
            else if (newX + Width > this.boundsRectangle.Right)
            {
                newX = this.boundsRectangle.Right - Width;
            }

            if (newY < this.boundsRectangle.Y)
            {
                // A bar taller than the bounds is bottom-aligned, so it overflows at the top.
                if (this.boundsRectangle.Height < Height)
                {
                    newY = this.boundsRectangle.Bottom - Height;
                }
                else
                {
                    newY = this.boundsRectangle.Y;
                }
            }
            else if (newY + Height > this.boundsRectangle.Bottom)
            {
                newY = this.boundsRectangle.Bottom - Height;
            }

            Location = new Point(newX, newY);
        }

        /// <summary>
        /// With a chart windows container, the area starts after the left axis, with its width
        /// reduced by both axis widths and its height capped by the chart and parent heights.
        /// Otherwise it is the parent's client rectangle, or Rectangle.Empty when there is no
        /// parent.
        /// </summary>
        private Rectangle GetChartDisplayRectangle(Graphics gr)
        {
            Rectangle ChartDisplayRectangle = Rectangle.Empty;

            if (this.chart?.WindowsContainer != null)
            {
                Charting.LayoutInfo priceScaleLayoutInfo;
                if (gr == null)
                {
                    // With no Graphics given, a temporary one is made from this control and
                    // disposed after the measurement.
                    using (Graphics tempGraphics = this.CreateGraphics())
                    {
                        priceScaleLayoutInfo = this.chart.GetAdvancedChartPriceScaleLayoutInfo(tempGraphics);
                    }
                }
                else
                {
                    priceScaleLayoutInfo = this.chart.GetAdvancedChartPriceScaleLayoutInfo(gr);
                }

                ChartDisplayRectangle.X = priceScaleLayoutInfo.LeftAxisWidth;
                ChartDisplayRectangle.Y = this.chart.WindowsContainer.LayoutRect.Y;
                ChartDisplayRectangle.Width = Math.Min(this.chart.WindowsContainer.LayoutRect.Width, this.Parent.ClientRectangle.Width) - priceScaleLayoutInfo.LeftAxisWidth - priceScaleLayoutInfo.PriceScaleWidth;
                // The time scale is drawn inside the windows area (no price-scale window of its own), so
                // the height runs to the chart's bottom.
                ChartDisplayRectangle.Height = Math.Min(this.chart.ClientRectangle.Height, this.Parent.ClientRectangle.Height);
            }
            else if (this.Parent != null)
            {
                ChartDisplayRectangle = this.Parent.ClientRectangle;
            }

            return ChartDisplayRectangle;
        }

        private void Parent_ClientSizeChanged(object sender, EventArgs e)
        {
            // Resets only when the bar's top-left corner lies outside the resized parent.
            if (Location.X > this.Parent.ClientRectangle.Width || Location.Y > this.Parent.ClientRectangle.Height)
            {
                this.ResetPosition(null);
            }
        }

        private void OrderTypeButton_CheckedChanged(object sender, EventArgs e)
        {
            SingleOcoCheckedChanged?.Invoke(sender, e);
        }

        private void SettingsButton_Click(object sender, EventArgs e)
        {
            // The bar does not open settings itself; it asks the chart's action processor to show
            // the quantity bar settings.
            chart.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ShowQuantityBarSettings, null, true), false);
        }

        private void TifComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ExpireDate is a property, so it is copied into a local that can be passed by ref,
            // and the result is stored back.
            var tmp_expireDate = this.ExpireDate;

            // Selections made by LoadTifOptions or ProcessCommand happen while the flag is raised
            // and are ignored here.
            if (!this.isUpdatingTif)
            {
                OrderEntry.AdvancedOrderEntry.ApplyExpireTimeToTif(tifComboBox, ref tmp_expireDate, tifComboBox.FindForm());
                this.ExpireDate = tmp_expireDate;
            }
        }

        /// <summary>
        /// Rereads the theme colours and images; the constructor calls it only after the children
        /// exist.
        /// </summary>
        public void ThemeChanged()
        {
            this.quantityNumeric?.ThemeChanged();

            ThemeColors themeColors = AppContext2.Instance.ThemeColors.Colors;

            this.BackColor = themeColors.ChartQuantityBar_BackgroundColor;

            var backgroundBrush = BrushFactory.CreateSolidBrush(themeColors.ChartQuantityBar_BackgroundColor);
            var backgroundHoverBrush = BrushFactory.CreateSolidBrush(themeColors.Button_Toolbar_BackgroundHoverColor);
            var backgroundDisabledBrush = BrushFactory.CreateSolidBrush(themeColors.Button_Toolbar_BackgroundDisabledColor);
            var backgroundPressedBrush = BrushFactory.CreateSolidBrush(themeColors.Button_Toolbar_BackgroundPressedColor);
            var backgroundCheckedHoverBrush = BrushFactory.CreateSolidBrush(themeColors.Button_Toolbar_BackgroundCheckedHoverColor);

            this.separatorPen = BrushFactory.CreatePen(themeColors.ChartQuantityBar_SeparatorColor);

            var newButtonUnchechedImage = AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.chart_quantity_bar_overnight_button_default.png", false);
            var newButtonChechedImage = AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.chart_quantity_bar_overnight_button_checked.png", false);

            // The style table (016 ButtonStyleMap) has no "none blue" style: the toolbar's image button
            // style, whose images are replaced below.
            var newButtonStyle = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
            // The same image for all four unchecked states and all four checked states means only
            // the checked state changes how the overnight button looks.
            newButtonStyle.SetUncheckedImages(newButtonUnchechedImage, newButtonUnchechedImage, newButtonUnchechedImage, newButtonUnchechedImage);
            newButtonStyle.SetCheckedImages(newButtonChechedImage, newButtonChechedImage, newButtonChechedImage, newButtonChechedImage);
            this.overnightButton.ApplyStyles(newButtonStyle);

            this.settingsButton.ApplyCustomBackgroundStyle(backgroundBrush, backgroundHoverBrush, backgroundDisabledBrush, backgroundPressedBrush, backgroundCheckedHoverBrush);
            var newButtonImage = AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.chart_quantity_bar_settings_button_default.png", false);
            var newButtonHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.chart_quantity_bar_settings_button_hover.png", false);
            // Every state uses the default image except the second argument, the hover image.
            this.settingsButton.ApplyImages(newButtonImage, newButtonHoverImage, newButtonImage, newButtonImage, newButtonImage, newButtonImage, true);
        }

        /// <summary>
        /// Only the single button gets text; the OCO button gets just a tooltip. Relayout follows
        /// because the AutoSize single button changes width with the translated text.
        /// </summary>
        public void Localize()
        {
            if (singleOrderButton != null)
            {
                singleOrderButton.Text = Charting.Localization2.Translate("panel.newOrderEntry.singleOrderRadio");
                singleOrderButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.singleOrderRadio.descr");
            }

            if (ocoOrderButton != null)
            {
                ocoOrderButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.ocoOrderButton.descr");
            }

            this.leverageListControl?.Localize();

            LayoutControls();
        }

        /// <summary>
        /// Only AddGTDTime is handled, and it expects the date at parameters[1].
        /// </summary>
        public void ProcessCommand(AdvancedComboBoxCommand command, params object[] parameters)
        {
            switch (command)
            {
                case AdvancedComboBoxCommand.AddGTDTime:
                    this.ExpireDate = (DateTime)parameters[1];
                    try
                    {
                        // The flag stops this programmatic selection from calling
                        // ApplyExpireTimeToTif again.
                        isUpdatingTif = true;
                        Bindings2.ComboBoxHelper.SelectValue(this.tifComboBox, 11003);
                        (this.tifComboBox.SelectedItem as Utils.ComboItem).Text = Charting.Localization2.Translate("property." + Charting.ActiveTradeManager.GetTifName(11003)) + " " + this.ExpireDate.ToShortDateString();
                        this.tifComboBox.Refresh();
                    }
                    finally
                    {
                        isUpdatingTif = false;
                    }
                    break;
                default:
                    break;
            }
        }

        public void ProcessCommand(string command, params object[] parameters)
        {
            AdvancedComboBoxCommand advancedComboBoxCommand;
            // Names that don't parse are ignored; this TryParse overload is case-sensitive.
            if (Enum.TryParse(command, out advancedComboBoxCommand)) ProcessCommand(advancedComboBoxCommand, parameters);
        }
        #endregion
    }
}
