/*
 * Draws an Elliott wave labelling tool on a chart. The constructor maps each point index to a
 * label text chosen by the tool type. DrawGeneratixLines joins consecutive points with plain
 * segments, then puts a rounded label at each point. DrawSelection highlights the segments and the
 * point handles. While the tool is being created, the point count comes from PlacedPointsCount, so
 * a partly placed wave draws only the points set so far.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.cache.Tools;
using AppHost;
using ChartTools;
using Charting;
using ChartTools2;

namespace App.Drawing {
    using AppContext2 = AppHost.AppContext2;
    partial class ElliottLabelTool : ChartDrawing {
        public ElliottLabelTool(DrawingTool tool) : base(tool) {
            labelFormat = new StringFormat() {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.None,
                FormatFlags = StringFormatFlags.NoWrap
            };

            // Index 0 always maps to "0". Other indexes depend on the tool type, and any type not
            // listed gets only "0", so its later points draw no label.
            labelTexts = new Dictionary<int, string>();
            labelTexts.Add(0, "0");

            switch (tool.ToolType) {
                case DataCacheToolToolType.ElliottImpulse:
                    labelTexts.Add(1, "1");
                    labelTexts.Add(2, "2");
                    labelTexts.Add(3, "3");
                    labelTexts.Add(4, "4");
                    labelTexts.Add(5, "5");
                    break;

                case DataCacheToolToolType.ElliottCorrection:
                    labelTexts.Add(1, "A");
                    labelTexts.Add(2, "B");
                    labelTexts.Add(3, "C");
                    break;

                case DataCacheToolToolType.ElliottTriangle:
                    labelTexts.Add(1, "A");
                    labelTexts.Add(2, "B");
                    labelTexts.Add(3, "C");
                    labelTexts.Add(4, "D");
                    labelTexts.Add(5, "E");
                    break;

                case DataCacheToolToolType.ElliottTripleCombo:
                    labelTexts.Add(1, "W");
                    labelTexts.Add(2, "X");
                    labelTexts.Add(3, "Y");
                    labelTexts.Add(4, "X");
                    labelTexts.Add(5, "Z");
                    break;

                case DataCacheToolToolType.ElliottDoubleCombo:
                    labelTexts.Add(1, "W");
                    labelTexts.Add(2, "X");
                    labelTexts.Add(3, "Y");
                    break;
            }
        }

        protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww) {
            if (IsHidden || gr == null || ww == null || Tool == null) {
                return;
            }

            int num2 = State.IsCreating ? Tool.PlacedPointsCount : Tool.BasePointsCount;
            if (num2 < 2) {
                return;
            }
            // All segments are drawn in a first pass so that the labels drawn in the second pass
            // sit on top of every line.
            for (int i = 0; i < num2 - 1; i++) {
                Point point;
                point = new Point(Points[i][0], Points[i][1]);
                Point point2;
                point2 = new Point(Points[i + 1][0], Points[i + 1][1]);
                DrawRayLine(gr, ww, point.X, point.Y, point2.X, point2.Y, RayDirection.None, Tool.BorderPen, null, false, null);
            }

            for (int j = 0; j < num2 - 1; j++) {
                Point pointFrom;
                pointFrom = new Point(Points[j][0], Points[j][1]);
                Point pointTo;
                pointTo = new Point(Points[j + 1][0], Points[j + 1][1]);
                string label;

                // The starting "0" label appears only in SpecialOnlyStart mode or while creating.
                // Otherwise each iteration labels just its end point, so with 3 points j=0 labels
                // point 1 and j=1 labels point 2.
                if (j == 0) {
                    if ((Chart.Mode == ChartMode.SpecialOnlyStart || State.IsCreating) && labelTexts.TryGetValue(j, out label)) {
                        DrawLabel(gr, label, pointFrom, pointFrom.Y > pointTo.Y);
                    }
                }

                // A point lower on screen than the previous one (larger Y) gets its label below
                // it, otherwise above, so the label sits outside the wave's turn.
                if (labelTexts.TryGetValue(j + 1, out label)) {
                    DrawLabel(gr, label, pointTo, pointTo.Y > pointFrom.Y);
                }
            }
        }

        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            // Segments are highlighted only when no single point is selected and the tool is not
            // being moved. The handles are drawn in every case.
            if (State.SelectedPointIndex == -1 && !State.IsMoving) {
                for (int j = 0; j < Tool.BasePointsCount - 1; j++) {
                    DrawSelectedLine(gr, ww, Points[j][0], Points[j][1], Points[j + 1][0], Points[j + 1][1]);
                }
            }

            DrawAllPoints(gr, ww);
        }

        void DrawLabel(Graphics gr, string label, Point point, bool isTop) {
            // Nothing is drawn unless Tool is an ElliottTool, because the font and brushes come
            // from it.
            var textAr = Tool as ElliottTool;
            if (textAr == null ) {
                return;
            }

            // The measured text is padded by 6 px each way and centred on the point, 10 px off it.
            // For text 20×14 the box is 26×20 at (x-13, y+10) when isTop, else (x-13, y-30).
            var labelSize = gr.MeasureString(label, textAr.TextFont).ToSize();
            labelSize.Width += 6;
            labelSize.Height += 6;
            var labelPoint = new Point(point.X - labelSize.Width / 2, isTop ? point.Y + 10 : point.Y - 10 - labelSize.Height);
            var rect = new Rectangle(labelPoint, labelSize);
            using (var gp = AppContext2.CreateRoundedPath(rect, 7, TextAnchor.All, true)) {
                gr.FillPath(textAr.LabelBackBrush, gp);
                gr.DrawString(label, textAr.TextFont, textAr.LabelForeBrush, rect, labelFormat);
            }
        }

        #region Fields

        /// <summary>
        /// When set, DrawGeneratixLines draws neither lines nor labels.
        /// </summary>
        public bool IsHidden { get; set; }
        protected internal StringFormat labelFormat;
        protected internal Dictionary<int, string> labelTexts;

        #endregion
    }
}
