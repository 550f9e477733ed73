/*
 * Provides tick-step arithmetic and layout properties shared by chart scale panels. CalcStep
 * matches the value range per label height against a descending table of candidate steps.
 * RoundToStep snaps the first tick to the chosen step, and FormatValue turns values into text
 * using the theme's axis formats.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    public partial class ChartScaleBase : ChartPanelBase, IDockable
    {
        /// <summary>
        /// ThemeChanged is virtual, so a subclass override runs here before the subclass
        /// constructor body has set its own fields.
        /// </summary>
        public ChartScaleBase(ScaleTheme settings): base(settings)
        {
            stepPrecision = 0.000000001m;
            this.settings = settings;
            ThemeChanged();
        }

        static ChartScaleBase()
        {
            // CalcStep depends on these entries staying in strictly descending order.
            fixedStepTable = new double[]
            {
                1e+10, 5e+09, 1e+09, 5e+08, 1e+08, 5e+07, 1e+07, 5e+06, 1e+06,
                500000, 100000, 50000, 20000, 10000, 5000, 2000, 1000, 500, 200, 100, 50, 20, 10, 7.5, 5, 2.5, 1,
                0.5, 0.2, 0.1, 0.05, 0.02, 0.01, 0.005, 0.002, 0.001, 0.0005, 0.0002, 0.0001,
                5e-05, 2e-05, 1e-05, 5e-06, 2e-06, 1e-06, 5e-07, 2e-07, 1e-07, 5e-08, 2e-08, 1e-08, 5e-09, 2e-09, 1e-09
            };
        }

        public virtual DockStyle Docking
        {
            get { return dockStyle; }
            set { dockStyle = value; }
        }

        public virtual Size Size
        {
            get { return scaleSize;}
            set { scaleSize = value;}
        }

        public virtual Rectangle Rectangle
        {
            get { return bounds; }
            set { bounds = value; }
        }

        protected virtual double[] FixedSteps
        {
            get { return fixedStepTable; }
        }

        protected virtual double CalcStep(double maxV, double minV, double maxC, double minC, int itemheight = 38)
        {
            double step = 10;
            double[] steps = FixedSteps;
            // This is the value span covered by one label height; for example, itemheight 38 with
            // a range of 10 over 380 pixels gives 1.
            double rawStep = itemheight * (maxV - minV) / (maxC - minC);
            if (rawStep > steps[0])
            {
                step = steps[0];
            }
            else
            {
                for (int i = 1; i < steps.Length; i++)
                {
                    // The intervals [steps[i], steps[i-1]) do not overlap, so at most one matches,
                    // and the nearer end of that interval wins. For example, 2 lies in [1, 2.5)
                    // and becomes 2.5, while 1.6 becomes 1.
                    if (rawStep >= steps[i] && rawStep < steps[i - 1])
                    {
                        step = (rawStep - steps[i] > steps[i - 1] - rawStep) ? steps[i - 1] : steps[i];
                    }
                }
            }
            return (double)com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric.RoundTo((decimal)step, stepPrecision);
        }

        protected double RoundToStep(double step, double minV)
        {
            // Math.Round rounds midpoints to even by default, and the result can lie above minV.
            // For example, step 0.5 and minV 1.3 give 1.3 * 2 = 2.6, which rounds to 3, giving
            // 1.5.
            double factor = 1 / step;
            return Math.Round(minV * factor) / factor;
        }

        protected virtual string FormatValue(double value, AxisFormat axis = AxisFormat.Axis_Value)
        {
            // Without settings, a fallback pattern is used whose # digits drop trailing zeros.
            return value.ToString(settings == null ? "############0.#################" : settings.GetAxisFormat(axis));
        }
    }
}
