/*
 * Shows alert messages raised elsewhere in one shared window that keeps a newest-first history
 * table. ShowAlert moves the call onto the main form's UI thread and creates the window if none is
 * open. It then calls __Arrive, which puts the item at the front of a static list capped at 1000,
 * adds a table row and shows the message in the header, and a sound is queued. The history list
 * and the show-history flag are static, so they outlive the window, and a new window rebuilds its
 * rows from the list. ScriptAlertItem supplies the time, name and message cells for each row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;

using Core2;
using Controls2;
using Resources;
using QuickTableControls;
using Screens;
using Accounts;
using AccountSelection;
using ITableItem2;
using cv;

namespace ProjectWizard
{
    [ScreenName("ScriptAlertScreen")]
    public class ScriptAlertScreen : AdvancedForm, IThemeable, ILocalizable
    {
        /// <summary>
        /// Private, so the only instance is the one ShowAlert creates and keeps in _instance. The
        /// table is bound with a parameterless item, which carries id "0" and no data.
        /// </summary>
        private ScriptAlertScreen()
        {
            InitializeComponent();
            __table = new QuickTable();
            __table.BindTable(new ScriptAlertItem(), null);
            __table.Dock = DockStyle.Fill;
            __table.AllowProperties = false;
            __table.ShowContextMenu = false;
            __table.AutoItemAdding = true;
            // Matches __maxCount, so the table holds as many rows as the history keeps.
            __table.MaxRowCount = 1000;
            __table.ShowFocus = false; // the table hides its focus frame (the other rendering's HideFocus = YES)
            __table.disableColoringMode_columnProperty = true;
            tablePanel.Controls.Add(__table);

            __table.AllowTotal = false;

            // Each background tick flushes pending table updates; OnClosed removes this handler
            // again.
            MainForm.Instance.Backgr6Tick += new RefreshHandler(__onBackgroundTick);

            // Restores rows from the static history when the window is reopened after being
            // closed.
            __UpdateTable();

            this.MinimumSize = new Size(400, 190);

            ThemeChanged();
            Localize();
            // A null sender applies the stored __showHistory without toggling it, so the panels
            // and height match the last choice.
            __helpLink_LinkClicked(null, null);
            Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            okButton.Font = AppContext2.Instance.GetFonts().GetCaptionFont();
        }

        /// <summary>
        /// The alert window appears without taking focus from the window the user is working in.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        private void __onBackgroundTick()
        {
            __table.ProcessUpdates();
        }

        private void __UpdateTable()
        {
            // __items is newest-first, so walking from the end adds rows oldest to newest, the
            // same order __Arrive adds them. With items [C, B, A], rows are created for A, then B,
            // then C.
            for (int i = __items.Count - 1; i >= 0; --i)
            {
                __table.GetOrCreateRow(__items[i]);
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            __table.ThemeChanged();
            captionImageNegative.Image = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_info.png", BitmapKind.Default);
            panel1.TopBorder.SetColor1(AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor);
            panel1.TopBorder.InnerColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorBottomColor;

            panel2.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_ConfirmAreaBackgroundColor;
            panel2.TopBorder.SetColor1(AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmTopColor);
            panel2.TopBorder.InnerColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmBottomColor;

            advancedLink1.LinkColor = AppContext2.Instance.ThemeColors.Colors.LinkColor;
            advancedLink1.ResetActiveLinkColor();
        }

        public void Localize()
        {
            // The link text names the action a click will take, so it depends on the current flag.
            if (__showHistory)
                advancedLink1.Text = Charting.Localization2.Translate("screen.ScriptAlertItem.HideHistory");
            else
                advancedLink1.Text = Charting.Localization2.Translate("screen.ScriptAlertItem.ShowHistory");

            okButton.Text = Charting.Localization2.Translate("screen.ScriptAlertItem.OK");
            clearButton.Text = Charting.Localization2.Translate("screen.ScriptAlertItem.ClearHistory");
            this.Text = Charting.Localization2.Translate("screen.ScriptAlertItem.Alert");
        }

        protected override void OnClosed(EventArgs e)
        {
            // Delegate equality compares target and method, so a new delegate instance removes the
            // one added in the constructor. Without this, the main form would keep ticking a
            // closed form.
            MainForm.Instance.Backgr6Tick -= new RefreshHandler(__onBackgroundTick);
            // Lets the next ShowAlert build a fresh window.
            _instance = null;
            base.OnClosed(e);
        }

        private void __helpLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only a real click toggles the flag; the constructor passes null.
            if (sender != null)
            {
                __showHistory = !__showHistory;
                Localize();
            }
            if (__showHistory)
            {
                clearButton.Visible = true;
                tablePanel.Visible = true;

                // Fixed height that leaves room for the history table.
                Height = 297;
            }
            else
            {
                clearButton.Visible = false;
                tablePanel.Visible = false;

                // With the history hidden, the window shrinks to end just below the link row plus
                // the button bar and the form's caption and border padding, e.g. 90 + 40 + 45 + 32 = 207.
                Height = panel1.Bottom + panel2.Height + Padding.Vertical;
            }
        }

        private void __clearButton_Click(object sender, EventArgs e)
        {
            // Clearing the static list also empties the history for any window opened later.
            __items.Clear();
            __table.ResetRows();
        }

        private void __closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }


        public static void ShowAlert(string name, string message)
        {
            // Alerts can be raised off the UI thread. Invoke blocks until the re-entered call has
            // run on the main form's thread.
            if (MainForm.Instance.InvokeRequired)
            {
                MainForm.Instance.Invoke(new Action(() =>
                {
                    ShowAlert(name, message);
                }));
                return;
            }

            if (_instance == null)
            {
                _instance = new ScriptAlertScreen();
                // No owner is passed, so the window is not tied to another form.
                _instance.Show(null);
            }
            // Every alert goes through __Arrive and queues a sound, including the one that first
            // opens the window.
            _instance.__Arrive(name, message);
            App.Sounds.SoundManager.QueueSound("sound.alert");
        }

        private void __Arrive(string name, string message)
        {
            ScriptAlertItem item = new ScriptAlertItem(name, message, Charting.AppContext.Instance.GetSettings());
            // Newest first: inserting at index 0 makes the list's order match the table's top-down
            // history.
            __items.Insert(0, item);
            // With 1000 items, the insert makes 1001, and RemoveRange(1000, 1) drops the single
            // oldest entry.
            if ( __items.Count > __maxCount )
            {
                __items.RemoveRange(__maxCount, __items.Count - __maxCount);
            }
            __table.GetOrCreateRow(item);

            // The header shows only the latest message; earlier ones remain in the table.
            textLabel.Text = message;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Static fields are shared by every window, so history and the visibility choice survive
        /// closing.
        /// </summary>
        static List<ScriptAlertItem> __items = new List<ScriptAlertItem>();
        static ScriptAlertScreen _instance = null;
        const int __maxCount = 1000;
        static bool __showHistory = true;

        QuickTable __table;


        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel headerPanel;
        private AdvancedPictureBox captionImageNegative;
        private AdvancedLabel textLabel;
        private AdvancedButton okButton;
        private System.Windows.Forms.Panel tablePanel;
        private AdvancedControls.BrandingLinkLabel advancedLink1;
        private AdvancedButton clearButton;
        private AdvancedPanel panel1;
        private AdvancedPanel panel2;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerPanel = new System.Windows.Forms.Panel();
            this.captionImageNegative = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
            this.textLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.okButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.tablePanel = new System.Windows.Forms.Panel();
            this.advancedLink1 = new AdvancedControls.BrandingLinkLabel();
            this.clearButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.panel1 = new AdvancedPanel();
            this.panel2 = new AdvancedPanel();
            this.headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.captionImageNegative)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clearButton)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.Controls.Add(this.captionImageNegative);
            this.headerPanel.Controls.Add(this.textLabel);
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(505, 90);
            this.headerPanel.TabIndex = 33;
            // 
            // captionImageNegative
            // 
            this.captionImageNegative.Location = new System.Drawing.Point(32, 28);
            this.captionImageNegative.Name = "captionImageNegative";
            this.captionImageNegative.Size = new System.Drawing.Size(32, 32);
            this.captionImageNegative.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.captionImageNegative.TabIndex = 26;
            this.captionImageNegative.TabStop = false;
            // 
            // textLabel
            // 
            this.textLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textLabel.BackColor = System.Drawing.Color.Transparent;
            this.textLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.textLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.textLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.textLabel.Location = new System.Drawing.Point(90, 5);
            this.textLabel.Name = "textLabel";
            this.textLabel.Size = new System.Drawing.Size(290, 80);
            this.textLabel.TabIndex = 2;
            this.textLabel.Text = "У вас имеются незакрытые позиции.\r\nВы точн хотите выйти?";
            this.textLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.textLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.textLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Checked = false;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.okButton.Image = null;
            this.okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.okButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.okButton.Location = new System.Drawing.Point(274, 13);
            this.okButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(98, 25);
            this.okButton.TabIndex = 34;
            this.okButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Blue;
            this.okButton.Text = "OK";
            this.okButton.Tooltip = null;
            this.okButton.Click += new System.EventHandler(this.__closeButton_Click);
            // 
            // tablePanel
            // 
            this.tablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanel.Location = new System.Drawing.Point(0, 130);
            this.tablePanel.Name = "tablePanel";
            this.tablePanel.Padding = new System.Windows.Forms.Padding(10, 0, 10, 10);
            this.tablePanel.Size = new System.Drawing.Size(505, 99);
            this.tablePanel.TabIndex = 35;
            // 
            // advancedLink1
            // 
            this.advancedLink1.AutoSize = true;
            this.advancedLink1.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.advancedLink1.Location = new System.Drawing.Point(7, 11);
            this.advancedLink1.Name = "advancedLink1";
            this.advancedLink1.Size = new System.Drawing.Size(132, 14);
            this.advancedLink1.TabIndex = 36;
            this.advancedLink1.TabStop = true;
            this.advancedLink1.Text = "Show messages history";
            this.advancedLink1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.__helpLink_LinkClicked);
            // 
            // clearButton
            // 
            this.clearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.clearButton.Checked = false;
            this.clearButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.clearButton.Image = null;
            this.clearButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.clearButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.clearButton.Location = new System.Drawing.Point(274, 10);
            this.clearButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(98, 21);
            this.clearButton.TabIndex = 37;
            this.clearButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.clearButton.Text = "Clear history";
            this.clearButton.Tooltip = null;
            this.clearButton.Click += new System.EventHandler(this.__clearButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.advancedLink1);
            this.panel1.Controls.Add(this.clearButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 90);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(505, 40);
            this.panel1.TabIndex = 38;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.okButton);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 229);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(505, 45);
            this.panel2.TabIndex = 39;
            // 
            // ScriptAlertScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(505, 274);
            this.Controls.Add(this.tablePanel);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.headerPanel);
            this.Name = "ScriptAlertScreen";
            this.Text = "ScriptAlertScreen";
            this.headerPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.captionImageNegative)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clearButton)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }

    /// <summary>
    /// A read-only table row for one alert, with its time, name and message fixed at creation.
    /// </summary>
    class ScriptAlertItem : TableItemBase, ITableItem
    {
        public ScriptAlertItem(string name, string message, SessionSettings settings): base(settings)
        {
            // The shared counter gives each real alert a distinct id, starting at "1"; the
            // template item uses "0".
            ++__lastItemId;
            _itemId = __lastItemId.ToString();

            _dateTime = Utils.GetCurrentTimeStr();
            _name = name;
            _message = message;
        }

        public ScriptAlertItem(): base(null)
        {
            _itemId = "0";         
        }

        /// <summary>
        /// The column order must match the indexes used by getValue and headerColumnComparingType.
        /// </summary>
        static ColumnParams[] columns =
        {
            new ColumnParams(
                "screen.ScriptAlertItem.Date",
                25,
                ColumnAlignment.Center,
                false,
                true,
                false,
                false,
                false,
                0,
                30,
                ColumnAlignment2.STANDART,
                true
            ),
            new ColumnParams(
                "screen.ScriptAlertItem.Name",
                15,
                ColumnAlignment.Left,
                false,
                false,
                true,
                false,
                false,
                0,
                30,
                ColumnAlignment2.STANDART,
                true
            ),
            new ColumnParams(
                "screen.ScriptAlertItem.Message",
                50,
                ColumnAlignment.Left,
                false,
                true,
                false,
                false,
                false,
                0,
                30,
                ColumnAlignment2.STANDART,
                true
            )
        };

        /// <summary>
        /// Indexed like columns: the date column sorts as a date, and name and message sort as text
        /// ignoring case.
        /// </summary>
        static QuickTableComparingType[] headerColumnComparingType =
        {
            QuickTableComparingType.DATE,
            QuickTableComparingType.STRING_IGNORECASE,
            QuickTableComparingType.STRING_IGNORECASE,
        };

        static int __lastItemId = 0;
        string[] _headerNameArray = new string[0];

        /// <summary>
        /// The column index must be 0 to 2, or the array lookup throws.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return headerColumnComparingType[columnIndex];
        }

        public string ItemId
        {
            get { return _itemId; }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// These do nothing, since the item's data fields are readonly and no change is ever
        /// reported.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Columns past the three defined ones yield an empty string rather than null, so callers
        /// can call ToString safely.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return _dateTime;
                case 1:
                    return _name;
                case 2:
                    return _message;
                default:
                    return "";
            }
        }


        /// <summary>
        /// Beyond the defined columns, any stored cell text and value are used when present.
        /// Otherwise the value comes from getValue, which gives "" for unknown columns.
        /// </summary>
        public virtual string getColumnLabel(int column, out Object o)
        {
            if (column >= columns.Length && cellTexts.ContainsKey(column))
            {
                o = cellValues[column];
                return cellTexts[column];
            }

            o = getValue(column);
            return o.ToString();
        }

        protected virtual string GetHeaderValue(int column)
        {
            return _headerNameArray[column];
        }

        /// <summary>
        /// The header value is a localization key that is translated here.
        /// </summary>
        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }


        public bool ShowInTable
        {
            get { return _showInTable; }
            set { _showInTable = value; }
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        #region DATA FIELDS

        readonly string _itemId;
        readonly string _name;
        readonly string _message;
        readonly string _dateTime;

        #endregion

        private bool _showInTable;
    }
}
