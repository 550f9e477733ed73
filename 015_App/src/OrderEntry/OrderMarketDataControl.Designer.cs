using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    partial class OrderMarketDataControl
    {
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            mainInfoPanel = new AdvancedPanel();
            showVwapPanelButton = new AdvancedPanel();
            spreadLabel = new AdvancedLabel();
            sellPanel = new System.Windows.Forms.Label();
            buyPanel = new System.Windows.Forms.Label();
            rightPriceSeparator = new AdvancedPanel();
            leftPriceSeparator = new AdvancedPanel();

            additionalInfoPanel = new AdvancedPanel();
            rightVwapSeparatorPanel = new AdvancedPanel();
            leftVwapSeparatorPanel = new AdvancedPanel();

            vwapSpread = new AdvancedLabel();
            vwapSpreadLabel = new AdvancedLabel();

            vwapSellValue = new AdvancedLabel();
            vwapBuyValue = new AdvancedLabel();
            mainInfoPanel.SuspendLayout();
            additionalInfoPanel.SuspendLayout();
            //
            // showVWPPanelButton
            //
            showVwapPanelButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            showVwapPanelButton.Location = new System.Drawing.Point(4, 11);
            showVwapPanelButton.Name = "showVWPPanel";
            showVwapPanelButton.Size = new System.Drawing.Size(19, 9);
            showVwapPanelButton.TabIndex = 100;
            // 
            // spreadLabel
            // 
            spreadLabel.CustomBackColor = System.Drawing.Color.Empty;
            spreadLabel.CustomForeColor = System.Drawing.Color.Empty;
            spreadLabel.CustomShadowColor = System.Drawing.Color.Empty;
            spreadLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            spreadLabel.Location = new System.Drawing.Point(108, 12);
            spreadLabel.Name = "spreadLabel";
            spreadLabel.ShowToolTip = false;
            spreadLabel.Size = new System.Drawing.Size(57, 18);
            spreadLabel.TabIndex = 100;
            spreadLabel.Text = "0.9";
            spreadLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            spreadLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            spreadLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // sellPanel
            // 
            sellPanel.Cursor = System.Windows.Forms.Cursors.Default;
            sellPanel.Location = new System.Drawing.Point(4, 7);
            sellPanel.Name = "sellPanel";
            sellPanel.Size = new System.Drawing.Size(78, 24);
            sellPanel.TabIndex = 100;
            sellPanel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buyPanel
            // 
            buyPanel.Cursor = System.Windows.Forms.Cursors.Default;
            buyPanel.Location = new System.Drawing.Point(220, 6);
            buyPanel.Name = "buyPanel";
            buyPanel.Size = new System.Drawing.Size(87, 24);
            buyPanel.TabIndex = 100;
            buyPanel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // rightPriceSeparator
            //
            rightPriceSeparator.BackColor = System.Drawing.Color.Red;
            rightPriceSeparator.Location = new System.Drawing.Point(183, 6);
            rightPriceSeparator.Name = "rightPriceSeparator";
            rightPriceSeparator.Size = new System.Drawing.Size(2, 22);
            rightPriceSeparator.TabIndex = 100;
            //
            // leftPriceSeparator
            //
            leftPriceSeparator.BackColor = System.Drawing.Color.Red;
            leftPriceSeparator.Location = new System.Drawing.Point(88, 6);
            leftPriceSeparator.Name = "leftPriceSeparator";
            leftPriceSeparator.Size = new System.Drawing.Size(2, 22);
            leftPriceSeparator.TabIndex = 100;

            mainInfoPanel.Controls.Add(rightPriceSeparator);
            mainInfoPanel.Controls.Add(leftPriceSeparator);
            mainInfoPanel.Controls.Add(buyPanel);
            mainInfoPanel.Controls.Add(spreadLabel);
            mainInfoPanel.Controls.Add(sellPanel);
            mainInfoPanel.Controls.Add(showVwapPanelButton);

            // mainInfoPanel
            mainInfoPanel.Location = new System.Drawing.Point(0, 386);
            mainInfoPanel.Name = "mainInfoPanel";
            mainInfoPanel.Size = new System.Drawing.Size(290, 34);
            mainInfoPanel.TabIndex = 100;
            

            //additionalInfoPanel
            additionalInfoPanel.Controls.Add(rightVwapSeparatorPanel);
            additionalInfoPanel.Controls.Add(vwapSellValue);
            additionalInfoPanel.Controls.Add(leftVwapSeparatorPanel);
            additionalInfoPanel.Controls.Add(vwapBuyValue);
            additionalInfoPanel.Controls.Add(vwapSpread);
            additionalInfoPanel.Location = new System.Drawing.Point(0, 390);
            additionalInfoPanel.Name = "additionalInfoPanel";
            additionalInfoPanel.Size = new System.Drawing.Size(290, 39);
            additionalInfoPanel.TabIndex = 100;



            //
            // rightWvapSeparatorPanel
            //
            rightVwapSeparatorPanel.BackColor = System.Drawing.Color.Red;
            rightVwapSeparatorPanel.Location = new System.Drawing.Point(182, 9);
            rightVwapSeparatorPanel.Name = "rightWvapSeparatorPanel";
            rightVwapSeparatorPanel.Size = new System.Drawing.Size(2, 22);
            rightVwapSeparatorPanel.TabIndex = 100;
            //
            // leftWvapSerapatorPanel
            //
            leftVwapSeparatorPanel.BackColor = System.Drawing.Color.Red;
            leftVwapSeparatorPanel.Location = new System.Drawing.Point(87, 11);
            leftVwapSeparatorPanel.Name = "leftWvapSerapatorPanel";
            leftVwapSeparatorPanel.Size = new System.Drawing.Size(2, 22);
            leftVwapSeparatorPanel.TabIndex = 100;

            // 
            // wvapSpread
            // 
            vwapSpread.CustomBackColor = System.Drawing.Color.Empty;
            vwapSpread.CustomForeColor = System.Drawing.Color.Empty;
            vwapSpread.CustomShadowColor = System.Drawing.Color.Empty;
            vwapSpread.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            vwapSpread.Location = new System.Drawing.Point(107, 10);
            vwapSpread.Name = "wvapSpread";
            vwapSpread.ShowToolTip = false;
            vwapSpread.Size = new System.Drawing.Size(57, 18);
            vwapSpread.TabIndex = 100;
            vwapSpread.Text = "0.9";
            vwapSpread.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            vwapSpread.TextAlignment = System.Drawing.StringAlignment.Center;
            vwapSpread.TextLineAlignment = System.Drawing.StringAlignment.Center;

            // 
            // vwapSpreadLabel
            // 
            vwapSpreadLabel.CustomBackColor = System.Drawing.Color.Empty;
            vwapSpreadLabel.CustomForeColor = System.Drawing.Color.Empty;
            vwapSpreadLabel.CustomShadowColor = System.Drawing.Color.Empty;
            vwapSpreadLabel.Location = new System.Drawing.Point(673, 349);
            vwapSpreadLabel.Name = "vwapSpreadLabel";
            vwapSpreadLabel.ShowToolTip = false;
            vwapSpreadLabel.Size = new System.Drawing.Size(55, 16);
            vwapSpreadLabel.TabIndex = 100;
            vwapSpreadLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            vwapSpreadLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            vwapSpreadLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            vwapSpreadLabel.Visible = false;


            // 
            // vwapSellValue
            // 
            vwapSellValue.CustomBackColor = System.Drawing.Color.Empty;
            vwapSellValue.CustomForeColor = System.Drawing.Color.Empty;
            vwapSellValue.CustomShadowColor = System.Drawing.Color.Empty;
            vwapSellValue.Location = new System.Drawing.Point(215, 9);
            vwapSellValue.Name = "vwapSellValue";
            vwapSellValue.ShowToolTip = false;
            vwapSellValue.Size = new System.Drawing.Size(54, 16);
            vwapSellValue.TabIndex = 100;
            vwapSellValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            vwapSellValue.TextAlignment = System.Drawing.StringAlignment.Center;
            vwapSellValue.TextLineAlignment = System.Drawing.StringAlignment.Center;
            
            // 
            // vwapBuyValue
            // 
            vwapBuyValue.CustomBackColor = System.Drawing.Color.Empty;
            vwapBuyValue.CustomForeColor = System.Drawing.Color.Empty;
            vwapBuyValue.CustomShadowColor = System.Drawing.Color.Empty;
            vwapBuyValue.Location = new System.Drawing.Point(15, 6);
            vwapBuyValue.Name = "vwapBuyValue";
            vwapBuyValue.ShowToolTip = false;
            vwapBuyValue.Size = new System.Drawing.Size(52, 20);
            vwapBuyValue.TabIndex = 100;
            vwapBuyValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            vwapBuyValue.TextAlignment = System.Drawing.StringAlignment.Center;
            vwapBuyValue.TextLineAlignment = System.Drawing.StringAlignment.Center;

            this.Controls.Add(additionalInfoPanel);
            this.Controls.Add(mainInfoPanel);

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "OEMarketDataControl";
            this.Size = new System.Drawing.Size(290, 34);
            mainInfoPanel.ResumeLayout(false);
            additionalInfoPanel.ResumeLayout(false);
        }

        #endregion

    }
}
