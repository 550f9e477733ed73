/*
 * Shows one value in a window and lets the user drill into collections. OpenObject picks one of
 * three views in the shared panel: a centred label for null, empty strings and scalar values, a
 * multiline text box for non-empty strings, or a grid with one row per element of a non-string
 * IEnumerable. Double-clicking a grid row pushes the object being shown onto objStack and opens
 * that row's element. Back pops the most recent entry and opens it again, so navigation behaves as
 * a stack. ShowVisualizer builds the form, opens the first object and shows it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Runtime.Shared.Interfaces;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using GridCellEditors;


namespace DebugVisualization
{
    using GridRow = QuickTableControls.TableRow;
    using QuickTable = QuickTableControls.QuickTable;
    public partial class DebugVisualizerForm : AdvancedForm
    {
        /// <summary>
        /// The object currently on screen, taken after any IArrayReferenced unwrapping;
        /// RightArrowClicked pushes this value, so Back returns to the unwrapped list rather than
        /// the original wrapper.
        /// </summary>
        private object m_visObject;
        /// <summary>
        /// Row icons loaded by ThemeChanged, which the constructor calls before any object is
        /// opened, so OpenObject always finds them set.
        /// </summary>
        private Image m_imgEditIcon;
        private Image m_imgEditIconHover;
        /// <summary>
        /// Objects shown earlier, most recent last; its Count decides whether Back is enabled.
        /// </summary>
        private ArrayList objStack;
        private System.ComponentModel.IContainer components;

        public DebugVisualizerForm()
        {
            // Created first so the stack exists before any handler or OpenObject reads its Count.
            this.objStack = new ArrayList();
            initializeComponent();
            // ShowVisualizer later replaces this title with one that also carries the value's
            // name.
            this.Text = Charting.Localization2.Translate("builder.DebugVisualizer");
            // The text box and label start hidden; OpenObject alone decides which view is visible.
            textBoxX.Visible = false;
            textBoxX.Dock = DockStyle.Fill;

            // The grid uses VisualizerListViewItem as its row template and stays hidden until
            // OpenObject shows an enumerable.
            m_grid = new QuickTable();
            m_grid.BindTable(new VisualizerListViewItem(), null);
            m_grid.Dock = DockStyle.Fill;
            m_grid.Visible = false;

            m_grid.AutoScrollToLast = true;
            m_grid.HeaderVisible = true;
            m_grid.AllowColumnResize = false;
            m_grid.VerticalScrollBar = false;
            m_grid.AllowColumnReorder = true;

            // Double-clicking any row drills into that row's element.
            m_grid.ItemDoubleClick += RightArrowClicked;


            // Added after initializeComponent has put the text box and label in the panel, so all
            // three share it and only their visibility changes.
            this.panel.Controls.Add(m_grid);


            // Translated texts are set after initializeComponent so they replace the designer's
            // English defaults.
            emptyLabel.Text = Charting.Localization2.Translate("builder.DebugVisualizer.Empty value");
            OKButton.Text = Charting.Localization2.Translate("builder.DebugVisualizer.Close");
            backButton.Text = Charting.Localization2.Translate("builder.DebugVisualizer.Back");

            // Loads the icons for the current theme; the grid is still empty here, so no rows need
            // updating.
            ThemeChanged();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            m_imgEditIcon = ThemeManager.Current().ActiveTheme.GetBitmap(@"common_icons.16x16_icon_view_default.png", false);
            m_imgEditIconHover = ThemeManager.Current().ActiveTheme.GetBitmap(@"common_icons.16x16_icon_view_hover.png", false);

            // Guards against a call made while m_grid is still unassigned.
            if(m_grid != null)
            {
                m_grid.ThemeChanged();

                // Rows built under the previous theme keep their old icons unless column 2, the
                // view-icon column OpenObject styles, is updated here.
                foreach (GridRow treeGridRow in m_grid.Rows)
                {
                    treeGridRow.Cells[2, true].Style.Image = m_imgEditIcon;
                    treeGridRow.Cells[2, true].Style.HoverImage = m_imgEditIconHover;
                }
            }

            // Repaints so the new icons appear at once.
            this.Refresh();

        }

        /// <summary>
        /// Rows that are not VisualizerListViewItem, and the index argument, are ignored.
        /// </summary>
        private void RightArrowClicked(ITableItem row, int index)
        {
            VisualizerListViewItem vitem = row as VisualizerListViewItem;
            if(vitem != null)
            {
                // The push must come before OpenObject, which reads the stack Count to enable
                // Back.
                this.objStack.Add(this.m_visObject);
                OpenObject(vitem.RealValue);
            } 
        }

        /// <summary>
        /// Does nothing on an empty stack; popping before OpenObject means Back turns disabled once
        /// the last entry is reopened.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            if(this.objStack.Count > 0)
            {
                object b = this.objStack[this.objStack.Count - 1];
                this.objStack.RemoveAt(this.objStack.Count - 1);
                OpenObject(b);
            }
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Joins an enumerable's elements with ", " for the grid's value column. A nested
        /// non-string enumerable becomes the translated "Array" word plus its own joined elements
        /// in brackets. Null elements add nothing, not even a separator. Strings are treated as
        /// single values, not as character lists. For example {1, null, {2, 3}} builds "1, Array
        /// [2, 3], ", which is trimmed to "1, Array [2, 3]".
        /// </summary>
        private string getEnumerableAsString(IEnumerable iEn) 
        {
            IEnumerator itr = iEn.GetEnumerator();
            itr.Reset();
            string retStr = "";

            while (itr.MoveNext())
            {
                object obj = itr.Current;
                if ((obj is IEnumerable) && !(obj is string))
                    retStr += Charting.Localization2.Translate("builder.DebugVisualizer.Array") + " [" + this.getEnumerableAsString((IEnumerable)obj) + "], ";
                else
                    retStr += ((obj == null)? "" :  (obj.ToString() + ", "));

            };
            // Removes the last separator; an empty enumerable gives "".
            return retStr.TrimEnd(new char[] { ' ', ','});
        }

        /// <summary>
        /// Shows obj in one of the three views. Back is enabled from the current stack Count, so
        /// callers must update objStack before calling. The branches are tested in order: empty,
        /// string, enumerable, then any other value.
        /// </summary>
        private void OpenObject(object obj)
        {
            backButton.Enabled = (this.objStack.Count > 0);
            m_visObject = obj;

            // A wrapped array is replaced by its list and then goes through the same checks,
            // normally ending in the grid.
            IArrayReferenced arrayRef = m_visObject as IArrayReferenced;
            if (arrayRef != null)
            {
                m_visObject = ((IArrayReferenced)m_visObject).GetArrayList();
            }

            // The label text is set again because the scalar branch overwrites it with "Value: …".
            if (m_visObject == null || (m_visObject is string && m_visObject.ToString() == ""))
            {
                m_grid.Visible = false;
                emptyLabel.Text = Charting.Localization2.Translate("builder.DebugVisualizer.Empty value");
                emptyLabel.Visible = true;
                return;
            }
            else if (m_visObject is string)
            {
                m_grid.Visible = false;
                emptyLabel.Visible = false;
                textBoxX.Text = obj.ToString();
                textBoxX.Visible = true;
                return;
            }

            // Any non-string enumerable, including nested collections, is shown as one grid row
            // per element.
            if (m_visObject is IEnumerable)
            {
                IEnumerator iEn = ((IEnumerable)m_visObject).GetEnumerator();
                iEn.Reset();
                // ResetRows drops the previous object's rows, and IsUpdating brackets the rebuild
                // until every row has been added.
                m_grid.IsUpdating = true;
                m_grid.ResetRows();
                int I = 0;
            
                
                while (iEn.MoveNext())
                {
                    
                    VisualizerListViewItem item = new VisualizerListViewItem();
                    // The index column shows the position after four spaces, e.g. the third
                    // element reads "    [2]".
                    item.VisualIndex = "    [" + I.ToString() + "]";
                    object obj2 = iEn.Current;
                    // Null shows as empty, a nested enumerable as its bracketed summary, and
                    // anything else as ToString. RealValue keeps the element itself, so a
                    // double-click opens the object and not its text.
                    item.VisualValue = (obj2 == null ? "" : (obj2 is IEnumerable && !(obj2 is string)) ? Charting.Localization2.Translate("builder.DebugVisualizer.Array") + " [" + this.getEnumerableAsString((IEnumerable)obj2) + "]" : obj2.ToString());
                    item.RealValue = obj2;
                    GridRow treeGridRow = m_grid.GetOrCreateRow(item);
                    
                    // Each row's column 2 gets an image style with the current theme's icons;
                    // ThemeChanged later swaps only the images.
                    CellEditorFactory subImage = new CellEditorFactory();
                    subImage.EditorKind = 174;
                    subImage.ImageNormal = m_imgEditIcon;
                    subImage.ImageHover = m_imgEditIconHover;

                    treeGridRow.Cells[2, true].IgnoreMouseOverStyle = false;
                    treeGridRow.Cells[2, true].Style = subImage;

                    I++;

                }
                // Ending the update, showing the grid and linking happen only after all rows
                // exist.
                m_grid.IsUpdating = false;
                m_grid.Visible = true;
                emptyLabel.Visible = false;
                m_grid.ApplyLink();
                textBoxX.Visible = false;
                return;
            }
            else
            {
                // Values that are neither strings nor enumerables appear in the label as the
                // translated "Value:" followed by the formatted text.
                m_grid.Visible = false;
                // Formats with two decimals and trims trailing zeros, commas and dots, e.g. 2.50
                // becomes "2.5" and 3.00 becomes "3". Zeros of the integer part are kept, so 100
                // becomes "100".
                string value = string.Format("{0:f}", m_visObject).TrimEnd('0').TrimEnd(',', '.');
                textBoxX.Visible = false;
                emptyLabel.Text = Charting.Localization2.Translate("builder.DebugVisualizer.Value:") + " " + value;
                emptyLabel.Visible = true;
            }
        }

        /// <summary>
        /// The title puts the name in quotes after the translated caption. The object is opened
        /// before Show with an empty stack, so the form appears with its first view ready and Back
        /// disabled. Show does not block the caller.
        /// </summary>
        public static void ShowVisualizer(object visObject, string name)
        {
            DebugVisualizerForm debugVisualizer = new DebugVisualizerForm();
            debugVisualizer.Text = Charting.Localization2.Translate("builder.DebugVisualizer") + " - \"" + name + "\"";
            debugVisualizer.OpenObject(visObject);
            debugVisualizer.Show();
        }

        /// <summary>
        /// Wired to the Close button in initializeComponent.
        /// </summary>
        void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The designer container is disposed only on an explicit dispose, before the base form
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panel with the text box and label, plus the bottom button bar. Layout is
        /// suspended for the whole setup and resumed at the end so controls are placed only once.
        /// </summary>
        private void initializeComponent()
        {
            panel = new System.Windows.Forms.Panel();
            textBoxX = new AdvancedTextBox();
            emptyLabel = new AdvancedLabel();
            panel_buttons = new AdvancedControls.AdvancedPanel();
            OKButton = new AdvancedButton();
            backButton = new AdvancedButton();
            panel.SuspendLayout();
            panel_buttons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)OKButton).BeginInit();
            ((System.ComponentModel.ISupportInitialize)backButton).BeginInit();
            SuspendLayout();
            // 
            // panel
            // 
            panel.Controls.Add(textBoxX);
            panel.Controls.Add(emptyLabel);
            panel.Location = new System.Drawing.Point(5, 5);
            panel.Name = "panel";
            panel.Size = new System.Drawing.Size(605, 320);
            panel.TabIndex = 0;
            // 
            // textBoxX
            // 
            textBoxX.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            textBoxX.BackColor = System.Drawing.Color.Transparent;
            textBoxX.Location = new System.Drawing.Point(147, 156);
            textBoxX.MaxLength = 32767;
            textBoxX.Multiline = true;
            textBoxX.Name = "textBoxX";
            textBoxX.PasswordChar = '\0';
            textBoxX.ReadOnly = false;
            textBoxX.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            textBoxX.SelectionLength = 0;
            textBoxX.SelectionStart = 0;
            textBoxX.Size = new System.Drawing.Size(94, 20);
            textBoxX.TabIndex = 2;
            
            textBoxX.WordWrap = true;
            // 
            // emptyLabel
            // 
            emptyLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.None)));
            emptyLabel.CustomBackColor = System.Drawing.Color.Empty;
            emptyLabel.CustomForeColor = System.Drawing.Color.Empty;
            emptyLabel.Location = new System.Drawing.Point(247, 137);
            emptyLabel.Name = "emptyLabel";
            emptyLabel.Size = new System.Drawing.Size(143, 59);
            emptyLabel.TabIndex = 1;
            emptyLabel.Text = "Empty value";
            emptyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            emptyLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            emptyLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            emptyLabel.Visible = false;
            // 
            // panel_buttons
            // 
            panel_buttons.Controls.Add(OKButton);
            panel_buttons.Controls.Add(backButton);
            panel_buttons.BackColor = System.Drawing.Color.Transparent;
            // The bar is docked to the bottom, and equal minimum and maximum sizes fix it at 620
            // by 35.
            panel_buttons.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel_buttons.Location = new System.Drawing.Point(0, 361);
            panel_buttons.MaximumSize = new System.Drawing.Size(620, 35);
            panel_buttons.MinimumSize = new System.Drawing.Size(620, 35);
            panel_buttons.Name = "panelButtons";
            panel_buttons.Size = new System.Drawing.Size(620, 35);
            panel_buttons.TabIndex = 1;
            // 
            // OKButton
            // 
            OKButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            OKButton.Checked = false;
            OKButton.Cursor = System.Windows.Forms.Cursors.Hand;
            OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            OKButton.Image = null;
            OKButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            OKButton.Location = new System.Drawing.Point(510, 4);
            OKButton.Name = "OKButton";
            OKButton.Size = new System.Drawing.Size(100, 25);
            OKButton.TabIndex = 1;
            OKButton.TabStop = true;
            OKButton.Style = AdvancedButtonStyle.Standard;
            OKButton.Text = "Close";
            // The Close button closes the form through closeButton_Click.
            OKButton.Click += closeButton_Click;

            // 
            // backButton
            // 
            backButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            backButton.Checked = false;
            backButton.Cursor = System.Windows.Forms.Cursors.Hand;
            backButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            backButton.Image = null;
            backButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            backButton.Location = new System.Drawing.Point(400, 4);
            backButton.Name = "BackButton";
            backButton.Size = new System.Drawing.Size(100, 25);
            backButton.TabIndex = 1;
            backButton.TabStop = true;
            backButton.Style = AdvancedButtonStyle.Standard;
            backButton.Text = "<- Back";
            // Back pops the navigation stack through backButton_Click.
            backButton.Click += backButton_Click;

            // 
            // DebugVisualizer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(620, 396);
            // A fixed single border with a hidden size grip keeps the form at its 620 by 396
            // client size.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            
            this.Controls.Add(panel);
            this.Controls.Add(panel_buttons);
            this.Name = "DebugVisualizer";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Visualizer";
            panel.ResumeLayout(false);
            panel_buttons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)OKButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)backButton).EndInit();
            this.ResumeLayout(false);
        }

        private Panel panel;
        private AdvancedButton OKButton;
        private AdvancedButton backButton;
        private AdvancedLabel emptyLabel;
        private AdvancedTextBox textBoxX;
    }
}
