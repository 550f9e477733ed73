/*
 * A wizard step page that shows a read-only risk disclosure text with an agreement checkbox, and
 * reports that the wizard may move on only while that box is checked. The constructor creates a
 * fresh identifier, builds the child controls and then localizes them, so the translated texts
 * replace the English defaults set during construction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AppSettings;
using HotKeys;
using Localization;
using Subscription;
using Theming;
using com.TalnoNor.Trading.cache.TradingIdeas;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.terminal;
using com.TalnoNor.Trading.util;
using Ui3;

#pragma warning disable 1591

namespace Subscription
{
    /// <summary>
    ///     Step 3: Accept the risk disclosure
    /// </summary>
    [ScreenNameAttribute("Step3RiskDisclosureControl")]
    public partial class RiskDisclosureControl : UserControl, ILocalizable, IStepPage, App.Shared.IIdentifiedItem
    {
        public string Guid => guid;

        public RiskDisclosureControl()
        {
            // The identifier is created once per instance and returned unchanged by Guid for the
            // control's lifetime.
            guid = GuidFactory.NewGuid();
            InitializeComponent();
            // Must run after InitializeComponent, because it writes to the label, checkbox and
            // text box that InitializeComponent creates.
            Localize();
        }

        #region Localization

        /// <summary>
        ///     Localizes user controls labels
        /// </summary>
        public void Localize()
        {
            var localizationKey = "tradingIdeas.SubscriptionScreen.Step3RiskDisclosureControl";

            lblTitle.Text = Charting.Localization2.Translate($"{localizationKey}.Title");

            cbAgreeFlag.Text = Charting.Localization2.Translate($"{localizationKey}.AgreeCheckboxText");

            tbDisclosureText.Text = Charting.Localization2.Translate($"{localizationKey}.RiskDisclosureText");
        }

        #endregion

        /// <summary>
        ///     Next step is allowed if user agreed with the disclosure
        /// </summary>
        public bool IsNextStepAllowed => cbAgreeFlag.Checked;

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// The texts assigned here are only fallbacks; Localize overwrites the title, checkbox and
        /// disclosure text right after this method returns.
        /// </summary>
        private void InitializeComponent()
        {
            lblTitle = new AdvancedLabel();
            tbDisclosureText = new AdvancedTextBox();
            cbAgreeFlag = new AdvancedCheckBox();
            SuspendLayout();
            //
            // lblTitle
            //
            lblTitle.CustomBackColor = Color.Empty;
            lblTitle.CustomForeColor = Color.Empty;
            lblTitle.CustomShadowColor = Color.Empty;
            lblTitle.Location = new Point(4, 0);
            lblTitle.Name = "lblTitle";
            lblTitle.ShowToolTip = false;
            lblTitle.Size = new Size(405, 23);
            lblTitle.TabIndex = 0;
            lblTitle.Text = "Risk disclosure";
            lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            lblTitle.TextAlignment = StringAlignment.Near;
            lblTitle.TextLineAlignment = StringAlignment.Center;
            //
            // tbDisclosureText
            //
            tbDisclosureText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbDisclosureText.AutoCompleteMode = AutoCompleteMode.None;
            tbDisclosureText.AutoCompleteSource = AutoCompleteSource.None;
            tbDisclosureText.BackColor = Color.Transparent;
            tbDisclosureText.Font = new Font("Tahoma", 11.25F, FontStyle.Regular, GraphicsUnit.Pixel);
            tbDisclosureText.ForceHideScrollbar = false;
            tbDisclosureText.Location = new Point(4, 26);
            tbDisclosureText.MaxLength = 32767;
            tbDisclosureText.Multiline = true;
            tbDisclosureText.Name = "tbDisclosureText";
            tbDisclosureText.PasswordChar = '\0';
            tbDisclosureText.ReadOnly = true;
            tbDisclosureText.ScrollBars = ScrollBars.Vertical;
            tbDisclosureText.SelectionLength = 0;
            tbDisclosureText.SelectionStart = 0;
            tbDisclosureText.Size = new Size(405, 197);
            tbDisclosureText.TabIndex = 1;
            tbDisclosureText.WatermarkText = "";
            tbDisclosureText.WordWrap = true;
            //
            // cbAgreeFlag
            //
            cbAgreeFlag.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            cbAgreeFlag.Location = new Point(0, 232);
            cbAgreeFlag.Name = "cbAgreeFlag";
            cbAgreeFlag.Size = new Size(409, 17);
            cbAgreeFlag.TabIndex = 2;
            cbAgreeFlag.Text = "I agree with risk disclosure";
            cbAgreeFlag.UseVisualStyleBackColor = true;
            //
            // Step3RiskDisclosureControl
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(cbAgreeFlag);
            Controls.Add(tbDisclosureText);
            Controls.Add(lblTitle);
            Name = "Step3RiskDisclosureControl";
            Size = new Size(412, 255);
            ResumeLayout(false);
        }
    }
}
