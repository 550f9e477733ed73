/*
 * A horizontal step indicator that draws a round marker for each step, a dashed line joining it to
 * the previous marker, and the step's name below. Steps before CurrentStep get filled markers, the
 * current step gets an outlined marker in the same colour, and later steps are outlined in the
 * future colour. SetSteps replaces the list, resets CurrentStep to 0 (which repaints) and
 * localizes the steps, and setting CurrentStep also repaints. The first and last markers sit
 * against the control's edges, and the others sit at the centres of equal-width slots.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Core2;

namespace StepControls
{
    public class ProgressStepsControl : UserControl, ILocalizable, Resources.IThemeable
    {
        /// <summary>
        /// Index into steps. Values outside the list show every step as past, or every step as
        /// future when negative.
        /// </summary>
        private int currentStep;
        private List<ProgressStep> steps;
        private Color pastStepColor;
        private Color futureStepColor;
        private Size stepMarkerSize;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Marker diameter, which also sets where labels start. Changing it does not trigger a
        /// repaint.
        /// </summary>
        public Size MarkerSize  
        {
            get  
            {
                    return stepMarkerSize;                }           set          
                {
                    stepMarkerSize = value;
                 }}
            
        public int CurrentStep {
            get 
            {
                return currentStep;
            }
            set 
            {
                currentStep = value;
                Invalidate();
            }}
        public ProgressStepsControl()
        {
            steps = new List<ProgressStep>();
            stepMarkerSize = new Size(8, 8);
            InitializeComponent();
            // Colours are loaded before the first paint, because painting reads them.
            ThemeChanged();
            Localize();
        }

        public void SetSteps(List<ProgressStep> stepsData)
        {
            // The caller's list itself is kept, so later changes to it show up on the next paint.
            steps = stepsData;
            CurrentStep = 0;
            Localize();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (steps == null || steps.Count == 0) 
                return;

            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            int totalSteps = steps.Count;
            // Integer slot width. For example, 300 px and 4 steps give 75 px slots.
            int stepWidth = this.Width / totalSteps;

            for (int i = 0; i < totalSteps; i++)
            {
                ProgressStep step = steps[i];

                DrawStepNode(g, step, i, stepWidth, totalSteps);
                DrawStepLabel(g, step, i, stepWidth, totalSteps);
            }
        }

        /// <summary>
        /// Draws one step's marker. For every step after the first it also draws the dashed line
        /// from the previous marker's right edge to this marker's left edge, in this step's state
        /// colour.
        /// </summary>
        private void DrawStepNode(Graphics graphics, ProgressStep step, int index, int stepWidth, int stepCount)
        {
            int nodeX = GetNodeXPosition(index, stepWidth, stepCount);
            // The marker centre sits half a marker below the top, so the markers touch the top
            // edge.
            int nodeY = this.MarkerSize.Height / 2;
            var colors = GetNodeStateColors(index);
            Color nodeBorderColor = colors.Item1;
            Color nodeFillColor = colors.Item2;
            Color contactLineColor = colors.Item3;
            Rectangle nodeRect = new Rectangle(nodeX - this.MarkerSize.Width / 2, nodeY - this.MarkerSize.Height / 2, this.MarkerSize.Width, this.MarkerSize.Height);
            using (Pen borderPen = new Pen(nodeBorderColor, 2))
            {
                graphics.DrawEllipse(borderPen, nodeRect);
            }
            // A transparent fill means an outlined marker, and only past steps are filled.
            if (nodeFillColor != Color.Transparent)
            {
                using (SolidBrush fillBrush = new SolidBrush(nodeFillColor))
                {
                    graphics.FillEllipse(fillBrush, nodeRect);
                }
            }
            if (index > 0)
            {
                // The line starts 2 px past the previous marker's right edge.
                int prevNodeX = GetNodeXPosition(index - 1, stepWidth, stepCount) + this.MarkerSize.Width / 2 + 2;
                using (Pen contactLine = new Pen(contactLineColor, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash, DashPattern = new float[] { 2, 2 } })
                {
                    graphics.DrawLine(contactLine, prevNodeX, nodeY, nodeX - this.MarkerSize.Width / 2, nodeY);
                }
            }
        }

        /// <summary>
        /// Example with a 300 px width, 4 steps and an 8 px marker: x = 4 + 2 = 6, then 75 + 37 =
        /// 112, then 150 + 37 = 187, then 300 - 4 - 2 = 294. The end markers sit 2 px inside the
        /// edges instead of at their slot centres.
        /// </summary>
        private int GetNodeXPosition(int index, int stepWidth, int stepCount)
        {
            if (index == 0)
            {
                return this.MarkerSize.Width / 2 + 2;
            }
            if (index == stepCount - 1)
            {
                return this.Width - this.MarkerSize.Width / 2 - 2;
            }
            return index * stepWidth + (stepWidth / 2);
        }
        /// <summary>
        /// Returns the border, fill and line colours for a step. The line into a step takes that
        /// step's colour, so the line leading to the current step is drawn in the past colour.
        /// </summary>
        private (Color, Color , Color) GetNodeStateColors(int index)
        {
            if (index > this.CurrentStep)
            {
                return (futureStepColor, Color.Transparent, futureStepColor);
            }
            if(index == this.CurrentStep)
            {
                return (pastStepColor, Color.Transparent, pastStepColor);
            }
            return (pastStepColor, pastStepColor, pastStepColor);
        }

        private void DrawStepLabel(Graphics graphics, ProgressStep step, int index, int stepWidth, int stepCount)
        {
            // Label width is the measured name plus 5 px, and it is used to place the text box.
            int textWidth = TextRenderer.MeasureText(step.GetStepName(), AppContext2.Instance.GetFonts().GetTutorialFont()).Width + 5;
            Rectangle labelRect;
            StringFormat stringFormat = new StringFormat
            {
                LineAlignment = StringAlignment.Near
            };
            // Labels start 3 px below the markers and use the rest of the control's height.
            int labelYPosition = this.MarkerSize.Height + 3;
            int labelHeight = this.Height - labelYPosition;
            // The first label is left-aligned from x = 0 and the last is right-aligned to the
            // control's right edge, like the end markers. The labels in between are centred on
            // their slots.
            if (index == 0)
            {
                labelRect = new Rectangle(0, labelYPosition, textWidth, labelHeight);
                stringFormat.Alignment = StringAlignment.Near;
            }
            else if (index == stepCount - 1)
            {
                labelRect = new Rectangle(this.Width - textWidth, labelYPosition, textWidth, labelHeight);
                stringFormat.Alignment = StringAlignment.Far;
            }
            else
            {
                labelRect = new Rectangle(index * stepWidth + stepWidth / 2 - textWidth / 2, labelYPosition, textWidth, labelHeight);
                stringFormat.Alignment = StringAlignment.Center;
            }
            Color textForeColor;
            // The current step's text uses the past colour, the same as earlier steps.
            if (index > this.CurrentStep)
            {
                textForeColor = futureStepColor;
            }
            else if (index == this.CurrentStep)
            {
                textForeColor = pastStepColor;
            }
            else
            {
                textForeColor = pastStepColor;

            }
            // The StringFormat built above is disposed here together with the brush.
            using (stringFormat)
            using (SolidBrush textBrush = new SolidBrush(textForeColor))
            {
                graphics.DrawString(step.GetStepName(), AppContext2.Instance.GetFonts().GetTutorialFont(), textBrush, labelRect, stringFormat);
            }
        }

        public void ThemeChanged()
        {
            com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
            this.pastStepColor = colors.StepControl_PastStepColor;
            this.futureStepColor = colors.StepControl_FutureStepColor;
        }

        public void Localize()
        {
            // Each non-null step localizes itself. SetSteps calls this so that new steps have
            // their names before they are measured and drawn.
            foreach (var step in steps)
            {
                step?.Localize();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
