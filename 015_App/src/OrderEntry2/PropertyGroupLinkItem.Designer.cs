namespace OrderEntry2 {
    partial class PropertyGroupLinkItem
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // linkLabel1
            // 
            this.linkLabel1.ActiveLinkColor = System.Drawing.Color.FromArgb(80, 120, 160);
            this.linkLabel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.linkLabel1.AutoEllipsis = true;
            this.linkLabel1.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.linkLabel1.ForeColor = System.Drawing.Color.FromArgb(80, 120, 160);
            this.linkLabel1.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabel1.LinkColor = System.Drawing.Color.FromArgb(80, 120, 160);
            this.linkLabel1.Location = new System.Drawing.Point(23, 3);
            this.linkLabel1.Name = "textLabel";
            this.linkLabel1.Size = new System.Drawing.Size(159, 23);
            this.linkLabel1.TabIndex = 29;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Workspaces and Layouts";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            this.linkLabel1.Click += new System.EventHandler(this.PropertyGroupItem_Click);
            // 
            // PropertyGroupLinkItem
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.Controls.Add(this.linkLabel1);
            this.Name = "PropertyGroupItem";
            this.Size = new System.Drawing.Size(184, 28);
            this.Load += new System.EventHandler(this.poufControl1_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.LinkLabel linkLabel1;
    }
}
