/*
 * Lays a control with no painted background over another control and keeps it there. It subscribes
 * to the bound control's SizeChanged and LocationChanged events and copies that control's Bounds
 * into its own each time either fires. Bounds are relative to the parent, so the two line up only
 * when they share one. Swapping BoundControl moves the subscriptions, and Dispose removes them.
 */
namespace TalnoNor.Workspaces {
    using Microsoft.Web.WebView2.WinForms;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class FollowerOverlay : UserControl
    {
        private Control boundControl;
        private IContainer components;

        public Control BoundControl
        {
            get { return boundControl; }
            set
            {
                // Unhooks the old control first so it no longer moves the overlay. Reassigning the
                // same control unhooks and then rehooks it, leaving one handler per event. Setting
                // null leaves the overlay at its last bounds.
                if (boundControl != null)
                    UnbindControlLocationChanged();

                boundControl = value;

                BindControlLocationChanged();
                // Copies the new control's bounds right away.
                UpdateBounds(null, null);
            }
        }

        public FollowerOverlay(Control boundLocationControl)
        {
            InitializeComponent();
            boundControl = boundLocationControl;
            BindControlLocationChanged();
            // Opaque tells WinForms to skip background painting, and AllPaintingInWmPaint keeps
            // all painting in WM_PAINT.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.Transparent;

            UpdateBounds(null, null);
        }

        private void BindControlLocationChanged()
        {
            if (boundControl != null)
            {
                boundControl.SizeChanged += this.UpdateBounds;
                boundControl.LocationChanged += this.UpdateBounds;
            }
        }

        private void UnbindControlLocationChanged()
        {
            if (boundControl != null)
            {
                boundControl.SizeChanged -= this.UpdateBounds;
                boundControl.LocationChanged -= this.UpdateBounds;
            }
        }

        private void UpdateBounds(object sender, EventArgs e)
        {
            if (boundControl != null)
            {
                this.Bounds = boundControl.Bounds;
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The OR keeps the styles the base class set and adds bit 0x20.
                cp.ExStyle |= 0x20;
                return cp;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Runs even when disposing is false, so the bound control's event lists stop holding
            // delegates to this overlay.
            UnbindControlLocationChanged();
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
