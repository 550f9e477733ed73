/*
 * A themed card shows the description of one PortfolioMetrics value inside a bordered panel and
 * tracks hover and selection state. Hover switches the border color and selection switches the
 * background. Each change to selected stamps the card with the next value of a counter shared by
 * every card, so Sequence orders cards by when they were last selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;

using IThemeSetting = Resources.IThemeable;
namespace PortfolioViews
{
	public partial class MetricCard : Control, IThemeSetting
	{
		public bool IsHovered
		{
			get => isHovered;
			set
            {
                // Guarding on a real change skips recoloring and repainting when the same state is
                // set again.
                if (isHovered != value)
                {
					isHovered = value;

                    var borderColor = isHovered
                        ? AppContext2.Instance.ThemeColors.Colors.MetricCard_BorderHoverColor
                        : AppContext2.Instance.ThemeColors.Colors.MetricCard_BorderDefaultColor;

                    backgroundPanel.SetBorderColors(borderColor, Color.Empty);
                    backgroundPanel.Invalidate();
                }
			}
		}

		public bool IsSelected
        {
			get => isSelectedState;
            set
            {
                if (isSelectedState != value)
                {
					isSelectedState = value;
					backgroundPanel.BackColor = isSelectedState ? AppContext2.Instance.ThemeColors.Colors.AddMetricsControl_SelectedBackColor : AppContext2.Instance.ThemeColors.Colors.AddMetricsControl_BackColor;
					backgroundPanel.Invalidate();

					// Deselecting keeps the old Sequence; only a false-to-true change draws a new
					// number, so selecting card A and then card B gives B the larger value.
					if (value)
						Sequence = NextSequence();
                }
			}
        }

		public PortfolioMetrics Metrics
		{
			get
			{
				return metrics;
			}
			private set
			{
				metrics = value;
			}
		}

		public int Sequence
        {
			get { return sequence; }
			private set { sequence = value; }
        }

		public MetricCard(PortfolioMetrics portfolioMetric)
		{
			InitializeComponent();

			Metrics = portfolioMetric;

			valueLabel.Text = PortfolioText.PortfolioMetricsText.GetDescription(portfolioMetric);			

			ThemeChanged();
		}

		public void ThemeChanged()
		{
            backgroundPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.AddMetricsControl_BackColor;

            // The border follows the current hover state, while the background is reset to the
            // unselected color.
            var borderColor = isHovered
				? AppContext2.Instance.ThemeColors.Colors.MetricCard_BorderHoverColor
				: AppContext2.Instance.ThemeColors.Colors.MetricCard_BorderDefaultColor;
			backgroundPanel.SetBorderColors(borderColor, Color.Empty);
			valueLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Two pixels less than the card in each direction keeps the label inside the panel's
			// 1-pixel padding on every side, so a 170x80 card gets a 168x78 label.
			valueLabel.Size = new Size(Width - 2, Height - 2);
		}

		private static int NextSequence()
        {
			return ++sequenceCounter;
        }

		protected override void Dispose(bool disposing)
		{		
			if (disposing)
			{
				if (disposableResources != null)
					disposableResources.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.backgroundPanel = new AdvancedPanel();
			this.valueLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.SuspendLayout();
			// 
			// backgroundPanel
			//
            this.backgroundPanel.Controls.Add(this.valueLabel);
            this.backgroundPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.backgroundPanel.Location = new System.Drawing.Point(0, 0);
			this.backgroundPanel.Padding = new System.Windows.Forms.Padding(1);
			this.backgroundPanel.Name = "backgroundPanel";
			this.backgroundPanel.Size = new System.Drawing.Size(170, 80);
			this.backgroundPanel.TabIndex = 0;
			// 
			// valueLabel
			//
			this.valueLabel.AutoSize = false;
			this.valueLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.valueLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.valueLabel.CustomShadowColor = System.Drawing.Color.Empty;
			this.valueLabel.Location = new System.Drawing.Point(1, 1);
			this.valueLabel.Name = "advancedLabel1";
			this.valueLabel.ShowToolTip = false;
			this.valueLabel.Size = new System.Drawing.Size(138, 78);
			this.valueLabel.TabIndex = 0;
			this.valueLabel.Text = "lblDescription";
			this.valueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.valueLabel.TextAlignment = System.Drawing.StringAlignment.Center;
			this.valueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.valueLabel.WordWrap = true;
			
			this.ResumeLayout(false);
			this.Controls.Add(this.backgroundPanel);
		}
	}
}
