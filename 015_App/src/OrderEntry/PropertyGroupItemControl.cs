/*
 * A themed single-link row for a property list: clicks on its LinkLabel raise ClickRequested
 * unless the link is disabled. Colors come from the current theme palette at construction and
 * again on ThemeChanged. IsHighlighted swaps link and back colors, and in compact layout OnPaint
 * also draws a small arrow to the left of the label. The image given to the constructor is only
 * stored for the Image property; this control does not draw it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AppSettings;
using Localization;
using Theming;
// The id source of the content controls (GuidFactory.CreateGuid).
using Tools = Infrastructure.GuidFactory;

namespace OrderEntry {

	[ScreenNameAttribute("PropertyGroupItem")]
	public class PropertyGroupItemControl:UserControl,
		ILocalizable,
		App.Shared.IIdentifiedItem
	{
		/// <summary>
		/// Created once in the constructor and fixed for the life of the control.
		/// </summary>
		public string Guid {
			get {return _guid;}
		}

		public PropertyGroupItemControl()
		{
            _guid = Tools.NewGuid();
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.None;
			// Theme values replace the designer colors. The link uses the same content color in
			// its normal, active and disabled states, so it does not change color when pressed or
			// disabled.
			ptnlabel_propertyTextLabel.Font = ThemeManager.Current2().ThemePalette.Font_11_25px_bold;
			ptnlabel_propertyTextLabel.LinkColor = ThemeManager.Current2().ThemePalette.ContentColor;
			ptnlabel_propertyTextLabel.ActiveLinkColor = ThemeManager.Current2().ThemePalette.ContentColor;
			ptnlabel_propertyTextLabel.DisabledLinkColor = ThemeManager.Current2().ThemePalette.ContentColor;
			BackColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
			ptnlabel_propertyTextLabel.BackColor = Color.Transparent;
			// Worked from the designer values: the label moves from (23,3) to (0,0) and grows from
			// 159x23 to 177x28, while the control narrows from 184 to 177.
			ptnlabel_propertyTextLabel.Location = new Point(0, ptnlabel_propertyTextLabel.Location.Y);
			ptnlabel_propertyTextLabel.Width += 18;
			ptnlabel_propertyTextLabel.Height += 5;
			ptnlabel_propertyTextLabel.Top -= 3;
			
			Width -= 7;
		}

		/// <summary>
		/// Raises ClickRequested with this control as sender unless IsLinkDisabled is set; the
		/// label's LinkClicked and Click handlers both call here.
		/// </summary>
		public void RaiseClick()
		{
			if (ClickRequested != null && (!IsLinkDisabled)) ClickRequested(this, new EventArgs());
		}

		public event System.EventHandler ClickRequested;
		/// <summary>
		/// Sets the link text and keeps image for the Image property; activeImage and
		/// selectedItemImage are not stored.
		/// </summary>
		public PropertyGroupItemControl(String text, Image image, Image activeImage, Image selectedItemImage)
			: this()
		{
			ptnlabel_propertyTextLabel.Text = text;
			image_ = image;
		}
		/// <summary>
		/// Reapplies palette colors and leaves font and layout alone. If the item is highlighted,
		/// its link and back colors go back to the plain ones while IsHighlighted stays true.
		/// </summary>
		public void ThemeChanged()
		{
			ptnlabel_propertyTextLabel.LinkColor = ThemeManager.Current2().ThemePalette.ContentColor;
			ptnlabel_propertyTextLabel.ActiveLinkColor = ThemeManager.Current2().ThemePalette.ContentColor;
			ptnlabel_propertyTextLabel.DisabledLinkColor = ThemeManager.Current2().ThemePalette.ContentColor;
			BackColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
			ptnlabel_propertyTextLabel.BackColor = Color.Transparent;
		}

		/// <summary>The item shows the text its owner gives it (LinkText); it has no text of its own to translate.</summary>
		public void Localize()
		{
		}

		private void OnLoad(Object sender, EventArgs e)
		{
			
		}
		private void ptnlabel_propertyTextLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			RaiseClick();
		}
		public String LinkText
		{
			get {return ptnlabel_propertyTextLabel.Text;}
		}
		public Image Image
		{
			get {return image_;}
		}
		/// <summary>
		/// A change swaps the link and back colors between the palette's highlight pair and the
		/// plain pair. Invalidate makes OnPaint add or remove the compact-mode arrow. Setting the
		/// same value does nothing.
		/// </summary>
		public bool IsHighlighted
		{
			get {return selected;}
			set
			{
				if (selected != value)
				{
					selected = value;
					if (selected)
					{
						ptnlabel_propertyTextLabel.LinkColor = ThemeManager.Current2().ThemePalette.LinkColor;
						ptnlabel_propertyTextLabel.BackColor = ThemeManager.Current2().ThemePalette.TableAlternativeRowBackColor;
					}
					else
					{
						ptnlabel_propertyTextLabel.LinkColor = ThemeManager.Current2().ThemePalette.ContentColor;
						ptnlabel_propertyTextLabel.BackColor = Color.Empty;

					}
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Switches to an 18-pixel row with the label shifted 17 pixels right, leaving room for the
		/// arrow. Without the bottom anchor, the label keeps its 18-pixel height when the control
		/// resizes. Each call takes another 17 pixels off the label width.
		/// </summary>
		public void ApplyCompactLayout()
		{
			ptnlabel_propertyTextLabel.Anchor = AnchorStyles.Left | AnchorStyles.Top;

			ptnlabel_propertyTextLabel.Width -= 17;
			ptnlabel_propertyTextLabel.Left = 17;
			Height = 18;

			ptnlabel_propertyTextLabel.Top = 0;
			ptnlabel_propertyTextLabel.Height = 18;
	
			_compactLayout = true;

		}

        /// <summary>
        /// Setting true disables the first link, uses the plain content color and default cursors,
        /// and removes underlining. Setting false only clears the flag, so clicks reach
        /// ClickRequested again, but the disabled styling stays.
        /// </summary>
        public bool IsLinkDisabled {
            get { return _linkDisabled; }
            set
			{
				_linkDisabled = value;
				if (value)
				{
					ptnlabel_propertyTextLabel.Links[0].Enabled = false;
					ptnlabel_propertyTextLabel.Cursor = Cursors.Default;
					ptnlabel_propertyTextLabel.DisabledLinkColor = ThemeManager.Current2().ThemePalette.ContentColor;
					ptnlabel_propertyTextLabel.Cursor = Cursors.Default;
					ptnlabel_propertyTextLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
					Cursor = Cursors.Default;
				} 
			}
		}

		void ptnlabel_propertyTextLabel_Click(object sender, EventArgs e)
		{
			RaiseClick();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Drawn only for a highlighted item in compact layout. With the label at X=17, Y=0,
			// the points are (7,5), (12,8) and (7,11), a triangle pointing right at the label.
			if (selected && _compactLayout)
			{
				using (GraphicsPath gPath = new GraphicsPath())
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(54, 177, 238)))
				{
					gPath.AddPolygon(new Point[] { new Point(ptnlabel_propertyTextLabel.Bounds.X - 10, ptnlabel_propertyTextLabel.Bounds.Y + 5), new Point(ptnlabel_propertyTextLabel.Bounds.X - 5, ptnlabel_propertyTextLabel.Bounds.Y + 8), new Point(ptnlabel_propertyTextLabel.Bounds.X - 10, ptnlabel_propertyTextLabel.Bounds.Y + 11) });
					e.Graphics.FillPath(brush, gPath);
				}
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

		private void InitializeComponent()
		{
			this.ptnlabel_propertyTextLabel = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// ptnlabel_propertyTextLabel
			// 
			this.ptnlabel_propertyTextLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(80, 120, 160);
			this.ptnlabel_propertyTextLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.ptnlabel_propertyTextLabel.AutoEllipsis = true;
			this.ptnlabel_propertyTextLabel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.ptnlabel_propertyTextLabel.ForeColor = System.Drawing.Color.FromArgb(80, 120, 160);
			this.ptnlabel_propertyTextLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.ptnlabel_propertyTextLabel.LinkColor = System.Drawing.Color.FromArgb(80, 120, 160);
			this.ptnlabel_propertyTextLabel.Location = new System.Drawing.Point(23, 3);
			this.ptnlabel_propertyTextLabel.Name = "textLabel";
			this.ptnlabel_propertyTextLabel.Size = new System.Drawing.Size(159, 23);
			this.ptnlabel_propertyTextLabel.TabIndex = 29;
			this.ptnlabel_propertyTextLabel.TabStop = true;
			this.ptnlabel_propertyTextLabel.Text = "Workspaces and Layouts";
			this.ptnlabel_propertyTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.ptnlabel_propertyTextLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ptnlabel_propertyTextLabel_LinkClicked);
			this.ptnlabel_propertyTextLabel.Click += new System.EventHandler(this.ptnlabel_propertyTextLabel_Click);
			// 
			// PropertyGroupItem
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.Controls.Add(this.ptnlabel_propertyTextLabel);
			this.Name = "PropertyGroupItem";
			this.Size = new System.Drawing.Size(184, 28);
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
		}

		private string _guid;
		private Image image_;
		private bool selected;
		private bool _compactLayout;
		private bool _linkDisabled;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.LinkLabel ptnlabel_propertyTextLabel;
	}
}
