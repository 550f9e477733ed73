using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TradeGraphics;

namespace OrderEntry2
{
    /// <summary>
    /// Control for selecting a timeframe.
    /// </summary>
    public partial class TimeFrameSelector : System.Windows.Forms.UserControl, IThemeable, Controls2.IToolTipHost, ILocalizable
    {
        /// <summary>
        /// Action for changed value
        /// </summary>
        public event System.Action<System.Windows.Forms.Control, Parties.TimeFrame> TimeFrameChanged;

        /// <summary>
        /// Selected data interval
        /// </summary>
        private Parties.TimeFrame selectedTimeFrame;

        public Parties.TimeFrame SelectedTimeFrame
        {
            get
            {
                return selectedTimeFrame;
            }
            set
            {
                // A null value, or one whose text is "#hidden#", is ignored and the current
                // selection is kept.
                if (value == null || value.ToString() == "#hidden#")
                    return;

                selectedTimeFrame = value;
                // The shared UI-thread control decides whether to marshal, because the setter can
                // be reached from popup callbacks on other threads.
                if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
                {
                    Bindings2.ComboBoxHelper.UiThreadControl.Invoke(new Action(() =>
                    {
                        timeFrameButton.Text = selectedTimeFrame.ToString();
                    }));
                    // Returns after the synchronous Invoke so the button text is not written a
                    // second time from the calling thread.
                    return;
                }

                timeFrameButton.Text = selectedTimeFrame.ToString();          
            }
        }

        /// <summary>
        /// tooltip hint
        /// </summary>
        private String tooltip;

        public String Tooltip
        {
            get { return tooltip; }
            set
            {
                tooltip = value;
                timeFrameButton.Tooltip = tooltip;
            }
        }

        /// <summary>
        /// Timeframes to be added to context menu
        /// </summary>
        private static List<Parties.TimeFrame> defaultTimeFrames = null;

        /// <summary>
        /// This list is shared by every selector instance. Reassigning it in one popup changes the
        /// list offered by all of them.
        /// </summary>
        private static List<Parties.TimeFrame> timeFrames = new List<Parties.TimeFrame>();

        /// <summary>
        /// Whether the popup offers all time frames or only the selected one
        /// </summary>
        private Boolean showAllTimeFrames = true;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The time frame button
        /// </summary>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton timeFrameButton;

