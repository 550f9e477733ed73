namespace AccountLookup
{
    using System;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using Controls2;
    using Core2;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public partial class NumericButtonPanel : UserControl, Resources.IThemeable
    {
        public AdvancedNumeric NumericBox
        {
            get
            {
                return advancedAccNumeric?.InnerNumeric;
            }
        }

        public NumericButtonPanel()
        {
            InitializeComponent();
            const int offsetBetween = 2;
            Height = 25;

            advancedAccNumeric = new AdvancedControls.NumericControl();
            advancedAccNumeric.Size = new Size(200 - Height - offsetBetween, Height);
            Controls.Add(advancedAccNumeric);

            // butRefreshAcc
            advancedButton = new AdvancedButton();
            advancedButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.None;
            advancedButton.ImageAlign = ContentAlignment.MiddleCenter;
            advancedButton.Location = new Point(advancedAccNumeric.Bounds.Right + offsetBetween, advancedAccNumeric.Bounds.Top);
            advancedButton.Width = advancedButton.Height = Height;
            advancedButton.Click += new EventHandler(this.butRefreshAcc_Click);
            Controls.Add(this.advancedButton);

            ThemeChanged();
        }

        private void butRefreshAcc_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.butRefreshAcc_Click);
        }

        private void butRefreshAcc_Click(object param)
        {
            if (ValueProvider == null)
            {
                return;
            }


            decimal value = 0.0m;


            try
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    if (NumericBox == null || NumericBox.IsDisposed || NumericBox.Disposing)
                    {
                        return;
                    }

                    NumericBox.Enabled = advancedButton.Enabled = false;
                });

                object o = ValueProvider.Invoke();
                if (o != null && o is decimal)
                {
                    value = (decimal)o;
                }
            }
            catch (Exception)
            {
                value = 0.0m;
            }
            finally
            {
                try
                {
                    this.BeginInvoke((MethodInvoker)delegate
                    {
                        if (NumericBox == null || NumericBox.IsDisposed || NumericBox.Disposing)
                        {
                            return;
                        }

                        NumericBox.Enabled = advancedButton.Enabled = true;
                        NumericBox.Value = value;
                    });
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        public void ThemeChanged()
        {
            if (NumericBox != null)
            {
                NumericBox.ThemeChanged();
            }

            if (advancedButton != null)
            {
                Theme theme = AppContext2.Instance.ThemeColors;
                AdvancedControls.ButtonStyleMap styleActive = AdvancedControls.ButtonStyleMap.FromStyle(AdvancedButtonStyle.NumericButton);

                Bitmap imageNormal = theme.GetBitmap("common_icons.icon_refresh.png", false);
                Bitmap imageDis = theme.GetBitmap("common_icons.icon_refresh_disabled.png", false);
                Bitmap imageHover = theme.GetBitmap("common_icons.icon_refresh_hover.png", false);

                styleActive.SetMainButtonStyle(imageNormal, imageHover, imageHover, imageDis);
                advancedButton.ApplyStyles(styleActive);
            }
        }
    }
}
