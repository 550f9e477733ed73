/*
 * A text box that shows where the current selection is while the box has focus. The constructor
 * starts a RangeWatcher and hooks Enter and Leave, which attach and detach the RangeChanged
 * handler, so updates only arrive while the box is focused. Each event is moved to the UI thread,
 * and the workbook and range are read by reflection to build the displayed label.
 */
using System;
using System.Windows.Forms;
using System.Web;
using System.Reflection;

using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Trading.Ui {
    public class CellInfoTextBox : AdvancedTextBox {
        private RangeWatcher rangeWatcher;
        private object syncRoot = new object();

        public CellInfoTextBox() {
            rangeWatcher = new RangeWatcher();
            rangeWatcher.Start();
            this.Enter += new EventHandler(OnEnter);
            this.Leave += new EventHandler(OnLeave);
        }

        protected override void Dispose(bool disposing) {
            if (rangeWatcher != null) {
                // The handler is removed before the watcher is disposed, and the field is nulled
                // so later Enter or Leave events skip the watcher.
                rangeWatcher.RangeChanged -= new RangeChangedHandler(OnRangeChanged);
                rangeWatcher.Dispose();
                rangeWatcher = null;
            }
            base.Dispose(disposing);
        }

        private void OnLeave(object sender, EventArgs e) {
            if (rangeWatcher != null) {
                rangeWatcher.RangeChanged -= new RangeChangedHandler(OnRangeChanged);
            }
        }

        private void OnEnter(object sender, EventArgs e) {
            if (rangeWatcher != null) {
                rangeWatcher.RangeChanged += new RangeChangedHandler(OnRangeChanged);
            }
        }

        private void OnRangeChanged(object sender, object Range) {
            if (this.InvokeRequired) {
                // The same handler is queued on the UI thread with the same arguments, so the
                // second pass skips this branch and sets Text.
                this.BeginInvoke(new RangeChangedHandler(OnRangeChanged), sender, Range);
                return;
            }

            try {
                lock (syncRoot) {
                    // Members are looked up by name, so a missing property or wrong type throws,
                    // and the empty catch below leaves Text unchanged.
                    object wx = sender.GetType().GetProperty("Parent").GetValue(sender, null);

                    string SavePath = (string)wx.GetType().GetProperty("Path").GetValue(wx, null);
                    if (SavePath.Length > 0) {
                        // Adds a trailing backslash only when one is absent, so "C:\Data" becomes
                        // "C:\Data\" and an empty path stays empty.
                        SavePath += (SavePath[SavePath.Length - 1] == '\\' ? "" : "\\");
                    }
                    string FileName = (string)wx.GetType().GetProperty("Name").GetValue(wx, null);


                    object ws = Range.GetType().GetProperty("Worksheet").GetValue(Range, null);
                    string SheetName = (string)ws.GetType().GetProperty("Name").GetValue(ws, null);
                    int Row = (int)Range.GetType().GetProperty("Row").GetValue(Range, null);
                    int Column = (int)Range.GetType().GetProperty("Column").GetValue(Range, null);
                    string Formula = (string)Range.GetType().GetProperty("Text").GetValue(Range, null);

                    // For row 3, column 2 this gives "[FileName]SheetName R3C2", using the
                    // workbook and sheet names read above.
                    string Cell = string.Format("[{0}]{1} R{2}C{3}", FileName, SheetName, Row, Column);

                    this.Text = Cell;
                }
            } catch (Exception ex) { }
        }
    }
}
