/*
 * Wraps an AdvancedColorButton swatch that shows the current color; a click opens a shared popup
 * picker, which reports back through SetColor. The private color property writes both the stored
 * value and the swatch's BackColor. SelectedColor, SetColor and a drop then toggle
 * HasNoBackgroundImage, so the image list's image shows only for an empty color. A drag out of the
 * swatch starts after a 3-pixel move, and a drop onto it accepts any Color data. SetColor and
 * drops raise ColorChanged; setting SelectedColor does not.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry2
{
    /// <summary>
    /// represents a color picker control which consists of a color button 
    /// and a popup color picker. 
    /// </summary>
    public partial class ColorButton : UserControl, Resources.IThemeable
    {
        private bool showBorder;
        private Color colorValue;
        /// <summary>
        /// True hides the no-color image; it starts true, so a new button shows none.
        /// </summary>
        private bool hasNoBackgroundImage;
        /// <summary>
        /// Mouse-down point in swatch coordinates, the origin for the drag threshold in
        /// colorPanel_MouseMove.
        /// </summary>
        private Point offset;
        private System.ComponentModel.IContainer components = null;
        private AdvancedColorButton colorPanel;
        ImageList imageList;

        public bool ShowBorder
        {
            get
            {
                return showBorder;
            }
            set
            {
                showBorder = value;
            }
        }

        /// <summary>
        /// Writing here keeps the swatch BackColor equal to the stored value, except while
        /// disabled.
        /// </summary>
        private Color color
        {
            get
            {
                return colorValue;
            }
            set
            {
                colorPanel.BackColor = value;
                colorValue = value;
            }
        }

        public bool HasNoBackgroundImage
        { 
            get
            {
                return hasNoBackgroundImage;
            }
            set
            {
                hasNoBackgroundImage = value;
                if(hasNoBackgroundImage)
                {
                    colorPanel.BackgroundImage = null;
                }
                else
                {
                    // Index 0 is the image keyed in InitializeComponent.
                    colorPanel.BackgroundImage = imageList.Images[0];
                }
            }
        }

        /// <summary>
        /// Forwards to the swatch's Title, which DrawColorButton draws only over non-empty colors.
        /// </summary>
        public string ButtonText
        {
            set
            {
                colorPanel.Title = value;
            }
        }

        public Color SelectedColor
        {
            get { return color; }
            set
            {
                // Transparent and all-zero ARGB become Color.Empty; another zero-alpha color such
                // as FromArgb(0,255,0,0) is kept, hides the image, and still draws as the no-color
                // image in the swatch.
                if (value == Color.Transparent || value == Color.FromArgb(0, 0, 0, 0))
                    value = Color.Empty;
                color = value;
                if (value == Color.Empty)
                {                    
                    HasNoBackgroundImage = false;                    
                    return;
                }
                HasNoBackgroundImage = true;
            }
        }

        public string ColorName
        {
            // The name is held as the swatch's tooltip text in the shared tooltip instance, not in
            // a field.
            get { return TooltipTypes.ToolTipR.Instance().GetToolTip(colorPanel); }
            set 
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(colorPanel, value, false, false); 
            }
        }

        public event EventHandler ColorChanged;

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (Enabled)
            {
                // Writes the stored color back to the swatch, replacing the disabled fill set
                // below.
                color = SelectedColor;
            }
            else
            {
                // Only the swatch's BackColor changes; colorValue keeps the selection, so
                // SelectedColor still returns it while disabled.
                colorPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.ColorAdvancedSelector_DisabledColor;
            }
        }

        public ColorButton()
        {
            showBorder = true;
            hasNoBackgroundImage = true;
            InitializeComponent();
            ThemeChanged();
            BackColor = Color.Transparent;
        }

        protected override void Dispose(bool disposing)
        {
            // Any exception during tooltip removal or disposal is swallowed.
            try
            {
                // Drops the swatch's entry from the shared tooltip instance before disposing.
                TooltipTypes.ToolTipR.Instance().RemoveTooltip(colorPanel);
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch
            {

            }
        }

        public void ThemeChanged()
        {
            colorPanel.ThemeChanged();
            Refresh();
        }

        public void ShowColorPicker()
        {
            // Anchors the popup at the control's bottom-right corner in screen coordinates;
            // Location (10,20) with the 53x25 swatch gives parent point (63,45). Needs a parent.
            Point location = Parent.PointToScreen(new Point(Location.X + colorPanel.Width, Location.Y + colorPanel.Height));
            ((AdvancedControls.AdvancedPopupForm)global::AdvancedControls.PickerHost.Instance).ShowForm(location, new global::AdvancedControls.ColorEntry
            {
                // The picker starts at the current color and reports a pick through SetColor.
                SampledColor = color,
                Owner = new global::AdvancedControls.ColorChangedHandler(SetColor)
            });
        }

        private void colorPanel_Click(object sender, EventArgs e)
        {
            ShowColorPicker();
        }

        /// <summary>
        /// Applies the color chosen in the popup picker.
        /// </summary>
        /// <param name="newValue">represents color value in ARGB format</param>
        public void SetColor(Color newValue)
        {
            // Callbacks that arrive after disposal are ignored, so a disposed control is never
            // repainted.
            if (!IsDisposed)
            {
                color = newValue;
                Refresh();
                if (ColorChanged != null)
                {
                    // Raised before HasNoBackgroundImage updates, with null event args.
                    ColorChanged(this, null);
                }
                // Unlike SelectedColor, Transparent is not turned into Empty here, so only
                // Color.Empty shows the image.
                if(newValue == Color.Empty)
                {
                    HasNoBackgroundImage = false;
                    return;
                }
                HasNoBackgroundImage = true;
            }
        }


        private void colorPanel_DragDrop(object sender, DragEventArgs e)
        {
            // DragEnter sets an effect only when Color data is present, and a drop needs an
            // effect, so the cast reads data known to be there.
            Color color = (Color)e.Data.GetData(typeof(Color));
            // No explicit Refresh; setting the swatch's BackColor invalidates it.
            this.color = color;
            if (ColorChanged != null)
            {
                ColorChanged(this, null);
            }
            if (color == Color.Empty)
            {
                HasNoBackgroundImage = false;
                return;
            }
            HasNoBackgroundImage = true;
        }

        private void colorPanel_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(Color)))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void colorPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A drag starts only after a 3-pixel move on either axis from the mouse-down
                // point, so plain clicks still open the picker.
                if (Math.Abs(e.X - offset.X) >= 3 || Math.Abs(e.Y - offset.Y) >= 3)
                {
                    // Drags the swatch's BackColor as a Color, the same format
                    // colorPanel_DragEnter accepts.
                    colorPanel.DoDragDrop(colorPanel.BackColor, (DragDropEffects.Copy | DragDropEffects.Move));
                }
            }
        }

        private void colorPanel_MouseDown(object sender, MouseEventArgs e)
        {
            offset = e.Location;
        }

        /// <summary>
        /// Sets up a 53x25 swatch at the origin with drops allowed and wired to the handlers above;
        /// the control grows and shrinks to fit it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorButton));
            this.colorPanel = new AdvancedColorButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // colorPanel
            // 
            this.colorPanel.AllowDrop = true;
            this.colorPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.colorPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.colorPanel.Location = new System.Drawing.Point(0, 0);
            this.colorPanel.Name = "colorPanel";
            this.colorPanel.Size = new System.Drawing.Size(53, 25);
            this.colorPanel.MinimumSize = new System.Drawing.Size(0, 25);
            this.colorPanel.TabIndex = 33;
            this.colorPanel.Click += new System.EventHandler(this.colorPanel_Click);
            this.colorPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.colorPanel_DragDrop);
            this.colorPanel.DragEnter += new System.Windows.Forms.DragEventHandler(this.colorPanel_DragEnter);
            this.colorPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.colorPanel_MouseDown);
            this.colorPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.colorPanel_MouseMove);
            // 
            // imageList
            // 
            LoadDesignerImages(this.imageList, resources, "imageList.ImageStream");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "color_no.png");
            // 
            // ColorButton
            // 
            this.AutoSize = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.MinimumSize = new System.Drawing.Size(0, 25);
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.colorPanel);
            this.Name = "ColorAdvancedSelector";
            this.Size = new System.Drawing.Size(53, 25);
            this.ResumeLayout(false);
        }
    }
}
