/*
 * Extends the WinForms DataGridView with up to three levels of row grouping, multi-column sorting,
 * a totals row kept at the bottom, in-cell bars and sparklines, paging to a printer and saving its
 * layout to XML. The constructor hands the same GroupingState object to the nested RowSorter.
 * RebuildGroupedRows reads that state to hide data rows, bucket them into GroupRow headers and
 * re-sort. RowSorter.Compare then keeps headers beside their rows and the TotalRow last. Rows come
 * in through AddRow and InsertRow, which honour the DeferRows buffer and the total row's position,
 * and most painting reads the CellInfo object stored in each cell's Tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Accounts;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using NumberParser = Utilities.NumberParser;

namespace AccountSelection
{
    [ScreenName("AdvancedDataGridView")]
    public partial class GroupedDataGridView : DataGridView, IGroupableGrid, CellBase
    {
        /// <summary>
        /// Identifier assigned once in the constructor from GuidFactory; there is no setter, so it
        /// stays fixed for the life of the grid.
        /// </summary>
        public string Guid
        {
            get
            {
                return guid;
            }
        }

        /// <summary>
        /// Lets the base class paint first and then layers three optional overlays on top: a
        /// translucent watermark in the bottom-right corner, centred text when the grid has no rows
        /// at all, and a new-item hint with an info icon in the free space below the last row when
        /// new-row entry is enabled.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (watermark != null)
            {
                Rectangle clientRectangle = ClientRectangle;
                // Skips the watermark when the client area is too short; the 32-pixel image goes
                // 40 pixels above the bottom edge and that spot must stay below y = 20. A client
                // area 50 pixels high gives 50 - 40 = 10, which fails the test, so nothing is
                // drawn.
                if (clientRectangle.Bottom - 40 > 20)
                {
                    // Identity colour matrix except for an alpha factor of 0.3, so the watermark
                    // is drawn at 30 percent of its own opacity while its colours stay unchanged.
                    ColorMatrix newColorMatrix = new ColorMatrix(new float[][]
                    {
                new float[] { 1f, 0f, 0f, 0f, 0f },
                new float[] { 0f, 1f, 0f, 0f, 0f },
                new float[] { 0f, 0f, 1f, 0f, 0f },
                new float[] { 0f, 0f, 0f, 0.3f, 0f },
                new float[] { 0f, 0f, 0f, 0f, 1f }
                    });
                    ImageAttributes imageAttributes = new ImageAttributes();
                    imageAttributes.SetColorMatrix(newColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    // The whole source image is scaled into a 32x32 box whose top-left corner sits
                    // 40 pixels in from the right and bottom edges of the client area.
                    e.Graphics.DrawImage(watermark, new Rectangle(clientRectangle.Right - 40, clientRectangle.Bottom - 40, 32, 32), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, imageAttributes);
                }
            }
            // emptyText shows only when the row collection is completely empty; a grid that holds
            // just the total row counts as non-empty and shows nothing here.
            if (emptyText != null && this.Rows.Count == 0)
            {
                Rectangle clientRectangle2 = ClientRectangle;
                // Horizontal centring subtracts half the measured text width from half the client
                // width; a 400-pixel-wide grid and a 120-pixel text give x = 200 - 60 = 140. The
                // text is measured with the grid's Font.
                int num = (int)e.Graphics.MeasureString(emptyText, Font).Width;
                int x = clientRectangle2.Width / 2 - num / 2;
                // Vertical position is half the client height offset by its top, so the text
                // starts at the vertical middle rather than being centred on it.
                e.Graphics.DrawString(emptyText, new Font("MS Sans Serif", 9f, FontStyle.Regular), new SolidBrush(emptyTextColor), x, clientRectangle2.Height / 2 + clientRectangle2.Top);
            }
            // The hint is drawn below the last row when rows exist, or below a 20-pixel strip at
            // the top when there are none; failures are only logged.
            if (allowNewRowEntry)
            {
                try
                {
                    if (this.Rows.Count > 0)
                    {
                        // Display rectangle of the last row, which can be the total row. A height
                        // of 0 means that row is scrolled out of view, and then no hint is drawn
                        // at all.
                        Rectangle rowDisplayRectangle = GetRowDisplayRectangle(this.Rows.Count - 1, true);
                        if (rowDisplayRectangle.Height > 0)
                        {
                            Rectangle clientRectangle3 = ClientRectangle;
                            // Cuts the client rectangle down to the strip below the last visible
                            // row, so the hint is centred within the empty part only.
                            clientRectangle3.Y += rowDisplayRectangle.Bottom;
                            clientRectangle3.Height -= rowDisplayRectangle.Bottom;
                            int num2 = (int)e.Graphics.MeasureString(emptySpaceHint, Font).Width;
                            int num3 = clientRectangle3.Width / 2 - num2 / 2;
                            // Keeps the text start at 20 pixels or more. A hint wider than the
                            // strip would get a negative x; with the clamp the text starts at 20
                            // and the icon, drawn 35 pixels to its left, starts at -15.
                            if (num3 < 20)
                            {
                                num3 = 20;
                            }
                            // Text is laid out in a box 200 pixels tall that begins at the strip's
                            // vertical middle and is 20 pixels narrower than the strip; the icon
                            // sits 35 pixels left of the text and 10 pixels above that middle.
                            e.Graphics.DrawString(emptySpaceHint, Font, AppContext2.Instance.ThemeColors.Brushes.SearchControlForegroundInfoTextBrush, new Rectangle(num3, clientRectangle3.Height / 2 + clientRectangle3.Top, clientRectangle3.Width - 20, 200));
                            e.Graphics.DrawImage(infoIcon, num3 - 35, clientRectangle3.Height / 2 - 10 + clientRectangle3.Top, 32, 32);
                        }
                    }
                    else
                    {
                        // With no rows, the hint area begins 20 pixels below the top of the client
                        // area and uses the same centring and clamping rules as above.
                        Rectangle clientRectangle4 = ClientRectangle;
                        clientRectangle4.Y += 20;
                        clientRectangle4.Height -= 20;
                        int num4 = (int)e.Graphics.MeasureString(emptySpaceHint, Font).Width;
                        int num5 = clientRectangle4.Width / 2 - num4 / 2;
                        if (num5 < 20)
                        {
                            num5 = 20;
                        }
                        e.Graphics.DrawString(emptySpaceHint, Font, AppContext2.Instance.ThemeColors.Brushes.SearchControlForegroundInfoTextBrush, new Rectangle(num5, clientRectangle4.Height / 2 + clientRectangle4.Top, clientRectangle4.Width - 20, 200));
                        e.Graphics.DrawImage(infoIcon, num5 - 35, clientRectangle4.Height / 2 - 10 + clientRectangle4.Top, 32, 32);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while drawing the hint is logged and not rethrown, so the rest of
                    // the paint cycle completes.
                    Utils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Builds the two context strips that ShowPanelMenu fills and shows; both use the shared
        /// themed renderer, and only the trigger strip gets an ItemClicked handler.
        /// </summary>
        private void CreateMenus()
        {
            this.filterMenu = new ChartActionToolStrip();
            this.filterMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            this.triggerMenu = new ChartActionToolStrip();
            this.triggerMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            this.triggerMenu.ItemClicked += this.OnTriggerMenuItemClicked;
        }

        private void OnTriggerMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        /// <summary>
        /// Turns grouping off for a while: the three group columns are copied into
        /// savedGroupColumns first so RestoreGrouping can put them back, then every level is
        /// cleared and the rows are rebuilt at once.
        /// </summary>
        public void ClearGrouping()
        {
            this.savedGroupColumns[0] = this.groupingState.GroupColumns[0];
            this.savedGroupColumns[1] = this.groupingState.GroupColumns[1];
            this.savedGroupColumns[2] = this.groupingState.GroupColumns[2];
            // -1 marks a grouping level as unused; SetGroupColumn and the XML loader use the same
            // value.
            this.groupingState.GroupColumns[0] = -1;
            this.groupingState.GroupColumns[1] = -1;
            this.groupingState.GroupColumns[2] = -1;
            this.RebuildGroupedRows();
        }

        /// <summary>
        /// Copies back whatever ClearGrouping saved and rebuilds. The saved array starts as three
        /// zeros from the constructor, so those zeros are what this copies if ClearGrouping has not
        /// run yet.
        /// </summary>
        public void RestoreGrouping()
        {
            this.groupingState.GroupColumns[0] = this.savedGroupColumns[0];
            this.groupingState.GroupColumns[1] = this.savedGroupColumns[1];
            this.groupingState.GroupColumns[2] = this.savedGroupColumns[2];
            this.RebuildGroupedRows();
        }

        /// <summary>
        /// Setting this replaces only the grid's own grouping state; rowSorter.Grouping keeps the
        /// instance that the constructor gave it.
        /// </summary>
        public GroupingState GroupState
        {
            get
            {
                return this.groupingState;
            }
            set
            {
                this.groupingState = value;
            }
        }

        /// <summary>
        /// Rebuilds the whole grouping tree from scratch. It records each group's expanded state,
        /// removes the old headers and the total row, resets row visibility and flags, and sorts.
        /// It then buckets the filtered rows by the text of up to three group columns into nested
        /// GroupRow headers, adds the headers to the grid and sorts again. Last, it restores the
        /// expanded flags and the total row. Any error is caught, and redraw is resumed in the
        /// finally block.
        /// </summary>
        public void RebuildGroupedRows()
        {
            _ = Utils.ServerTime;
            try
            {
                // Hides the grid while the rows are rebuilt; the finally block at the end calls
                // the matching resume on every path.
                this.SetRedrawSuspended(true, true);
                // Keys are title plus '+' plus level, so a level-0 group titled A is stored as
                // 'A+0'. Groups with the same title on different levels keep separate expanded
                // states across the rebuild.
                Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
                foreach (GroupRow groupRow in this.groupRows)
                {
                    dictionary[groupRow.Title + "+" + groupRow.Level] = groupRow.Expanded;
                }
                // The total row is taken out so it is neither hidden nor bucketed; the saved flag
                // brings it back at the end through the ShowTotalRow setter.
                bool flag = this.ShowTotalRow;
                this.ShowTotalRow = false;
                foreach (GroupRow groupRow2 in this.groupRows)
                {
                    // Index -1 means the header is not currently attached to the grid, so only
                    // attached headers are removed from the row collection.
                    if (groupRow2.Index != -1)
                    {
                        base.Rows.Remove(groupRow2);
                    }
                }
                // The flat list of headers is emptied here; every header of every level is created
                // again below.
                this.groupRows.Clear();
                // When grouping is active, every data row is hidden first and its RowState flags
                // are reset so the bucketing below can classify it again.
                if (this.groupingState.IsActive)
                {
                    for (int i = 0; i < base.Rows.Count; i++)
                    {
                        RowState rowState = base.Rows[i].Tag as RowState;
                        if (rowState != null)
                        {
                            rowState.IsTopLevel = false;
                            rowState.IsUngrouped = false;
                            rowState.IsInSpecialGroup = false;
                        }
                        base.Rows[i].Visible = false;
                    }
                }
                else
                {
                    // Without grouping, every row is top-level and ungrouped and its visibility
                    // follows its RowState filter result; rows without a RowState are shown.
                    for (int j = 0; j < base.Rows.Count; j++)
                    {
                        RowState rowState2 = base.Rows[j].Tag as RowState;
                        if (rowState2 != null)
                        {
                            rowState2.IsTopLevel = true;
                            rowState2.IsUngrouped = true;
                            rowState2.IsInSpecialGroup = false;
                            base.Rows[j].Visible = ((RowState)base.Rows[j].Tag).PassesFilter;
                        }
                        else
                        {
                            base.Rows[j].Visible = true;
                        }
                    }
                }
                // CompareCount is reset before each sort; RowSorter.Compare increments it once per
                // comparison made during Sort.
                this.rowSorter.CompareCount = 0;
                this.Sort(this.rowSorter);
                if (this.groupingState.IsActive)
                {
                    // Each group column must be below the column count; an unused level holds -1,
                    // which passes this check.
                    if (this.groupingState.GroupColumns[0] < Columns.Count && this.groupingState.GroupColumns[1] < Columns.Count && this.groupingState.GroupColumns[2] < Columns.Count)
                    {
                        // With no explicit sort column, the first group column is added as one, so
                        // the second sort below also orders by it; columns that are not
                        // GroupableColumn fall back to formated_number.
                        if (this.rowSorter.SortColumns.Count == 0)
                        {
                            ColumnAlignment sortRule = (Columns[this.groupingState.GroupColumns[0]] is GroupableColumn) ? ((GroupableColumn)Columns[this.groupingState.GroupColumns[0]]).SortRule : ColumnAlignment.formated_number;
                            this.rowSorter.ToggleSortColumn(this.groupingState.GroupColumns[0], sortRule);
                        }
                        // Maps each distinct first-level key text to the data rows that carry it;
                        // the same dictionary is cleared and reused for the second and third
                        // levels.
                        Dictionary<string, List<DataGridViewRow>> dictionary2 = new Dictionary<string, List<DataGridViewRow>>();
                        string text = "";
                        for (int k = 0; k < base.Rows.Count; k++)
                        {
                            RowState rowState3 = base.Rows[k].Tag as RowState;
                            // Rows that fail the filter stay hidden and join no group; rows
                            // without a RowState are always included.
                            if (rowState3 == null || rowState3.PassesFilter)
                            {
                                // The key is CellInfo.Text when the cell's Tag holds a CellInfo,
                                // otherwise the cell value as text; a row with neither is skipped
                                // and joins no group.
                                if (base.Rows[k].Cells[this.groupingState.GroupColumns[0]].Tag is CellInfo)
                                {
                                    text = ((CellInfo)base.Rows[k].Cells[this.groupingState.GroupColumns[0]].Tag).Text;
                                }
                                else
                                {
                                    if (base.Rows[k].Cells[this.groupingState.GroupColumns[0]].Value == null)
                                    {
                                        continue;
                                    }
                                    text = base.Rows[k].Cells[this.groupingState.GroupColumns[0]].Value.ToString();
                                }
                                if (!dictionary2.ContainsKey(text))
                                {
                                    dictionary2[text] = new List<DataGridViewRow>();
                                }
                                dictionary2[text].Add(base.Rows[k]);
                            }
                        }
                        foreach (KeyValuePair<string, List<DataGridViewRow>> keyValuePair in dictionary2)
                        {
                            // A bucket with a single row is not grouped when groupSingleRows is
                            // off, the first level is the special group column and the row has no
                            // ParentId. That row is shown directly and marked top-level and
                            // ungrouped; every other bucket becomes a header.
                            if (keyValuePair.Value.Count < 2 && !this.groupSingleRows && this.specialGroupColumn == this.groupingState.GroupColumns[0] && keyValuePair.Value[0].Tag is RowState && string.IsNullOrEmpty(((RowState)keyValuePair.Value[0].Tag).ParentId))
                            {
                                keyValuePair.Value[0].Visible = true;
                                if (keyValuePair.Value[0].Tag is RowState)
                                {
                                    ((RowState)keyValuePair.Value[0].Tag).IsTopLevel = true;
                                    ((RowState)keyValuePair.Value[0].Tag).IsUngrouped = true;
                                }
                            }
                            else
                            {
                                // The key becomes the header's title; the code below casts this
                                // header's cell tags to CellInfo to write the group texts.
                                GroupRow groupRow3 = new GroupRow(keyValuePair.Key, this, new object[0]);
                                // Groups on the special column get level -1 and mark their rows
                                // IsInSpecialGroup; other first-level groups get level 0. The
                                // second-level pass looks only at level 0, so level -1 groups are
                                // never split further.
                                if (this.groupingState.GroupColumns[0] == this.specialGroupColumn)
                                {
                                    foreach (DataGridViewRow dataGridViewRow in keyValuePair.Value)
                                    {
                                        if (dataGridViewRow.Tag is RowState)
                                        {
                                            ((RowState)dataGridViewRow.Tag).IsInSpecialGroup = true;
                                        }
                                    }
                                    groupRow3.Level = -1;
                                }
                                else
                                {
                                    groupRow3.Level = 0;
                                }
                                ((CellInfo)groupRow3.Cells[this.groupingState.GroupColumns[0]].Tag).Text = keyValuePair.Key;
                                // A first-level header starts expanded only when no second level
                                // exists; the saved states restored near the end can override
                                // this.
                                groupRow3.Expanded = (this.groupingState.GroupColumns[1] == -1);
                                // The bucket's rows become the header's direct children;
                                // FindParentGroup and DeleteRow rely on this list.
                                groupRow3.ChildRows.AddRange(keyValuePair.Value.ToArray());
                                this.groupRows.Add(groupRow3);
                            }
                        }
                        // Second pass: the children of each level-0 header are regrouped by the
                        // second column into level-1 headers, which replace the data rows in the
                        // parent's ChildRows.
                        if (this.groupingState.GroupColumns[1] != -1)
                        {
                            // The count is captured first because new level-1 headers are appended
                            // to groupRows inside this loop and must not be visited again in this
                            // pass.
                            int count = this.groupRows.Count;
                            for (int l = 0; l < count; l++)
                            {
                                if (this.groupRows[l].Level == 0)
                                {
                                    dictionary2.Clear();
                                    for (int m = 0; m < this.groupRows[l].ChildRows.Count; m++)
                                    {
                                        if (!(this.groupRows[l].ChildRows[m].Tag is RowState) || ((RowState)this.groupRows[l].ChildRows[m].Tag).PassesFilter)
                                        {
                                            if (this.groupRows[l].ChildRows[m].Cells[this.groupingState.GroupColumns[1]].Tag is CellInfo)
                                            {
                                                text = ((CellInfo)this.groupRows[l].ChildRows[m].Cells[this.groupingState.GroupColumns[1]].Tag).Text;
                                            }
                                            else
                                            {
                                                if (this.groupRows[l].ChildRows[m].Cells[this.groupingState.GroupColumns[1]].Value == null)
                                                {
                                                    continue;
                                                }
                                                text = this.groupRows[l].ChildRows[m].Cells[this.groupingState.GroupColumns[1]].Value.ToString();
                                            }
                                            if (!dictionary2.ContainsKey(text))
                                            {
                                                dictionary2[text] = new List<DataGridViewRow>();
                                            }
                                            dictionary2[text].Add(this.groupRows[l].ChildRows[m]);
                                        }
                                    }
                                    // The parent's list is emptied; after the loop it holds only
                                    // the new sub-headers, and the data rows sit under those.
                                    this.groupRows[l].ChildRows.Clear();
                                    foreach (KeyValuePair<string, List<DataGridViewRow>> keyValuePair2 in dictionary2)
                                    {
                                        GroupRow groupRow4 = new GroupRow(keyValuePair2.Key, this, new object[0]);
                                        // A second-level header starts expanded only when no third
                                        // level exists.
                                        groupRow4.Expanded = (this.groupingState.GroupColumns[2] == -1);
                                        groupRow4.Level = 1;
                                        ((CellInfo)groupRow4.Cells[this.groupingState.GroupColumns[0]].Tag).Text = ((CellInfo)this.groupRows[l].Cells[this.groupingState.GroupColumns[0]].Tag).Text;
                                        ((CellInfo)groupRow4.Cells[this.groupingState.GroupColumns[1]].Tag).Text = keyValuePair2.Key;
                                        groupRow4.ChildRows.AddRange(keyValuePair2.Value.ToArray());
                                        this.groupRows.Add(groupRow4);
                                        // Each sub-header lives both in the flat groupRows list
                                        // and in its parent's ChildRows; DeleteRow uses both links
                                        // when it removes empty groups.
                                        this.groupRows[l].ChildRows.Add(groupRow4);
                                    }
                                }
                            }
                        }
                        // Third pass, same pattern: level-1 headers are split by the third column
                        // into level-2 headers, which always start expanded.
                        if (this.groupingState.GroupColumns[2] != -1)
                        {
                            int count = this.groupRows.Count;
                            for (int l = 0; l < count; l++)
                            {
                                if (this.groupRows[l].Level == 1)
                                {
                                    dictionary2.Clear();
                                    for (int m = 0; m < this.groupRows[l].ChildRows.Count; m++)
                                    {
                                        if (!(this.groupRows[l].ChildRows[m].Tag is RowState) || ((RowState)this.groupRows[l].ChildRows[m].Tag).PassesFilter)
                                        {
                                            if (this.groupRows[l].ChildRows[m].Cells[this.groupingState.GroupColumns[2]].Tag is CellInfo)
                                            {
                                                text = ((CellInfo)this.groupRows[l].ChildRows[m].Cells[this.groupingState.GroupColumns[2]].Tag).Text;
                                            }
                                            else
                                            {
                                                if (this.groupRows[l].ChildRows[m].Cells[this.groupingState.GroupColumns[2]].Value == null)
                                                {
                                                    continue;
                                                }
                                                text = this.groupRows[l].ChildRows[m].Cells[this.groupingState.GroupColumns[2]].Value.ToString();
                                            }
                                            if (!dictionary2.ContainsKey(text))
                                            {
                                                dictionary2[text] = new List<DataGridViewRow>();
                                            }
                                            dictionary2[text].Add(this.groupRows[l].ChildRows[m]);
                                        }
                                    }
                                    this.groupRows[l].ChildRows.Clear();
                                    foreach (KeyValuePair<string, List<DataGridViewRow>> keyValuePair3 in dictionary2)
                                    {
                                        GroupRow groupRow5 = new GroupRow(keyValuePair3.Key, this, new object[0]);
                                        // Level-2 headers copy the group texts of all three levels
                                        // into their own cells, so comparisons on any group column
                                        // see the same values as their rows.
                                        groupRow5.Expanded = true;
                                        groupRow5.Level = 2;
                                        ((CellInfo)groupRow5.Cells[this.groupingState.GroupColumns[0]].Tag).Text = ((CellInfo)this.groupRows[l].Cells[this.groupingState.GroupColumns[0]].Tag).Text;
                                        ((CellInfo)groupRow5.Cells[this.groupingState.GroupColumns[1]].Tag).Text = ((CellInfo)this.groupRows[l].Cells[this.groupingState.GroupColumns[1]].Tag).Text;
                                        ((CellInfo)groupRow5.Cells[this.groupingState.GroupColumns[2]].Tag).Text = keyValuePair3.Key;
                                        groupRow5.ChildRows.AddRange(keyValuePair3.Value.ToArray());
                                        this.groupRows.Add(groupRow5);
                                        this.groupRows[l].ChildRows.Add(groupRow5);
                                    }
                                }
                            }
                        }
                        // All headers are added in one AddRange and then sorted again; Compare
                        // orders rows by their group-column texts, so each header sorts among the
                        // rows that share its texts.
                        DataGridViewRowCollection rows = base.Rows;
                        DataGridViewRow[] array = this.groupRows.ToArray();
                        rows.AddRange(array);
                        this.rowSorter.CompareCount = 0;
                        this.Sort(this.rowSorter);
                        // Restores the expanded state each group had before the rebuild, matched
                        // by title and level; groups that did not exist before keep the defaults
                        // set above. The loop runs from the last header to the first.
                        for (int n = this.groupRows.Count - 1; n >= 0; n--)
                        {
                            if (dictionary.ContainsKey(this.groupRows[n].Title + "+" + this.groupRows[n].Level))
                            {
                                this.groupRows[n].Expanded = dictionary[this.groupRows[n].Title + "+" + this.groupRows[n].Level];
                            }
                        }
                        dictionary.Clear();
                        // The total row is appended again through the setter, so it ends up last
                        // after the headers.
                        this.ShowTotalRow = flag;
                    }
                    else
                    {
                        // With an out-of-range group column no headers are built; the rows hidden
                        // above stay hidden and only the total row flag is restored.
                        this.ShowTotalRow = flag;
                    }
                }
                else
                {
                    // Grouping inactive: the rows were already made visible by their filter state
                    // above, so only the total row is restored.
                    this.ShowTotalRow = flag;
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on every exit path, including after the empty catch, so the grid does not
                // stay hidden.
                this.SetRedrawSuspended(false, true);
            }
        }

        /// <summary>
        /// Marks the sort as stale when change tracking is on and a cell in the first sort column
        /// changes; the next full header-click sort clears the flag again.
        /// </summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            // Only the primary sort column is checked; a change in a secondary sort column leaves
            // the flag unchanged.
            if (this.trackSortChanges && !this.sortInvalidated && this.rowSorter != null && this.rowSorter.SortColumns.Count > 0 && this.rowSorter.SortColumns[0] == e.ColumnIndex)
            {
                this.sortInvalidated = true;
            }
        }

        public override void Sort(DataGridViewColumn dataGridViewColumn, ListSortDirection direction)
        {
            base.Sort(dataGridViewColumn, direction);
        }

        /// <summary>
        /// Suspends painting by hiding the grid and removing its scroll bars, and keeps both
        /// settings so resume can restore them. Asking for the current state again, or having
        /// suspendEnabled off, makes the call do nothing, so a second suspend cannot overwrite the
        /// saved values.
        /// </summary>
        public void SetRedrawSuspended(bool state, bool hideTable)
        {
            // Compares with the stored state, which is what stops nested suspends from stacking.
            if (state == this.redrawSuspended || !this.suspendEnabled)
            {
                return;
            }
            if (state)
            {
                // Saves visibility and scroll bars on suspend. Resume puts both back.
                this.wasVisible = this.Visible;
                this.savedScrollBars = base.ScrollBars;
                base.ScrollBars = ScrollBars.None;
                this.Visible = false;
            }
            else
            {
                base.ScrollBars = this.savedScrollBars;
                this.Visible = this.wasVisible;
            }
            // Stored last, so the early-return check sees the new state on the next call.
            this.redrawSuspended = state;
        }

        /// <summary>
        /// Assigns a column to grouping level 0, 1 or 2 and keeps the levels consistent: clearing a
        /// level also clears every deeper level, and picking a column already used deeper down
        /// clears that deeper level. Levels outside 0..2 are ignored. With groups [3, 5, -1],
        /// SetGroupColumn(0, 5) gives [5, -1, -1]. Only the state changes; RebuildGroupedRows must
        /// run before the rows change.
        /// </summary>
        public void SetGroupColumn(int level, int groupIndex)
        {
            if (level != 0)
            {
                if (level != 1)
                {
                    if (level != 2)
                    {
                        return;
                    }
                    // Level 2 is set without checking it against levels 0 and 1.
                    if (groupIndex != -1)
                    {
                        this.groupingState.GroupColumns[2] = groupIndex;
                        return;
                    }
                    this.groupingState.GroupColumns[2] = -1;
                    return;
                }
                else
                {
                    // Level 1 taking the column used by level 2 empties level 2.
                    if (groupIndex != -1)
                    {
                        this.groupingState.GroupColumns[1] = groupIndex;
                        if (this.groupingState.GroupColumns[2] == groupIndex)
                        {
                            this.groupingState.GroupColumns[2] = -1;
                            return;
                        }
                    }
                    else
                    {
                        // Clearing level 1 also clears level 2.
                        this.groupingState.GroupColumns[1] = -1;
                        this.groupingState.GroupColumns[2] = -1;
                    }
                }
            }
            else
            {
                // A first-level column that was used at level 1 clears levels 1 and 2; one that
                // was used only at level 2 clears just level 2.
                if (groupIndex != -1)
                {
                    this.groupingState.GroupColumns[0] = groupIndex;
                    if (this.groupingState.GroupColumns[1] == groupIndex)
                    {
                        this.groupingState.GroupColumns[1] = -1;
                        this.groupingState.GroupColumns[2] = -1;
                    }
                    if (this.groupingState.GroupColumns[2] == groupIndex)
                    {
                        this.groupingState.GroupColumns[2] = -1;
                        return;
                    }
                }
                else
                {
                    // Clearing the first level removes all grouping.
                    this.groupingState.GroupColumns[0] = -1;
                    this.groupingState.GroupColumns[1] = -1;
                    this.groupingState.GroupColumns[2] = -1;
                }
            }
        }

        /// <summary>
        /// When true, OnColumnHeaderMouseClick returns before doing any sorting; the value is saved
        /// and loaded as the sortLocked XML attribute.
        /// </summary>
        public bool SortLocked
        {
            get
            {
                return this.sortLocked;
            }
            set
            {
                this.sortLocked = value;
            }
        }

        /// <summary>
        /// Reads true only when the grid-wide mode is Fill. Setting it switches the grid and every
        /// existing column between Fill and None, so columns added later keep whatever mode they
        /// were created with.
        /// </summary>
        public bool AutoShrinkColumns
        {
            get
            {
                return base.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill;
            }
            set
            {
                if (value)
                {
                    base.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    for (int i = 0; i < Columns.Count; i++)
                    {
                        Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    }
                    return;
                }
                // Turning it off sets columns to None, which keeps their current widths fixed.
                base.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                for (int j = 0; j < Columns.Count; j++)
                {
                    Columns[j].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                }
            }
        }

        /// <summary>
        /// Reads true only for Both. Setting false selects Horizontal rather than None, which drops
        /// the vertical bar and keeps the horizontal one.
        /// </summary>
        public bool ScrollBothDirections
        {
            get
            {
                return base.ScrollBars == ScrollBars.Both;
            }
            set
            {
                if (value)
                {
                    base.ScrollBars = ScrollBars.Both;
                    return;
                }
                base.ScrollBars = ScrollBars.Horizontal;
            }
        }

        /// <summary>
        /// Any border style other than None counts as showing the grid, and setting true always
        /// picks Single. The bar painting in OnCellPainting reads this to size its bars.
        /// </summary>
        public bool ShowGrid
        {
            get
            {
                return this.CellBorderStyle != DataGridViewCellBorderStyle.None;
            }
            set
            {
                if (value)
                {
                    base.CellBorderStyle = DataGridViewCellBorderStyle.Single;
                    return;
                }
                base.CellBorderStyle = DataGridViewCellBorderStyle.None;
            }
        }

        /// <summary>
        /// Controls whether header cells draw the filter icon, and whether a click near a header's
        /// right edge opens the column filter.
        /// </summary>
        public bool FilterButtonsVisible
        {
            get
            {
                return this.filterButtonsVisible;
            }
            set
            {
                this.filterButtonsVisible = value;
            }
        }

        /// <summary>
        /// Counts the rows without the total row when totals are on, clamped at zero. Ten rows with
        /// totals shown give 9; no rows with the flag still set gives -1, which becomes 0. Group
        /// header rows are included in the count.
        /// </summary>
        public int DataRowCount
        {
            get
            {
                int num = 0;
                if (this.showTotalRow)
                {
                    num = base.Rows.Count - 1;
                }
                else
                {
                    num = base.Rows.Count;
                }
                // The total flag can be on while the row is missing, for example during a deferred
                // load, which is why the count can go below zero.
                if (num <= -1)
                {
                    return 0;
                }
                return num;
            }
        }

        /// <summary>
        /// Visible rows that are not on screen; partly displayed rows count as displayed because
        /// DisplayedRowCount is called with true.
        /// </summary>
        public int NotDisplayedRowCount
        {
            get
            {
                return base.Rows.GetRowCount(DataGridViewElementStates.Visible) - base.DisplayedRowCount(true);
            }
        }

        /// <summary>
        /// When grouped, subtracts the number of headers from DataRowCount to leave only data rows;
        /// 20 rows including 4 headers and a total row give 19 - 4 = 15.
        /// </summary>
        public int TopLevelRowCount
        {
            get
            {
                int result;
                if (!this.IsGrouped)
                {
                    result = this.DataRowCount;
                }
                else
                {
                    result = this.DataRowCount - this.GroupRows.Count;
                }
                return result;
            }
        }

        /// <summary>
        /// When grouped this returns TopLevelRowCount, which also counts hidden rows inside
        /// collapsed groups. Ungrouped, it counts visible rows minus one while totals are on,
        /// clamped at zero.
        /// </summary>
        public int VisibleRowCount
        {
            get
            {
                if (this.IsGrouped)
                {
                    return this.TopLevelRowCount;
                }
                int num = 0;
                // One is subtracted whenever showTotalRow is set, whether or not the total row
                // itself is visible.
                if (this.showTotalRow)
                {
                    num = base.Rows.GetRowCount(DataGridViewElementStates.Visible) - 1;
                }
                else
                {
                    num = base.Rows.GetRowCount(DataGridViewElementStates.Visible);
                }
                if (num > -1)
                {
                    return num;
                }
                return 0;
            }
        }

        /// <summary>
        /// Counts columns whose IsExcluded is false; the foreach casts every column to
        /// GroupableColumn.
        /// </summary>
        public int HiddenColumnCount
        {
            get
            {
                int num = 0;
                foreach (GroupableColumn column in base.Columns)
                {
                    if (!column.IsExcluded)
                    {
                        num++;
                    }
                }
                return num;
            }
        }

        /// <summary>
        /// Counts columns that are not excluded and allow grouping; GetGroupableColumnNames sizes
        /// its array from this count.
        /// </summary>
        public int ExportableColumnCount
        {
            get
            {
                int num = 0;
                foreach (GroupableColumn column in base.Columns)
                {
                    if (!column.IsExcluded && column.AllowGrouping)
                    {
                        num++;
                    }
                }
                return num;
            }
        }

        /// <summary>
        /// Loads the shared header icons once for the type. The user status icons start null and
        /// are loaded by the first instance constructor.
        /// </summary>
        static GroupedDataGridView()
        {
            // Status icons are left unloaded here; the instance constructor loads them when they
            // are still null.
            onlineIcon = null;
            offlineIcon = null;
            filterIcon = Localizer.GetImage("resources.main.filter.gif");
            filterComboIcon = Localizer.GetImage("resources.main.filterCombo.gif");
            groupOrderDownIcon = Localizer.GetImage("resources.main.tableGroupOrderDown.gif");
            groupOrderUpIcon = Localizer.GetImage("resources.main.tableGroupOrderUp.gif");
            headerOrderDownIcon = Localizer.GetImage("resources.main.tableHeaderOrderDown.gif");
            headerOrderUpIcon = Localizer.GetImage("resources.main.tableHeaderOrderUp.gif");
        }

        /// <summary>
        /// Sets defaults, swaps in the custom vertical scroll bar and loads theme fonts, pens and
        /// icons. It then creates the grouping state and hands that same object to the sorter, and
        /// builds the context strips. rowSorter.Grouping can only be assigned once groupingState
        /// exists, so those two lines must stay in this order.
        /// </summary>
        public GroupedDataGridView()
        {
            this.mouseDownColumn = -1;
            // English fallback text; it is replaced by the translated text further down in this
            // constructor.
            this.emptySpaceHint = "Click on empty space to add new item...";
            this.emptyTextColor = Color.FromArgb(83, 118, 170);
            this.hoverState = -1;
            // One slot per grouping level; ClearGrouping fills it and RestoreGrouping reads it.
            this.savedGroupColumns = new int[3];
            // -1 means no column gets the special level -1 grouping treatment.
            this.specialGroupColumn = -1;
            this.wasVisible = true;
            this.savedScrollBars = ScrollBars.Vertical;
            this.smallFont = new Font("Arial", 7f, FontStyle.Regular);
            // Filter icons on headers are on by default.
            this.filterButtonsVisible = true;
            this.printColumnLefts = new ArrayList();
            this.printColumnWidths = new ArrayList();
            this.printColumnTypes = new ArrayList();
            // A single print document is kept for the grid's life; Print attaches its page
            // handlers only for the length of a call.
            this.printDocument = new PrintDocument();
            this.printTitle = "";
            this.printColumns = new List<string>();
            this.printSelectedColumns = new List<string>();
            this.printFitToPage = true;
            this.printTableStart = true;
            // Print job list; OnBeginPrint clears it and adds only this grid.
            this.printTables = new List<GroupedDataGridView>();
            // Lock object taken by sorting on header clicks and by AddRow, InsertRow and
            // DeleteRow.
            this.syncRoot = new object();
            this.headerAlignment = DataGridViewContentAlignment.MiddleRight;
            this.panelBackColor = Color.FromArgb(240, 240, 240);
            this.panelForeColor = Color.FromArgb(60, 60, 60);
            this.valueUpBackColor = Color.Empty;
            this.valueUpForeColor = Color.Green;
            this.valueDownBackColor = Color.Empty;
            this.valueDownForeColor = Color.Red;
            this.valueNoChangeForeColor = Color.Black;
            this.dragRowIndex = -1;
            this.dragColumnIndex = -1;
            this.groupRows = new List<GroupRow>();
            // deferredValues holds value arrays and deferredRows holds ready rows while DeferRows
            // is on; both are flushed when it is turned off.
            this.deferredValues = new List<object[]>();
            this.deferredRows = new List<DataGridViewRow>();
            // Gate read by SuspendRedraw and ResumeRedraw only; SetRedrawSuspended checks a
            // separate flag, suspendEnabled.
            this.redrawSuspendEnabled = true;
            this.sortIndexBrush = new SolidBrush(Color.Navy);
            this.sortIndexFont = new Font(FontFamily.GenericSansSerif, 8f);
            this.treeLinePen = new Pen(Color.Gray);
            this.graphPen = new Pen(Color.FromArgb(190, 190, 190));
            this.allowRowEdit = true;
            this.notifyNumericChanges = true;
            this.notifyComboChanges = true;
            this.highlightEditableCells = true;
            // Identifier exposed through the read-only Guid property.
            this.guid = GuidFactory.NewGuid();
            // Must run before anything reads verticalScrollBar; it installs the adapter that
            // UpdateScrollRange and OnMouseWheel update.
            this.ReplaceVerticalScrollBar();
            base.Resize += this.OnGridResize;
            // The status icons are static, so only the first grid constructed loads them.
            if (GroupedDataGridView.onlineIcon == null)
            {
                GroupedDataGridView.onlineIcon = Localizer.GetImage("resources.main.user.gif");
                GroupedDataGridView.offlineIcon = Localizer.GetImage("resources.main.userOff.gif");
            }
            // Replaces the pen created above; sparkline outlines in graph mode use this darker
            // one.
            this.graphPen = new Pen(Color.FromArgb(40, 40, 40));
            // Double buffering cuts flicker from the heavy per-cell custom painting.
            this.DoubleBuffered = true;
            base.ShowCellToolTips = true;
            this.Font = AppContext2.Instance.GetFonts().GetRegularFont();
            // Centred, non-wrapping format used for text drawn over value bars.
            this.centerFormat = new StringFormat();
            this.centerFormat.Alignment = StringAlignment.Center;
            this.centerFormat.LineAlignment = StringAlignment.Center;
            this.centerFormat.FormatFlags = StringFormatFlags.NoWrap;
            // Dashed outline in the theme's link colour, drawn around an editable cell under the
            // mouse pointer.
            this.editHoverPen = new Pen(AppContext2.Instance.ThemeColors.Colors.LinkColor);
            this.editHoverPen.DashStyle = DashStyle.Dash;
            // Header text format; OnCellPainting changes its alignment per cell and sets it back
            // to centre afterwards.
            this.headerFormat = new StringFormat();
            this.headerFormat.Alignment = StringAlignment.Center;
            this.headerFormat.LineAlignment = StringAlignment.Center;
            this.headerFormat.Trimming = StringTrimming.EllipsisCharacter;
            this.headerFormat.FormatFlags = StringFormatFlags.NoWrap;
            // ApplyThemeColors reloads this icon, so a theme change updates the new-row hint icon.
            this.infoIcon = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_info.png", false);
            // The translated hint replaces the English default set at the top of the constructor.
            this.emptySpaceHint = Charting.Localization2.Translate("panel.clickEmptyToAdd");
            this.treeLinePen.DashStyle = DashStyle.Dot;
            this.treeLinePen.DashOffset = 1f;
            // The sorter holds a reference to this same object, so grouping changes made through
            // SetGroupColumn are seen when rows are sorted.
            this.groupingState = new GroupingState();
            this.rowSorter = new GroupedDataGridView.RowSorter();
            this.rowSorter.Grouping = this.groupingState;
            // Built last; the strips do not depend on any grouping or sorting state.
            this.CreateMenus();
        }

        /// <summary>
        /// Keeps the adapter's scroll range in step with how many rows fit after a resize.
        /// </summary>
        private void OnGridResize(object sender, EventArgs e)
        {
            this.UpdateScrollRange();
        }

        /// <summary>
        /// Copies the current theme's table colours, font and info icon into the grid's styles. The
        /// default cell back colour takes the theme's alternative background colour, and
        /// alternating rows take the alternative row colour.
        /// </summary>
        public void ApplyThemeColors()
        {
            base.BackgroundColor = AppContext2.Instance.ThemeColors.Colors.TableBackcolor;
            base.GridColor = AppContext2.Instance.ThemeColors.Colors.TableGridColor;
            base.DefaultCellStyle.ForeColor = AppContext2.Instance.ThemeColors.Colors.TableForeColor;
            base.DefaultCellStyle.BackColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeBackgroundColor;
            base.AlternatingRowsDefaultCellStyle.BackColor = AppContext2.Instance.ThemeColors.Colors.TableAlternativeRowBackColor;
            // The font is re-read from the shared font provider, so a font change in the theme
            // takes effect here too.
            this.Font = AppContext2.Instance.GetFonts().GetRegularFont();
            base.DefaultCellStyle.SelectionBackColor = AppContext2.Instance.ThemeColors.Colors.TableSelectionBackColor;
            base.DefaultCellStyle.SelectionForeColor = AppContext2.Instance.ThemeColors.Colors.TableSelectionForeColor;
            // Goes through the public setters, which turn a fully transparent colour (ARGB 0) into
            // Color.Empty for the back colours.
            this.ValueDownBackColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownBackColor;
            this.ValueUpBackColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpBackColor;
            this.ValueDownForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
            this.ValueUpForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor;
            base.ColumnHeadersDefaultCellStyle.BackColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor;
            base.ColumnHeadersDefaultCellStyle.ForeColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderForeColor;
            // Reloads the icon that OnPaint draws beside the new-row hint.
            this.infoIcon = AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_info.png", false);
        }

        /// <summary>
        /// Returns at the first visible column found, so a grid with no columns gives false.
        /// </summary>
        public bool HasVisibleColumns
        {
            get
            {
                foreach (DataGridViewColumn dataGridViewColumn in base.Columns)
                {
                    if (dataGridViewColumn.Visible)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Copies settings from template columns onto existing columns with the same Name, then
        /// restyles the total row and row heights. Templates with no matching column are skipped,
        /// since the name indexer returns null and the is-check fails. Every column that had a
        /// colouring mode before the copy has its cells' CellInfo.BackColor cleared, so old
        /// highlight colours are dropped before the repaint.
        /// </summary>
        public void ReplaceColumns(DataGridViewColumn[] columns)
        {
            // Indices are collected before CopySettingsFrom runs, so they reflect the colouring
            // modes in force before the change.
            List<int> list = new List<int>();
            for (int i = 0; i < Columns.Count; i++)
            {
                if (((GroupableColumn)Columns[i]).ColouringMode != ColouringModes.None)
                {
                    list.Add(i);
                }
            }
            for (int j = 0; j < columns.Length; j++)
            {
                if (Columns[columns[j].Name] is GroupableColumn)
                {
                    ((GroupableColumn)Columns[columns[j].Name]).CopySettingsFrom((GroupableColumn)columns[j]);
                }
            }
            // Total cell styles follow the copied column settings, and row heights are remeasured
            // for any font change.
            this.UpdateTotalRowStyles();
            this.AdjustRowHeights();
            // Walks every row of each recorded column; cells without a CellInfo tag are skipped.
            for (int k = 0; k < list.Count; k++)
            {
                for (int l = 0; l < base.Rows.Count; l++)
                {
                    if (base[list[k], l].Tag is CellInfo)
                    {
                        ((CellInfo)base[list[k], l].Tag).BackColor = Color.Empty;
                    }
                }
            }
            // Forces an immediate repaint so the cleared colours and new settings show at once.
            Refresh();
        }

        /// <summary>
        /// Sets every existing row and the template, so rows created later from the template get
        /// the same height.
        /// </summary>
        public void SetRowHeight(int rowHeight)
        {
            for (int i = 0; i < base.Rows.Count; i++)
            {
                base.Rows[i].Height = rowHeight;
            }
            this.RowTemplate.Height = rowHeight;
        }

        /// <summary>
        /// Gives every data row the preferred height of row 0 minus 2 pixels; when grouped, header
        /// rows keep their own height. A preferred height of 22 makes every row 20. Errors are
        /// ignored, and automatic header sizing is switched on afterwards in every case.
        /// </summary>
        public void AdjustRowHeights()
        {
            try
            {
                bool flag = this.IsGrouped;
                int height = 0;
                if (base.Rows.Count > 0)
                {
                    // Only row 0 is measured; with no rows the height stays 0, but the loop then
                    // has nothing to set.
                    height = base.Rows[0].GetPreferredHeight(0, DataGridViewAutoSizeRowMode.AllCells, true) - 2;
                }
                for (int j = 0; j < Rows.Count; j++)
                {
                    // Headers are skipped only while grouped; ungrouped, any GroupRow left in the
                    // grid is resized like data rows.
                    if (!flag || !(Rows[j] is GroupRow))
                    {
                        // Every 50 rows the message loop is pumped when suspension is on.
                        // Application.DoEvents can run handlers that remove rows, so the index is
                        // checked again before use.
                        if (this.suspendEnabled && j % 50 == 0)
                        {
                            Application.DoEvents();
                            if (base.Rows.Count <= j)
                            {
                                continue;
                            }
                        }
                        // Each row is set one at a time, so every change can raise its own resize
                        // work.
                        base.Rows[j].Height = height;
                    }
                }
            }
            catch
            {
            }
            // Runs after the try block whatever happened inside, so header sizing is reset even
            // when the loop fails.
            base.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        }

        /// <summary>
        /// Returns the header texts of columns that are not excluded and allow grouping, in column
        /// order, plus '&lt;None&gt;' as the last entry; three such columns give an array of four.
        /// </summary>
        public object[] GetGroupableColumnNames()
        {
            int num = this.ExportableColumnCount;
            // One extra slot for '<None>'; the loop below uses the same condition as
            // ExportableColumnCount, so its entries exactly fill the other slots.
            object[] array = new object[num + 1];
            int num2 = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!((GroupableColumn)Columns[i]).IsExcluded && ((GroupableColumn)Columns[i]).AllowGrouping)
                {
                    array[num2] = Columns[i].HeaderText;
                    num2++;
                }
            }
            // The '<None>' sentinel is what SetGroupByHeader treats as turning grouping off.
            array[num] = "<None>";
            return array;
        }

        /// <summary>
        /// Header text of the first grouping column, or '&lt;None&gt;' when ungrouped;
        /// SetGroupByHeader accepts the same strings back.
        /// </summary>
        public string GetGroupHeaderText()
        {
            if (this.IsGrouped)
            {
                return Columns[this.groupingState.GroupColumns[0]].HeaderText;
            }
            return "<None>";
        }

        /// <summary>
        /// Maps a header text to a first-level group column. With duplicate headers the last match
        /// wins, because the loop does not stop at the first. '&lt;None&gt;' clears all grouping.
        /// Only the state changes; the rows are not rebuilt here.
        /// </summary>
        public void SetGroupByHeader(string text)
        {
            // Each match calls SetGroupColumn, so later matches overwrite earlier ones.
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].HeaderText == text)
                {
                    this.SetGroupColumn(0, i);
                }
            }
            // Checked after the loop; a column whose header really is '<None>' would be set first
            // and then cleared here.
            if (text == "<None>")
            {
                this.SetGroupColumn(0, -1);
            }
        }

        /// <summary>
        /// Edits the print document's default page and printer settings through a dialog. The
        /// dialog reference stays in pageSetupDialog, and Print copies its settings back into the
        /// document on later calls.
        /// </summary>
        public void ShowPageSetup()
        {
            using (PageSetupDialog pageSetupDialog = this.pageSetupDialog = new PageSetupDialog())
            {
                // The dialog works on the document's own settings objects, so changes apply to
                // printDocument directly.
                this.pageSetupDialog.PageSettings = this.printDocument.DefaultPageSettings;
                this.pageSetupDialog.PrinterSettings = this.printDocument.PrinterSettings;
                this.pageSetupDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Shows a preview of this grid's print document at the screen size minus 200 pixels in
        /// each direction, and prints for real only when the preview returns OK. The BeginPrint and
        /// PrintPage handlers are attached for the call and detached on both outcomes, so repeated
        /// calls do not pile up handlers. Errors are shown in a message box.
        /// </summary>
        public void Print(string printTitle)
        {
            // The page title used by DrawPageHeader; each table's own title comes from its
            // PrintTitle property.
            this.printTitle = printTitle;
            try
            {
                PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
                printPreviewDialog.ShowIcon = true;
                printPreviewDialog.Icon = Localizer.GetIcon("resources.icons.print.ico");
                printPreviewDialog.Document = this.printDocument;
                // Landscape is set first and then overridden by the page setup's settings whenever
                // that dialog has been shown.
                printPreviewDialog.Document.DefaultPageSettings.Landscape = true;
                // Once page setup has been shown, its settings win over the landscape default on
                // every later print.
                if (this.pageSetupDialog != null)
                {
                    printPreviewDialog.Document.DefaultPageSettings = this.pageSetupDialog.PageSettings;
                    printPreviewDialog.Document.PrinterSettings = this.pageSetupDialog.PrinterSettings;
                }
                // Handlers are attached just before the preview, which raises BeginPrint and
                // PrintPage to render its pages.
                this.printDocument.BeginPrint += new PrintEventHandler(this.OnBeginPrint);
                this.printDocument.PrintPage += new PrintPageEventHandler(this.OnPrintPage);
                printPreviewDialog.Width = SystemInformation.PrimaryMonitorSize.Width - 200;
                printPreviewDialog.Height = SystemInformation.PrimaryMonitorSize.Height - 200;
                // Any result other than OK just detaches the handlers; the preview has already
                // rendered the pages.
                if (printPreviewDialog.ShowDialog() != DialogResult.OK)
                {
                    this.printDocument.BeginPrint -= new PrintEventHandler(this.OnBeginPrint);
                    this.printDocument.PrintPage -= new PrintPageEventHandler(this.OnPrintPage);
                }
                else
                {
                    this.printDocument.Print();
                    this.printDocument.BeginPrint -= new PrintEventHandler(this.OnBeginPrint);
                    this.printDocument.PrintPage -= new PrintPageEventHandler(this.OnPrintPage);
                }
            }
            catch (Exception ex)
            {
                // Errors from the preview or the print are reported to the user instead of being
                // thrown to the caller.
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(ex.Message, "Error", MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
            }
        }

        /// <summary>
        /// Resets all paging state before each print or preview run: layout caches, row and page
        /// counters, and the table list, which ends up holding only this grid. PrintTables reads
        /// these fields across the PrintPage calls that follow.
        /// </summary>
        public void OnBeginPrint(object sender, PrintEventArgs e)
        {
            try
            {
                // Fit-to-page is forced on for every run, so column widths are always scaled to
                // the margin width.
                this.printFitToPage = true;
                this.printCellFormat = new StringFormat();
                this.printCellFormat.Alignment = StringAlignment.Near;
                this.printCellFormat.LineAlignment = StringAlignment.Center;
                this.printCellFormat.Trimming = StringTrimming.EllipsisCharacter;
                this.printCellFormat.FormatFlags = StringFormatFlags.NoWrap;
                this.printTextFormat = new StringFormat();
                this.printTextFormat.LineAlignment = StringAlignment.Center;
                this.printTextFormat.FormatFlags = StringFormatFlags.NoWrap;
                this.printTextFormat.Trimming = StringTrimming.EllipsisCharacter;
                // Column layout caches are rebuilt at each table start in PrintTables.
                this.printColumnLefts.Clear();
                this.printColumnWidths.Clear();
                this.printColumnTypes.Clear();
                this.printRowHeight = 0;
                this.printRowsPerPage = 0;
                this.printButton = new AdvancedButton();
                this.printCheckBox = new AdvancedCheckBox();
                this.printComboBox = new AdvancedComboBox();
                // Page numbering starts at 1 and printNewPage makes the first row draw a page
                // header.
                this.printPageNumber = 1;
                this.printNewPage = true;
                this.printRowIndex = 0;
                this.printTableStart = true;
                this.printTableIndex = 0;
                this.printPageCount = 0;
                // The list is refilled with just this grid; PrintTables itself accepts several
                // tables.
                this.printTables.Clear();
                this.printTables.Add(this);
            }
            catch (Exception ex)
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(ex.Message, "Error", MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
            }
        }

        /// <summary>
        /// Each page event continues from the fields left by the previous one.
        /// </summary>
        public void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            this.PrintTables(e, this.printTables);
        }

        /// <summary>
        /// Title printed above this grid's table in a print job; the page header uses the separate
        /// title passed to Print.
        /// </summary>
        public string PrintTitle
        {
            get
            {
                return this.tablePrintTitle;
            }
            set
            {
                this.tablePrintTitle = value;
            }
        }

        /// <summary>
        /// Prints the given grids one after another across pages, resuming from printTableIndex and
        /// printRowIndex where the last page stopped. At each table start it lays out the visible
        /// columns. Each page gets a header, then rows until the next row would come within 50
        /// pixels of the bottom margin; at that point it draws the footer, sets HasMorePages and
        /// returns. Hidden rows are skipped, and headers print their title over the first column.
        /// </summary>
        public void PrintTables(PrintPageEventArgs e, List<GroupedDataGridView> tables)
        {
            // num is the current y position on the page; num2 is the running x position while
            // columns are laid out.
            int num = e.MarginBounds.Top;
            int num2 = e.MarginBounds.Left;
            GroupedDataGridView table = null;
            // Starts at the table the previous page was printing, not at the first table.
            for (int i = this.printTableIndex; i < tables.Count; i++)
            {
                table = tables[i];
                try
                {
                    // Column layout is worked out only when a table starts, so continuation pages
                    // reuse the cached lefts and widths.
                    if (this.printTableStart)
                    {
                        this.printSelectedColumns.Clear();
                        foreach (object obj in table.Columns)
                        {
                            DataGridViewColumn dataGridViewColumn = (DataGridViewColumn)obj;
                            if (dataGridViewColumn.Visible)
                            {
                                this.printSelectedColumns.Add(dataGridViewColumn.HeaderText);
                            }
                        }
                        this.printColumns = this.printSelectedColumns;
                        this.printRowsPerPage = 0;
                        // Total width of the printed columns, the basis for scaling them to the
                        // page.
                        this.printTotalWidth = 0;
                        foreach (object obj2 in table.Columns)
                        {
                            DataGridViewColumn dataGridViewColumn2 = (DataGridViewColumn)obj2;
                            if (dataGridViewColumn2.Visible && this.printColumns.Contains(dataGridViewColumn2.HeaderText))
                            {
                                this.printTotalWidth += dataGridViewColumn2.Width;
                            }
                        }
                        this.printColumnLefts.Clear();
                        this.printColumnWidths.Clear();
                        this.printColumnTypes.Clear();
                        num2 = e.MarginBounds.Left;
                        foreach (object obj3 in table.Columns)
                        {
                            DataGridViewColumn dataGridViewColumn3 = (DataGridViewColumn)obj3;
                            if (dataGridViewColumn3.Visible && this.printColumns.Contains(dataGridViewColumn3.HeaderText))
                            {
                                int num3;
                                if (this.printFitToPage)
                                {
                                    // With fit-to-page, widths are scaled so the columns together
                                    // span the margin width; the expression reduces to width ×
                                    // marginWidth / totalWidth. Columns 100 and 300 wide on a
                                    // 600-pixel margin become 150 and 450.
                                    num3 = (int)Math.Floor((double)dataGridViewColumn3.Width / (double)this.printTotalWidth * (double)this.printTotalWidth * ((double)e.MarginBounds.Width / (double)this.printTotalWidth));
                                }
                                else
                                {
                                    // Without fitting, the on-screen width is used as is.
                                    num3 = dataGridViewColumn3.Width;
                                }
                                // Header height is measured per column with the text wrapped to
                                // that column's width, plus 11 pixels of padding; the last printed
                                // column's value is the one kept.
                                this.printHeaderHeight = (int)e.Graphics.MeasureString(dataGridViewColumn3.HeaderText, dataGridViewColumn3.InheritedStyle.Font, num3).Height + 11;
                                // Three parallel lists indexed by printed column position: left
                                // edge, width and column type.
                                this.printColumnLefts.Add(num2);
                                this.printColumnWidths.Add(num3);
                                this.printColumnTypes.Add(dataGridViewColumn3.GetType());
                                num2 += num3;
                            }
                        }
                    }
                    int num4;
                    // An empty table still prints its title and header strip, so it shows up in
                    // the output.
                    if (table.Rows.Count == 0)
                    {
                        // First output on a new page: page counter, page header, and y moved below
                        // the header area.
                        if (this.printNewPage)
                        {
                            this.printPageCount++;
                            this.DrawPageHeader(e);
                            num = e.MarginBounds.Top;
                            this.printNewPage = false;
                            if (this.printHeaderImage != null)
                            {
                                // With a header image, adding (20 + height - num) to num cancels
                                // num, so y becomes 20 + image height; a 60-pixel image puts y at
                                // 80 before the header height is added.
                                num += 20 + this.printHeaderImage.Height - num;
                            }
                            num += this.printHeaderHeight;
                        }
                        // When this is the only table, the page header is drawn and y reset here,
                        // even if the block above has just done so.
                        if (tables.Count == 1)
                        {
                            this.printPageCount++;
                            this.DrawPageHeader(e);
                            num = e.MarginBounds.Top;
                            this.printNewPage = false;
                            if (this.printHeaderImage != null)
                            {
                                num += 20 + this.printHeaderImage.Height - num;
                            }
                            num += this.printHeaderHeight;
                        }
                        // 20 pixels of space above and below the bold table title.
                        num += 20;
                        e.Graphics.DrawString(table.PrintTitle, new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold), Brushes.Black, (float)e.MarginBounds.Left, (float)num);
                        num += 20;
                        num4 = 0;
                        foreach (object obj4 in table.Columns)
                        {
                            DataGridViewColumn dataGridViewColumn4 = (DataGridViewColumn)obj4;
                            if (dataGridViewColumn4.Visible && this.printColumns.Contains(dataGridViewColumn4.HeaderText))
                            {
                                // Header boxes are drawn only when the table shows its headers,
                                // but num4 advances either way so the layout indexes stay aligned.
                                if (table.ColumnHeadersVisible)
                                {
                                    // Light grey box with a grey border for each header cell.
                                    e.Graphics.FillRectangle(new SolidBrush(Color.LightGray), new Rectangle((int)this.printColumnLefts[num4], num, (int)this.printColumnWidths[num4], this.printHeaderHeight));
                                    e.Graphics.DrawRectangle(Pens.Gray, new Rectangle((int)this.printColumnLefts[num4], num, (int)this.printColumnWidths[num4], this.printHeaderHeight));
                                    // Header text alignment comes from this grid's header style,
                                    // not from the table being printed.
                                    this.printCellFormat.Alignment = this.ToStringAlignment(this.ColumnHeadersDefaultCellStyle.Alignment);
                                    Color black = Color.Black;
                                    e.Graphics.DrawString(dataGridViewColumn4.HeaderText, dataGridViewColumn4.InheritedStyle.Font, new SolidBrush(black), new RectangleF((float)((int)this.printColumnLefts[num4]), (float)num, (float)((int)this.printColumnWidths[num4]), (float)this.printHeaderHeight), this.printCellFormat);
                                }
                                num4++;
                            }
                        }
                        // y moves past the header strip only when one was drawn.
                        if (table.ColumnHeadersVisible)
                        {
                            num += this.printHeaderHeight;
                        }
                    }
                    // printRowIndex is a field, so a table split across pages resumes at its first
                    // unprinted row.
                    while (this.printRowIndex <= table.Rows.Count - 1)
                    {
                        DataGridViewRow dataGridViewRow = table.Rows[this.printRowIndex];
                        GroupRow groupRow = table.Rows[this.printRowIndex] as GroupRow;
                        // Hidden rows, such as rows in collapsed groups or filtered out, are
                        // skipped and use no space on the page.
                        if (!dataGridViewRow.Visible)
                        {
                            this.printRowIndex++;
                            continue;
                        }
                        // Each row prints at its on-screen height.
                        this.printRowHeight = dataGridViewRow.Height;
                        // Page break when the row would reach within 50 pixels of the bottom
                        // margin: with the margin top at 100 and height at 900, a row must end
                        // before y = 950. The footer is drawn, the table index saved and another
                        // page requested.
                        if (num + this.printRowHeight >= e.MarginBounds.Height + e.MarginBounds.Top - 50)
                        {
                            this.DrawPageFooter(e, this.printRowsPerPage);
                            this.printNewPage = true;
                            this.printPageNumber++;
                            e.HasMorePages = true;
                            this.printTableIndex = i;
                            return;
                        }
                        // The first row on a new page draws the page header and moves y below it,
                        // using the same header-image arithmetic as above.
                        if (this.printNewPage)
                        {
                            this.printPageCount++;
                            this.DrawPageHeader(e);
                            num = e.MarginBounds.Top;
                            this.printNewPage = false;
                            if (this.printHeaderImage != null)
                            {
                                // Same cancelling arithmetic: y becomes 20 + image height.
                                num += 20 + this.printHeaderImage.Height - num;
                            }
                            num += this.printHeaderHeight;
                        }
                        // Table title and column headers are drawn once, before the first row of
                        // each table; printTableStart then stays false until the table ends, so
                        // continuation pages get no repeated column headers.
                        if (this.printTableStart)
                        {
                            num += 20;
                            e.Graphics.DrawString(table.PrintTitle, new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold), Brushes.Black, (float)e.MarginBounds.Left, (float)num);
                            num += 20;
                            num4 = 0;
                            foreach (object obj5 in table.Columns)
                            {
                                DataGridViewColumn dataGridViewColumn5 = (DataGridViewColumn)obj5;
                                if (dataGridViewColumn5.Visible && this.printColumns.Contains(dataGridViewColumn5.HeaderText))
                                {
                                    if (table.ColumnHeadersVisible)
                                    {
                                        e.Graphics.FillRectangle(new SolidBrush(Color.LightGray), new Rectangle((int)this.printColumnLefts[num4], num, (int)this.printColumnWidths[num4], this.printHeaderHeight));
                                        e.Graphics.DrawRectangle(Pens.Gray, new Rectangle((int)this.printColumnLefts[num4], num, (int)this.printColumnWidths[num4], this.printHeaderHeight));
                                        this.printCellFormat.Alignment = this.ToStringAlignment(this.ColumnHeadersDefaultCellStyle.Alignment);
                                        Color black2 = Color.Black;
                                        e.Graphics.DrawString(dataGridViewColumn5.HeaderText, dataGridViewColumn5.InheritedStyle.Font, new SolidBrush(black2), new RectangleF((float)((int)this.printColumnLefts[num4]), (float)num, (float)((int)this.printColumnWidths[num4]), (float)this.printHeaderHeight), this.printCellFormat);
                                    }
                                    num4++;
                                }
                            }
                            // Cleared after the table heading is drawn, so later pages of the same
                            // table skip this block.
                            this.printTableStart = false;
                            if (table.ColumnHeadersVisible)
                            {
                                num += this.printHeaderHeight;
                            }
                        }
                        // num4 indexes the cached layout lists and advances only for printed
                        // columns, so cells line up with the header layout.
                        num4 = 0;
                        foreach (object obj6 in dataGridViewRow.Cells)
                        {
                            DataGridViewCell dataGridViewCell = (DataGridViewCell)obj6;
                            // The same column filter as the layout, visible and in the selected
                            // headers, keeps cell positions in step with printColumnLefts.
                            if (dataGridViewCell.OwningColumn.Visible && this.printColumns.Contains(dataGridViewCell.OwningColumn.HeaderText))
                            {
                                e.Graphics.FillRectangle(new SolidBrush(Color.White), new Rectangle((int)this.printColumnLefts[num4], num, (int)this.printColumnWidths[num4], this.printRowHeight));
                                Type columnType = (Type)this.printColumnTypes[num4];
                                // Only columns whose runtime type name is exactly one of these
                                // three print their text; other cell types get just a white box
                                // and a border.
                                if (columnType.Name == "DataGridViewTextBoxColumn" || columnType.Name == "DataGridViewLinkColumn" || columnType.Name == "AdvancedDataGridViewTextBoxColumn")
                                {
                                    // Cell-level alignment takes priority over the table column's
                                    // default alignment.
                                    if (dataGridViewCell.Style.Alignment != DataGridViewContentAlignment.NotSet)
                                    {
                                        this.printCellFormat.Alignment = this.ToStringAlignment(dataGridViewCell.Style.Alignment);
                                    }
                                    else
                                    {
                                        this.printCellFormat.Alignment = this.ToStringAlignment(table.Columns[dataGridViewCell.ColumnIndex].DefaultCellStyle.Alignment);
                                    }
                                    Color black3 = Color.Black;
                                    // Text is inset 2 pixels from the left border and trimmed with
                                    // an ellipsis when too long.
                                    e.Graphics.DrawString(dataGridViewCell.FormattedValue.ToString(), dataGridViewCell.InheritedStyle.Font, new SolidBrush(black3), new RectangleF((float)((int)this.printColumnLefts[num4] + 2), (float)num, (float)((int)this.printColumnWidths[num4] - 2), (float)this.printRowHeight), this.printCellFormat);
                                }
                                // Every printed cell gets a grey border, whether or not it printed
                                // text.
                                e.Graphics.DrawRectangle(Pens.Gray, new Rectangle((int)this.printColumnLefts[num4], num, (int)this.printColumnWidths[num4], this.printRowHeight));
                                num4++;
                            }
                        }
                        // Headers also print their title in the first printed column, on top of
                        // that cell's content.
                        if (groupRow != null && this.printColumnLefts.Count > 0)
                        {
                            this.printCellFormat.Alignment = StringAlignment.Near;
                            e.Graphics.DrawString(groupRow.Title, Font, Brushes.Black, new RectangleF((float)((int)this.printColumnLefts[0] + 2), (float)num, (float)((int)this.printColumnWidths[0] - 2), (float)this.printRowHeight), this.printCellFormat);
                        }
                        // y advances by the row's own height.
                        num += this.printRowHeight;
                        this.printRowIndex++;
                        // printRowsPerPage counts only the rows of page 1 and is passed to every
                        // footer.
                        if (this.printPageNumber == 1)
                        {
                            this.printRowsPerPage++;
                        }
                        // A table with exactly one row and hidden headers ends the page after that
                        // row. More pages are requested only if more tables follow, and the next
                        // table starts fresh.
                        if (table.Rows.Count == 1 && !table.ColumnHeadersVisible)
                        {
                            this.DrawPageFooter(e, this.printRowsPerPage);
                            this.printNewPage = true;
                            this.printPageNumber++;
                            // No further pages when this was the last table in the list.
                            e.HasMorePages = (tables.Count > i + 1);
                            this.printTableIndex = i;
                            this.printTableStart = true;
                            this.printRowIndex = 0;
                            this.printTableIndex++;
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error while printing a table is shown to the user, and printing moves on
                    // to the next table.
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus(ex.Message, Charting.Localization2.Translate("Error"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                }
                // Finished table: the next one starts at row 0 with its own layout and title.
                this.printRowIndex = 0;
                this.printTableStart = true;
            }
            // All tables printed: the final footer is drawn and no more pages are requested.
            this.DrawPageFooter(e, this.printRowsPerPage);
            e.HasMorePages = false;
        }

        /// <summary>
        /// Stacks, from the bottom margin downward, the footer text if any, a themed image if
        /// present, and the page number centred across the margin, with a 5-pixel gap after the
        /// text and after the image.
        /// </summary>
        private void DrawPageFooter(PrintPageEventArgs e, int RowsPerPage)
        {
            int num = e.MarginBounds.Bottom;
            SizeF sizeF = default(SizeF);
            // Empty or null footer text is skipped and takes no space.
            string text = AppTitles.GetFooterText();
            if (!string.IsNullOrEmpty(text))
            {
                sizeF = e.Graphics.MeasureString(text, this.Font, e.MarginBounds.Width);
                e.Graphics.DrawString(text, this.Font, Brushes.Black, (float)e.MarginBounds.Left, (float)num);
                num += (int)sizeF.Height + 5;
            }
            // A missing bitmap is skipped and takes no space.
            Bitmap bitmap = AppContext2.Instance.ThemeColors.GetBitmap("a_header.brokerinfo.png", false);
            if (bitmap != null)
            {
                e.Graphics.DrawImageUnscaled(bitmap, e.MarginBounds.Left, num);
                num += bitmap.Height + 5;
            }
            // Uses the paging counter, which PrintTables advances at each page break.
            string text2 = this.printPageNumber.ToString();
            // Centring: left margin plus half of (margin width minus text width). A margin
            // starting at 100 and 600 wide with a 20-pixel number gives x = 100 + 290 = 390.
            e.Graphics.DrawString(text2, this.Font, Brushes.Black, (float)e.MarginBounds.Left + ((float)e.MarginBounds.Width - e.Graphics.MeasureString(text2, this.Font, e.MarginBounds.Width).Width) / 2f, (float)num);
        }

        /// <summary>
        /// With a header image, only that image is drawn, at y = 20. Otherwise the text is stacked
        /// upward from the top margin: the title on the left and the server date and time on the
        /// right on one line, then the optional header text above them.
        /// </summary>
        private void DrawPageHeader(PrintPageEventArgs e)
        {
            // The image replaces the whole text header; the title, time and header text are not
            // drawn.
            if (this.printHeaderImage != null)
            {
                e.Graphics.DrawImageUnscaled(this.printHeaderImage, e.MarginBounds.Left, 20);
                return;
            }
            // Drawing goes upward from the top margin, so each line is moved up before it is
            // drawn.
            int num = e.MarginBounds.Top;
            SizeF sizeF = default(SizeF);
            string text = string.Concat(new string[]
            {
            Utils.ServerTime.ToLongDateString(),
            " ",
            Utils.ServerTime.ToShortTimeString()
            });
            sizeF = e.Graphics.MeasureString(text, new Font(this.Font, FontStyle.Bold), e.MarginBounds.Width);
            // Moves up by the line height plus 5, so the title line sits just above the margin.
            num -= (int)sizeF.Height + 5;
            e.Graphics.DrawString(this.printTitle, new Font(this.Font, FontStyle.Bold), Brushes.Black, (float)e.MarginBounds.Left, (float)num);
            // Right-aligned: x = left + margin width - text width.
            e.Graphics.DrawString(text, new Font(this.Font, FontStyle.Bold), Brushes.Black, (float)e.MarginBounds.Left + ((float)e.MarginBounds.Width - e.Graphics.MeasureString(text, new Font(this.Font, FontStyle.Bold), e.MarginBounds.Width).Width), (float)num);
            // The optional header text goes one line higher than the title line.
            string text2 = AppTitles.GetHeaderText();
            if (!string.IsNullOrEmpty(text2))
            {
                sizeF = e.Graphics.MeasureString(text2, this.Font, e.MarginBounds.Width);
                num -= (int)sizeF.Height + 5;
                e.Graphics.DrawString(text2, this.Font, Brushes.Black, (float)e.MarginBounds.Left, (float)num);
            }
        }

        /// <summary>
        /// Maps the nine grid alignments by their horizontal part only; vertical placement is
        /// dropped.
        /// </summary>
        private StringAlignment ToStringAlignment(DataGridViewContentAlignment contentAlignment)
        {
            switch (contentAlignment)
            {
                case DataGridViewContentAlignment.TopLeft:
                case DataGridViewContentAlignment.MiddleLeft:
                case DataGridViewContentAlignment.BottomLeft:
                    return StringAlignment.Near;
                case DataGridViewContentAlignment.TopCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.BottomCenter:
                    return StringAlignment.Center;
                case DataGridViewContentAlignment.TopRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.BottomRight:
                    return StringAlignment.Far;
                // NotSet and any other value fall back to Near.
                default:
                    return StringAlignment.Near;
            }
        }

        /// <summary>
        /// Clears the sort arrow on every header; the sorter's own state is not touched.
        /// </summary>
        protected virtual void ClearColumnsSortGlyphDirection()
        {
            foreach (object obj in Columns)
            {
                DataGridViewColumn dataGridViewColumn = (DataGridViewColumn)obj;
                dataGridViewColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
            }
        }

        /// <summary>
        /// Handles a header click in this order: filterless headers do nothing; a click in the
        /// right 18 pixels opens the column filter; locked or disabled sorting stops; when grouped,
        /// a click on a group column flips that group's direction. Otherwise a plain click sorts by
        /// the column, or flips it if it is already a sort column, and Shift adds or removes it as
        /// an extra sort column. A Ctrl-click on a non-group column does nothing.
        /// </summary>
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            // FilterlessHeaderCell headers take no part in filtering or sorting.
            if (Columns[e.ColumnIndex].HeaderCell is FilterlessHeaderCell)
            {
                return;
            }
            // The filter hot zone applies only when filter buttons are shown and header filtering
            // is enabled.
            if (this.filterButtonsVisible && !this.headerFilterDisabled)
            {
                Rectangle contentBounds = Columns[e.ColumnIndex].HeaderCell.GetContentBounds(-1);
                contentBounds.X += contentBounds.Width - 12;
                contentBounds.Y += 5;
                contentBounds.Width = 10;
                // e.X is relative to the header cell, so in a 100-pixel column any click beyond x
                // = 82 opens the filter instead of sorting.
                if (Columns[e.ColumnIndex].Width - 18 < e.X)
                {
                    ((GroupableColumn)Columns[e.ColumnIndex]).ShowFilter();
                    return;
                }
            }
            // Locked or disabled sorting ignores the click after the filter check.
            if (this.SortLocked || this.sortDisabled)
            {
                return;
            }
            // Group columns take priority: a click flips the group direction rather than changing
            // the sort columns.
            if (this.IsGrouped)
            {
                SortOrder sortOrder = SortOrder.None;
                // A None result falls through to the normal sorting below.
                sortOrder = this.groupingState.ToggleDirection(e.ColumnIndex);
                if (sortOrder != SortOrder.None)
                {
                    // Sorts with the group-aware sorter so headers stay with their rows, and shows
                    // the new group direction on the header.
                    base.Sort(this.rowSorter);
                    Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = sortOrder;
                    return;
                }
            }
            // Plain click, no Ctrl or Shift held.
            if (Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift)
            {
                // Clicking a column that is already sorted flips only that column's direction and
                // keeps the rest of the sort.
                if (this.rowSorter.IsSortedColumn(e.ColumnIndex))
                {
                    this.rowSorter.ToggleSortDirection(e.ColumnIndex);
                    // Non-sortable columns return before the rows are resorted; their direction
                    // has already been flipped in the sorter.
                    if (Columns[e.ColumnIndex].SortMode != DataGridViewColumnSortMode.NotSortable)
                    {
                        Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = this.rowSorter.GetSortOrder(e.ColumnIndex);
                    }
                    else
                    {
                        return;
                    }
                    // Sorting runs under syncRoot, the same lock that AddRow, InsertRow and
                    // DeleteRow take.
                    lock (this.syncRoot)
                    {
                        base.Sort(this.rowSorter);
                        this.OnSortChanged();
                        return;
                    }
                }
                // A plain click on an unsorted column replaces the whole sort with that column
                // alone, ascending.
                this.rowSorter.ClearSort();
                ColumnAlignment sortRule = (Columns[e.ColumnIndex] is GroupableColumn) ? ((GroupableColumn)Columns[e.ColumnIndex]).SortRule : ColumnAlignment.formated_number;
                // Marked temporary, so the next SetTemporarySortColumn call replaces it instead of
                // adding to it.
                this.rowSorter.SetTemporarySortColumn(e.ColumnIndex, sortRule);
                if (Columns[e.ColumnIndex].SortMode != DataGridViewColumnSortMode.NotSortable)
                {
                    Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = this.rowSorter.GetSortOrder(e.ColumnIndex);
                }
                else
                {
                    return;
                }
                lock (this.syncRoot)
                {
                    base.Sort(this.rowSorter);
                    this.OnSortChanged();
                    // A full new sort, so the stale flag set by value changes and row additions is
                    // cleared; the direction-flip path above leaves it as it was.
                    this.sortInvalidated = false;
                    return;
                }
            }
            // Shift-click adds the column ascending, or removes it if it is already sorted,
            // building a multi-column sort in click order.
            if (Control.ModifierKeys == Keys.Shift)
            {
                ColumnAlignment sortRule2 = (Columns[e.ColumnIndex] is GroupableColumn) ? ((GroupableColumn)Columns[e.ColumnIndex]).SortRule : ColumnAlignment.formated_number;
                // Falls back to formated_number for columns that are not GroupableColumn.
                this.rowSorter.ToggleSortColumn(e.ColumnIndex, sortRule2);
                Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = this.rowSorter.GetSortOrder(e.ColumnIndex);
                lock (this.syncRoot)
                {
                    base.Sort(this.rowSorter);
                    this.OnSortChanged();
                }
            }
        }

        /// <summary>
        /// A double-click on a header runs the single-click logic; the base double-click handler is
        /// not called.
        /// </summary>
        protected override void OnColumnHeaderMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            this.OnColumnHeaderMouseClick(e);
        }

        /// <summary>
        /// Write-only; sets one sort mode on every current column.
        /// </summary>
        public DataGridViewColumnSortMode ColumnsSortMode
        {
            set
            {
                foreach (object obj in Columns)
                {
                    DataGridViewColumn dataGridViewColumn = (DataGridViewColumn)obj;
                    dataGridViewColumn.SortMode = value;
                }
            }
        }

        /// <summary>
        /// Clears the refresh flag on columns that have it set, without repainting; RefreshTotalRow
        /// reads the same flag to choose which columns to invalidate.
        /// </summary>
        public void RefreshColumnStates()
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                GroupableColumn column = (GroupableColumn)Columns[i];
                if (column.NeedsRefresh())
                {
                    column.ResetRefresh();
                }
            }
        }

        /// <summary>
        /// Applied to the total row's default style when AddTotalRow creates it; MiddleRight by
        /// default.
        /// </summary>
        public DataGridViewContentAlignment HeaderAlignment
        {
            get
            {
                return this.headerAlignment;
            }
            set
            {
                this.headerAlignment = value;
            }
        }

        public Color PanelBackColor
        {
            get
            {
                return this.panelBackColor;
            }
            set
            {
                this.panelBackColor = value;
            }
        }

        public Color PanelForeColor
        {
            get
            {
                return this.panelForeColor;
            }
            set
            {
                this.panelForeColor = value;
            }
        }

        /// <summary>
        /// Shows the total row exactly when at least one column has ShowTotal, copies each column's
        /// total colours, alignment and font onto its total cell, and refreshes the totals while
        /// the row is shown.
        /// </summary>
        public void UpdateTotalRowStyles()
        {
            // Becomes true if any column wants a total; the loop does not stop early.
            bool flag = false;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (((GroupableColumn)Columns[i]).ShowTotal)
                {
                    flag = true;
                }
            }
            // Only changes the flag when it differs, since setting true appends a fresh total row
            // through the setter.
            if (this.ShowTotalRow != flag)
            {
                this.ShowTotalRow = flag;
            }
            for (int j = 0; j < Columns.Count; j++)
            {
                // Read again on every pass; it is null when totals are off or the last row is not
                // a TotalRow.
                TotalRow totalRow = this.TotalRowView;
                GroupableColumn column = (GroupableColumn)Columns[j];
                if (totalRow != null)
                {
                    totalRow.Cells[j].Style.BackColor = column.TotalBackColor;
                    totalRow.Cells[j].Style.ForeColor = column.TotalForeColor;
                    totalRow.Cells[j].Style.Alignment = column.TotalAlignment;
                    totalRow.Cells[j].Style.Font = column.TotalFont;
                }
            }
            // New styles are followed by fresh total values.
            if (this.ShowTotalRow)
            {
                this.RefreshTotalRow();
            }
        }

        /// <summary>
        /// Writes each visible column's TotalValue into the total row, but only while that row is
        /// on screen. It then recomputes every header's totals while holding the groupRows lock.
        /// Errors are ignored, so a failed refresh leaves the previous values in place.
        /// </summary>
        public void RefreshTotalRow()
        {
            try
            {
                TotalRow totalRow = this.TotalRowView;
                // Displayed is false when the row is scrolled out or hidden, so an off-screen
                // total row keeps its old values until a refresh happens while it is visible.
                if (totalRow != null && totalRow.Displayed)
                {
                    for (int i = 0; i < Columns.Count; i++)
                    {
                        GroupableColumn column = (GroupableColumn)Columns[i];
                        // Hidden columns keep their old total values.
                        if (column.Visible)
                        {
                            totalRow.Cells[i].Value = column.TotalValue;
                        }
                        // Columns flagged for refresh are repainted; the flag itself is cleared by
                        // RefreshColumnStates.
                        if (column.NeedsRefresh())
                        {
                            this.InvalidateColumn(i);
                        }
                    }
                }
                // Group header totals are updated only while grouping is active.
                if (this.groupingState.IsActive)
                {
                    // Locks the list object itself for the loop.
                    lock (this.groupRows)
                    {
                        for (int j = 0; j < this.groupRows.Count; j++)
                        {
                            this.groupRows[j].RefreshTotals();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Setting true with columns present appends a new total row through AddTotalRow on each
        /// call. Setting false removes the row that TotalRowView finds. With no columns, true only
        /// sets the flag and no row is added.
        /// </summary>
        public bool ShowTotalRow
        {
            get
            {
                return this.showTotalRow;
            }
            set
            {
                // Setting true while a total row is already present appends another one.
                if (value && Columns.Count > 0)
                {
                    this.AddTotalRow();
                }
                else
                {
                    // Looked up while the old flag is still set, since TotalRowView returns null
                    // whenever the flag is false.
                    DataGridViewRow totalRow = this.TotalRowView;
                    if (totalRow != null)
                    {
                        // The flag is cleared before the removal, so OnRowsRemoved does not see
                        // totals on and add the row back when the grid becomes empty.
                        this.showTotalRow = value;
                        this.RemoveRow(totalRow);
                    }
                }
                // Set in every case after the row work.
                this.showTotalRow = value;
            }
        }

        /// <summary>
        /// Read only when AddTotalRow creates the row; changing it later does not hide or show a
        /// row that already exists.
        /// </summary>
        public bool TotalRowHidden
        {
            get
            {
                return this.totalRowHidden;
            }
            set
            {
                this.totalRowHidden = value;
            }
        }

        /// <summary>
        /// The total row is recognised only as the last row of the grid, and only while the flag is
        /// on.
        /// </summary>
        public TotalRow TotalRowView
        {
            get
            {
                if (!this.showTotalRow)
                {
                    return null;
                }
                // A TotalRow anywhere else in the grid is not found by this check.
                if (base.Rows.Count > 0 && base.Rows[base.Rows.Count - 1] is TotalRow)
                {
                    return (TotalRow)base.Rows[base.Rows.Count - 1];
                }
                return null;
            }
        }

        /// <summary>
        /// Builds a read-only TotalRow with per-column styles, tags it 'Total' and appends it, then
        /// sets its height to its preferred height minus 2 pixels, the same rule AdjustRowHeights
        /// uses.
        /// </summary>
        private void AddTotalRow()
        {
            // Cleared again by OnRowsAdded once the row has been added.
            this.addingRows = true;
            TotalRow totalRow = new TotalRow();
            // Read-only, so total cells cannot be edited.
            totalRow.ReadOnly = true;
            totalRow.DefaultCellStyle.Alignment = this.headerAlignment;
            // TotalRowHidden creates the row hidden; it still counts as the last row.
            totalRow.Visible = !this.totalRowHidden;
            // CreateCells makes one cell per current column, so the loop below can index every
            // column.
            totalRow.CreateCells(this);
            for (int i = 0; i < Columns.Count; i++)
            {
                GroupableColumn column = (GroupableColumn)Columns[i];
                totalRow.Cells[i].Style.BackColor = column.TotalBackColor;
                totalRow.Cells[i].Style.ForeColor = column.TotalForeColor;
                totalRow.Cells[i].Style.Alignment = column.TotalAlignment;
                totalRow.Cells[i].Style.Font = column.TotalFont;
            }
            // The string tag lets code that checks row tags tell the total row apart from data
            // rows, which carry RowState tags.
            totalRow.Tag = "Total";
            base.Rows.Add(totalRow);
            // Measured after the row is attached, so the preferred height takes its real styles
            // into account.
            base.Rows[base.Rows.Count - 1].Height = base.Rows[base.Rows.Count - 1].GetPreferredHeight(base.Rows.Count - 1, DataGridViewAutoSizeRowMode.AllCells, true) - 2;
        }

        /// <summary>
        /// Returns '' when no column is given. With a NeedFormatTotal handler, the handler formats
        /// the number and the column's TotalText prefix is added only when id is null and
        /// addTotalText is set. Without a handler, TableItemBase.FormatValue is used and the prefix
        /// depends only on addTotalText; TotalText 'Sum' then gives 'Sum ' followed by the
        /// formatted value.
        /// </summary>
        public string FormatTotal(string id, double result, int columnindex, GroupableColumn column, bool addTotalText)
        {
            if (column == null)
            {
                return "";
            }
            // The id, the raw result and the column index are all passed on, so the handler can
            // format per group or per column.
            if (this.NeedFormatTotal != null)
            {
                return ((id == null && addTotalText) ? (column.TotalText + " ") : "") + this.NeedFormatTotal(id, result, columnindex);
            }
            // Default formatting when no handler is subscribed.
            return (addTotalText ? (column.TotalText + " ") : "") + TableItemBase.FormatValue(result);
        }

        /// <summary>
        /// Lock-free subscription: reads the current delegate, combines in the new handler and
        /// publishes it with Interlocked.CompareExchange, retrying if another thread changed the
        /// field in between. The other custom events in this class use the same pattern.
        /// </summary>
        public event FormatTotalHandler FormatTotalNeeded
        {
            add
            {
                FormatTotalHandler handler = this.NeedFormatTotal;
                FormatTotalHandler handler2;
                do
                {
                    handler2 = handler;
                    FormatTotalHandler handler3 = (FormatTotalHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<FormatTotalHandler>(ref this.NeedFormatTotal, handler3, handler2);
                }
                while (handler != handler2);
            }
            // Removal mirrors add, using Delegate.Remove inside the same compare-and-swap retry
            // loop.
            remove
            {
                FormatTotalHandler handler = this.NeedFormatTotal;
                FormatTotalHandler handler2;
                do
                {
                    handler2 = handler;
                    FormatTotalHandler handler3 = (FormatTotalHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<FormatTotalHandler>(ref this.NeedFormatTotal, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Any added row makes an existing sort stale while change tracking is on. addingRows, set
        /// by the add paths, is cleared here, and the custom scroll range is recalculated.
        /// </summary>
        protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
        {
            base.OnRowsAdded(e);
            // Set only once; the flag stays set until a full sort clears it.
            if (this.trackSortChanges && !this.sortInvalidated)
            {
                this.sortInvalidated = true;
            }
            // Every add path sets addingRows beforehand; it is reset when the rows arrive.
            if (this.addingRows)
            {
                this.addingRows = false;
            }
            // The adapter's maximum depends on the row count, so it is updated after every add.
            this.UpdateScrollRange();
        }

        /// <summary>
        /// Sets the adapter's maximum to the rows past one screenful times row 0's height: 100 rows
        /// with 20 displayed and 22-pixel rows give (100 - 20 + 1) × 22 = 1782. It assumes every
        /// row is as tall as row 0. Errors, including a missing adapter, are ignored.
        /// </summary>
        private void UpdateScrollRange()
        {
            try
            {
                if (base.Rows.Count > 0)
                {
                    // Only runs with at least one row, since row 0's height is read.
                    this.verticalScrollBar.Maximum = (base.Rows.Count - base.DisplayedRowCount(true) + 1) * base.Rows[0].Height;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the last row goes while totals are on and no deferred load or clear is running, the
        /// total row is added back through the setter, so an emptied grid still shows an empty
        /// total row. This runs before the base handler.
        /// </summary>
        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            // deferRows and clearing stop this during bulk work, which restores the total row on
            // its own.
            if (base.Rows.Count == 0 && this.ShowTotalRow && !this.deferRows && !this.clearing)
            {
                this.ShowTotalRow = true;
            }
            base.OnRowsRemoved(e);
            this.UpdateScrollRange();
        }

        /// <summary>
        /// Fully transparent black (ARGB 0) is stored as Color.Empty, matching XmlSettings, which
        /// saves colours as ARGB integers and reads 0 back as Empty.
        /// </summary>
        public Color ValueUpBackColor
        {
            get
            {
                return this.valueUpBackColor;
            }
            set
            {
                // IsEmpty covers the named Empty value; ToArgb() == 0 covers a transparent colour
                // built from components.
                if (value.IsEmpty || value.ToArgb() == 0)
                {
                    this.valueUpBackColor = Color.Empty;
                    return;
                }
                this.valueUpBackColor = value;
            }
        }

        /// <summary>
        /// Unlike the back colours, fore colours are stored as given, with no Empty conversion.
        /// </summary>
        public Color ValueUpForeColor
        {
            get
            {
                return this.valueUpForeColor;
            }
            set
            {
                this.valueUpForeColor = value;
            }
        }

        /// <summary>
        /// Same rule as the up colour: ARGB 0 becomes Color.Empty.
        /// </summary>
        public Color ValueDownBackColor
        {
            get
            {
                return this.valueDownBackColor;
            }
            set
            {
                if (value.IsEmpty || value.ToArgb() == 0)
                {
                    this.valueDownBackColor = Color.Empty;
                    return;
                }
                this.valueDownBackColor = value;
            }
        }

        /// <summary>
        /// Stored as given, with no Empty conversion.
        /// </summary>
        public Color ValueDownForeColor
        {
            get
            {
                return this.valueDownForeColor;
            }
            set
            {
                this.valueDownForeColor = value;
            }
        }

        /// <summary>
        /// Colour for unchanged values, saved and loaded by XmlSettings.
        /// </summary>
        public Color ValueNoChangeForeColor
        {
            get
            {
                return this.valueNoChangeForeColor;
            }
            set
            {
                this.valueNoChangeForeColor = value;
            }
        }

        /// <summary>
        /// Shows one of two context strips depending on where the cursor is. Inside filterArea it
        /// copies the sub-items of the panel menu's item tagged 'menu.panel.filter' whose tags have
        /// a handler in the dictionary. Inside triggerArea it builds three fixed entries wired to
        /// fixed handler keys. Returns whether a strip was shown; a null panel menu gives false.
        /// </summary>
        public bool ShowPanelMenu(ContextMenuStrip panelMenu, Dictionary<string, EventHandler> handlers)
        {
            if (panelMenu == null)
            {
                return false;
            }
            // The cursor position is in screen coordinates and is converted to client coordinates
            // to test the two areas.
            Point point = base.PointToClient(Cursor.Position);
            // filterArea and triggerArea are checked in that order, so the filter strip wins where
            // they overlap.
            if (this.filterArea.Contains(point))
            {
                // Items are rebuilt on each call, so handlers are attached to new items and never
                // pile up on old ones.
                this.filterMenu.Items.Clear();
                for (int i = 0; i < panelMenu.Items.Count; i++)
                {
                    // Only top-level items tagged 'menu.panel.filter' are searched; items with no
                    // tag are skipped.
                    if (panelMenu.Items[i].Tag != null && panelMenu.Items[i].Tag.ToString() == "menu.panel.filter")
                    {
                        for (int j = 0; j < ((ToolStripMenuItem)panelMenu.Items[i]).DropDownItems.Count; j++)
                        {
                            // A sub-item is copied only when its tag names a handler in the
                            // dictionary; the copy gets the same text and that handler.
                            if (((ToolStripMenuItem)panelMenu.Items[i]).DropDownItems[j].Tag != null && handlers.ContainsKey(((ToolStripMenuItem)panelMenu.Items[i]).DropDownItems[j].Tag.ToString()))
                            {
                                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(((ToolStripMenuItem)panelMenu.Items[i]).DropDownItems[j].Text);
                                toolStripMenuItem.Click += handlers[((ToolStripMenuItem)panelMenu.Items[i]).DropDownItems[j].Tag.ToString()];
                                this.filterMenu.Items.Add(toolStripMenuItem);
                            }
                        }
                    }
                }
                // Shown at the screen cursor position.
                this.filterMenu.Show(Cursor.Position);
                return true;
            }
            // Trigger strip, when the cursor is inside triggerArea.
            if (this.triggerArea.Contains(point))
            {
                // Rebuilt on each call, like the filter strip.
                this.triggerMenu.Items.Clear();
                ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem("Trigger Manager");
                // These three keys are read with the indexer, so the dictionary must contain them
                // or a KeyNotFoundException is thrown.
                toolStripMenuItem2.Click += handlers["popup.trigger_show"];
                this.triggerMenu.Items.Add(toolStripMenuItem2);
                toolStripMenuItem2 = new ToolStripMenuItem("Enable All");
                toolStripMenuItem2.Click += handlers["popup.trigger_enableAll"];
                this.triggerMenu.Items.Add(toolStripMenuItem2);
                toolStripMenuItem2 = new ToolStripMenuItem("Disable All");
                toolStripMenuItem2.Click += handlers["popup.trigger_disableAll"];
                this.triggerMenu.Items.Add(toolStripMenuItem2);
                this.triggerMenu.Show(Cursor.Position);
                return true;
            }
            // Cursor outside both areas: no strip is shown.
            return false;
        }

        /// <summary>
        /// Routes a press by what it hit. Outside the rows it ends edits and may clear the
        /// selection. On a total row that cannot be selected it only ends editing. On a header row
        /// it selects that header. On a data row it handles right-click selection, click-to-edit of
        /// the hovered editable cell and the start of a drag. Any exception is caught.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                // Right-click takes focus when the grid does not have it.
                if (e.Button == MouseButtons.Right && !this.Focused)
                {
                    this.Focus();
                }
                // mouseDownColumn is set only for presses outside the row area, such as on column
                // headers.
                this.mouseDownColumn = -1;
                int rowIndex = HitTest(e.X, e.Y).RowIndex;
                int columnIndex = HitTest(e.X, e.Y).ColumnIndex;
                // Row index -1 covers column headers and empty space below the rows.
                if (rowIndex == -1)
                {
                    this.dragRowIndex = -1;
                    this.dragColumnIndex = -1;
                    // An open editor is committed; otherwise a left press on empty space clears
                    // the selection.
                    if (this.IsCellInEditMode)
                    {
                        base.EndEdit();
                    }
                    else if (HitTest(e.X, e.Y).Type == DataGridViewHitTestType.None && e.Button != MouseButtons.Right)
                    {
                        base.ClearSelection();
                    }
                    // Recorded before base handling, so the base sees the header press with the
                    // column already noted.
                    this.mouseDownColumn = columnIndex;
                    base.OnMouseDown(e);
                    // A right press outside the rows clears the selection after base handling.
                    if (e.Button == MouseButtons.Right)
                    {
                        base.ClearSelection();
                    }
                }
                else if (Rows[rowIndex] is TotalRow && !this.totalRowSelectable)
                {
                    // Total rows are not selectable unless totalRowSelectable is set; the press
                    // ends any edit and is not passed to the base class.
                    if (this.IsCellInEditMode)
                    {
                        base.EndEdit();
                    }
                    this.dragRowIndex = -1;
                    this.dragColumnIndex = -1;
                }
                else if (this.IsGrouped && Rows[rowIndex] is GroupRow && ((GroupRow)Rows[rowIndex]).Level != -1)
                {
                    // Headers other than level -1 are selected as whole rows and the press reaches
                    // the base afterwards; level -1 headers fall through to the data-row branch.
                    if (this.IsCellInEditMode)
                    {
                        base.EndEdit();
                    }
                    this.dragRowIndex = -1;
                    this.dragColumnIndex = -1;
                    // Ctrl or Shift, or pressing an already selected row, keeps the existing
                    // selection.
                    if (Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift && !Rows[rowIndex].Selected)
                    {
                        base.ClearSelection();
                    }
                    // Goes through the override, which also steers selection away from the total
                    // row.
                    this.SetSelectedRowCore(rowIndex, true);
                    base.OnMouseDown(e);
                }
                else
                {
                    // Right-click selects the row under the cursor unless cell drag mode is on,
                    // keeping the existing selection when modifiers are held or the row is already
                    // selected.
                    if (e.Button == MouseButtons.Right && !this.cellDragMode)
                    {
                        this.dragRowIndex = -1;
                        this.dragColumnIndex = -1;
                        if (Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift && !Rows[rowIndex].Selected)
                        {
                            base.ClearSelection();
                        }
                        this.SetSelectedRowCore(rowIndex, true);
                    }
                    // Open editors are ended before anything else, except when the press lands on
                    // the cell being edited.
                    if (this.IsCellInEditMode)
                    {
                        // A press on the cell being edited returns without ending the edit or
                        // calling the base handler.
                        if (columnIndex == base.CurrentCell.ColumnIndex && rowIndex == base.CurrentCell.RowIndex)
                        {
                            return;
                        }
                        base.EndEdit();
                    }
                    // An unmodified left press on a real cell makes it current.
                    if (Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift && e.Button == MouseButtons.Left && columnIndex >= 0)
                    {
                        try
                        {
                            base.CurrentCell = base[columnIndex, rowIndex];
                            // Editing starts at once for a checkbox, or for an editable cell
                            // pressed inside the dashed outline stored in editHoverRect, the
                            // rectangle OnCellPainting last drew.
                            if (base.CurrentCell != null && !base.CurrentCell.IsInEditMode && ((!base.CurrentCell.ReadOnly && this.editHoverRect.Contains(e.Location)) || base.CurrentCell is DataGridViewCheckBoxCell))
                            {
                                base.BeginEdit(true);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Drag candidates are recorded only when AllowDrop is on; OnMouseMove turns
                    // movement away from the cell into a MouseDragDropped event.
                    if (e.Button == MouseButtons.Left && this.AllowDrop)
                    {
                        this.dragRowIndex = rowIndex;
                        this.dragColumnIndex = columnIndex;
                    }
                    // skipMouseDown lets exactly one press bypass base handling; it is used up
                    // here.
                    if (this.skipMouseDown)
                    {
                        this.skipMouseDown = false;
                    }
                    else
                    {
                        base.OnMouseDown(e);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tracks which hot area the pointer is in (0 the edit outline, 1 the filter area, -1
        /// neither) and repaints the grid only when that changes. While a row press is pending,
        /// every move that leaves the pressed row, or the pressed cell in cell drag mode, raises
        /// MouseDragDropped after ending any edit. When grouped, the cursor becomes a hand over
        /// header rows.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                // Edit outline is tested first, so it wins over the filter area.
                int num = -1;
                if (this.editHoverRect.Contains(e.Location))
                {
                    num = 0;
                }
                else if (this.filterArea.Contains(e.Location))
                {
                    num = 1;
                }
                else
                {
                    base.Cursor = Cursors.Default;
                }
                // Refresh repaints at once, so it happens only when the hover state actually
                // changes.
                if (num != this.hoverState)
                {
                    this.hoverState = num;
                    Refresh();
                }
                // With the Ctrl key held the cursor is reset to the default.
                if (Control.ModifierKeys == Keys.Control)
                {
                    base.Cursor = Cursors.Default;
                }
                // dragRowIndex stays set from the press until OnMouseUp clears it.
                if (this.dragRowIndex != -1)
                {
                    DataGridView.HitTestInfo hitTestInfo = HitTest(e.X, e.Y);
                    // Fires when the pointer is off a cell, on another row, or on another cell in
                    // cell drag mode; it only fires if a handler is subscribed.
                    if (this.MouseDragDrop != null && (hitTestInfo.Type != DataGridViewHitTestType.Cell || hitTestInfo.RowIndex != this.dragRowIndex || (this.cellDragMode && (this.dragColumnIndex != hitTestInfo.ColumnIndex || hitTestInfo.RowIndex != this.dragRowIndex))))
                    {
                        // The open edit is ended before the drag handler runs.
                        if (base.CurrentCell != null && base.CurrentCell.IsInEditMode)
                        {
                            base.EndEdit();
                        }
                        this.MouseDragDrop(this, e);
                    }
                }
                // The hand cursor over headers is set last, so it overrides the earlier cursor
                // changes while grouped.
                if (this.groupingState.IsActive)
                {
                    DataGridView.HitTestInfo hitTestInfo2 = HitTest(e.X, e.Y);
                    if (hitTestInfo2.RowIndex > -1 && Rows[hitTestInfo2.RowIndex] is GroupRow)
                    {
                        base.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        base.Cursor = Cursors.Default;
                    }
                }
                // Base handling runs after the custom logic and inside the same catch.
                base.OnMouseMove(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exceptions thrown during base leave handling are caught and ignored.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                base.OnMouseLeave(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Releasing the button ends any pending row drag; dragColumnIndex is left unchanged.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.dragRowIndex = -1;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Moves selection of the total row, when it is not selectable, to the row above: selecting
        /// a total row at index 9 selects row 8, and a total row at index 0 selects nothing.
        /// Deselection passes through unchanged.
        /// </summary>
        protected override void SetSelectedRowCore(int rowIndex, bool selected)
        {
            // Only selection requests are redirected, and only for an actual TotalRow.
            if (!this.totalRowSelectable && rowIndex != -1 && Rows[rowIndex] is TotalRow && selected)
            {
                if (rowIndex > 0)
                {
                    rowIndex--;
                }
                else
                {
                    return;
                }
            }
            base.SetSelectedRowCore(rowIndex, selected);
        }

        /// <summary>
        /// Moves the dragged row's content to the row under a screen point by swapping each cell's
        /// tag, value and style and then the row tags, and raises RowsSwapped with both rows.
        /// Headers and the total row are not valid targets. The sort is cleared because the new
        /// order matches no sort, and the affected headers are repainted. Returns true only when a
        /// swap took place.
        /// </summary>
        public bool SwapDraggedRow(Point position)
        {
            // The point arrives in screen coordinates and is converted to client coordinates for
            // the hit test.
            Point p = base.PointToClient(position);
            int rowIndex = HitTest(p.X, p.Y).RowIndex;
            // Dropping on the start row changes nothing.
            if (rowIndex == this.dragRowIndex)
            {
                return false;
            }
            // Nothing happens when the target is outside the rows or is the total row.
            if (rowIndex != -1 && !(Rows[rowIndex] is TotalRow))
            {
                // When grouped, headers cannot take part in a swap.
                if (this.IsGrouped && Rows[rowIndex] is GroupRow)
                {
                    return false;
                }
                DataGridViewRow dataGridViewRow = Rows[this.dragRowIndex];
                DataGridViewRow dataGridViewRow2 = Rows[rowIndex];
                // Cell contents move; the row objects stay where they are, so row indices and
                // selection do not change.
                for (int i = 0; i < dataGridViewRow.Cells.Count; i++)
                {
                    object tag = dataGridViewRow2.Cells[i].Tag;
                    dataGridViewRow2.Cells[i].Tag = dataGridViewRow.Cells[i].Tag;
                    dataGridViewRow.Cells[i].Tag = tag;
                    tag = dataGridViewRow2.Cells[i].Value;
                    dataGridViewRow2.Cells[i].Value = dataGridViewRow.Cells[i].Value;
                    dataGridViewRow.Cells[i].Value = tag;
                    DataGridViewCellStyle style = dataGridViewRow2.Cells[i].Style;
                    dataGridViewRow2.Cells[i].Style = dataGridViewRow.Cells[i].Style;
                    dataGridViewRow.Cells[i].Style = style;
                }
                // Row tags, such as RowState, are swapped too, so identity moves along with the
                // content.
                object tag2 = dataGridViewRow2.Tag;
                dataGridViewRow2.Tag = dataGridViewRow.Tag;
                dataGridViewRow.Tag = tag2;
                // Subscribers get both rows after the contents have been exchanged.
                this.SwapRows(dataGridViewRow, dataGridViewRow2);
                // The sort columns are copied before ClearSort so their headers can be repainted
                // without the sort markers.
                int[] array = new int[this.rowSorter.SortColumns.Count];
                this.rowSorter.SortColumns.CopyTo(array);
                this.rowSorter.ClearSort();
                for (int j = 0; j < array.Length; j++)
                {
                    base.InvalidateCell(Columns[array[j]].HeaderCell);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raised by SwapDraggedRow after two rows' contents have been exchanged.
        /// </summary>
        public event GroupedDataGridView.SwapRowsHandler RowsSwapped
        {
            add
            {
                GroupedDataGridView.SwapRowsHandler handler = this.SwapRows;
                GroupedDataGridView.SwapRowsHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.SwapRowsHandler handler3 = (GroupedDataGridView.SwapRowsHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.SwapRowsHandler>(ref this.SwapRows, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.SwapRowsHandler handler = this.SwapRows;
                GroupedDataGridView.SwapRowsHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.SwapRowsHandler handler3 = (GroupedDataGridView.SwapRowsHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.SwapRowsHandler>(ref this.SwapRows, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised by OnMouseMove while a row press is pending and the pointer moves off the pressed
        /// row or cell.
        /// </summary>
        public event MouseEventHandler MouseDragDropped
        {
            add
            {
                MouseEventHandler mouseEventHandler = this.MouseDragDrop;
                MouseEventHandler mouseEventHandler2;
                do
                {
                    mouseEventHandler2 = mouseEventHandler;
                    MouseEventHandler mouseEventHandler3 = (MouseEventHandler)Delegate.Combine(mouseEventHandler2, value);
                    mouseEventHandler = Interlocked.CompareExchange<MouseEventHandler>(ref this.MouseDragDrop, mouseEventHandler3, mouseEventHandler2);
                }
                while (mouseEventHandler != mouseEventHandler2);
            }
            remove
            {
                MouseEventHandler mouseEventHandler = this.MouseDragDrop;
                MouseEventHandler mouseEventHandler2;
                do
                {
                    mouseEventHandler2 = mouseEventHandler;
                    MouseEventHandler mouseEventHandler3 = (MouseEventHandler)Delegate.Remove(mouseEventHandler2, value);
                    mouseEventHandler = Interlocked.CompareExchange<MouseEventHandler>(ref this.MouseDragDrop, mouseEventHandler3, mouseEventHandler2);
                }
                while (mouseEventHandler != mouseEventHandler2);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; it holds headers of every level in the order they
        /// were created.
        /// </summary>
        public List<GroupRow> GroupRows
        {
            get
            {
                return this.groupRows;
            }
        }

        /// <summary>
        /// Checks for null because Dispose sets groupingState to null.
        /// </summary>
        public bool IsGrouped
        {
            get
            {
                return this.groupingState != null && this.groupingState.IsActive;
            }
        }

        /// <summary>
        /// Sets Expanded on the first header whose GroupValue matches and stops. The collapsed
        /// argument is assigned directly to Expanded, and nothing changes when the value already
        /// matches.
        /// </summary>
        public void SetGroupCollapsed(string groupValue, bool collapsed)
        {
            for (int i = 0; i < this.groupRows.Count; i++)
            {
                if (this.groupRows[i].GroupValue == groupValue)
                {
                    if (this.groupRows[i].Expanded != collapsed)
                    {
                        this.groupRows[i].Expanded = collapsed;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Splits a number of the form year × 10000 + month × 100 + day into its parts: 12345678
        /// gives year 1234, month 56 and day 78. The day comes from AppTitles.FormatDate, and the
        /// month name from the translation key 'general.month.' plus the month number.
        /// </summary>
        public static string FormatDateNumber(int date)
        {
            // Integer division drops the lower four digits to leave the year.
            int year = date / 10000;
            int month = date % 10000 / 100;
            int day = date % 10000 % 100;
            // The month name is looked up by number, so a month outside the table's range gives
            // whatever the translator returns for that key.
            return AppTitles.FormatDate(year, month, day).ToString() + " " + Charting.Localization2.Translate("general.month." + month) + " " + year.ToString();
        }

        /// <summary>
        /// Empties only the header list; rows in the grid, including attached headers, stay where
        /// they are.
        /// </summary>
        public virtual void Clear()
        {
            if (this.GroupRows != null)
            {
                this.GroupRows.Clear();
            }
        }

        /// <summary>
        /// Passes the second argument as the first-level column index.
        /// </summary>
        public void SetFirstGroupColumn(int index, int groupColumnDirection)
        {
            this.SetGroupColumn(0, groupColumnDirection);
        }

        /// <summary>
        /// Raised by OnMouseClick and OnMouseDoubleClick after a header is toggled, whichever way
        /// it went.
        /// </summary>
        public event GroupedDataGridView.GroupToggledHandler GroupCollapsed
        {
            add
            {
                GroupedDataGridView.GroupToggledHandler handler = this.Collapsed;
                GroupedDataGridView.GroupToggledHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.GroupToggledHandler handler3 = (GroupedDataGridView.GroupToggledHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.GroupToggledHandler>(ref this.Collapsed, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.GroupToggledHandler handler = this.Collapsed;
                GroupedDataGridView.GroupToggledHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.GroupToggledHandler handler3 = (GroupedDataGridView.GroupToggledHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.GroupToggledHandler>(ref this.Collapsed, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised together with GroupCollapsed after each toggle; subscribers read the group states
        /// themselves to see what changed.
        /// </summary>
        public event GroupedDataGridView.GroupToggledHandler GroupExpanded
        {
            add
            {
                GroupedDataGridView.GroupToggledHandler handler = this.Expanded;
                GroupedDataGridView.GroupToggledHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.GroupToggledHandler handler3 = (GroupedDataGridView.GroupToggledHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.GroupToggledHandler>(ref this.Expanded, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.GroupToggledHandler handler = this.Expanded;
                GroupedDataGridView.GroupToggledHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.GroupToggledHandler handler3 = (GroupedDataGridView.GroupToggledHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.GroupToggledHandler>(ref this.Expanded, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Sets every header in the list, at all levels, to expanded.
        /// </summary>
        public void ExpandAllGroups()
        {
            foreach (GroupRow groupRow in this.groupRows)
            {
                groupRow.Expanded = true;
            }
        }

        /// <summary>
        /// Stored flag with no reads in the code shown.
        /// </summary>
        public bool AllowCollapse
        {
            get
            {
                return this.allowCollapse;
            }
            set
            {
                this.allowCollapse = value;
            }
        }

        /// <summary>
        /// Iterates over a snapshot array, so changes to groupRows while collapsing cannot break
        /// the loop.
        /// </summary>
        public void CollapseAllGroups()
        {
            foreach (GroupRow groupRow in this.groupRows.ToArray())
            {
                groupRow.Expanded = false;
            }
        }

        /// <summary>
        /// A click on a header toggles it; with Ctrl, every visible header of the same level is set
        /// to the opposite of the clicked header's current state. Redraw is suspended for headers
        /// with more than 50 direct children. Both group events are raised after any toggle, and
        /// the base click handler runs last in every case.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            try
            {
                int rowIndex = HitTest(e.X, e.Y).RowIndex;
                // Clicks outside the rows go straight to the base handler.
                if (rowIndex != -1)
                {
                    DataGridViewRow row = Rows[rowIndex];
                    if (row is GroupRow)
                    {
                        // More than 50 direct children counts as large: 51 suspend redraw, 50 do
                        // not.
                        bool flag = ((GroupRow)row).ChildRows.Count > 50;
                        if (flag)
                        {
                            this.SetRedrawSuspended(true, false);
                        }
                        try
                        {
                            // Ctrl applies one target state, the opposite of the clicked header's,
                            // to every visible header of that level, instead of flipping each one.
                            if (Control.ModifierKeys == Keys.Control)
                            {
                                int level = ((GroupRow)row).Level;
                                bool expanded = !((GroupRow)row).Expanded;
                                for (int i = 0; i < this.groupRows.Count; i++)
                                {
                                    if (this.groupRows[i].Level == level && this.groupRows[i].Visible)
                                    {
                                        this.groupRows[i].Expanded = expanded;
                                    }
                                }
                            }
                            else
                            {
                                ((GroupRow)row).Expanded = !((GroupRow)row).Expanded;
                            }
                            // Both events are raised, whether the header was expanded or
                            // collapsed.
                            if (this.Expanded != null)
                            {
                                this.Expanded("");
                            }
                            if (this.Collapsed != null)
                            {
                                this.Collapsed("");
                            }
                        }
                        finally
                        {
                            // Resumes only if this click suspended redraw, pairing with the check
                            // above.
                            if (flag)
                            {
                                this.SetRedrawSuspended(false, false);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Base click handling runs after the toggle and outside the catch.
            base.OnMouseClick(e);
        }

        /// <summary>
        /// A double-click on an editable cell starts editing instead of raising CellDoubleClick;
        /// headers, row headers and read-only cells raise the event as usual. RaiseCellDoubleClick
        /// lets subclasses raise the base event themselves.
        /// </summary>
        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            try
            {
                // Column and row -1 are header cells and are passed to the base handler.
                if (e.RowIndex != -1 && e.ColumnIndex != -1 && !base[e.ColumnIndex, e.RowIndex].ReadOnly)
                {
                    base.BeginEdit(true);
                }
                else
                {
                    base.OnCellDoubleClick(e);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sizes a column to its content once and then puts it back in Fill mode with that width.
        /// analizeHeader decides whether the header text counts in the measurement; a null column
        /// does nothing.
        /// </summary>
        private void AutoFitColumn(DataGridViewColumn column, bool analizeHeader)
        {
            if (column == null)
            {
                return;
            }
            // Switching to an AllCells mode makes the grid measure the content and set the width.
            column.AutoSizeMode = (analizeHeader ? DataGridViewAutoSizeColumnMode.AllCells : DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
            int width = column.Width;
            // The measured width is read first and reapplied after returning to Fill, so Fill mode
            // starts from the fitted size.
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column.Width = width;
        }

        /// <summary>
        /// Raises the base CellDoubleClick event for subclasses, since the override above sends
        /// editable cells into edit mode instead.
        /// </summary>
        protected void RaiseCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
        }

        /// <summary>
        /// Three separate checks run in turn: a double-click on a header row that is not level -1
        /// toggles it (or all headers of its level with Ctrl); a double-click within 5 pixels of a
        /// column header's border auto-fits a column; and a double-click on empty space with
        /// new-row entry enabled asks NewRowRequested for a row and starts editing it in
        /// newRowColumn.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            try
            {
                DataGridView.HitTestInfo hitTestInfo = HitTest(e.X, e.Y);
                int rowIndex = hitTestInfo.RowIndex;
                if (rowIndex != -1)
                {
                    // Level -1 headers fall through to the else branch and are not toggled here.
                    if (Rows[rowIndex] is GroupRow && ((GroupRow)Rows[rowIndex]).Level != -1)
                    {
                        // Ctrl sets every header of that level, hidden ones included, to the
                        // opposite of the clicked header's state.
                        if (Control.ModifierKeys == Keys.Control)
                        {
                            int level = ((GroupRow)Rows[rowIndex]).Level;
                            bool expanded = !((GroupRow)Rows[rowIndex]).Expanded;
                            for (int i = 0; i < this.groupRows.Count; i++)
                            {
                                if (this.groupRows[i].Level == level)
                                {
                                    this.groupRows[i].Expanded = expanded;
                                }
                            }
                        }
                        else
                        {
                            ((GroupRow)Rows[rowIndex]).Expanded = !((GroupRow)Rows[rowIndex]).Expanded;
                        }
                        if (this.Expanded != null)
                        {
                            this.Expanded("");
                        }
                        if (this.Collapsed != null)
                        {
                            this.Collapsed("");
                        }
                    }
                    else if (!this.IsCellInEditMode)
                    {
                        // Ordinary rows get base double-click handling only when no cell is being
                        // edited.
                        base.OnMouseDoubleClick(e);
                    }
                }
                // Border auto-fit runs whatever the row check above did.
                if (hitTestInfo.Type == DataGridViewHitTestType.ColumnHeader)
                {
                    // The border zones are 5 pixels on each side of the header edges: a column
                    // spanning x 100 to 200 fits the column before it for clicks from 95 to 105,
                    // and itself for clicks from 195 to 205.
                    Rectangle columnDisplayRectangle = base.GetColumnDisplayRectangle(hitTestInfo.ColumnIndex, false);
                    int num = columnDisplayRectangle.Left - 5;
                    int num2 = columnDisplayRectangle.Left + 5;
                    int num3 = columnDisplayRectangle.Right - 5;
                    int num4 = columnDisplayRectangle.Right + 5;
                    if (e.X >= num && e.X <= num2)
                    {
                        // GetPreviousColumn returns null for the first displayed column, and
                        // AutoFitColumn ignores null.
                        this.AutoFitColumn(Columns.GetPreviousColumn(Columns[hitTestInfo.ColumnIndex], DataGridViewElementStates.Displayed, DataGridViewElementStates.None), true);
                    }
                    else if (e.X >= num3 && e.X <= num4)
                    {
                        // The right-border zone fits the column itself, with the header included
                        // in the measurement.
                        this.AutoFitColumn(Columns[hitTestInfo.ColumnIndex], true);
                    }
                }
                // Only a non-right-button double-click on empty space, with entry enabled and a
                // handler subscribed, asks for a new row.
                if (HitTest(e.X, e.Y).Type == DataGridViewHitTestType.None && this.allowNewRowEntry && this.NewRowNeeded != null && e.Button != MouseButtons.Right)
                {
                    // A result of -1 means there is no row to edit.
                    int num5 = this.NewRowNeeded();
                    if (num5 != -1)
                    {
                        // The entry column is made visible so its cell can become current.
                        if (!base.Columns[this.newRowColumn].Visible)
                        {
                            base.Columns[this.newRowColumn].Visible = true;
                        }
                        // Editing starts only if the target cell is visible, for example when its
                        // row is not hidden.
                        if (base[this.newRowColumn, num5].Visible)
                        {
                            base.CurrentCell = base[this.newRowColumn, num5];
                            base.BeginEdit(true);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Puts the new-row entry column of the given row in edit mode, showing the column first if
        /// needed; errors are ignored.
        /// </summary>
        public void BeginEditNewRow(int rowIndex)
        {
            try
            {
                if (!base.Columns[this.newRowColumn].Visible)
                {
                    base.Columns[this.newRowColumn].Visible = true;
                }
                if (base[this.newRowColumn, rowIndex].Visible)
                {
                    base.CurrentCell = base[this.newRowColumn, rowIndex];
                    base.BeginEdit(true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises EscapedItemRemoved with the row's RowState Id; rows without a RowState, or a null
        /// row, raise nothing.
        /// </summary>
        public void NotifyRowRemoved(DataGridViewRow row)
        {
            if (this.OnRemoveEscapedItem != null && row != null && row.Tag is RowState)
            {
                this.OnRemoveEscapedItem(((RowState)row.Tag).Id);
            }
        }

        /// <summary>
        /// Raised by NotifyRowRemoved with the Id of a removed row.
        /// </summary>
        public event ItemRemovedHandler EscapedItemRemoved
        {
            add
            {
                ItemRemovedHandler handler = this.OnRemoveEscapedItem;
                ItemRemovedHandler handler2;
                do
                {
                    handler2 = handler;
                    ItemRemovedHandler handler3 = (ItemRemovedHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<ItemRemovedHandler>(ref this.OnRemoveEscapedItem, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                ItemRemovedHandler handler = this.OnRemoveEscapedItem;
                ItemRemovedHandler handler2;
                do
                {
                    handler2 = handler;
                    ItemRemovedHandler handler3 = (ItemRemovedHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<ItemRemovedHandler>(ref this.OnRemoveEscapedItem, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Horizontal scrolling while grouped repaints the whole grid, because the indent and tree
        /// lines are drawn in the first visible column. A watermark also forces a full repaint,
        /// since it is drawn relative to the client corner.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs e)
        {
            // Only horizontal scrolls trigger the grouped repaint.
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll && this.IsGrouped)
            {
                base.Refresh();
            }
            // Independent of grouping: any scroll repaints when a watermark is set.
            if (this.watermark != null)
            {
                base.Refresh();
            }
            base.OnScroll(e);
        }

        /// <summary>
        /// Keeps the adapter's thumb in step with the grid's vertical offset after wheel scrolling.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (this.verticalScrollBar != null)
            {
                this.verticalScrollBar.Value = base.VerticalScrollingOffset;
            }
        }

        private void OnSortChanged()
        {
        }

        /// <summary>
        /// When grouped, the index is ignored and the row goes through AddRow, which rebuilds the
        /// grouping. While deferring, the row goes to the front of the buffer whatever index was
        /// asked for.
        /// </summary>
        public void InsertRow(int index, DataGridViewRow row)
        {
            // Grouped insertion position comes from sorting, not from the index.
            if (this.IsGrouped)
            {
                this.AddRow(row);
                return;
            }
            // Same lock as AddRow and DeleteRow, so inserts do not interleave with them.
            lock (this.syncRoot)
            {
                this.addingRows = true;
                // Deferred rows are added in buffer order when DeferRows is turned off.
                if (this.deferRows)
                {
                    this.deferredRows.Insert(0, row);
                    return;
                }
                base.Rows.Insert(index, row);
            }
        }

        /// <summary>
        /// Adds one row under syncRoot. Grouped and not deferring, the row is added before the
        /// total row if shown, and the whole grouping is rebuilt at once. Ungrouped, it is inserted
        /// before the total row when totals are shown, otherwise appended. While DeferRows is on,
        /// the row waits in deferredRows.
        /// </summary>
        public void AddRow(DataGridViewRow row)
        {
            // Same lock as InsertRow, DeleteRow and header-click sorting.
            lock (this.syncRoot)
            {
                // Grouped adds skip the addingRows flag and rebuild the grouping instead.
                if (this.IsGrouped)
                {
                    if (this.deferRows)
                    {
                        this.deferredRows.Add(row);
                    }
                    else
                    {
                        // Keeps the total row last before the rebuild takes it out and puts it
                        // back.
                        if (this.ShowTotalRow)
                        {
                            // Inserting at Count - 1 keeps the total row last: with 5 rows and the
                            // total at index 4, the new row goes to 4 and the total moves to 5. An
                            // empty grid appends at 0.
                            base.Rows.Insert((base.Rows.Count > 0) ? (base.Rows.Count - 1) : base.Rows.Count, row);
                        }
                        else
                        {
                            base.Rows.Add(row);
                        }
                        this.RebuildGroupedRows();
                    }
                }
                else if (this.ShowTotalRow)
                {
                    // Marks an add in progress; OnRowsAdded clears it.
                    this.addingRows = true;
                    if (this.deferRows)
                    {
                        this.deferredRows.Add(row);
                    }
                    else
                    {
                        base.Rows.Insert((base.Rows.Count > 0) ? (base.Rows.Count - 1) : base.Rows.Count, row);
                    }
                }
                else
                {
                    // Ungrouped and no totals: plain append, or buffering while deferring.
                    this.addingRows = true;
                    if (this.deferRows)
                    {
                        this.deferredRows.Add(row);
                    }
                    else
                    {
                        base.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Turning deferral off flushes the buffer. Buffered value arrays become rows, the total
        /// row is taken out and put at the end of the buffer, and the first buffered row is added
        /// alone so its preferred height can be given to the rest. Everything else then goes in one
        /// AddRange. The grouping is not rebuilt here. Turning deferral on just sets the flag.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DeferRows
        {
            get
            {
                return this.deferRows;
            }
            // Flushing happens only on the change to false; setting false twice flushes an already
            // empty buffer.
            set
            {
                if (!value)
                {
                    // Value arrays are turned into rows built from this grid's columns, so they
                    // join the row buffer.
                    for (int i = 0; i < this.deferredValues.Count; i++)
                    {
                        DataGridViewRow dataGridViewRow = new DataGridViewRow();
                        dataGridViewRow.CreateCells(this, this.deferredValues[i]);
                        this.deferredRows.Add(dataGridViewRow);
                    }
                    // The current total row is moved to the end of the buffer so it stays last
                    // after the AddRange.
                    DataGridViewRow totalRow = this.TotalRowView;
                    if (totalRow != null)
                    {
                        this.RemoveRow(totalRow);
                        this.deferredRows.Add(totalRow);
                    }
                    // Skipped when the first buffered row is the total row, which then comes back
                    // through the AddRange below.
                    if (this.deferredRows.Count > 0 && this.deferredRows[0] != totalRow)
                    {
                        base.Rows.Add(this.deferredRows[0]);
                        // Height is measured on the attached first row minus 2 pixels, the same
                        // rule AdjustRowHeights uses, and applied to every buffered row before it
                        // is added.
                        int preferredHeight = this.deferredRows[0].GetPreferredHeight(this.deferredRows[0].Index, DataGridViewAutoSizeRowMode.AllCells, true) - 2;
                        for (int j = 0; j < this.deferredRows.Count; j++)
                        {
                            this.deferredRows[j].Height = preferredHeight;
                        }
                        // The measured row is already in the grid, so it is dropped from the
                        // buffer to avoid adding it twice.
                        this.deferredRows.Remove(this.deferredRows[0]);
                    }
                    // Flag cleared by OnRowsAdded when the range arrives.
                    this.addingRows = true;
                    DataGridViewRowCollection rows = base.Rows;
                    DataGridViewRow[] array = this.deferredRows.ToArray();
                    rows.AddRange(array);
                    // A total row is created only if none existed before; one taken out above is
                    // already back at the end of the range.
                    if (totalRow == null && this.showTotalRow)
                    {
                        this.ShowTotalRow = true;
                    }
                    // Both buffers are emptied once their rows are in the grid.
                    this.deferredValues.Clear();
                    this.deferredRows.Clear();
                }
                // The flag changes only after flushing, so adds made during the flush are not
                // buffered.
                this.deferRows = value;
            }
        }

        /// <summary>
        /// Same rules as the row overload, but takes cell values; while deferring, the values wait
        /// in deferredValues until DeferRows turns them into rows.
        /// </summary>
        public void AddRow(params object[] value)
        {
            lock (this.syncRoot)
            {
                if (this.IsGrouped)
                {
                    if (this.deferRows)
                    {
                        this.deferredValues.Add(value);
                    }
                    else
                    {
                        // Grouped: appended and the grouping rebuilt, which moves the total row
                        // back to the end.
                        base.Rows.Add(value);
                        this.RebuildGroupedRows();
                    }
                }
                else if (this.ShowTotalRow)
                {
                    this.addingRows = true;
                    if (this.deferRows)
                    {
                        this.deferredValues.Add(value);
                    }
                    else
                    {
                        // Inserted just before the total row, which is assumed to be the last row
                        // while totals are on.
                        base.Rows.Insert(base.Rows.Count - 1, value);
                    }
                }
                else
                {
                    this.addingRows = true;
                    if (this.deferRows)
                    {
                        this.deferredValues.Add(value);
                    }
                    else
                    {
                        base.Rows.Add(value);
                    }
                }
            }
        }

        /// <summary>
        /// Index overload; resolves the row and uses the same removal.
        /// </summary>
        private void RemoveRow(int index)
        {
            this.RemoveRow(Rows[index]);
        }

        /// <summary>
        /// Removes the row from the grid and sets every cell tag to null, dropping its CellInfo
        /// references.
        /// </summary>
        private void RemoveRow(DataGridViewRow row)
        {
            Rows.Remove(row);
            // Tags are cleared after removal, so painting and formatting of the removed row cannot
            // reach them.
            for (int i = 0; i < row.Cells.Count; i++)
            {
                row.Cells[i].Tag = null;
            }
        }

        /// <summary>
        /// Linear search through every header's direct children; returns the first header that
        /// holds the row, or null for top-level rows.
        /// </summary>
        private GroupRow FindParentGroup(DataGridViewRow row)
        {
            for (int i = 0; i < this.groupRows.Count; i++)
            {
                if (this.groupRows[i].ChildRows.Contains(row))
                {
                    return this.groupRows[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Removes a data row under syncRoot and, when grouped, prunes ancestors that become empty:
        /// an emptied header leaves the grid, the flat list and its parent's children, and the
        /// parent is checked in turn, for up to three levels. Header rows cannot be deleted here.
        /// Deleting the only row of a level-2 group removes that group, then its level-1 parent if
        /// that was the parent's only child, and then the level-0 header the same way.
        /// </summary>
        public void DeleteRow(int index)
        {
            lock (this.syncRoot)
            {
                // Ungrouped deletion is a plain removal.
                if (this.IsGrouped)
                {
                    // Deleting a header row is refused without any change.
                    if (Rows[index] is GroupRow)
                    {
                        return;
                    }
                    DataGridViewRow row = Rows[index];
                    // The direct parent is found before the row leaves the grid.
                    GroupRow group = this.FindParentGroup(row);
                    // Rows outside any group, such as single top-level rows, are removed directly.
                    if (group == null)
                    {
                        this.RemoveRow(index);
                        return;
                    }
                    // The row leaves its parent's child list first, so the emptiness checks below
                    // see the new count.
                    group.ChildRows.Remove(row);
                    this.RemoveRow(index);
                    // The branch follows the depth of the direct parent.
                    switch (group.Level)
                    {
                        case -1:
                        case 0:
                            if (group.ChildRows.Count == 0)
                            {
                                this.RemoveRow(group);
                                this.groupRows.Remove(group);
                            }
                            break;
                        // An emptied level-1 header leaves the grid; if no parent header is found,
                        // it also stays in groupRows.
                        case 1:
                            if (group.ChildRows.Count == 0)
                            {
                                this.RemoveRow(group);
                                // The parent is looked up through the flat list before the header
                                // is removed from it.
                                GroupRow parent = this.FindParentGroup(group);
                                if (parent == null)
                                {
                                    return;
                                }
                                this.groupRows.Remove(group);
                                parent.ChildRows.Remove(group);
                                if (parent.ChildRows.Count == 0)
                                {
                                    this.RemoveRow(parent);
                                    this.groupRows.Remove(parent);
                                }
                            }
                            break;
                        // An emptied level-2 header can cascade to its level-1 parent and then its
                        // level-0 grandparent.
                        case 2:
                            if (group.ChildRows.Count == 0)
                            {
                                this.RemoveRow(group);
                                GroupRow parent2 = this.FindParentGroup(group);
                                if (parent2 == null)
                                {
                                    return;
                                }
                                this.groupRows.Remove(group);
                                parent2.ChildRows.Remove(group);
                                if (parent2.ChildRows.Count == 0)
                                {
                                    this.RemoveRow(parent2);
                                    GroupRow parent3 = this.FindParentGroup(parent2);
                                    if (parent3 == null)
                                    {
                                        return;
                                    }
                                    this.groupRows.Remove(parent2);
                                    parent3.ChildRows.Remove(parent2);
                                    if (parent3.ChildRows.Count == 0)
                                    {
                                        this.RemoveRow(parent3);
                                        this.groupRows.Remove(parent3);
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Ungrouped: the row at the index is removed directly.
                    this.RemoveRow(index);
                }
                // Runs for every path that does not return early.
                this.OnSortChanged();
            }
        }

        /// <summary>
        /// Public suspend gated by redrawSuspendEnabled; the inner call also checks suspendEnabled.
        /// </summary>
        public void SuspendRedraw()
        {
            if (this.redrawSuspendEnabled)
            {
                this.SetRedrawSuspended(true, true);
            }
        }

        /// <summary>
        /// Row heights are recalculated before resuming, even when the gate is off.
        /// </summary>
        public void ResumeRedraw()
        {
            // Heights are fixed while the grid is still hidden, so no intermediate layout is
            // painted.
            this.AdjustRowHeights();
            if (this.redrawSuspendEnabled)
            {
                this.SetRedrawSuspended(false, true);
            }
        }

        /// <summary>
        /// Reloads the shared header icons, the same set the static constructor loads.
        /// </summary>
        public static void LoadFilterIcons()
        {
            GroupedDataGridView.filterIcon = Localizer.GetImage("resources.main.filter.gif");
            GroupedDataGridView.filterComboIcon = Localizer.GetImage("resources.main.filterCombo.gif");
            GroupedDataGridView.groupOrderDownIcon = Localizer.GetImage("resources.main.tableGroupOrderDown.gif");
            GroupedDataGridView.groupOrderUpIcon = Localizer.GetImage("resources.main.tableGroupOrderUp.gif");
            GroupedDataGridView.headerOrderDownIcon = Localizer.GetImage("resources.main.tableHeaderOrderDown.gif");
            GroupedDataGridView.headerOrderUpIcon = Localizer.GetImage("resources.main.tableHeaderOrderUp.gif");
        }

        /// <summary>
        /// Repaints the header under the pointer so the filter icon can appear, and editable data
        /// cells so the dashed hover outline is drawn; read-only cells are left alone.
        /// </summary>
        protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
        {
            base.OnCellMouseEnter(e);
            // Header cells repaint only when filter buttons are shown.
            if (this.filterButtonsVisible && e.RowIndex == -1)
            {
                base.InvalidateCell(Columns[e.ColumnIndex].HeaderCell);
                return;
            }
            // Only editable data cells repaint, since only they get the hover outline.
            if (e.RowIndex != -1 && e.ColumnIndex != -1 && !base[e.ColumnIndex, e.RowIndex].ReadOnly)
            {
                base.InvalidateCell(base[e.ColumnIndex, e.RowIndex]);
            }
        }

        /// <summary>
        /// Mirror of OnCellMouseEnter: repainting removes the filter icon or the hover outline.
        /// </summary>
        protected override void OnCellMouseLeave(DataGridViewCellEventArgs e)
        {
            base.OnCellMouseLeave(e);
            if (this.filterButtonsVisible && e.RowIndex == -1)
            {
                base.InvalidateCell(Columns[e.ColumnIndex].HeaderCell);
                return;
            }
            if (e.RowIndex != -1 && e.ColumnIndex != -1 && !base[e.ColumnIndex, e.RowIndex].ReadOnly)
            {
                base.InvalidateCell(base[e.ColumnIndex, e.RowIndex]);
            }
        }

        /// <summary>
        /// When true, headers draw no filter icon and clicks in the filter zone fall through to
        /// sorting.
        /// </summary>
        public bool HeaderFilterDisabled
        {
            get
            {
                return this.headerFilterDisabled;
            }
            set
            {
                this.headerFilterDisabled = value;
            }
        }

        /// <summary>
        /// Custom painting. Column headers are always painted here: background and border, then a
        /// filter icon, a sort-position number and a sort or group arrow from the right edge
        /// inward, then the header text in what is left. Data cells with a CellInfo tag in a
        /// GroupableColumn draw by DisplayMode: value mode adds status icons, tree lines and
        /// colours; bar modes draw a proportional bar; graph mode draws a sparkline of the cell's
        /// history. Other cells go to the base painter.
        /// </summary>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // Column header cells; the top-left corner and row headers have column -1 and are
            // handled below.
            if (e.RowIndex == -1 && e.ColumnIndex != -1)
            {
                try
                {
                    // num counts drawn decorations, each of which takes 16 pixels of text width;
                    // num2 moves later decorations 12 pixels left when a filter icon is present.
                    int num = 0;
                    // Background and border are painted first so the icons and text can be drawn
                    // over them.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
                    int num2 = 0;
                    // Filter icons need filter buttons on, header filtering enabled and a header
                    // that is not filterless.
                    if (this.filterButtonsVisible && !this.headerFilterDisabled && !(Columns[e.ColumnIndex].HeaderCell is FilterlessHeaderCell))
                    {
                        // The filter icon shows only while the pointer is over this header;
                        // otherwise the combo icon marks a column that currently has a filter.
                        if (e.CellBounds.Contains(PointToClient(Cursor.Position)))
                        {
                            Rectangle cellBounds = e.CellBounds;
                            cellBounds.X += cellBounds.Width - 17;
                            cellBounds.Y += 2;
                            e.Graphics.DrawImageUnscaled(GroupedDataGridView.filterIcon, cellBounds);
                            num2 = 12;
                            num++;
                        }
                        else if (((GroupableColumn)Columns[e.ColumnIndex]).IsFiltered)
                        {
                            // Same spot as the hover icon, 17 pixels in from the right.
                            Rectangle cellBounds2 = e.CellBounds;
                            cellBounds2.X += cellBounds2.Width - 17;
                            cellBounds2.Y += 2;
                            e.Graphics.DrawImageUnscaled(GroupedDataGridView.filterComboIcon, cellBounds2);
                            num2 = 12;
                            num++;
                        }
                    }
                    // GetSortPosition returns -1 for a single sort column, so positions show only
                    // for multi-column sorts, 1-based: the second of three sort columns shows '2'.
                    int num3 = this.rowSorter.GetSortPosition(e.ColumnIndex);
                    if (num3 != -1)
                    {
                        num++;
                        // The number sits 30 pixels in from the right, left of the arrow, and
                        // moves further left past a filter icon.
                        e.Graphics.DrawString((num3 + 1).ToString(), this.sortIndexFont, this.sortIndexBrush, (float)(e.CellBounds.Right - 30 - num2), (float)(e.CellBounds.Top + 2));
                    }
                    // Group columns show the group arrow from the header's glyph instead of the
                    // sort arrow.
                    bool flag = this.groupingState.GroupColumns[0] == e.ColumnIndex || this.groupingState.GroupColumns[1] == e.ColumnIndex || this.groupingState.GroupColumns[2] == e.ColumnIndex;
                    // A sort arrow is drawn only for sorted columns that are not grouping columns.
                    if (this.rowSorter.IsSortedColumn(e.ColumnIndex) && !flag)
                    {
                        num++;
                        // A 10x10 arrow centred vertically, 18 pixels from the right and moved
                        // left past the filter icon.
                        Rectangle cellBounds3 = new Rectangle(e.CellBounds.Right - 18 - num2, e.CellBounds.Top + e.CellBounds.Height / 2 - 5 - 2, 10, 10);
                        if (e.ColumnIndex != -1 && this.rowSorter.GetSortOrder(e.ColumnIndex) == SortOrder.Ascending)
                        {
                            e.Graphics.DrawImageUnscaled(GroupedDataGridView.headerOrderUpIcon, cellBounds3);
                        }
                        else
                        {
                            e.Graphics.DrawImageUnscaled(GroupedDataGridView.headerOrderDownIcon, cellBounds3);
                        }
                    }
                    // Grouping columns always get an arrow, chosen by the header glyph, which
                    // OnColumnHeaderMouseClick sets.
                    if (flag)
                    {
                        num++;
                        Rectangle cellBounds4 = new Rectangle(e.CellBounds.Right - 18 - num2, e.CellBounds.Top + e.CellBounds.Height / 2 - 5 - 2, 10, 10);
                        if (e.ColumnIndex != -1 && Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == SortOrder.Ascending)
                        {
                            e.Graphics.DrawImageUnscaled(GroupedDataGridView.groupOrderUpIcon, cellBounds4);
                        }
                        else
                        {
                            e.Graphics.DrawImageUnscaled(GroupedDataGridView.groupOrderDownIcon, cellBounds4);
                        }
                    }
                    // The text box is the cell minus the space the decorations take.
                    Rectangle cellBounds5 = e.CellBounds;
                    // Text width shrinks by 16 per decoration: a filter icon plus an arrow on a
                    // 120-pixel header leave 88 pixels.
                    cellBounds5.Width -= num * 16;
                    DataGridViewContentAlignment alignment = e.CellStyle.Alignment;
                    // The shared headerFormat takes the cell's alignment for this draw and is set
                    // back to centre after it; NotSet keeps its current alignment.
                    if (alignment != DataGridViewContentAlignment.NotSet)
                    {
                        switch (alignment)
                        {
                            case DataGridViewContentAlignment.BottomCenter:
                                this.headerFormat.LineAlignment = StringAlignment.Far;
                                this.headerFormat.Alignment = StringAlignment.Center;
                                break;
                            case DataGridViewContentAlignment.BottomLeft:
                                this.headerFormat.LineAlignment = StringAlignment.Far;
                                this.headerFormat.Alignment = StringAlignment.Near;
                                break;
                            case DataGridViewContentAlignment.BottomRight:
                                this.headerFormat.LineAlignment = StringAlignment.Far;
                                this.headerFormat.Alignment = StringAlignment.Far;
                                break;
                            case DataGridViewContentAlignment.MiddleCenter:
                                this.headerFormat.LineAlignment = StringAlignment.Center;
                                this.headerFormat.Alignment = StringAlignment.Center;
                                break;
                            case DataGridViewContentAlignment.MiddleLeft:
                                this.headerFormat.LineAlignment = StringAlignment.Center;
                                this.headerFormat.Alignment = StringAlignment.Near;
                                break;
                            case DataGridViewContentAlignment.MiddleRight:
                                this.headerFormat.LineAlignment = StringAlignment.Center;
                                this.headerFormat.Alignment = StringAlignment.Far;
                                break;
                            case DataGridViewContentAlignment.TopCenter:
                                this.headerFormat.LineAlignment = StringAlignment.Near;
                                this.headerFormat.Alignment = StringAlignment.Center;
                                break;
                            case DataGridViewContentAlignment.TopLeft:
                                this.headerFormat.LineAlignment = StringAlignment.Near;
                                this.headerFormat.Alignment = StringAlignment.Near;
                                break;
                            case DataGridViewContentAlignment.TopRight:
                                this.headerFormat.LineAlignment = StringAlignment.Near;
                                this.headerFormat.Alignment = StringAlignment.Far;
                                break;
                        }
                    }
                    // Filterless headers get no text from here, and a non-positive width draws
                    // nothing.
                    if (cellBounds5.Width > 0 && !(Columns[e.ColumnIndex].HeaderCell is FilterlessHeaderCell))
                    {
                        e.Graphics.DrawString((e.Value != null) ? e.Value.ToString() : "", e.CellStyle.Font, new SolidBrush(e.CellStyle.ForeColor), cellBounds5, this.headerFormat);
                    }
                    // Resets the shared format, so the next header with NotSet alignment draws
                    // centred.
                    if (alignment != DataGridViewContentAlignment.NotSet)
                    {
                        this.headerFormat.LineAlignment = StringAlignment.Center;
                        this.headerFormat.Alignment = StringAlignment.Center;
                    }
                }
                catch
                {
                }
                // Header painting is always marked handled, even after an error, so the base
                // painter does not draw over it.
                e.Handled = true;
                return;
            }
            // Data cells: any error is logged and the base painter then runs.
            try
            {
                // Row header cells (column -1) go to the base painter.
                if (e.ColumnIndex > -1)
                {
                    // Returning here skips base.OnCellPainting, so CellPainting subscribers are
                    // not called for total cells; the grid paints them in its default way.
                    if (base.Rows[e.RowIndex] is TotalRow)
                    {
                        return;
                    }
                    // Cells without a CellInfo tag, and cells in columns that are not
                    // GroupableColumn, also return with default painting.
                    if (!(base[e.ColumnIndex, e.RowIndex].Tag is CellInfo))
                    {
                        return;
                    }
                    // Custom drawing depends on the column's DisplayMode and bar settings.
                    GroupableColumn column = Columns[e.ColumnIndex] as GroupableColumn;
                    if (column == null)
                    {
                        return;
                    }
                    CellInfo cellInfo = (CellInfo)base[e.ColumnIndex, e.RowIndex].Tag;
                    // Value mode: ordinary content plus optional decorations.
                    if (column.DisplayMode == ViewMode.value)
                    {
                        e.Handled = false;
                        // User status mode draws on column 1 of data rows: a status icon chosen by
                        // whether column 0 reads 'Online', with the content padded 32 pixels to
                        // make room for it.
                        if (this.showUserStatus && e.ColumnIndex == 1 && !(base.Rows[e.RowIndex] is GroupRow) && !(base.Rows[e.RowIndex] is TotalRow))
                        {
                            // Offline icon by default, replaced when column 0 holds the online
                            // text.
                            Image image = GroupedDataGridView.offlineIcon;
                            if (base.Rows[e.RowIndex].Cells[0].Value != null && base.Rows[e.RowIndex].Cells[0].Value.ToString() == "Online")
                            {
                                image = GroupedDataGridView.onlineIcon;
                            }
                            // Rows in the special group get plain content with no icon or padding.
                            if (base.Rows[e.RowIndex].Tag is RowState && ((RowState)base.Rows[e.RowIndex].Tag).IsInSpecialGroup)
                            {
                                e.PaintBackground(e.ClipBounds, true);
                                e.PaintContent(e.ClipBounds);
                            }
                            else
                            {
                                // Padding must be set before the content is painted so the text
                                // starts right of the icon.
                                e.CellStyle.Padding = new Padding(32, 0, 0, 0);
                                e.PaintBackground(e.ClipBounds, true);
                                e.PaintContent(e.ClipBounds);
                                // The icon sits 20 pixels into the cell, inside the padding.
                                e.Graphics.DrawImage(image, e.CellBounds.X + 20, e.CellBounds.Y + 1);
                            }
                            // Tree connector lines go in the first visible column of rows that are
                            // not marked ungrouped.
                            if (e.ColumnIndex == Columns.GetFirstColumn(DataGridViewElementStates.Visible).Index && base.Rows[e.RowIndex].Tag is RowState && !((RowState)base.Rows[e.RowIndex].Tag).IsUngrouped)
                            {
                                bool flag = false;
                                try
                                {
                                    // The next row being ungrouped makes this the last grouped row
                                    // before the ungrouped ones.
                                    if (base.Rows.Count > e.RowIndex + 1 && base.Rows[e.RowIndex + 1].Tag is RowState && ((RowState)base.Rows[e.RowIndex + 1].Tag).IsUngrouped)
                                    {
                                        flag = true;
                                    }
                                }
                                catch
                                {
                                }
                                // The vertical line spans the full cell height, or half of it when
                                // this is the last data row, the next row is a header or the next
                                // row is ungrouped, which forms an 'L' turn.
                                int num4 = ((e.RowIndex == this.DataRowCount - 1 || base.Rows[e.RowIndex + 1] is GroupRow) | flag) ? 2 : 1;
                                // Lines are indented 10 pixels per grouping level: depth 2 gives
                                // an offset of 12, so the vertical line sits at x + 19 and the
                                // horizontal stub runs to x + 26.
                                int num5 = this.groupingState.Depth * 10 - 8;
                                e.Graphics.DrawLine(this.treeLinePen, new Point(num5 + e.CellBounds.Left + 7, e.CellBounds.Top), new Point(num5 + e.CellBounds.Left + 7, e.CellBounds.Top + e.CellBounds.Height / num4));
                                e.Graphics.DrawLine(this.treeLinePen, new Point(num5 + e.CellBounds.Left + 7, (int)((double)e.CellBounds.Top + (double)(e.CellBounds.Height / 2))), new Point(num5 + e.CellBounds.Left + 14, (int)((double)e.CellBounds.Top + (double)(e.CellBounds.Height / 2))));
                            }
                            e.Handled = true;
                        }
                        else if (this.groupingState.IsActive && e.ColumnIndex == Columns.GetFirstColumn(DataGridViewElementStates.Visible).Index && !(base.Rows[e.RowIndex] is GroupRow) && !(base.Rows[e.RowIndex] is TotalRow))
                        {
                            // When grouped, without user status, rows are drawn with tree lines in
                            // the first visible column unless marked ungrouped.
                            if (!(base.Rows[e.RowIndex].Tag is RowState) || !((RowState)base.Rows[e.RowIndex].Tag).IsUngrouped)
                            {
                                bool isLast = false;
                                try
                                {
                                    // True at the very end of the rows or when the next row is
                                    // ungrouped.
                                    if (base.Rows.Count == e.RowIndex + 1 || (base.Rows[e.RowIndex + 1].Tag is RowState && ((RowState)base.Rows[e.RowIndex + 1].Tag).IsUngrouped))
                                    {
                                        isLast = true;
                                    }
                                }
                                catch
                                {
                                }
                                // Same height rule as above: half height ends the branch with an
                                // 'L'.
                                int num6 = ((e.RowIndex == this.DataRowCount - 1 || base.Rows[e.RowIndex + 1] is GroupRow) | isLast) ? 2 : 1;
                                int num7 = this.groupingState.Depth * 10 - 8;
                                e.PaintBackground(e.ClipBounds, true);
                                e.PaintContent(e.ClipBounds);
                                e.Graphics.DrawLine(this.treeLinePen, new Point(num7 + e.CellBounds.Left + 7, e.CellBounds.Top), new Point(num7 + e.CellBounds.Left + 7, e.CellBounds.Top + e.CellBounds.Height / num6));
                                e.Graphics.DrawLine(this.treeLinePen, new Point(num7 + e.CellBounds.Left + 7, (int)((double)e.CellBounds.Top + (double)(e.CellBounds.Height / 2))), new Point(num7 + e.CellBounds.Left + 14, (int)((double)e.CellBounds.Top + (double)(e.CellBounds.Height / 2))));
                                e.Handled = true;
                            }
                        }
                        // CellInfo colours override the cell style; for cells not already painted
                        // above, the base painter then uses them.
                        if (cellInfo.BackColor != Color.Empty)
                        {
                            e.CellStyle.BackColor = cellInfo.BackColor;
                        }
                        if (cellInfo.ForeColor != Color.Empty)
                        {
                            e.CellStyle.ForeColor = cellInfo.ForeColor;
                        }
                        // A hovered editable cell gets a dashed outline, and its rectangle is kept
                        // in editHoverRect, which OnMouseDown and OnMouseMove test; checkbox cells
                        // and PlainCell cells are left out.
                        if (this.highlightEditableCells && !base[e.ColumnIndex, e.RowIndex].ReadOnly && !(base[e.ColumnIndex, e.RowIndex] is DataGridViewCheckBoxCell) && !(base[e.ColumnIndex, e.RowIndex] is PlainCell) && e.CellBounds.Contains(PointToClient(Cursor.Position)))
                        {
                            e.PaintBackground(e.ClipBounds, true);
                            e.PaintContent(e.ClipBounds);
                            // Shrunk by one pixel on the right and bottom and then inset by one,
                            // so the dashed box sits inside the cell border.
                            this.editHoverRect = e.CellBounds;
                            this.editHoverRect.Width--;
                            this.editHoverRect.Height--;
                            this.editHoverRect.Inflate(-1, -1);
                            e.Graphics.DrawRectangle(this.editHoverPen, this.editHoverRect);
                            e.Handled = true;
                        }
                        return;
                    }
                    else
                    {
                        // The remaining modes other than graph draw a bar; its full scale comes
                        // from a fixed maximum, a global value or another column in the same row.
                        if (column.DisplayMode != ViewMode.graph)
                        {
                            double max = 0.0;
                            double num8 = 0.0;
                            // With any other BarSource the scale stays 0 and only the background
                            // is painted.
                            switch (column.BarSource)
                            {
                                case BarType.manual:
                                    num8 = column.ManualMaximum;
                                    break;
                                case BarType.globalmax:
                                    num8 = column.RelativeValue;
                                    break;
                                case BarType.fromcolumn:
                                    // Only double, int and long values are read from the reference
                                    // column; other types leave the scale at 0.
                                    if (base[column.RelativeColumn, e.RowIndex].Value != null)
                                    {
                                        if (base[column.RelativeColumn, e.RowIndex].Value is double)
                                        {
                                            num8 = (double)base[column.RelativeColumn, e.RowIndex].Value;
                                        }
                                        if (base[column.RelativeColumn, e.RowIndex].Value is int)
                                        {
                                            num8 = (int)base[column.RelativeColumn, e.RowIndex].Value;
                                        }
                                        if (base[column.RelativeColumn, e.RowIndex].Value is long)
                                        {
                                            num8 = (long)base[column.RelativeColumn, e.RowIndex].Value;
                                        }
                                    }
                                    break;
                            }
                            // The shown value must parse as a double; header rows are skipped
                            // while grouped.
                            if (!(this.IsGrouped && base.Rows[e.RowIndex] is GroupRow) && e.Value != null && double.TryParse(e.Value.ToString(), out max))
                            {
                                // A zero scale paints only the background, which also avoids
                                // dividing by zero.
                                if (num8 == 0.0)
                                {
                                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
                                    e.Handled = true;
                                }
                                else
                                {
                                    // Bar length is value / scale × cell width: 25 of 100 in a
                                    // 120-pixel cell gives 30 pixels. A length truncated to 0
                                    // becomes 1, so small values still show a sliver.
                                    int num9 = (int)(max * (double)e.CellBounds.Width / num8);
                                    if (num9 == 0)
                                    {
                                        num9 = 1;
                                    }
                                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
                                    // Positive lengths are drawn from the left; negative ones from
                                    // the right.
                                    if (num9 > 0)
                                    {
                                        // The bar fits: filled from the left, one pixel short of
                                        // its length.
                                        if (num9 <= e.CellBounds.Width)
                                        {
                                            Rectangle cellBounds = e.CellBounds;
                                            // With grid lines only the bottom pixel is kept free;
                                            // without them the bar is inset one pixel at top and
                                            // bottom.
                                            if (this.ShowGrid)
                                            {
                                                cellBounds.Height--;
                                            }
                                            else
                                            {
                                                cellBounds.Y++;
                                                cellBounds.Height -= 2;
                                            }
                                            cellBounds.Width = num9 - 1;
                                            // Selected rows keep the selection background and get
                                            // no bar fill.
                                            if (!base.SelectedRows.Contains(base.Rows[e.RowIndex]))
                                            {
                                                e.Graphics.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.DataBarBackBrush, cellBounds);
                                            }
                                            // text_value also draws the cell's text, outlined and
                                            // centred over the bar.
                                            if (column.DisplayMode == ViewMode.text_value)
                                            {
                                                string text = cellInfo.Text;
                                                this.DrawOutlinedText(e.Graphics, text, e.CellStyle.Font, AppContext2.Instance.ThemeColors.Brushes.DataBarText2Brush, AppContext2.Instance.ThemeColors.Brushes.DataBarText1Brush, e.CellBounds, this.centerFormat);
                                            }
                                        }
                                        else
                                        {
                                            // Value above the scale: the cell is split at width ×
                                            // width / length. A 100-pixel cell with a 200-pixel
                                            // bar gives a first part of 100 × 0.5 - 1 = 49 pixels
                                            // and a second part of 50 in another colour.
                                            Rectangle cellBounds = e.CellBounds;
                                            if (this.ShowGrid)
                                            {
                                                cellBounds.Height--;
                                            }
                                            else
                                            {
                                                cellBounds.Y++;
                                                cellBounds.Height -= 2;
                                            }
                                            // The ratio is below 1 here, because the bar is longer
                                            // than the cell.
                                            double num10 = (double)e.CellBounds.Width / (double)num9;
                                            cellBounds.Width = (int)((double)e.CellBounds.Width * num10) - 1;
                                            if (cellBounds.Width == 0)
                                            {
                                                cellBounds.Width = 1;
                                            }
                                            if (!base.SelectedRows.Contains(base.Rows[e.RowIndex]))
                                            {
                                                e.Graphics.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.DataBarBackBrush, cellBounds);
                                            }
                                            // flag2 stays false, so the text is drawn whenever the
                                            // mode is text_value.
                                            bool flag2 = false;
                                            string text2 = null;
                                            if (column.DisplayMode == ViewMode.text_value)
                                            {
                                                text2 = cellInfo.Text;
                                            }
                                            // The second part starts where the first ends and
                                            // fills the rest of the cell less one pixel.
                                            cellBounds.X += cellBounds.Width;
                                            cellBounds.Width = e.CellBounds.Width - cellBounds.Width - 1;
                                            if (cellBounds.Width == 0)
                                            {
                                                cellBounds.Width = 1;
                                            }
                                            if (!base.SelectedRows.Contains(base.Rows[e.RowIndex]))
                                            {
                                                e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(33, 82, 124)), cellBounds);
                                            }
                                            if (column.DisplayMode == ViewMode.text_value && !flag2)
                                            {
                                                this.DrawOutlinedText(e.Graphics, text2, e.CellStyle.Font, AppContext2.Instance.ThemeColors.Brushes.DataBarText2Brush, AppContext2.Instance.ThemeColors.Brushes.DataBarText1Brush, e.CellBounds, this.centerFormat);
                                            }
                                        }
                                    }
                                    else if (Math.Abs(num9) <= e.CellBounds.Width)
                                    {
                                        // Negative value within the scale: the bar grows leftward
                                        // from the right edge. -30 in a 120-pixel cell starts at x
                                        // + 90 and is 31 pixels wide.
                                        Rectangle cellBounds = e.CellBounds;
                                        if (this.ShowGrid)
                                        {
                                            cellBounds.Height--;
                                        }
                                        else
                                        {
                                            cellBounds.Y++;
                                            cellBounds.Height -= 2;
                                        }
                                        // Adding the negative length to the full width puts the
                                        // left end of the bar.
                                        cellBounds.X += cellBounds.Width + num9;
                                        cellBounds.Width = -num9 + 1;
                                        if (cellBounds.Width == 0)
                                        {
                                            cellBounds.Width = 1;
                                        }
                                        if (!base.SelectedRows.Contains(base.Rows[e.RowIndex]))
                                        {
                                            e.Graphics.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.DataBarBackBrush, cellBounds);
                                        }
                                        if (column.DisplayMode == ViewMode.text_value)
                                        {
                                            string text3 = cellInfo.Text;
                                            this.DrawOutlinedText(e.Graphics, text3, e.CellStyle.Font, AppContext2.Instance.ThemeColors.Brushes.DataBarText2Brush, AppContext2.Instance.ThemeColors.Brushes.DataBarText1Brush, e.CellBounds, this.centerFormat);
                                        }
                                    }
                                    else
                                    {
                                        // Negative value beyond the scale: split like the overflow
                                        // case, using the ratio width / |length|. A 100-pixel cell
                                        // with length -200 gives a first part of 100 - 50 = 50
                                        // pixels and a second part of 49.
                                        Rectangle cellBounds = e.CellBounds;
                                        if (this.ShowGrid)
                                        {
                                            cellBounds.Height--;
                                        }
                                        else
                                        {
                                            cellBounds.Y++;
                                            cellBounds.Height -= 2;
                                        }
                                        // Multiplying by -1 turns the ratio positive for a
                                        // negative length.
                                        double num11 = (double)e.CellBounds.Width / (double)num9 * -1.0;
                                        cellBounds.Width = (int)((double)e.CellBounds.Width - (double)e.CellBounds.Width * num11);
                                        if (cellBounds.Width == 0)
                                        {
                                            cellBounds.Width = 1;
                                        }
                                        if (!base.SelectedRows.Contains(base.Rows[e.RowIndex]))
                                        {
                                            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(25, 44, 60)), cellBounds);
                                        }
                                        // The second part is filled whether or not the row is
                                        // selected.
                                        cellBounds.X += cellBounds.Width;
                                        cellBounds.Width = (int)((double)e.CellBounds.Width * num11) - 1;
                                        if (cellBounds.Width == 0)
                                        {
                                            cellBounds.Width = 1;
                                        }
                                        e.Graphics.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.DataBarBackBrush, cellBounds);
                                        if (column.DisplayMode == ViewMode.text_value)
                                        {
                                            string text4 = cellInfo.Text;
                                            this.DrawOutlinedText(e.Graphics, text4, e.CellStyle.Font, AppContext2.Instance.ThemeColors.Brushes.DataBarText2Brush, AppContext2.Instance.ThemeColors.Brushes.DataBarText1Brush, e.CellBounds, this.centerFormat);
                                        }
                                    }
                                    e.Handled = true;
                                    return;
                                }
                            }
                            return;
                        }
                        // Graph mode: header rows are left to default painting while grouped, and
                        // other cells draw a sparkline of CellInfo.History.
                        if (this.IsGrouped && base.Rows[e.RowIndex] is GroupRow)
                        {
                            return;
                        }
                        // Background, border and selection come first; the sparkline is drawn over
                        // them.
                        e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
                        double min2 = 0.0;
                        double max2 = 0.0;
                        // The history's minimum and maximum set the vertical scale; an empty
                        // history gives 0 for both.
                        GroupedDataGridView.GetMinMax(((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).History, out min2, out max2);
                        // Plot height is the cell height minus 4. Each history point advances five
                        // sixths of the cell width divided by GraphicCapacity: a 120-pixel cell
                        // with capacity 20 gives 100 / 20 = 5 pixels per point.
                        double num12 = (double)(e.CellBounds.Height - 4);
                        double num13 = (double)(e.CellBounds.Width - e.CellBounds.Width / 6) / (double)column.GraphicCapacity;
                        // A capacity of 0 or a single point shows only the text.
                        if (column.GraphicCapacity == 0 || ((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).History.Count == 1)
                        {
                            e.Graphics.DrawString(((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).Text, column.GraphFont, AppContext2.Instance.ThemeColors.Brushes.DataBarText1Brush, e.CellBounds, column.GraphFormat);
                            e.Handled = true;
                            return;
                        }
                        SolidBrush brush;
                        // The fill takes the cell's colouring only when a colouring mode is set
                        // and the colour differs from the row default; otherwise the window
                        // background colour is used.
                        if (column.ColouringMode == ColouringModes.None || ((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).BackColor == base.Rows[e.RowIndex].DefaultCellStyle.BackColor)
                        {
                            brush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor);
                        }
                        else
                        {
                            brush = new SolidBrush(((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).BackColor);
                        }
                        // Flat history: a half-height block as wide as the points so far, a line
                        // at mid-height, a drop line at its end and a marker dot, then the text.
                        if (min2 == max2)
                        {
                            // Width grows with the number of points stored, up to the capacity.
                            double num14 = (double)((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).History.Count * num13;
                            e.Graphics.FillRectangle(brush, (float)e.CellBounds.X, (float)e.CellBounds.Y + (float)(e.CellBounds.Height / 2) + 1f, (float)num14, (float)num12 / 2f);
                            e.Graphics.DrawLine(this.graphPen, (float)e.CellBounds.X, (float)(e.CellBounds.Y + e.CellBounds.Height / 2), (float)e.CellBounds.X + (float)num14, (float)(e.CellBounds.Y + e.CellBounds.Height / 2));
                            e.Graphics.DrawLine(this.graphPen, (float)e.CellBounds.X + (float)num14, (float)(e.CellBounds.Y + e.CellBounds.Height / 2), (float)e.CellBounds.X + (float)num14, (float)e.CellBounds.Bottom - 1f);
                            e.Graphics.DrawArc(new Pen(Color.FromArgb(68, 68, 68)), (float)e.CellBounds.X + (float)num14, (float)(e.CellBounds.Y + e.CellBounds.Height / 2), 2f, 2f, 0f, 360f);
                            e.Graphics.DrawString(((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).Text, column.GraphFont, AppContext2.Instance.ThemeColors.Brushes.DataBarText1Brush, e.CellBounds, column.GraphFormat);
                            e.Handled = true;
                            return;
                        }
                        int num15 = 0;
                        // Each value v maps to y = bottom + offset - v × scale, with scale =
                        // height / (max - min) and offset = min / (max - min) × height - 3. With
                        // min 10, max 20 and height 16: scale 1.6 and offset 13, so v = 10 lands
                        // at bottom - 3 and v = 20 at bottom - 19.
                        double num16 = min2 / (max2 - min2) * num12 - 3.0;
                        double num17 = num12 / (max2 - min2);
                        double num18 = (double)e.CellBounds.X;
                        double num19 = (double)e.CellBounds.Bottom + num16;
                        // Two extra points close the polygon down to the bottom edge: one under
                        // the last point, then one back at the left edge.
                        PointF[] points = new PointF[((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).History.Count + 2];
                        foreach (double num20 in ((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).History)
                        {
                            points[num15] = new PointF((float)num18, (float)(num19 - num20 * num17));
                            num18 += num13;
                            num15++;
                        }
                        // The extra points copy the last data point's x and sit one pixel above
                        // the cell bottom.
                        points[points.Length - 2] = new PointF(points[points.Length - 3].X, (float)(e.CellBounds.Bottom - 1));
                        points[points.Length - 1] = new PointF((float)e.CellBounds.X, (float)(e.CellBounds.Bottom - 1));
                        e.Graphics.FillPolygon(brush, points, FillMode.Winding);
                        // For the outline, the closing point is replaced by the last data point,
                        // so DrawLines does not draw the baseline; the drop to the bottom and back
                        // remains.
                        points[points.Length - 1] = points[points.Length - 3];
                        e.Graphics.DrawLines(this.graphPen, points);
                        // Marker dot at the most recent value.
                        e.Graphics.DrawArc(new Pen(Color.FromArgb(68, 68, 68)), points[points.Length - 1].X, points[points.Length - 1].Y, 2f, 2f, 0f, 360f);
                        e.Graphics.DrawString(((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).Text, column.GraphFont, AppContext2.Instance.ThemeColors.Brushes.DataBarText1Brush, e.CellBounds, column.GraphFormat);
                        e.Handled = true;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the base painter then runs for this cell.
                Utils.LogException(ex);
            }
            // Reached only by paths that did not return early, such as row header cells or errors.
            base.OnCellPainting(e);
        }

        /// <summary>
        /// Draws the string four times with brush1, moved one pixel right, down, up and left, then
        /// once in place with brush2, giving a one-pixel halo. rr is a struct copy, so the offsets
        /// do not change the caller's rectangle.
        /// </summary>
        public void DrawOutlinedText(Graphics gr, string str, Font font, SolidBrush brush1, SolidBrush brush2, Rectangle rr, StringFormat sf)
        {
            rr.X++;
            gr.DrawString(str, font, brush1, rr, sf);
            rr.X--;
            rr.Y++;
            gr.DrawString(str, font, brush1, rr, sf);
            rr.Y--;
            rr.Y--;
            gr.DrawString(str, font, brush1, rr, sf);
            rr.Y++;
            rr.X--;
            gr.DrawString(str, font, brush1, rr, sf);
            rr.X++;
            gr.DrawString(str, font, brush2, rr, sf);
        }

        /// <summary>
        /// Scans a history queue for its smallest and largest values; an empty queue gives 0 for
        /// both. The scan locks the queue object and ignores errors, so a failed scan returns
        /// whatever extremes it had found.
        /// </summary>
        public static void GetMinMax(Queue<double> q, out double min, out double max)
        {
            // Checked before Peek, which would throw on an empty queue.
            if (q.Count == 0)
            {
                min = 0.0;
                max = 0.0;
                return;
            }
            // Both extremes start from the head value, so a one-item queue gives min = max.
            min = q.Peek();
            max = q.Peek();
            try
            {
                // The lock is on the queue itself; code that changes the queue while holding the
                // same lock cannot interleave with the scan.
                lock (q)
                {
                    foreach (double num in q)
                    {
                        if (num < min)
                        {
                            min = num;
                        }
                        if (num > max)
                        {
                            max = num;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When grouped, this indents the first visible column by 10 pixels per level plus 10 and
        /// blanks group-column cells in header rows. Other header cells show totals text or group
        /// text. Rows in the special group blank four fixed columns while user status is shown.
        /// Outside those cases, a cell with a CellInfo shows CellInfo.Text in place of its value,
        /// except booleans and images, and a column default back colour overrides the row's.
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            // Null-checked because Dispose clears groupingState.
            if (this.groupingState != null && this.groupingState.IsActive)
            {
                int num = -1;
                // The indent goes on the first visible column, which may not be column 0.
                DataGridViewColumn firstColumn = base.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
                if (firstColumn != null)
                {
                    num = firstColumn.Index;
                }
                if (e.ColumnIndex == num)
                {
                    // Depth 2 gives a left padding of 30 pixels, leaving room for the tree lines
                    // drawn in OnCellPainting.
                    e.CellStyle.Padding = new Padding(this.groupingState.Depth * 10 + 10, 0, 0, 0);
                }
                // Header rows get special text for every column.
                if (base.Rows[e.RowIndex] is GroupRow)
                {
                    // Group columns in headers are left blank; the header title is shown
                    // elsewhere.
                    if (e.ColumnIndex == this.groupingState.GroupColumns[0] || e.ColumnIndex == this.groupingState.GroupColumns[1] || e.ColumnIndex == this.groupingState.GroupColumns[2])
                    {
                        // Returning before base.OnCellFormatting means CellFormatting subscribers
                        // do not see these cells.
                        e.Value = "";
                        return;
                    }
                    // Level -1 headers show their totals text when showTopGroupTotals is on;
                    // showGroupTotalsText does this for every header; otherwise GroupText is
                    // shown.
                    if (this.showTopGroupTotals && ((GroupRow)base.Rows[e.RowIndex]).Level == -1)
                    {
                        e.Value = ((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).Text;
                        return;
                    }
                    // Applies to all header levels.
                    if (this.showGroupTotalsText)
                    {
                        e.Value = ((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).Text;
                        return;
                    }
                    // Default header text, when the cell holds a CellInfo.
                    if (base[e.ColumnIndex, e.RowIndex].Tag is CellInfo)
                    {
                        e.Value = ((CellInfo)base[e.ColumnIndex, e.RowIndex].Tag).GroupText;
                        return;
                    }
                }
                else if (base.Rows[e.RowIndex].Tag is RowState && ((RowState)base.Rows[e.RowIndex].Tag).IsInSpecialGroup && this.showUserStatus && (e.ColumnIndex == 0 || e.ColumnIndex == 6 || e.ColumnIndex == 7 || e.ColumnIndex == 8))
                {
                    // Blanks these columns for special-group rows and skips base formatting.
                    e.Value = "";
                    return;
                }
            }
            try
            {
                // Cells without a CellInfo keep their value and skip base formatting as well.
                CellInfo cellInfo = base[e.ColumnIndex, e.RowIndex].Tag as CellInfo;
                if (cellInfo == null)
                {
                    return;
                }
                // Checkbox and image values are kept; everything else shows the stored text.
                if (!(e.Value is bool) && !(e.Value is Image))
                {
                    e.Value = cellInfo.Text;
                }
                // A back colour set in the column's default style wins over the row and
                // alternating styles for this cell.
                if (base.Columns[e.ColumnIndex].DefaultCellStyle.BackColor != Color.Empty)
                {
                    e.CellStyle.BackColor = base.Columns[e.ColumnIndex].DefaultCellStyle.BackColor;
                }
                // Subscribers see the value and style after the substitutions above.
                base.OnCellFormatting(e);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Pass-through kept as an override point for subclasses.
        /// </summary>
        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
        }

        /// <summary>
        /// A key-up with KeyValue 17 repaints the whole grid before base handling.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyValue == 17)
            {
                Refresh();
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// With AllowDeleteKey, Delete asks DeleteRowRequested to remove the first selected row.
        /// Down on the last data row, with new-row entry on, asks for a new row and starts editing
        /// it instead of moving. Holding Control resets the cursor and repaints.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The Delete key still reaches the base handler after this, at the end of the method.
            if (this.allowDeleteKey && e.KeyCode == Keys.Delete && base.SelectedRows != null && base.SelectedRows.Count > 0)
            {
                this.DeleteRowAt(base.SelectedRows[0].Index);
            }
            // Down is fully handled in this block and never reaches the final base call.
            if (e.KeyCode == Keys.Down)
            {
                // The new-row path needs entry enabled, a handler and the current row to be the
                // last data row.
                if (this.allowNewRowEntry && this.NewRowNeeded != null && base.CurrentRow != null && base.CurrentRow.Index == this.DataRowCount - 1)
                {
                    int num = this.NewRowNeeded();
                    if (num != -1)
                    {
                        // The new row's column 0 becomes current and goes into edit mode.
                        base.CurrentCell = base[0, num];
                        base.BeginEdit(true);
                        return;
                    }
                }
                else
                {
                    // Down is passed to the base only when the new-row conditions fail; when the
                    // handler returns -1, Down does nothing.
                    base.OnKeyDown(e);
                }
                return;
            }
            // Control-key presses reset the cursor and repaint the grid.
            if (Control.ModifierKeys == Keys.Control)
            {
                base.Cursor = Cursors.Default;
                base.Refresh();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Turns content clicks into typed events for buttons (only when not read-only), links and
        /// checkboxes, after checking that the indices are valid and in range.
        /// </summary>
        protected override void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            base.OnCellContentClick(e);
            // Header and row-header clicks carry -1 indices and are ignored.
            if (e.ColumnIndex == -1 || e.RowIndex == -1)
            {
                return;
            }
            // Guards against indices that are no longer valid, such as after rows were removed.
            if (e.RowIndex >= base.Rows.Count || e.ColumnIndex >= base.Columns.Count)
            {
                return;
            }
            DataGridViewCell dataGridViewCell = base[e.ColumnIndex, e.RowIndex];
            // Button clicks are raised only for editable button cells.
            if (dataGridViewCell is DataGridViewButtonCell)
            {
                // A read-only button cell still consumes the click without raising the event.
                if (this.CellButtonClick != null && !dataGridViewCell.ReadOnly)
                {
                    this.CellButtonClick(e.ColumnIndex, e.RowIndex);
                }
                return;
            }
            // Link cells raise CellLinkClicked with the cell position.
            if (dataGridViewCell is DataGridViewLinkCell)
            {
                if (this.CellLinkClick != null)
                {
                    this.CellLinkClick(e.ColumnIndex, e.RowIndex);
                }
                return;
            }
            // Checkbox clicks raise CellCheckBoxClicked with the new state.
            if (dataGridViewCell is DataGridViewCheckBoxCell)
            {
                if (this.CellCheckBoxClick != null)
                {
                    // The pending edit is committed first, so the value passed on reflects this
                    // click.
                    base.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    this.CellCheckBoxClick(e.ColumnIndex, e.RowIndex, (bool)dataGridViewCell.Value);
                }
                return;
            }
        }

        /// <summary>
        /// A double-click on content raises the same events as a single click; base content
        /// double-click handling is not called.
        /// </summary>
        protected override void OnCellContentDoubleClick(DataGridViewCellEventArgs e)
        {
            this.OnCellContentClick(e);
        }

        public bool AllowRowEdit
        {
            get
            {
                return this.allowRowEdit;
            }
            set
            {
                this.allowRowEdit = value;
            }
        }

        /// <summary>
        /// True only when a current cell exists and its editor is open.
        /// </summary>
        public bool IsCellInEditMode
        {
            get
            {
                return CurrentCell != null && CurrentCell.IsInEditMode;
            }
        }

        /// <summary>
        /// Does nothing unless a cell is being edited. apply commits the value and leaves editing
        /// open; otherwise the edit is cancelled and the old value restored.
        /// </summary>
        public void CommitOrCancelEdit(bool apply)
        {
            if (this.IsCellInEditMode)
            {
                if (apply)
                {
                    base.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    return;
                }
                base.CancelEdit();
            }
        }

        /// <summary>
        /// Turns on the empty-space hint in OnPaint and new-row requests from double-clicks on
        /// empty space, the Down key and MoveDown.
        /// </summary>
        public bool AllowNewRowEntry
        {
            get
            {
                return this.allowNewRowEntry;
            }
            set
            {
                this.allowNewRowEntry = value;
            }
        }

        /// <summary>
        /// Raised to ask the owner for a new row; the handler returns the new row's index, and
        /// callers treat -1 as no row.
        /// </summary>
        public event GroupedDataGridView.NewRowRequestedHandler NewRowRequested
        {
            add
            {
                GroupedDataGridView.NewRowRequestedHandler handler = this.NewRowNeeded;
                GroupedDataGridView.NewRowRequestedHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.NewRowRequestedHandler handler3 = (GroupedDataGridView.NewRowRequestedHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.NewRowRequestedHandler>(ref this.NewRowNeeded, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.NewRowRequestedHandler handler = this.NewRowNeeded;
                GroupedDataGridView.NewRowRequestedHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.NewRowRequestedHandler handler3 = (GroupedDataGridView.NewRowRequestedHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.NewRowRequestedHandler>(ref this.NewRowNeeded, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised by OnCellContentClick for button cells that are not read-only.
        /// </summary>
        public event GroupedDataGridView.CellButtonClickHandler CellButtonClicked
        {
            add
            {
                GroupedDataGridView.CellButtonClickHandler handler = this.CellButtonClick;
                GroupedDataGridView.CellButtonClickHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellButtonClickHandler handler3 = (GroupedDataGridView.CellButtonClickHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellButtonClickHandler>(ref this.CellButtonClick, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.CellButtonClickHandler handler = this.CellButtonClick;
                GroupedDataGridView.CellButtonClickHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellButtonClickHandler handler3 = (GroupedDataGridView.CellButtonClickHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellButtonClickHandler>(ref this.CellButtonClick, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised by OnCellContentClick for link cells.
        /// </summary>
        public event GroupedDataGridView.CellLinkClickHandler CellLinkClicked
        {
            add
            {
                GroupedDataGridView.CellLinkClickHandler handler = this.CellLinkClick;
                GroupedDataGridView.CellLinkClickHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellLinkClickHandler handler3 = (GroupedDataGridView.CellLinkClickHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellLinkClickHandler>(ref this.CellLinkClick, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.CellLinkClickHandler handler = this.CellLinkClick;
                GroupedDataGridView.CellLinkClickHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellLinkClickHandler handler3 = (GroupedDataGridView.CellLinkClickHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellLinkClickHandler>(ref this.CellLinkClick, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised by OnCellContentClick for checkbox cells after the edit is committed.
        /// </summary>
        public event GroupedDataGridView.CellCheckBoxClickHandler CellCheckBoxClicked
        {
            add
            {
                GroupedDataGridView.CellCheckBoxClickHandler handler = this.CellCheckBoxClick;
                GroupedDataGridView.CellCheckBoxClickHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellCheckBoxClickHandler handler3 = (GroupedDataGridView.CellCheckBoxClickHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellCheckBoxClickHandler>(ref this.CellCheckBoxClick, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.CellCheckBoxClickHandler handler = this.CellCheckBoxClick;
                GroupedDataGridView.CellCheckBoxClickHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellCheckBoxClickHandler handler3 = (GroupedDataGridView.CellCheckBoxClickHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellCheckBoxClickHandler>(ref this.CellCheckBoxClick, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised while a numeric cell is being edited, unless notifyNumericChanges is off.
        /// </summary>
        public event GroupedDataGridView.CellNumericChangedHandler CellNumericUpDownChanged
        {
            add
            {
                GroupedDataGridView.CellNumericChangedHandler handler = this.CellNumericupDownValueChanged;
                GroupedDataGridView.CellNumericChangedHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellNumericChangedHandler handler3 = (GroupedDataGridView.CellNumericChangedHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellNumericChangedHandler>(ref this.CellNumericupDownValueChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.CellNumericChangedHandler handler = this.CellNumericupDownValueChanged;
                GroupedDataGridView.CellNumericChangedHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellNumericChangedHandler handler3 = (GroupedDataGridView.CellNumericChangedHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellNumericChangedHandler>(ref this.CellNumericupDownValueChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Raised while a combo cell's selection changes during editing, unless notifyComboChanges
        /// is off.
        /// </summary>
        public event GroupedDataGridView.CellComboChangedHandler CellComboSelectionChanged
        {
            add
            {
                GroupedDataGridView.CellComboChangedHandler handler = this.CellComboSelectedindexChanged;
                GroupedDataGridView.CellComboChangedHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellComboChangedHandler handler3 = (GroupedDataGridView.CellComboChangedHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellComboChangedHandler>(ref this.CellComboSelectedindexChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.CellComboChangedHandler handler = this.CellComboSelectedindexChanged;
                GroupedDataGridView.CellComboChangedHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.CellComboChangedHandler handler3 = (GroupedDataGridView.CellComboChangedHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.CellComboChangedHandler>(ref this.CellComboSelectedindexChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Hooks the numeric or combo editing control so changes during editing are passed on as
        /// CellNumericUpDownChanged or CellComboSelectionChanged.
        /// </summary>
        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            // The current cell's type picks which editing control to hook.
            if (base.CurrentCell is NumericCell)
            {
                NumericUpDown numericUpDown = e.Control as NumericEditingControl;
                if (numericUpDown != null)
                {
                    numericUpDown.ValueChanged += this.OnNumericValueChanged;
                }
            }
            // Combo cells get a handler on the combo control's selection change.
            if (base.CurrentCell is ComboCell)
            {
                ComboEditingControl comboEditingControl = e.Control as ComboEditingControl;
                if (comboEditingControl != null)
                {
                    comboEditingControl.SelectedIndexChanged += this.OnComboSelectionChanged;
                }
            }
            // Base handling runs after the handlers are attached.
            base.OnEditingControlShowing(e);
        }

        /// <summary>
        /// Passes the selection on with the current cell position; SyncEditingControl turns
        /// notifyComboChanges off while it sets the selection in code.
        /// </summary>
        private void OnComboSelectionChanged(object sender, EventArgs e)
        {
            if (this.notifyComboChanges && this.CellComboSelectedindexChanged != null)
            {
                this.CellComboSelectedindexChanged(base.CurrentCell.ColumnIndex, base.CurrentCell.RowIndex, ((ComboEditingControl)base.EditingControl).SelectedItem);
            }
        }

        /// <summary>
        /// Passes the numeric value on as a double; SyncEditingControl turns notifyNumericChanges
        /// off while it sets the value in code.
        /// </summary>
        private void OnNumericValueChanged(object sender, EventArgs e)
        {
            if (this.notifyNumericChanges && this.CellNumericupDownValueChanged != null)
            {
                this.CellNumericupDownValueChanged(base.CurrentCell.ColumnIndex, base.CurrentCell.RowIndex, (double)((NumericEditingControl)base.EditingControl).Value);
            }
        }

        /// <summary>
        /// Ends the current edit and moves editing one row down in the same column, jumping over a
        /// header when grouped. On the last data row it asks for a new row when entry is enabled.
        /// skipMoveDown cancels one call.
        /// </summary>
        public void MoveDown()
        {
            try
            {
                // The row count before EndEdit; a new row is requested only if committing the edit
                // did not change the count.
                int num = this.DataRowCount;
                base.EndEdit();
                // Either case uses up the skip flag and does nothing else.
                if (this.skipMoveDown || base.CurrentCell == null)
                {
                    this.skipMoveDown = false;
                }
                else
                {
                    int rowIndex = base.CurrentCell.RowIndex;
                    int columnIndex = base.CurrentCell.ColumnIndex;
                    // Not yet on the last data row, so the target row exists.
                    if (rowIndex < this.DataRowCount - 1)
                    {
                        // When grouped and the next row is a header, the row below that header is
                        // used.
                        if (this.IsGrouped && base.Rows[rowIndex + 1] is GroupRow)
                        {
                            if (base[columnIndex, rowIndex + 2].Visible)
                            {
                                base.CurrentCell = base[columnIndex, rowIndex + 2];
                            }
                        }
                        else if (base[columnIndex, rowIndex + 1].Visible)
                        {
                            base.CurrentCell = base[columnIndex, rowIndex + 1];
                        }
                        // Editing restarts even when the target cell was not visible and the
                        // current cell stayed put.
                        base.BeginEdit(true);
                    }
                    else if (this.DataRowCount == num && this.allowNewRowEntry && this.NewRowNeeded != null && base.CurrentRow != null && base.CurrentRow.Index == this.DataRowCount - 1)
                    {
                        // The handler's result is the new row index; -1 means no row was created.
                        int num2 = this.NewRowNeeded();
                        if (num2 != -1)
                        {
                            if (base[this.newRowColumn, num2].Visible)
                            {
                                base.CurrentCell = base[this.newRowColumn, num2];
                            }
                            base.BeginEdit(true);
                        }
                    }
                    else if (this.allowNewRowEntry)
                    {
                        // Entry enabled but no new row requested: editing resumes on the current
                        // cell.
                        base.BeginEdit(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with a fixed label for this method.
                Utils.LogException(ex, "AdvancedDataGridView::MoveDown");
            }
        }

        /// <summary>
        /// Moves editing up one row, or two when the row above is a header and another row exists
        /// above it. A current cell is required.
        /// </summary>
        public void MoveUp()
        {
            int rowIndex = base.CurrentCell.RowIndex;
            int columnIndex = base.CurrentCell.ColumnIndex;
            if (rowIndex > 0)
            {
                base.EndEdit();
                // Jumping over a header needs rowIndex > 1, so the row two above exists.
                if (this.IsGrouped && base.Rows[rowIndex - 1] is GroupRow && rowIndex > 1)
                {
                    base.CurrentCell = base[columnIndex, rowIndex - 2];
                }
                else
                {
                    base.CurrentCell = base[columnIndex, rowIndex - 1];
                }
                base.BeginEdit(true);
            }
        }

        /// <summary>
        /// Replaces any sort with this column ascending, using its SortRule; the column must be a
        /// GroupableColumn. Header glyphs are not updated here.
        /// </summary>
        public void SortByColumn(int columnIndex)
        {
            this.rowSorter.ClearSort();
            this.rowSorter.ToggleSortColumn(columnIndex, ((GroupableColumn)Columns[columnIndex]).SortRule);
            base.Sort(this.rowSorter);
        }

        /// <summary>
        /// Flips the direction when the column is already sorted; otherwise replaces the sort with
        /// this column ascending.
        /// </summary>
        public void ToggleColumnSort(int columnIndex)
        {
            if (this.rowSorter.IsSortedColumn(columnIndex))
            {
                this.rowSorter.ToggleSortDirection(columnIndex);
            }
            else
            {
                this.rowSorter.ClearSort();
                this.rowSorter.ToggleSortColumn(columnIndex, ((GroupableColumn)Columns[columnIndex]).SortRule);
            }
            base.Sort(this.rowSorter);
        }

        /// <summary>
        /// Deletion is handed to DeleteRowRequested; nothing is removed here, and the new-row
        /// placeholder is not passed on.
        /// </summary>
        public void DeleteRowAt(int rowIndex)
        {
            if (this.DeleteRowNeed != null && !base.Rows[rowIndex].IsNewRow)
            {
                this.DeleteRowNeed(base.Rows[rowIndex]);
            }
        }

        /// <summary>
        /// Lets the Delete key in OnKeyDown raise DeleteRowRequested for the first selected row.
        /// </summary>
        public bool AllowDeleteKey
        {
            get
            {
                return this.allowDeleteKey;
            }
            set
            {
                this.allowDeleteKey = value;
            }
        }

        /// <summary>
        /// Turned off for a moment by SyncEditingControl so a value set in code is not reported as
        /// a user change.
        /// </summary>
        public bool NotifyNumericChanges
        {
            get
            {
                return this.notifyNumericChanges;
            }
            set
            {
                this.notifyNumericChanges = value;
            }
        }

        public bool NotifyComboChanges
        {
            get
            {
                return this.notifyComboChanges;
            }
            set
            {
                this.notifyComboChanges = value;
            }
        }

        /// <summary>
        /// Raised by DeleteRowAt; the subscriber does the actual removal.
        /// </summary>
        public event GroupedDataGridView.DeleteRowHandler DeleteRowRequested
        {
            add
            {
                GroupedDataGridView.DeleteRowHandler handler = this.DeleteRowNeed;
                GroupedDataGridView.DeleteRowHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.DeleteRowHandler handler3 = (GroupedDataGridView.DeleteRowHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.DeleteRowHandler>(ref this.DeleteRowNeed, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                GroupedDataGridView.DeleteRowHandler handler = this.DeleteRowNeed;
                GroupedDataGridView.DeleteRowHandler handler2;
                do
                {
                    handler2 = handler;
                    GroupedDataGridView.DeleteRowHandler handler3 = (GroupedDataGridView.DeleteRowHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<GroupedDataGridView.DeleteRowHandler>(ref this.DeleteRowNeed, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Pushes a cell's current value into an open editing control without raising the change
        /// events, by turning the notify flags off around the assignment. Refreshable current cells
        /// are first re-read into their editor and the grid repainted. Numeric cells must hold a
        /// double, because the value is unboxed as one.
        /// </summary>
        public void SyncEditingControl(DataGridViewCell cell)
        {
            // RefreshableCell editors re-read the cell value through RefreshEdit.
            if (base.CurrentCell is RefreshableCell)
            {
                base.RefreshEdit();
                Refresh();
            }
            // Nothing more to do without an open editor.
            if (base.EditingControl == null)
            {
                return;
            }
            Control editingControl = base.EditingControl;
            if (editingControl is NumericEditingControl)
            {
                NumericUpDown numericUpDown = editingControl as NumericEditingControl;
                if (numericUpDown != null)
                {
                    // Turned off so OnNumericValueChanged does not raise the event for this
                    // assignment.
                    this.notifyNumericChanges = false;
                    // Unboxed as double and converted to decimal for the control.
                    numericUpDown.Value = (decimal)((double)cell.Value);
                    this.notifyNumericChanges = true;
                }
                return;
            }
            if (editingControl is ComboEditingControl)
            {
                ComboEditingControl comboEditingControl = editingControl as ComboEditingControl;
                if (comboEditingControl != null)
                {
                    // Same pattern for combo editors: the flag is off while the selection is set.
                    this.notifyComboChanges = false;
                    comboEditingControl.SelectedItem = cell.Value;
                    this.notifyComboChanges = true;
                }
            }
        }

        /// <summary>
        /// Saves and loads the grid's look, per-column layout and style, total and display
        /// settings, and grouping, as one 'table' element. Colours are stored as ARGB integers,
        /// fonts as family, size, style and unit, and enums as their integer values. The getter's
        /// child order (DefaultFont, columns, groupsInfo) is what the setter expects.
        /// </summary>
        public virtual XmlElement XmlSettings
        {
            get
            {
                // Elements come from the shared settings document, so they can be added to that
                // document's tree.
                XmlElement xmlElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("table");
                XmlElement xmlElement2 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("DefaultFont");
                // Without a default font the DefaultFont element is still written, just with no
                // attributes, which keeps it the first child.
                if (base.DefaultCellStyle.Font != null)
                {
                    xmlElement2.SetAttribute("FontFamily", base.DefaultCellStyle.Font.FontFamily.Name);
                    xmlElement2.SetAttribute("Size", base.DefaultCellStyle.Font.Size.ToString());
                    xmlElement2.SetAttribute("Style", ((int)base.DefaultCellStyle.Font.Style).ToString());
                    xmlElement2.SetAttribute("Unit", ((int)base.DefaultCellStyle.Font.Unit).ToString());
                }
                xmlElement.AppendChild(xmlElement2);
                // Colours are written as ARGB integers; Color.Empty writes 0, which the setter
                // reads back as Empty.
                xmlElement.SetAttribute("BackColor", base.DefaultCellStyle.BackColor.ToArgb().ToString());
                xmlElement.SetAttribute("ForeColor", base.DefaultCellStyle.ForeColor.ToArgb().ToString());
                xmlElement.SetAttribute("SelectionBackColor", base.DefaultCellStyle.SelectionBackColor.ToArgb().ToString());
                xmlElement.SetAttribute("SelectionForeColor", base.DefaultCellStyle.SelectionForeColor.ToArgb().ToString());
                xmlElement.SetAttribute("GridColor", base.GridColor.ToArgb().ToString());
                xmlElement.SetAttribute("BackgroundColor", base.BackgroundColor.ToArgb().ToString());
                // Booleans are written with bool.ToString and read back with bool.Parse or
                // TryParse.
                xmlElement.SetAttribute("ShowGrid", this.ShowGrid.ToString());
                xmlElement.SetAttribute("ValueUpBackColor", this.ValueUpBackColor.ToArgb().ToString());
                xmlElement.SetAttribute("ValueUpForeColor", this.ValueUpForeColor.ToArgb().ToString());
                xmlElement.SetAttribute("ValueDownBackColor", this.ValueDownBackColor.ToArgb().ToString());
                xmlElement.SetAttribute("ValueDownForeColor", this.ValueDownForeColor.ToArgb().ToString());
                xmlElement.SetAttribute("ValueNoChangeForeColor", this.ValueNoChangeForeColor.ToArgb().ToString());
                xmlElement.SetAttribute("AutoShrink", this.AutoShrinkColumns.ToString());
                xmlElement.SetAttribute("sortLocked", this.SortLocked.ToString());
                // Second child: one 'column' element per column, in column index order.
                XmlElement xmlElement3 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("columns");
                xmlElement.AppendChild(xmlElement3);
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    DataGridViewColumn dataGridViewColumn = this.Columns[i];
                    XmlElement xmlElement4 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("column");
                    xmlElement4.SetAttribute("Name", dataGridViewColumn.Name);
                    xmlElement4.SetAttribute("HeaderText", dataGridViewColumn.HeaderText);
                    // The header text is restored on load only for columns marked Renamed.
                    if (dataGridViewColumn is GroupableColumn && ((GroupableColumn)dataGridViewColumn).Renamed)
                    {
                        xmlElement4.SetAttribute("Renamed", "True");
                    }
                    // Width, fill weight, visibility and display index are all kept, so both fixed
                    // and fill layouts can be restored.
                    xmlElement4.SetAttribute("Width", dataGridViewColumn.Width.ToString());
                    xmlElement4.SetAttribute("FillWeight", dataGridViewColumn.FillWeight.ToString());
                    xmlElement4.SetAttribute("Visible", dataGridViewColumn.Visible.ToString());
                    // DisplayIndex is saved separately from column order; the setter applies it
                    // after all columns are read.
                    xmlElement4.SetAttribute("DisplayIndex", dataGridViewColumn.DisplayIndex.ToString());
                    xmlElement4.SetAttribute("Resizable", ((int)dataGridViewColumn.Resizable).ToString());
                    xmlElement4.SetAttribute("AutoSizeMode", ((int)dataGridViewColumn.AutoSizeMode).ToString());
                    xmlElement4.SetAttribute("Alignment", ((int)dataGridViewColumn.DefaultCellStyle.Alignment).ToString());
                    xmlElement4.SetAttribute("WrapMode", ((int)dataGridViewColumn.DefaultCellStyle.WrapMode).ToString());
                    // Every column is cast to GroupableColumn for this attribute.
                    xmlElement4.SetAttribute("AllowGrouping", ((GroupableColumn)dataGridViewColumn).AllowGrouping.ToString());
                    if (dataGridViewColumn.DefaultCellStyle.Font != null)
                    {
                        XmlElement xmlElement5 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Font");
                        xmlElement5.SetAttribute("FontFamily", dataGridViewColumn.DefaultCellStyle.Font.FontFamily.Name);
                        xmlElement5.SetAttribute("Size", dataGridViewColumn.DefaultCellStyle.Font.Size.ToString());
                        xmlElement5.SetAttribute("Style", ((int)dataGridViewColumn.DefaultCellStyle.Font.Style).ToString());
                        xmlElement5.SetAttribute("Unit", ((int)dataGridViewColumn.DefaultCellStyle.Font.Unit).ToString());
                        xmlElement4.AppendChild(xmlElement5);
                    }
                    xmlElement4.SetAttribute("BackColor", dataGridViewColumn.DefaultCellStyle.BackColor.ToArgb().ToString());
                    xmlElement4.SetAttribute("ForeColor", dataGridViewColumn.DefaultCellStyle.ForeColor.ToArgb().ToString());
                    xmlElement4.SetAttribute("SelectionBackColor", dataGridViewColumn.DefaultCellStyle.SelectionBackColor.ToArgb().ToString());
                    xmlElement4.SetAttribute("SelectionForeColor", dataGridViewColumn.DefaultCellStyle.SelectionForeColor.ToArgb().ToString());
                    if (dataGridViewColumn.HeaderCell.Style.Font != null)
                    {
                        XmlElement xmlElement6 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("HeaderFont");
                        xmlElement6.SetAttribute("FontFamily", dataGridViewColumn.HeaderCell.Style.Font.FontFamily.Name);
                        xmlElement6.SetAttribute("Size", dataGridViewColumn.HeaderCell.Style.Font.Size.ToString());
                        xmlElement6.SetAttribute("Style", ((int)dataGridViewColumn.HeaderCell.Style.Font.Style).ToString());
                        xmlElement4.AppendChild(xmlElement6);
                    }
                    xmlElement4.SetAttribute("HeaderAlignment", ((int)dataGridViewColumn.HeaderCell.Style.Alignment).ToString());
                    xmlElement4.SetAttribute("HeaderBackColor", dataGridViewColumn.HeaderCell.Style.BackColor.ToArgb().ToString());
                    xmlElement4.SetAttribute("HeaderForeColor", dataGridViewColumn.HeaderCell.Style.ForeColor.ToArgb().ToString());
                    // Totals, display mode, bar settings, graph capacity and colouring are written
                    // only for GroupableColumn columns.
                    if (dataGridViewColumn is GroupableColumn)
                    {
                        GroupableColumn column = (GroupableColumn)dataGridViewColumn;
                        xmlElement4.SetAttribute("ShowTotal", column.ShowTotal.ToString());
                        if (column.TotalFont != null)
                        {
                            XmlElement xmlElement7 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("TotalFont");
                            xmlElement7.SetAttribute("FontFamily", column.TotalFont.FontFamily.Name);
                            xmlElement7.SetAttribute("Size", column.TotalFont.Size.ToString());
                            xmlElement7.SetAttribute("Style", ((int)column.TotalFont.Style).ToString());
                            xmlElement4.AppendChild(xmlElement7);
                        }
                        xmlElement4.SetAttribute("TotalType", ((int)column.TotalType).ToString());
                        xmlElement4.SetAttribute("TotalAlignment", ((int)column.TotalAlignment).ToString());
                        xmlElement4.SetAttribute("TotalBackColor", column.TotalBackColor.ToArgb().ToString());
                        xmlElement4.SetAttribute("TotalForeColor", column.TotalForeColor.ToArgb().ToString());
                        xmlElement4.SetAttribute("TotalText", column.TotalText);
                        xmlElement4.SetAttribute("ViewMode", ((int)column.DisplayMode).ToString());
                        xmlElement4.SetAttribute("BarType", ((int)column.BarSource).ToString());
                        xmlElement4.SetAttribute("RelativeValue", column.RelativeValue.ToString());
                        xmlElement4.SetAttribute("RelativeColumn", column.RelativeColumn.ToString());
                        xmlElement4.SetAttribute("GraphicCapacity", column.GraphicCapacity.ToString());
                        xmlElement4.SetAttribute("ColouringMode", ((int)column.ColouringMode).ToString());
                        // One flag per grouping level for showing totals in headers.
                        xmlElement4.SetAttribute("ShowTotalGroup1", column.ShowTotalGroups[0].ToString());
                        xmlElement4.SetAttribute("ShowTotalGroup2", column.ShowTotalGroups[1].ToString());
                        xmlElement4.SetAttribute("ShowTotalGroup3", column.ShowTotalGroups[2].ToString());
                    }
                    if (dataGridViewColumn is GroupableColumn)
                    {
                        GroupableColumn column2 = (GroupableColumn)dataGridViewColumn;
                        xmlElement4.SetAttribute("FormatPrice", column2.FormatPrice.ToString());
                        // The SignificantValueFont element is always added, with attributes only
                        // when a font is set.
                        XmlElement xmlElement8 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("SignificantValueFont");
                        if (column2.SignificantValueFont != null)
                        {
                            xmlElement8.SetAttribute("FontFamily", column2.SignificantValueFont.FontFamily.Name);
                            xmlElement8.SetAttribute("Size", column2.SignificantValueFont.Size.ToString());
                            xmlElement8.SetAttribute("Style", ((int)column2.SignificantValueFont.Style).ToString());
                        }
                        xmlElement4.AppendChild(xmlElement8);
                        xmlElement4.SetAttribute("SignificantValueColor", column2.SignificantValueColor.ToArgb().ToString());
                    }
                    if (dataGridViewColumn is GroupableColumn)
                    {
                        GroupableColumn column3 = (GroupableColumn)dataGridViewColumn;
                        // Custom columns get their formula-related attributes; IsCustom also lets
                        // the loader accept a saved name that no column has.
                        if (column3.IsCustom)
                        {
                            xmlElement4.SetAttribute("IsCustom", column3.IsCustom.ToString());
                            xmlElement4.SetAttribute("Formula", "");
                            xmlElement4.SetAttribute("Prefix", column3.Prefix);
                            xmlElement4.SetAttribute("FormulaPrecision", column3.FormulaPrecision.ToString());
                        }
                    }
                    xmlElement3.AppendChild(xmlElement4);
                }
                XmlElement xmlElement9 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("groupsInfo");
                // The grouping attributes are written only when the default cell style has a font;
                // the element itself is always appended.
                if (base.DefaultCellStyle.Font != null)
                {
                    xmlElement9.SetAttribute("first", this.groupingState.GroupColumns[0].ToString());
                    xmlElement9.SetAttribute("second", this.groupingState.GroupColumns[1].ToString());
                    xmlElement9.SetAttribute("third", this.groupingState.GroupColumns[2].ToString());
                    xmlElement9.SetAttribute("firstDirection", this.groupingState.Directions[0].ToString());
                    xmlElement9.SetAttribute("secondDirection", this.groupingState.Directions[1].ToString());
                    xmlElement9.SetAttribute("thirdDirection", this.groupingState.Directions[2].ToString());
                }
                // Third child: group columns and their directions.
                xmlElement.AppendChild(xmlElement9);
                return xmlElement;
            }
            // Applies saved settings. Columns are matched by Name; the loop stops at the first
            // saved column that is missing unless it is marked IsCustom. Display indexes are
            // collected and applied after every column is set, in ascending order. Grouping is
            // only stored, and rows are not regrouped. AutoShrinkColumns is turned off during the
            // load and restored from the saved attribute in finally, even after an error, which is
            // logged.
            set
            {
                try
                {
                    // Display index to column, kept sorted so indexes are assigned from lowest to
                    // highest at the end.
                    SortedDictionary<int, DataGridViewColumn> sortedDictionary = new SortedDictionary<int, DataGridViewColumn>();
                    // Fill mode is switched off first so the saved widths are applied as fixed
                    // widths.
                    this.AutoShrinkColumns = false;
                    // The first child is taken to be the DefaultFont element the getter writes
                    // first.
                    XmlNode xmlNode = value.ChildNodes[0];
                    if (xmlNode.Attributes.Count > 0 && xmlNode.Attributes["FontFamily"] != null && xmlNode.Attributes["Size"] != null && xmlNode.Attributes["Style"] != null)
                    {
                        string fontFamilyName = xmlNode.Attributes["FontFamily"].Value;
                        double num = 0.0;
                        // Font size defaults to 8 when the saved size does not parse.
                        double num2 = 8.0;
                        if (NumberParser.TryParseNumber(xmlNode.Attributes["Size"].Value, ref num))
                        {
                            num2 = num;
                        }
                        // The style is stored as the integer value of FontStyle, flags included.
                        FontStyle fontStyle = (FontStyle)int.Parse(xmlNode.Attributes["Style"].Value);
                        GraphicsUnit graphicsUnit = GraphicsUnit.Point;
                        // A bad Unit value is ignored and Point is used.
                        try
                        {
                            if (xmlNode.Attributes["Unit"] != null)
                            {
                                graphicsUnit = (GraphicsUnit)int.Parse(xmlNode.Attributes["Unit"].Value);
                            }
                        }
                        catch
                        {
                        }
                        Font font = new Font(fontFamilyName, (float)num2, fontStyle, graphicsUnit);
                        // The font goes to both the control and the default cell style.
                        this.Font = (DefaultCellStyle.Font = font);
                    }
                    // Each attribute is optional; a missing one leaves the current value in place.
                    XmlAttribute xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("BackColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        // 0 is read back as Color.Empty, matching how the getter writes Empty.
                        DefaultCellStyle.BackColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("ForeColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        DefaultCellStyle.ForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("SelectionBackColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        DefaultCellStyle.SelectionBackColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("SelectionForeColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        DefaultCellStyle.SelectionForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    // A value that does not parse leaves showGrid false, since TryParse sets its
                    // out value to false on failure.
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("ShowGrid");
                    if (xmlAttribute != null)
                    {
                        bool showGrid = true;
                        // The true set just above is overwritten by TryParse whatever the result.
                        bool.TryParse(xmlAttribute.Value, out showGrid);
                        this.ShowGrid = showGrid;
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("GridColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        base.GridColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("BackgroundColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        base.BackgroundColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("ValueUpBackColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        this.ValueUpBackColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("ValueUpForeColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        this.ValueUpForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("ValueDownBackColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        this.ValueDownBackColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("ValueDownForeColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        this.ValueDownForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("ValueNoChangeForeColor");
                    if (xmlAttribute != null)
                    {
                        int num3 = int.Parse(xmlAttribute.Value);
                        this.ValueNoChangeForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                    }
                    // The second child is taken to be the columns element.
                    XmlNodeList childNodes = value.ChildNodes[1].ChildNodes;
                    DataGridViewColumn dataGridViewColumn = null;
                    // Settings apply to dataGridViewColumn, which is set only when the saved name
                    // matches an existing column.
                    foreach (XmlNode xmlNode2 in childNodes)
                    {
                        // Every saved column element must have a Name attribute.
                        string value2 = xmlNode2.Attributes["Name"].Value;
                        // A saved column with no matching name ends the loop unless it is marked
                        // IsCustom.
                        if (!this.Columns.Contains(value2))
                        {
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("IsCustom");
                            if (xmlAttribute == null)
                            {
                                break;
                            }
                            if (!bool.Parse(xmlAttribute.Value))
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Matched by name, not by position, so the column order in the XML
                            // does not matter.
                            dataGridViewColumn = this.Columns[value2];
                        }
                        // The saved header text is applied only to columns marked Renamed.
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("Renamed");
                        if (xmlAttribute != null && dataGridViewColumn is GroupableColumn)
                        {
                            ((GroupableColumn)dataGridViewColumn).Renamed = true;
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("HeaderText");
                            if (xmlAttribute != null)
                            {
                                dataGridViewColumn.HeaderText = xmlAttribute.Value;
                            }
                        }
                        // Width is set while Fill mode is off, so it takes effect as a fixed
                        // width.
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("Width");
                        if (xmlAttribute != null)
                        {
                            dataGridViewColumn.Width = int.Parse(xmlAttribute.Value);
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("FillWeight");
                        double num4 = 0.0;
                        // The fill weight is read with the project's number parser, so the saved
                        // text format must suit NumberParser.
                        if (xmlAttribute != null && NumberParser.TryParseNumber(xmlAttribute.Value, ref num4))
                        {
                            dataGridViewColumn.FillWeight = (float)num4;
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("Visible");
                        if (xmlAttribute != null)
                        {
                            dataGridViewColumn.Visible = bool.Parse(xmlAttribute.Value);
                        }
                        // A bad DisplayIndex value is ignored and the column keeps its position.
                        try
                        {
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("DisplayIndex");
                            // Indexes at or beyond the column count are ignored; with duplicates,
                            // the last column read keeps the slot.
                            if (xmlAttribute != null && int.Parse(xmlAttribute.Value) < this.Columns.Count)
                            {
                                sortedDictionary[int.Parse(xmlAttribute.Value)] = dataGridViewColumn;
                            }
                        }
                        catch
                        {
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("Resizable");
                        if (xmlAttribute != null)
                        {
                            dataGridViewColumn.Resizable = (DataGridViewTriState)int.Parse(xmlAttribute.Value);
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("Alignment");
                        if (xmlAttribute != null)
                        {
                            dataGridViewColumn.DefaultCellStyle.Alignment = (DataGridViewContentAlignment)int.Parse(xmlAttribute.Value);
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("WrapMode");
                        if (xmlAttribute != null)
                        {
                            dataGridViewColumn.DefaultCellStyle.WrapMode = (DataGridViewTriState)int.Parse(xmlAttribute.Value);
                        }
                        // Cast to GroupableColumn without a type check.
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("AllowGrouping");
                        if (xmlAttribute != null)
                        {
                            ((GroupableColumn)dataGridViewColumn).AllowGrouping = bool.Parse(xmlAttribute.Value);
                        }
                        // Column font, with the same 8-point default and Point unit fallback as
                        // the grid font.
                        xmlNode = xmlNode2.SelectSingleNode("Font");
                        if (xmlNode != null && xmlNode.Attributes.Count > 0)
                        {
                            string fontFamilyName2 = xmlNode.Attributes["FontFamily"].Value;
                            double num5 = 0.0;
                            double num6 = 8.0;
                            if (NumberParser.TryParseNumber(xmlNode.Attributes["Size"].Value, ref num5))
                            {
                                num6 = num5;
                            }
                            FontStyle fontStyle2 = (FontStyle)int.Parse(xmlNode.Attributes["Style"].Value);
                            GraphicsUnit graphicsUnit2 = GraphicsUnit.Point;
                            try
                            {
                                if (xmlNode.Attributes["Unit"] != null)
                                {
                                    graphicsUnit2 = (GraphicsUnit)int.Parse(xmlNode.Attributes["Unit"].Value);
                                }
                            }
                            catch
                            {
                            }
                            dataGridViewColumn.DefaultCellStyle.Font = new Font(fontFamilyName2, (float)num6, fontStyle2, graphicsUnit2);
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("BackColor");
                        if (xmlAttribute != null)
                        {
                            int num3 = int.Parse(xmlAttribute.Value);
                            dataGridViewColumn.DefaultCellStyle.BackColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("ForeColor");
                        if (xmlAttribute != null)
                        {
                            int num3 = int.Parse(xmlAttribute.Value);
                            dataGridViewColumn.DefaultCellStyle.ForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("SelectionBackColor");
                        if (xmlAttribute != null)
                        {
                            int num3 = int.Parse(xmlAttribute.Value);
                            dataGridViewColumn.DefaultCellStyle.SelectionBackColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("SelectionForeColor");
                        if (xmlAttribute != null)
                        {
                            int num3 = int.Parse(xmlAttribute.Value);
                            dataGridViewColumn.DefaultCellStyle.SelectionForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                        }
                        // The header font keeps family, size and style; no unit is saved for it.
                        xmlNode = xmlNode2.SelectSingleNode("HeaderFont");
                        if (xmlNode != null && xmlNode.Attributes.Count > 0)
                        {
                            string fontFamilyName3 = xmlNode.Attributes["FontFamily"].Value;
                            double num7 = 0.0;
                            double num8 = 8.0;
                            if (NumberParser.TryParseNumber(xmlNode.Attributes["Size"].Value, ref num7))
                            {
                                num8 = num7;
                            }
                            FontStyle fontStyle3 = (FontStyle)int.Parse(xmlNode.Attributes["Style"].Value);
                            // Created without a unit, so the Font constructor's default unit
                            // applies.
                            dataGridViewColumn.HeaderCell.Style.Font = new Font(fontFamilyName3, (float)num8, fontStyle3);
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("HeaderAlignment");
                        if (xmlAttribute != null)
                        {
                            dataGridViewColumn.HeaderCell.Style.Alignment = (DataGridViewContentAlignment)int.Parse(xmlAttribute.Value);
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("HeaderBackColor");
                        if (xmlAttribute != null)
                        {
                            int num3 = int.Parse(xmlAttribute.Value);
                            dataGridViewColumn.HeaderCell.Style.BackColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                        }
                        xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("HeaderForeColor");
                        if (xmlAttribute != null)
                        {
                            int num3 = int.Parse(xmlAttribute.Value);
                            dataGridViewColumn.HeaderCell.Style.ForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                        }
                        // Total and display settings are read only for GroupableColumn columns.
                        if (dataGridViewColumn is GroupableColumn)
                        {
                            GroupableColumn column = (GroupableColumn)dataGridViewColumn;
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("ShowTotal");
                            if (xmlAttribute != null)
                            {
                                column.ShowTotal = bool.Parse(xmlAttribute.Value);
                            }
                            xmlNode = xmlNode2.SelectSingleNode("TotalFont");
                            if (xmlNode != null && xmlNode.Attributes.Count > 0)
                            {
                                string fontFamilyName4 = xmlNode.Attributes["FontFamily"].Value;
                                double num9 = 0.0;
                                double num10 = 8.0;
                                if (NumberParser.TryParseNumber(xmlNode.Attributes["Size"].Value, ref num9))
                                {
                                    num10 = num9;
                                }
                                FontStyle fontStyle4 = (FontStyle)int.Parse(xmlNode.Attributes["Style"].Value);
                                column.TotalFont = new Font(fontFamilyName4, (float)num10, fontStyle4);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("TotalType");
                            if (xmlAttribute != null)
                            {
                                column.TotalType = (TotalAggregation)int.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("TotalAlignment");
                            if (xmlAttribute != null)
                            {
                                column.TotalAlignment = (DataGridViewContentAlignment)int.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("TotalText");
                            if (xmlAttribute != null)
                            {
                                column.TotalText = xmlAttribute.Value;
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("TotalBackColor");
                            if (xmlAttribute != null)
                            {
                                int num3 = int.Parse(xmlAttribute.Value);
                                column.TotalBackColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("TotalForeColor");
                            if (xmlAttribute != null)
                            {
                                int num3 = int.Parse(xmlAttribute.Value);
                                column.TotalForeColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("ShowTotalGroup1");
                            if (xmlAttribute != null)
                            {
                                column.ShowTotalGroups[0] = bool.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("ShowTotalGroup2");
                            if (xmlAttribute != null)
                            {
                                column.ShowTotalGroups[1] = bool.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("ShowTotalGroup3");
                            if (xmlAttribute != null)
                            {
                                column.ShowTotalGroups[2] = bool.Parse(xmlAttribute.Value);
                            }
                            // Total styles are refreshed after each column's total settings, so
                            // the total row appears as soon as any column has ShowTotal.
                            this.UpdateTotalRowStyles();
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("ViewMode");
                            if (xmlAttribute != null)
                            {
                                column.DisplayMode = (ViewMode)int.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("BarType");
                            if (xmlAttribute != null)
                            {
                                column.BarSource = (BarType)int.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("RelativeValue");
                            if (xmlAttribute != null)
                            {
                                // double.Parse uses the current culture, so the saved text must
                                // match it.
                                column.RelativeValue = double.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("RelativeColumn");
                            if (xmlAttribute != null)
                            {
                                column.RelativeColumn = int.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("GraphicCapacity");
                            if (xmlAttribute != null)
                            {
                                column.GraphicCapacity = int.Parse(xmlAttribute.Value);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("ColouringMode");
                            if (xmlAttribute != null)
                            {
                                column.ColouringMode = (ColouringModes)int.Parse(xmlAttribute.Value);
                            }
                        }
                        // Price formatting and significant-value font and colour.
                        if (dataGridViewColumn is GroupableColumn)
                        {
                            GroupableColumn column2 = (GroupableColumn)dataGridViewColumn;
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("FormatPrice");
                            if (xmlAttribute != null)
                            {
                                column2.FormatPrice = bool.Parse(xmlAttribute.Value);
                            }
                            xmlNode = xmlNode2.SelectSingleNode("SignificantValueFont");
                            if (xmlNode != null && xmlNode.Attributes.Count > 0)
                            {
                                string fontFamilyName5 = xmlNode.Attributes["FontFamily"].Value;
                                double num11 = 0.0;
                                double num12 = 8.0;
                                if (NumberParser.TryParseNumber(xmlNode.Attributes["Size"].Value, ref num11))
                                {
                                    num12 = num11;
                                }
                                FontStyle fontStyle5 = (FontStyle)int.Parse(xmlNode.Attributes["Style"].Value);
                                column2.SignificantValueFont = new Font(fontFamilyName5, (float)num12, fontStyle5);
                            }
                            xmlAttribute = (XmlAttribute)xmlNode2.Attributes.GetNamedItem("SignificantValueColor");
                            if (xmlAttribute != null)
                            {
                                int num3 = int.Parse(xmlAttribute.Value);
                                column2.SignificantValueColor = ((num3 == 0) ? Color.Empty : Color.FromArgb(num3));
                            }
                        }
                    }
                    // Grouping errors are caught separately, so they do not stop the display index
                    // and sortLocked steps after this block.
                    try
                    {
                        // groupsInfo is found by name; the loop stops after the first one.
                        for (int i = 0; i < value.ChildNodes.Count; i++)
                        {
                            if (value.ChildNodes[i].Name == "groupsInfo")
                            {
                                if (value.ChildNodes[i].Attributes["first"] != null)
                                {
                                    this.groupingState.GroupColumns[0] = int.Parse(value.ChildNodes[i].Attributes["first"].Value);
                                }
                                if (value.ChildNodes[i].Attributes["second"] != null)
                                {
                                    this.groupingState.GroupColumns[1] = int.Parse(value.ChildNodes[i].Attributes["second"].Value);
                                }
                                if (value.ChildNodes[i].Attributes["third"] != null)
                                {
                                    this.groupingState.GroupColumns[2] = int.Parse(value.ChildNodes[i].Attributes["third"].Value);
                                }
                                if (value.ChildNodes[i].Attributes["firstDirection"] != null)
                                {
                                    this.groupingState.Directions[0] = int.Parse(value.ChildNodes[i].Attributes["firstDirection"].Value);
                                }
                                if (value.ChildNodes[i].Attributes["secondDirection"] != null)
                                {
                                    this.groupingState.Directions[1] = int.Parse(value.ChildNodes[i].Attributes["secondDirection"].Value);
                                }
                                if (value.ChildNodes[i].Attributes["thirdDirection"] != null)
                                {
                                    this.groupingState.Directions[2] = int.Parse(value.ChildNodes[i].Attributes["thirdDirection"].Value);
                                    // The loop ends after the groupsInfo element whether or not
                                    // thirdDirection is present.
                                    break;
                                }
                                break;
                            }
                        }
                        // Group columns at or beyond the column count are reset to -1 so they
                        // cannot index past the columns.
                        for (int j = 0; j < this.groupingState.GroupColumns.Length; j++)
                        {
                            if (this.groupingState.GroupColumns[j] >= this.Columns.Count)
                            {
                                this.groupingState.GroupColumns[j] = -1;
                            }
                        }
                    }
                    catch
                    {
                    }
                    // SortedDictionary gives ascending indexes, so each column moves into a slot
                    // after the lower slots are already set.
                    foreach (KeyValuePair<int, DataGridViewColumn> keyValuePair in sortedDictionary)
                    {
                        keyValuePair.Value.DisplayIndex = keyValuePair.Key;
                    }
                    // Sort lock is restored last in the try block.
                    xmlAttribute = (XmlAttribute)value.Attributes.GetNamedItem("sortLocked");
                    if (xmlAttribute != null)
                    {
                        this.SortLocked = bool.Parse(xmlAttribute.Value);
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
                finally
                {
                    // Runs after success or error, matching the forced switch-off at the start.
                    XmlAttribute xmlAttribute2 = (XmlAttribute)value.Attributes.GetNamedItem("AutoShrink");
                    if (xmlAttribute2 != null)
                    {
                        this.AutoShrinkColumns = bool.Parse(xmlAttribute2.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the new-row placeholder when the grid has one; returns false when NewRowIndex is
        /// -1.
        /// </summary>
        internal bool SelectNewRow()
        {
            if (base.NewRowIndex <= -1)
            {
                return false;
            }
            this.SetSelectedRowCore(base.NewRowIndex, true);
            return true;
        }

        /// <summary>
        /// Measures each column at its content width and stores that width, doubled for DoubleWidth
        /// columns in shrink mode, as its FillWeight. It then either puts every column in Fill so
        /// space is shared by those weights, or goes back to fixed widths of the measured size. In
        /// shrink mode, columns measured 50 and 100, the second double-width, get weights 50 and
        /// 200. Skipped while columnWeightsLocked is set.
        /// </summary>
        public void UpdateColumnWeights()
        {
            // Locked weights leave the columns untouched.
            if (this.columnWeightsLocked)
            {
                return;
            }
            // AllCells mode makes each column take its content width, which is read below.
            for (int i = 0; i < this.Columns.Count; i++)
            {
                this.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            List<int> list = new List<int>();
            bool flag = this.AutoShrinkColumns;
            for (int j = 0; j < this.Columns.Count; j++)
            {
                GroupableColumn column = this.Columns[j] as GroupableColumn;
                float num = 1f;
                // The doubling applies only in shrink mode.
                if (column != null && column.DoubleWidth && flag)
                {
                    num = 2f;
                }
                // FillWeight is truncated to a whole number before it is stored.
                this.Columns[j].FillWeight = (float)((int)((float)this.Columns[j].Width * num));
                list.Add((int)((float)this.Columns[j].Width * num));
            }
            // Shrink mode: Fill shares the available width in proportion to the weights.
            if (flag)
            {
                for (int k = 0; k < this.Columns.Count; k++)
                {
                    this.Columns[k].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }
                return;
            }
            // Fixed mode: the measured widths, which are not doubled here, become fixed widths.
            for (int l = 0; l < this.Columns.Count; l++)
            {
                this.Columns[l].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                this.Columns[l].Width = list[l];
            }
        }

        /// <summary>
        /// Base disposal first, then the helper references are dropped; IsGrouped and
        /// OnCellFormatting check for the null groupingState this leaves.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The base class releases the control and its child controls.
            base.Dispose(disposing);
            this.rowSorter = null;
            this.triggerMenu = null;
            this.filterMenu = null;
            this.printDocument = null;
            this.groupingState = null;
            this.infoIcon = null;
            this.centerFormat = null;
            this.graphPen = null;
            this.smallFont = null;
            this.treeLinePen = null;
            this.sortIndexBrush = null;
            this.sortIndexFont = null;
            this.deferredValues.Clear();
            this.deferredRows.Clear();
            this.printTables = null;
        }

        /// <summary>
        /// Tooltips are turned off and back on around losing focus; turning ShowCellToolTips off
        /// removes a tooltip that is showing.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.ShowCellToolTips = false;
            base.OnLostFocus(e);
            base.ShowCellToolTips = true;
        }

        /// <summary>
        /// Uses reflection on DataGridView's private vertical scroll bar field and scroll handler
        /// to swap the built-in bar for a ScrollBarAdapter. It copies range, step sizes, position,
        /// name and visibility, wires the adapter's Scrolled event to the private handler, stores
        /// the adapter in the private field, and disposes and removes the original. If the field,
        /// its value or the method is missing, the grid keeps its own bar and verticalScrollBar
        /// stays null.
        /// </summary>
        private void ReplaceVerticalScrollBar()
        {
            Type typeFromHandle = typeof(DataGridView);
            // Private instance field looked up by name; null means the field is not there and
            // nothing is replaced.
            FieldInfo field = typeFromHandle.GetField("vertScrollBar", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
            {
                return;
            }
            ScrollBar scrollBar;
            // The field must hold a ScrollBar; otherwise nothing is replaced.
            if ((scrollBar = (field.GetValue(this) as ScrollBar)) == null)
            {
                return;
            }
            // The private scroll handler is needed so the adapter can drive the grid's own
            // scrolling.
            MethodInfo method = typeFromHandle.GetMethod("DataGridViewVScrolled", BindingFlags.Instance | BindingFlags.NonPublic);
            if (method == null)
            {
                return;
            }
            // The adapter is created only after all three lookups succeed.
            this.verticalScrollBar = new ScrollBarAdapter();
            this.verticalScrollBar.Minimum = scrollBar.Minimum;
            this.verticalScrollBar.Maximum = scrollBar.Maximum;
            this.verticalScrollBar.SmallChange = scrollBar.SmallChange;
            this.verticalScrollBar.LargeChange = scrollBar.LargeChange;
            this.verticalScrollBar.Top = scrollBar.Top;
            this.verticalScrollBar.AccessibleName = scrollBar.AccessibleName;
            this.verticalScrollBar.Left = scrollBar.Left;
            this.verticalScrollBar.Visible = scrollBar.Visible;
            // Delegate.CreateDelegate binds the private instance method to this grid, so adapter
            // scrolling runs the grid's own scroll logic.
            this.verticalScrollBar.Scrolled += (ScrollEventHandler)Delegate.CreateDelegate(typeof(ScrollEventHandler), this, method);
            // Written into the private field, so the grid's internal layout code uses the adapter
            // from now on.
            field.SetValue(this, this.verticalScrollBar);
            // The original bar is disposed and removed from Controls before the adapter is added
            // in its place.
            scrollBar.Dispose();
            Controls.Remove(scrollBar);
            Controls.Add(this.verticalScrollBar);
        }

        private partial class ColumnSortNode
        {
            public ColumnSortNode()
            {
                this.Children = new Dictionary<string, ColumnSortNode>();
            }
        }

        public partial class RowSorter : IComparer
        {
            /// <summary>
            /// Holds the sort: SortColumns in priority order, Directions mapping a column to 1 or
            /// -1, and SortRules mapping it to its comparison rule. MaxColumnIndex -1 means
            /// SortSettings accepts any column index.
            /// </summary>
            public RowSorter()
            {
                // -1 turns off the index limit when sort settings are loaded.
                this.MaxColumnIndex = -1;
                this.SortColumns = new List<int>();
                this.Directions = new Hashtable();
                this.SortRules = new Hashtable();
            }

            /// <summary>
            /// Empties all three collections and the temporary marker.
            /// </summary>
            public void ClearSort()
            {
                this.SortColumns.Clear();
                this.Directions.Clear();
                this.SortRules.Clear();
                // Cleared so the next temporary column is appended, not swapped in.
                this.HasTemporaryColumn = false;
            }

            /// <summary>
            /// Returns -1 for a single sort column, so headers show position numbers only for
            /// multi-column sorts; otherwise the 0-based position, or -1 when the column is not
            /// sorted.
            /// </summary>
            public int GetSortPosition(int columnIndex)
            {
                if (this.SortColumns.Count == 1)
                {
                    return -1;
                }
                return this.SortColumns.IndexOf(columnIndex);
            }

            /// <summary>
            /// True only when the sort has exactly this one column.
            /// </summary>
            public bool IsOnlySortColumn(int columnIndex)
            {
                return this.SortColumns.Count == 1 && this.SortColumns[0] == columnIndex;
            }

            /// <summary>
            /// Flips between 1 and -1 by negating; columns that are not sorted are ignored.
            /// </summary>
            public void ToggleSortDirection(int columnIndex)
            {
                if (this.Directions.Contains(columnIndex))
                {
                    this.Directions[columnIndex] = (int)this.Directions[columnIndex] * -1;
                }
            }

            /// <summary>
            /// 1 reads as ascending, any other stored value as descending, and an unsorted column
            /// as None.
            /// </summary>
            public SortOrder GetSortOrder(int columnIndex)
            {
                if (this.Directions.Contains(columnIndex))
                {
                    if ((int)this.Directions[columnIndex] == 1)
                    {
                        return SortOrder.Ascending;
                    }
                    return SortOrder.Descending;
                }
                else
                {
                    return SortOrder.None;
                }
            }

            /// <summary>
            /// Adds the column as a lasting ascending sort, or removes it if present.
            /// </summary>
            public void ToggleSortColumn(int columnIndex, ColumnAlignment sortRule)
            {
                if (this.SortColumns.Contains(columnIndex))
                {
                    this.SortColumns.Remove(columnIndex);
                    this.Directions.Remove(columnIndex);
                    this.SortRules.Remove(columnIndex);
                    return;
                }
                // New columns go to the end, so they have the lowest priority.
                this.SortColumns.Add(columnIndex);
                this.Directions.Add(columnIndex, 1);
                this.SortRules.Add(columnIndex, sortRule);
                // Adding a lasting column clears the temporary marker, so the next
                // SetTemporarySortColumn appends instead of replacing the last entry.
                this.HasTemporaryColumn = false;
            }

            /// <summary>
            /// Writes one column_sort element per Directions entry. Entries come from the
            /// Directions Hashtable, whose enumeration order is not SortColumns' priority order.
            /// </summary>
            public XmlElement SortSettings
            {
                get
                {
                    XmlElement xmlElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("table_sorting");
                    // Each entry stores the column index, the direction as 1 or -1 and the rule as
                    // an integer.
                    foreach (object obj in this.Directions)
                    {
                        DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;
                        XmlElement xmlElement2 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("column_sort");
                        xmlElement2.SetAttribute("index", dictionaryEntry.Key.ToString());
                        xmlElement2.SetAttribute("direction", dictionaryEntry.Value.ToString());
                        xmlElement2.SetAttribute("sort_rule", ((int)this.SortRules[dictionaryEntry.Key]).ToString());
                        xmlElement.AppendChild(xmlElement2);
                    }
                    return xmlElement;
                }
                // Rebuilds the sort from the child elements read last to first. Reading stops at
                // the first index above MaxColumnIndex when that limit is set. Parse errors are
                // logged and leave whatever was loaded up to that point.
                set
                {
                    try
                    {
                        this.ClearSort();
                        // Read in reverse, so the last saved element becomes the first sort
                        // column.
                        for (int i = value.ChildNodes.Count - 1; i >= 0; i--)
                        {
                            int num = int.Parse(value.ChildNodes[i].Attributes["index"].Value);
                            // break, not continue: one index above the limit ends the load.
                            if (this.MaxColumnIndex != -1 && num > this.MaxColumnIndex)
                            {
                                break;
                            }
                            this.SortColumns.Add(num);
                            this.Directions.Add(num, int.Parse(value.ChildNodes[i].Attributes["direction"].Value));
                            this.SortRules.Add(num, (ColumnAlignment)int.Parse(value.ChildNodes[i].Attributes["sort_rule"].Value));
                        }
                        this.HasTemporaryColumn = false;
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex);
                    }
                }
            }

            /// <summary>
            /// Adds a column as the temporary sort, first removing the previous temporary column,
            /// which is the last one in SortColumns. With a lasting sort [2] and temporary 5, a new
            /// temporary 7 gives [2, 7].
            /// </summary>
            public void SetTemporarySortColumn(int columnIndex, ColumnAlignment sortRule)
            {
                // The last entry is the temporary one while the flag is set, since
                // ToggleSortColumn and ClearSort both clear it.
                if (this.HasTemporaryColumn)
                {
                    try
                    {
                        int num = this.SortColumns[this.SortColumns.Count - 1];
                        this.SortColumns.Remove(num);
                        this.Directions.Remove(num);
                        this.SortRules.Remove(num);
                    }
                    catch
                    {
                    }
                }
                // Appended ascending, with the given rule.
                this.SortColumns.Add(columnIndex);
                this.Directions.Add(columnIndex, 1);
                this.SortRules.Add(columnIndex, sortRule);
                this.HasTemporaryColumn = true;
            }

            /// <summary>
            /// Orders rows for DataGridView.Sort. The total row sorts last. When grouping is
            /// active, and not both rows ungrouped, rows are compared by their group-column texts
            /// level by level, using each level's direction except where a header of the parent
            /// level is involved. Ties go to the sort columns in priority order, then to the
            /// RowState Id, which gives equal rows a fixed order. Any exception gives 0.
            /// </summary>
            public int Compare(object x, object y)
            {
                try
                {
                    DataGridViewRow dataGridViewRow = (DataGridViewRow)x;
                    DataGridViewRow dataGridViewRow2 = (DataGridViewRow)y;
                    this.CompareCount++;
                    // A TotalRow is greater than anything and no direction is applied, so it stays
                    // at the bottom in both directions.
                    if (dataGridViewRow is TotalRow)
                    {
                        return 1;
                    }
                    if (dataGridViewRow2 is TotalRow)
                    {
                        return -1;
                    }
                    // num carries the result from the group stage into the sort-column stage.
                    int num = 0;
                    GroupRow groupRow = dataGridViewRow as GroupRow;
                    GroupRow groupRow2 = dataGridViewRow2 as GroupRow;
                    bool flag = false;
                    // Two ungrouped rows skip the group comparison and are ordered only by the
                    // sort columns.
                    if (dataGridViewRow.Tag is RowState && ((RowState)dataGridViewRow.Tag).IsUngrouped && dataGridViewRow2.Tag is RowState && ((RowState)dataGridViewRow2.Tag).IsUngrouped)
                    {
                        flag = true;
                    }
                    // The group stage runs only when grouping is active and at least one row is
                    // grouped.
                    if (this.Grouping.IsActive && !flag)
                    {
                        int i = 0;
                        while (i < this.Grouping.Depth)
                        {
                            // Levels are compared in order up to Depth; equal texts move on to the
                            // next level.
                            int num2 = this.Grouping.GroupColumns[i];
                            string value = "";
                            // Texts come from CellInfo.Text when present, otherwise from the cell
                            // value, and '' otherwise, the same keys RebuildGroupedRows buckets
                            // by.
                            if (dataGridViewRow.Cells[num2].Tag is CellInfo)
                            {
                                value = ((CellInfo)dataGridViewRow.Cells[num2].Tag).Text;
                            }
                            else if (dataGridViewRow.Cells[num2].Value != null)
                            {
                                value = dataGridViewRow.Cells[num2].Value.ToString();
                            }
                            string value2 = "";
                            if (dataGridViewRow2.Cells[num2].Tag is CellInfo)
                            {
                                value2 = ((CellInfo)dataGridViewRow2.Cells[num2].Tag).Text;
                            }
                            else if (dataGridViewRow2.Cells[num2].Value != null)
                            {
                                value2 = dataGridViewRow2.Cells[num2].Value.ToString();
                            }
                            // Group texts are compared with culture-sensitive string.Compare.
                            num = string.Compare(value, value2);
                            if (num == 0)
                            {
                                i++;
                                continue;
                            }
                            else
                            {
                                // At level 1 with a level-0 header involved, or at level 2 with a
                                // level-1 header involved, the direction is not applied, so a
                                // descending direction does not reverse how a parent header
                                // compares with the rows under it.
                                bool flag2 = false;
                                if (i != 0)
                                {
                                    if (i == 1)
                                    {
                                        if ((groupRow != null && groupRow.Level == 0) || (groupRow2 != null && groupRow2.Level == 0))
                                        {
                                            flag2 = true;
                                        }
                                    }
                                    else if (i == 2 && ((groupRow != null && groupRow.Level == 1) || (groupRow2 != null && groupRow2.Level == 1)))
                                    {
                                        flag2 = true;
                                    }
                                }
                                // Otherwise the level's direction (1 or -1) decides the order.
                                if (!flag2)
                                {
                                    num *= this.Grouping.Directions[i];
                                }
                                return num;
                            }
                        }
                    }
                    // Sort columns in priority order; the first non-zero result decides.
                    foreach (int num3 in this.SortColumns)
                    {
                        // CompareNulls puts null before a value; its result is not multiplied by
                        // the direction.
                        if (!this.CompareNulls(dataGridViewRow.Cells[num3].Value, dataGridViewRow2.Cells[num3].Value, out num))
                        {
                            switch ((ColumnAlignment)this.SortRules[num3])
                            {
                                // formated_number compares the values as strings, so '10' sorts
                                // before '9'.
                                case ColumnAlignment.formated_number:
                                    num = string.Compare(dataGridViewRow.Cells[num3].Value.ToString(), dataGridViewRow2.Cells[num3].Value.ToString()) * (int)this.Directions[num3];
                                    break;
                                // non_formated_number unboxes both values as double; any other
                                // type throws, and the outer catch returns 0.
                                case ColumnAlignment.non_formated_number:
                                    if ((double)dataGridViewRow.Cells[num3].Value > (double)dataGridViewRow2.Cells[num3].Value)
                                    {
                                        num = 1;
                                    }
                                    else if ((double)dataGridViewRow.Cells[num3].Value < (double)dataGridViewRow2.Cells[num3].Value)
                                    {
                                        num = -1;
                                    }
                                    else
                                    {
                                        num = 0;
                                    }
                                    num *= (int)this.Directions[num3];
                                    break;
                                // Values that are not DateTime make this comparison return 0.
                                case ColumnAlignment.date:
                                    try
                                    {
                                        num = DateTime.Compare((DateTime)dataGridViewRow.Cells[num3].Value, (DateTime)dataGridViewRow2.Cells[num3].Value) * (int)this.Directions[num3];
                                    }
                                    catch (Exception)
                                    {
                                        return 0;
                                    }
                                    break;
                            }
                        }
                        // The first column that tells the rows apart decides; equal results go on
                        // to the next column.
                        if (num != 0)
                        {
                            return num;
                        }
                    }
                    // Last tie-break on RowState Id, ascending whatever the direction.
                    if (num == 0 && dataGridViewRow.Tag is RowState && dataGridViewRow2.Tag is RowState)
                    {
                        num = string.Compare(((RowState)dataGridViewRow.Tag).Id, ((RowState)dataGridViewRow2.Tag).Id);
                    }
                    return num;
                }
                catch (Exception)
                {
                }
                // Reached only after an exception, which makes the pair compare equal.
                return 0;
            }

            /// <summary>
            /// Returns true when at least one side is null, with null ordered first: (null, 5)
            /// gives -1 and (null, null) gives 0. Returns false when both have values, and the
            /// caller then compares them.
            /// </summary>
            private bool CompareNulls(object obj1, object obj2, out int result)
            {
                if (obj1 == null && obj2 == null)
                {
                    result = 0;
                    return true;
                }
                if (obj1 == null && obj2 != null)
                {
                    result = -1;
                    return true;
                }
                if (obj1 != null && obj2 == null)
                {
                    result = 1;
                    return true;
                }
                result = 0;
                return false;
            }

            /// <summary>
            /// True for any sort column, not only the first.
            /// </summary>
            public bool IsSortedColumn(int columnIndex)
            {
                return this.SortColumns.Contains(columnIndex);
            }
        }
    }
}
