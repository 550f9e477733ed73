/*
 * Pairs a numeric input with a square refresh button on its right, in a panel 25 pixels high.
 * Clicking refresh runs getNewValueFunc on a thread-pool thread and writes the decimal it returns
 * into the input. Both UI updates, disabling the controls before the fetch and re-enabling them
 * after it, are queued back to the UI thread with BeginInvoke. Each queued update checks first
 * that the input still exists.
 */
namespace AccountLookup
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.controls.AdvancedStyle;

    public partial class RefreshableNumericPanel : UserControl, IThemeAware
    {
        /// <summary>
        /// Returns null instead of throwing when the wrapper input has not been created.
        /// </summary>
        public AdvancedNumeric NumericInput => numericInput?.InnerNumeric;

        public RefreshableNumericPanel()
        {
            InitializeComponent();
            int spacing = 2;
            Height = 25;
            numericInput = new AppSettings.NumericInput();
            // 200 - 25 - 2 = 173 pixels for the input, then a 2-pixel gap and a 25-pixel square
            // button, for a total of 200.
            numericInput.Size = new Size(200 - Height - spacing, Height);
            Controls.Add(numericInput);
            refreshButton = new AdvancedButton();
            refreshButton.AdvancedButtonStyle = AdvancedButtonStyle.GroupedHorizontal;
            refreshButton.GroupLocation = AdvancedButtonGroupLocation.Right;
            refreshButton.Location = new Point(numericInput.Bounds.Right + spacing, numericInput.Bounds.Top);
            refreshButton.Width = refreshButton.Height = Height;
            refreshButton.Click += OnRefreshClick;
            Controls.Add(refreshButton);
            ThemeChanged();
        }

        private void OnRefreshClick(object sender, EventArgs e)
        {
            // The fetch runs off the UI thread, so a slow getNewValueFunc does not freeze the
            // form.
            ThreadPool.QueueUserWorkItem(RefreshValue);
        }

        private void RefreshValue(object param)
        {
            // Without a fetch delegate, a click changes nothing, and the controls are never
            // disabled.
            if (getNewValueFunc is null)
                return;

            var value = 0.0m;
            try
            {
                // BeginInvoke does not wait, so the fetch may start before the controls are
                // actually disabled.
                BeginInvoke(new Action(() =>
                {
                    if (NumericInput is null || NumericInput.IsDisposed || NumericInput.Disposing)
                        return;

                    NumericInput.Enabled = refreshButton.Enabled = false;
                }));

                object result = getNewValueFunc.Invoke();

                // A result that is not a boxed decimal, such as an int or a double, is ignored and
                // leaves the value at 0.
                if (result != null && result is decimal)
                    value = (decimal)result;
            }
            catch (Exception)
            {
                // A failed fetch leaves the value at 0.
            }
            finally
            {
                // Runs even when the fetch fails, so the controls are re-enabled; the value is
                // then set to 0.
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (NumericInput is null || NumericInput.IsDisposed || NumericInput.Disposing)
                            return;

                        NumericInput.Enabled = refreshButton.Enabled = true;

                        // The lambda reads the captured local when it runs, so it sees the final
                        // result of the fetch.
                        NumericInput.Value = value;
                    }));
                }
                catch (InvalidOperationException)
                {
                    // The panel's handle is gone once its form has closed; nothing is left to update.
                }
            }
        }

        public void ThemeChanged()
        {
            // Passes the theme change to the inner numeric and reloads the refresh icon from the
            // current palette, skipping either part if it does not exist.
            if (NumericInput is object)
                NumericInput.ThemeChanged();
            if (refreshButton is object)
            {
                refreshButton.ImageAlign = ContentAlignment.MiddleCenter;
                refreshButton.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.icon_refresh.png", false);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components is object)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
