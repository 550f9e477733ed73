/*
 * Shows four summary figures in a 2×2 grid of info labels: today's date, the business-day count
 * with its holidays as info text, the number of stocks at auction, and an accelerator value. Each
 * value can be set from the data cache in one call with UpdateFromData or individually through the
 * Show methods. Localize sets the label captions and resets every value to the localized N/A text,
 * so it is called once in the constructor before any data arrives. ThemeChanged applies the
 * background colour and the info icons.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using System;
using System.Globalization;
using System.Linq;
using com.TalnoNor.Trading.util;
using Localization;
using Panels;

namespace App.ResultPanels
{
    /// <summary>
    /// Base element for synolio calculation information
    /// </summary>
    public class SynolioInfoControl : UserControl, ILocalizable, IThemeAware
    {
        private IContainer components;
        private TableLayoutPanel labelsContainer;
        /// <summary>
        /// Labels fill the grid in the order they are added: date and business days on the top row,
        /// auction count and accelerator on the bottom row. Left and right alignment follows the
        /// column each label sits in.
        /// </summary>
        private InfoLabel todaysDateLabel;
        private InfoLabel businessDaysLabel;
        private InfoLabel atAuctionLabel;
        private InfoLabel acceleratorLabel;

		/// <summary>
		/// Initializes a new instance of the <see cref="SynolioInfoControl"/> class.
		/// </summary>
        public SynolioInfoControl()
        {
            InitializeComponent();
            Localize();
        }
		/// <summary>
		/// Localizes this instance.
		/// </summary>
        public void Localize()
        {
            todaysDateLabel.DescriptionText = Localizer.GetString("synolioInfoControl.todaysDateLabel.text");
            businessDaysLabel.DescriptionText = Localizer.GetString("synolioInfoControl.businessDaysLabel.text");
            atAuctionLabel.DescriptionText = Localizer.GetString("synolioInfoControl.atAuctionLabel.text");
            acceleratorLabel.DescriptionText = Localizer.GetString("synolioInfoControl.acceleratorLabel.text");
            // This loop also resets every value to N/A, so calling Localize again after data is
            // shown clears the displayed figures until the next update.
            foreach (InfoLabel label in labelsContainer.Controls.OfType<InfoLabel>())
            {
                label.ValueFont = ThemeManager.Current2().ThemePalette.Font_12px_regular;
                label.InfoFont = ThemeManager.Current2().ThemePalette.Font_17_5px_regular;
                label.Dock = DockStyle.Fill;
                label.DescriptionValueText = Localizer.GetString("general.N_A");
            }
        }
		/// <summary>
		/// Applies the themes on this instance and its children controls
		/// </summary>
        public void ThemeChanged()
        {
            BackColor = ThemeManager.Current2().ThemePalette.Window_InfoAreaColor;
            if (businessDaysLabel != null)
            {
                // Only the business-days label gets the info icons, because it is the only label
                // whose info text is set, with the holiday list.
                businessDaysLabel.ApplyIconStreams(ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", false));
            }
        }
		/// <summary>
		/// Sets stats from data source object
		/// </summary>
		/// <param name="bovespaDataCache">The bovespa data cache.</param>
        public void UpdateFromData(BovespaDataCache bovespaDataCache)
        {
            // The date comes from the server clock through Utils rather than the local machine,
            // formatted with the current culture's short date.
            todaysDateLabel.DescriptionValueText = Utils.GetServerDate().ToShortDateString();
            // GetBusinessDays supplies the count in Item1 and the holiday list in Item2.
            ShowBusinessDays(bovespaDataCache.GetBusinessDays().Item1, bovespaDataCache.GetBusinessDays().Item2);
            atAuctionLabel.DescriptionValueText = bovespaDataCache.GetAtAuctionCount().ToString();
            acceleratorLabel.DescriptionValueText = FormatAccelerator(bovespaDataCache.GetAccelerator());
        }
		/// <summary>
		/// Sets current date according to specified date time
		/// </summary>
		/// <param name="dateTime">The date time.</param>
        public void ShowDate(DateTime dateTime)
        {
            todaysDateLabel.DescriptionValueText = dateTime.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }
		/// <summary>
		/// Sets the number of business days and the holidays in the period
		/// </summary>
        public void ShowBusinessDays(int businessDaysCount, List<HolidayDescription> holidaysInRange)
        {
            string newValue = businessDaysCount.ToString();
            // If the count text is unchanged, the holiday info text is not rebuilt either, so a
            // changed holiday list with the same count is not shown.
            if (businessDaysLabel.DescriptionValueText == newValue)
                return;
            businessDaysLabel.DescriptionValueText = newValue;

            StringBuilder holidaysText = new StringBuilder();
            // With a null holiday list the new count is still shown, but the previous info text
            // stays in place.
            if (holidaysInRange == null)
                return;
            foreach (HolidayDescription holiday in holidaysInRange)
            {
                // Each holiday becomes one line with the day number and an abbreviated month name
                // in invariant culture, followed by its name, independent of the user's culture.
                holidaysText.AppendLine(holiday.Date.ToString("dd MMM", CultureInfo.InvariantCulture) + " - " + holiday.Name);
            }
            businessDaysLabel.SetInfoText(holidaysText.ToString());
        }
		/// <summary>
		/// Sets the number of auctions at day total
		/// </summary>
        public void ShowAtAuction(int atAuction)
        {
            atAuctionLabel.DescriptionValueText = atAuction.ToString();
        }
		/// <summary>
		/// Sets the accelerator value
		/// </summary>
        public void ShowAccelerator(double accelerator)
        {
            acceleratorLabel.DescriptionValueText = FormatAccelerator(accelerator);
        }
		/// <summary>
		/// Formats the value with one decimal
		/// </summary>
        private string FormatAccelerator(double value)
        {
            // NaN marks a missing accelerator and is shown as the localized N/A text rather than
            // "NaN".
            if (Double.IsNaN(value))
            {
                return Localizer.GetString("general.N_A");
            }
            // The value is rounded to one decimal and formatted with the current culture's group
            // and decimal separators; for example, 1234.56 becomes "1,234.6" under an English
            // culture.
            return String.Format("{0:N1}", Utils.Round(value, 1));
        }

        #region WinForms
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.labelsContainer = new System.Windows.Forms.TableLayoutPanel();
            this.todaysDateLabel = new Panels.InfoLabel { TextAlign = HorizontalAlignment.Left };
            this.businessDaysLabel = new Panels.InfoLabel { TextAlign = HorizontalAlignment.Right };
            this.atAuctionLabel = new Panels.InfoLabel { TextAlign = HorizontalAlignment.Left };
            this.acceleratorLabel = new Panels.InfoLabel { TextAlign = HorizontalAlignment.Right };
            this.SuspendLayout();
            // 
            // labelsContainer
            // 
            this.labelsContainer.ColumnCount = 2;
            this.labelsContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.labelsContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.labelsContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.labelsContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelsContainer.Location = new System.Drawing.Point(0, 0);
            this.labelsContainer.Name = "labelsContainer";
            this.labelsContainer.RowCount = 2;
            this.labelsContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.labelsContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.labelsContainer.TabIndex = 0;
            this.labelsContainer.Controls.Add(this.todaysDateLabel);
            this.labelsContainer.Controls.Add(this.businessDaysLabel);
            this.labelsContainer.Controls.Add(this.atAuctionLabel);
            this.labelsContainer.Controls.Add(this.acceleratorLabel);

            this.Controls.Add(this.labelsContainer);
            this.Name = "SynolioInfoControl";
            this.Size = new System.Drawing.Size(694, 80);
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }
}