        public static List<Parties.TimeFrame> TimeFrames
        {
            get
            {
                // Takes one read of the field so a concurrent reassignment can't swap lists
                // between the null check and the copy. The copy protects the shared list from
                // callers.
                var k= timeFrames;
                if (k == null) return null;
                return k.ToList();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeFrameSelector"/> class.
        /// </summary>
        /// <doctype>Constructor</doctype>
        /// <docdatatype>None</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public TimeFrameSelector()
        {
            InitializeComponent();
            // The button does not open its own drop-down; clicking it shows the aggregation popup
            // instead.
            timeFrameButton.AutoExpandOnClick = false;
            timeFrameButton.Click += (obj, e) => ShowDropDown();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        }

        /// <summary>
        /// Initializes the default time frames.
        /// </summary>
        /// <doctype>Constructor</doctype>
        /// <docdatatype>None</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        static TimeFrameSelector()
        {
            // The intervals are in minutes, so 1440 is one day and 0 marks the user-defined entry.
            defaultTimeFrames = new List<Parties.TimeFrame>() {
                new Parties.TimeFrame(1,1), // 1 min
                new Parties.TimeFrame(5,1), // 5 min
                new Parties.TimeFrame(15,1), // 15 min
                new Parties.TimeFrame(60,1), // 1 hour
                new Parties.TimeFrame(240,1), // 4 hours
                new Parties.TimeFrame(1440,1), // 1 day
                new Parties.TimeFrame(0,1), // USER
            };

            // The entries added after the list use -1 as the second argument, the same value
            // LoadTimeFrames uses for every restored entry.
            defaultTimeFrames.Add(new Parties.TimeFrame(2011, -1, new Charting3.RangeSettings(string.Empty) { RangeSize = 1 }));
            defaultTimeFrames.Add(new Parties.TimeFrame(0, -1, Charting3.ChartMode.CreateMode(com.TalnoNor.Trading.cash.ChartDataType.Dynamic, 1, "10$0$100$100$False$True")));
            defaultTimeFrames.Add(new Parties.TimeFrame(1, -1, Charting3.ChartMode.CreateMode(com.TalnoNor.Trading.cash.ChartDataType.VolumeRange, 1, "10")));
            defaultTimeFrames.Add(new Parties.TimeFrame(1, -1, Charting3.ChartMode.CreateMode(com.TalnoNor.Trading.cash.ChartDataType.Renco, 1, "5$0$3")));
            defaultTimeFrames.Add(new Parties.TimeFrame(1, -1, Charting3.ChartMode.CreateMode(com.TalnoNor.Trading.cash.ChartDataType.Kagi, 1, "3")));
        }

        private void TimeFrameMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ToolStripMenuItem tsmi = sender as System.Windows.Forms.ToolStripMenuItem;
            // Only items that carry a Tag are acted on; GetToolstripItem always sets the Tag to a
            // clone of the time frame.
            if (tsmi != null && tsmi.Tag != null)
            {
                OnTimeFrameSelected(tsmi.Tag as Parties.TimeFrame);
            }
        }

        /// <summary>
        /// Shows the popup.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public void ShowDropDown(System.Drawing.Point location = default(System.Drawing.Point))
        {
            var zero = location;
            // The default Point (0,0) means no location was given, so the popup opens at the
            // screen position just below this control.
            if (location == default(System.Drawing.Point))
            {
                // When the control has a parent, Bounds is in the parent's coordinates, so the
                // parent converts it to screen coordinates.
                var buttonLocation = this.Parent != null ? this.Parent.RectangleToScreen(this.Bounds) : this.RectangleToScreen(this.Bounds);
                zero = new System.Drawing.Point(buttonLocation.Left, buttonLocation.Bottom);
            }

            Screens.ChartAggregationSelectorControl.ShowChartTypeDataIntervalPopup(showAllTimeFrames, instrumentProvider?.GetInstrument(), new Action< List<Parties.TimeFrame>>(
                (newItems) =>
                {
                    // Edits made in the popup replace the shared list for all instances, and that
                    // new list is what SettingsProperties saves.
                    timeFrames = newItems;
                }), new Action<Parties.TimeFrame>(OnTimeFrameSelected), (showAllTimeFrames? timeFrames: new List<Parties.TimeFrame>() { selectedTimeFrame }), selectedTimeFrame, zero, this.FindForm());
        }

        /// <summary>
        /// Shows the popup.
        /// </summary>
        /// <param name="parentForm">The popup owner.</param>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public void ShowDropDown(System.Windows.Forms.Form parentForm)
        {
            // A null owner falls back to placement below the control.
            if (parentForm != null)
            {
                Screens.ChartAggregationSelectorControl.ShowChartTypeDataIntervalPopup(showAllTimeFrames, instrumentProvider?.GetInstrument(), new Action<List<Parties.TimeFrame>>(
                    (newItems) =>
                    {
                        timeFrames = newItems;
                    }), new Action<Parties.TimeFrame>(OnTimeFrameSelected), (showAllTimeFrames ? timeFrames : new List<Parties.TimeFrame>() { selectedTimeFrame }), selectedTimeFrame, parentForm);
            }
            else
            {
                ShowDropDown();
            }
        }


        /// <summary>
        /// TF Clicked
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        private void OnTimeFrameSelected(Parties.TimeFrame obj)
        {
            // Goes through the setter, so a null or "#hidden#" value leaves the selection
            // unchanged. The event then still fires with the old selection if obj was not null.
            SelectedTimeFrame = obj;
            if (obj != null && TimeFrameChanged != null)
            {
                TimeFrameChanged(this, selectedTimeFrame);
            }
        }

        /// <summary>
        /// Updates the font of the button after a theme change
        /// </summary>
        public void ThemeChanged()
        {
            if (timeFrameButton != null)
            {
                timeFrameButton.Font = AppContext2.Instance.GetFonts().GetRegularFont();
            }
        }

        /// <summary>
        /// Updates the text
        /// </summary>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public void RefreshTexts()
        {
            if (SelectedTimeFrame != null)
            {
                timeFrameButton.Text = SelectedTimeFrame.ToString();
            }
            Tooltip = Charting.Localization2.Translate("chart.agregationType.Button.ToolTip");
            // This text becomes the header of the menu built by GetToolstripItem.
            ToolStripItemText = Charting.Localization2.Translate("autoHideToolStripItem.agreggationTypes");
        }

        #region Context menu

        /// <summary>
        /// Restores the shared list from saved layout properties. Any parse failure is swallowed
        /// and leaves the list as far as it was filled.
        /// </summary>
        public static void LoadTimeFrames(System.Collections.ArrayList properties)
        { 
            try
            {
                var l = PropertyItem.Find(properties, "TFInfoCellPopupScreen.tfInfoList");
                if(l != null)
                {
                    // The list is cleared before parsing, so a bad saved value can leave it empty
                    // or partly filled rather than at the defaults.
                    timeFrames.Clear();
                    var tfInfoList = SettingsSerializer.Deserialize<List<String>>(l.Value.ToString());
                    if (tfInfoList != null)
                    {
                        for (int i = 0; i < tfInfoList.Count; i++)
                        {
                            // Each entry is "interval_type_params", plus "_opt1_opt2" for the user
                            // frame. For example "0_1_x_True_False" has five parts. Parameters
                            // that themselves contain "_" give a different part count and the
                            // entry is skipped.
                            string[] item = tfInfoList[i].Split('_');
                            Parties.TimeFrame iCdi = null;
                            if (item.Length == 3 || item.Length == 5)
                            {
                                var chartDataType = (com.TalnoNor.Trading.cash.ChartDataType)Convert.ToInt32(item[1]);
                                iCdi = new Parties.TimeFrame(Convert.ToInt32(item[0]), -1, chartDataType, item[2]);
                                if (item.Length == 5)
                                {
                                    iCdi.FirstUserOption = Boolean.Parse(item[3]);
                                    iCdi.SecondUserOption = Boolean.Parse(item[4]);
                                }
                                timeFrames.Add(iCdi);
                            }
                        }
                    }

                }
                else
                {
                    // Only a missing key falls back to the defaults; a present but empty list
                    // stays empty.
                    timeFrames = defaultTimeFrames.ToList();// TF info list
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the same "_"-joined format that LoadTimeFrames reads back, under the same
        /// property key.
        /// </summary>
        public static System.Collections.ArrayList SettingsProperties
        {
            get
            {
                var li = new System.Collections.ArrayList();
                var tfInfoList = new List<string>();

                for (int i = 0; i < timeFrames.Count; i++)
                {
                    var iVal = timeFrames[i].Period.ToString();
                    var iDataType = ((int)timeFrames[i].ChartDataType).ToString();
                    var iText = timeFrames[i].AdditionalKey;
                    var iDesc = iVal + "_" + iDataType + "_" + iText;

                    // The two option flags are written only for time (Default) entries with interval 0. This
                    // gives the five-part form that LoadTimeFrames expects.
                    if (timeFrames[i].ChartDataType == com.TalnoNor.Trading.cash.ChartDataType.Default)
                    {
                        if (timeFrames[i].Period == 0) //User frame info
                            iDesc += string.Format("_{0}_{1}", timeFrames[i].FirstUserOption, timeFrames[i].SecondUserOption);
                    }

                    tfInfoList.Add(iDesc);
                }

                string tfInfo = SettingsSerializer.Serialize(tfInfoList);
                li.Add(new PropertyItem("TFInfoCellPopupScreen.tfInfoList", tfInfo, 3, "property.hidden"));

                return li;
            }
        }

        /// <summary>
        /// The tool strip item text
        /// </summary>
        /// <doctype>property</doctype>
        /// <docdatatype>String</docdatatype>
        private string toolStripItemText;

        /// <summary>
        /// Gets or sets the tool strip item text.
        /// </summary>
        /// <value>
        /// The tool strip item text.
        /// </value>
        public string ToolStripItemText { get => toolStripItemText; set => toolStripItemText = value; }

        /// <summary>
        /// Sets the images for the toolstrip item
        /// </summary>
        /// <param name="normalStateImage">The normal state image.</param>
        /// <param name="hoverStateImage">The hover state image.</param>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public void SetToolStripItemImages(System.Drawing.Image normalStateImage, System.Drawing.Image hoverStateImage)
        {
        }

        /// <summary>
        /// Gets the toolstrip item.
        /// </summary>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>IToolStripItem</docdatatype>
        public System.Windows.Forms.ToolStripItem GetToolstripItem()
        {
            System.Windows.Forms.ToolStripMenuItem obj = new System.Windows.Forms.ToolStripMenuItem(ToolStripItemText);

            for (int i = 0; i < timeFrames.Count; i++)
            {
                System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem(timeFrames[i].ToString(), null, TimeFrameMenuItem_Click);
                // Each item holds a clone, so handlers cannot change the entries of the shared
                // list.
                item.Tag = timeFrames[i].Clone();

                // The item is checked by comparing display text, so two frames with the same text
                // are both checked.
                if (SelectedTimeFrame != null && item.Text == (SelectedTimeFrame).ToString())
                {
                    item.Checked = true;
                }

                obj.DropDownItems.Add(item);
            }

            return obj;
        }

        /// <summary>
        /// /// The tool strip item group index
        /// /// </summary>
        /// /// <doctype>field</doctype>
        /// /// <docdatatype>Integer</docdatatype>
        private int toolStripItemGroupIndex = -1;

        /// <summary>
        /// Gets or sets the index of the tool strip item group.
        /// </summary>
        /// <value>
        /// The index of the tool strip item group.
        /// </value>
        public virtual int ToolStripItemGroupIndex { get => toolStripItemGroupIndex; set => toolStripItemGroupIndex = value; }

        /// <summary>
        /// /// The tooltip position
        /// /// </summary>
        /// /// <doctype>field</doctype>
        /// /// <docdatatype>TooltipPosition</docdatatype>
        private AdvancedControls.TooltipPlacement tooltipDirection;

        /// <summary>
        /// Gets or sets the tooltip position.
        /// </summary>
        /// <value>
        /// The tooltip position.
        /// </value>
        /// <doctype>property</doctype>
        /// <docdatatype>TooltipPosition</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public AdvancedControls.TooltipPlacement TooltipDirection { get => tooltipDirection; set { tooltipDirection = value; timeFrameButton.TooltipDirection = value; } }

        /// <summary>
        /// Gets the tooltip area.
        /// </summary>
        /// <value>
        /// The tooltip area.
        /// </value>
        /// <doctype>property</doctype>
        /// <docdatatype>Rectangle</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public System.Drawing.Rectangle TooltipArea { get => this.RectangleToScreen(timeFrameButton.Bounds); }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        private void InitializeComponent()
        {
            this.timeFrameButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(this.timeFrameButton)).BeginInit();
            this.SuspendLayout();
            // 
            // timeFrameSelector
            // 
            this.timeFrameButton.Checked = false;
            this.timeFrameButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.timeFrameButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeFrameButton.Image = null;
            this.timeFrameButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.timeFrameButton.ImageCheked = null;
            this.timeFrameButton.Location = new System.Drawing.Point(0, 0);
            this.timeFrameButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.timeFrameButton.Name = "timeFrameSelector";
            this.timeFrameButton.Size = new System.Drawing.Size(200, 25);
            this.timeFrameButton.TabIndex = 0;
            this.timeFrameButton.TabStop = true;
            // No "bold without bottom line" style in the style table: the group button one (it sits in the
            // centre of its toolbar group).
            this.timeFrameButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.GroupButton;
            this.timeFrameButton.MainButtonGroupLocation = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.Center;
            this.timeFrameButton.Text = "TFSelected";
            this.timeFrameButton.Tooltip = null;
            this.timeFrameButton.TooltipSubButton = null;
            // 
            // TFSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.timeFrameButton);
            this.Name = "TFSelector";
            this.Size = new System.Drawing.Size(200, 21);
            ((System.ComponentModel.ISupportInitialize)(this.timeFrameButton)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Updates the button text with the selected time frame.
        /// </summary>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        private void UpdateButtonText()
        {
            timeFrameButton.Text = selectedTimeFrame.ToString();
        }

        /// <summary>
        /// Handles the <see cref="E:Click" /> event.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        /// <doctype>Method</doctype>
        /// <docdatatype>Event-Handler</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        private void TimeFrameButton_Click(object obj, EventArgs e)
        {
            ShowDropDown();
        }
    }
}
