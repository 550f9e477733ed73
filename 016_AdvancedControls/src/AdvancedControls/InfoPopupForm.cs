/*
 * Shows a speech-bubble popup under a control, built from two windows: this shaped,
 * half-transparent bubble, and an OpaqueToolTipForm it owns that holds the content over a
 * see-through hole. A static table keeps one popup per target control. ShowInfo creates or
 * refreshes that popup and wires UpdatePosition to move, size, layout and focus events of the
 * control, its parent and its top-level form. UpdatePosition asks
 * AdvancedComboBox.CorrectPopupLocation where the bubble fits on screen, picks the arrow side from
 * the reported boundary, rebuilds the region through UpdateShape and BuildBubblePath, and shows or
 * hides both windows together. Closing removes the table entry, and Dispose detaches the event
 * handlers.
 */
using System;
using Interop;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using App.Shared;

using com.TalnoNor.Trading.controls.AdvancedStyle;

using App.Runtime;

namespace AdvancedControls
{
    #region TalnoNorInfoToolTip

    /// <summary>
    /// Instances come only from ShowInfo, since the constructor is private.
    /// </summary>
    [ComponentName( "AdvancedToolTipInfo" )]
    public class InfoPopupForm : Form, IIdentifiedItem
    {
        public string Guid => guid;
        /// <summary>
        /// Per-session identifier from SessionIdProvider, fixed at construction and exposed through
        /// Guid.
        /// </summary>
        readonly string guid;

        /// <summary>
        /// Owned content window; it is positioned, shown, hidden and closed in step with this
        /// bubble and sits over the transparent hole painted in OnPaint.
        /// </summary>
        OpaqueToolTipForm contentForm;

        /// <summary>
        /// Key in popups; its move, location, focus and Disposed events drive repositioning and
        /// closing.
        /// </summary>
        Control targetControl; //main control
        /// <summary>
        /// Top-level form, or the outer form when the control's form has a ParentForm; its Move,
        /// SizeChanged and Layout events reposition the bubble.
        /// </summary>
        Form parentForm; //parent form
        /// <summary>
        /// Kept only so its LocationChanged handler can be detached later.
        /// </summary>
        Control parentControl; //parent

        /// <summary>
        /// UpdatePosition rewrites this from where the bubble fits, so the value given to ShowInfo
        /// only shapes the first layout.
        /// </summary>
        ArrowStyle arrowPosition;
        /// <summary>
        /// Selects the error brush in OnPaint and makes a click hide rather than close, unless
        /// forceRemove is set.
        /// </summary>
        bool errorMode;
        /// <summary>
        /// While false, UpdatePosition hides both windows whatever the focus state; HideInfo clears
        /// it and RepositionNow clears it briefly.
        /// </summary>
        public bool shouldShow = true;

        /// <summary>
        /// Margins from bubble edge to content: 4 px at the sides and 9 px on top (5 px arrow plus
        /// 4 px), which is why UpdateShape adds 8 to the width and 13 to the height.
        /// </summary>
        int contentOffsetX = 4;
        int contentOffsetY = 9;
        int? customRightOffset = null;
        bool forceRemove = false;

        /// <summary>
        /// When true, the bubble shows without any focus condition and UpdateOwner reassigns its
        /// Owner; ShowInfo sets it whenever a non-null owner is passed.
        /// </summary>
        public bool followOwner;

        /// <summary>
        /// One popup per target control across all forms; ShowInfo adds entries and OnClosed
        /// removes them.
        /// </summary>
        static ConcurrentDictionary<Control, InfoPopupForm> popups = new ConcurrentDictionary<Control, InfoPopupForm>( );

        /// <summary>
        /// Painted in the TransparencyKey colour, so whatever it fills becomes see-through.
        /// </summary>
        SolidBrush transparentBrush;

        System.ComponentModel.IContainer components;

        /// <summary>
        /// The content form is built first so its size is known when ShowInfo calls UpdateShape;
        /// the back colour equals the transparency key, so unpainted pixels are see-through.
        /// </summary>
        private InfoPopupForm(string HeaderText, string MainText, string LinkText, RefreshHandler LinkClicked, VisibilityChangedHandler ShowNextTimeChanged, bool changeOnActiveOwner, bool errorMode, bool forceRemove)
        {
            guid = SessionIdProvider.CreateSessionGuid();
            InitializeComponent( );
            this.followOwner = changeOnActiveOwner;
            this.errorMode = errorMode;
            this.contentForm = new OpaqueToolTipForm( HeaderText, MainText, LinkText, LinkClicked, ShowNextTimeChanged, errorMode, forceRemove );
            // As an owned window, the content stays above this bubble and closes with it.
            this.contentForm.Owner = this;
            this.AllowTransparency = true;
            this.TransparencyKey = Color.Turquoise;
            this.BackColor = this.TransparencyKey;
            this.transparentBrush = new SolidBrush( Color.Turquoise );
        }

        /// <summary>
        /// clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Detach the handlers ShowInfo attached so the form, control and parent no longer
            // reference this popup.
            if ( parentForm != null )
            {
                this.parentForm.Move -= this.UpdatePosition;
                this.parentForm.Layout -= this.UpdatePosition;
                this.parentForm.SizeChanged -= this.UpdatePosition;
                this.parentForm.VisibleChanged -= this.UpdatePosition;
            }
            if ( this.targetControl != null )
            {
                this.targetControl.Move -= this.UpdatePosition;
                this.targetControl.Disposed -= this.OnControlDisposed;
                this.targetControl.LocationChanged -= this.UpdatePosition;
                this.targetControl.GotFocus -= this.UpdatePosition;
                this.targetControl.LostFocus -= this.UpdatePosition;
            }
            if ( this.parentControl != null )
                this.parentControl.LocationChanged -= this.UpdatePosition;
            this.parentForm = null;
            this.targetControl = null;
            this.parentControl = null;
            if ( disposing && ( components != null ) )
                components.Dispose( );
            if ( disposing && ( this.transparentBrush != null ) )
                this.transparentBrush.Dispose( );
            base.Dispose( disposing );
        }

        /// <summary>
        /// Content first, then this form; this form's OnClosed removes its popups entry.
        /// </summary>
        private void CloseAll()
        {
            this.contentForm.Close( );
            this.Close( );
        }

        /// <summary>
        /// Returns silently when control is null, has no form, or its form is not in
        /// Application.OpenForms. A repeat call for the same control only updates the content,
        /// shape, followOwner and position; the arrow style, Owner and customRightOffset keep their
        /// first values.
        /// </summary>
        public static void ShowInfo(Control control, string HeaderText, string MainText, ArrowStyle ArrowPosition = ArrowStyle.defaultloc, bool errorMode = false,
                               string LinkText = null, RefreshHandler LinkClicked = null, VisibilityChangedHandler ShowNextTimeChanged = null,
                               Form owner = null, int? customRightOffset = null, bool forceRemove = false)
        {
            Form frm = control == null ? null : control.FindForm( );
            if ( frm == null )
                return;

            if ( !Application.OpenForms.Cast<Form>( ).Contains( frm ) )
                return;

            // Handlers go on the outer form, so moving it repositions the bubble.
            if ( frm.ParentForm != null )
                frm = frm.ParentForm; //fuckup for nested forms

            InfoPopupForm tooltip;
            if ( popups.TryGetValue( control, out tooltip ) )
            {
                // Undo an earlier HideInfo first, otherwise UpdatePosition would hide the bubble
                // again.
                tooltip.shouldShow = true;
                tooltip.contentForm.ShowContent( HeaderText, MainText, LinkText, LinkClicked, ShowNextTimeChanged, errorMode, forceRemove );
                tooltip.UpdateShape( );
                tooltip.followOwner = owner != null;
                tooltip.UpdatePosition( tooltip, EventArgs.Empty );
            }
            else
            {
                // First call for this control: the shape and position are computed before any
                // handler is attached and before Owner is set.
                tooltip = new InfoPopupForm( HeaderText, MainText, LinkText, LinkClicked, ShowNextTimeChanged, owner != null, errorMode, forceRemove );
                tooltip.customRightOffset = customRightOffset;
                tooltip.forceRemove = forceRemove;
                tooltip.targetControl = control;
                tooltip.parentForm = frm;
                tooltip.arrowPosition = ArrowPosition;
                tooltip.UpdateShape( );
                tooltip.UpdatePosition( tooltip, EventArgs.Empty );
                // Without an explicit owner, the bubble belongs to the top-level form.
                tooltip.Owner = owner != null ? owner : frm;

                tooltip.parentForm.Move += tooltip.UpdatePosition;
                tooltip.parentForm.SizeChanged += tooltip.UpdatePosition;
                popups.TryAdd( control, tooltip );
                control.Move += tooltip.UpdatePosition;
                control.LocationChanged += tooltip.UpdatePosition;
                if ( control.Parent != null )
                {
                    tooltip.parentControl = control.Parent;
                    control.Parent.LocationChanged += tooltip.UpdatePosition;
                }
                tooltip.parentForm.Layout += tooltip.UpdatePosition;
                // Disposing the control closes both windows through OnControlDisposed.
                control.Disposed += tooltip.OnControlDisposed;
                control.GotFocus += tooltip.UpdatePosition;
                control.LostFocus += tooltip.UpdatePosition;
                tooltip.VisibleChanged += tooltip.UpdatePosition;
            }
        }

        /// <summary>
        /// Hides both windows and clears shouldShow, so later events keep them hidden until
        /// ShowInfo runs again; nothing is closed or removed, and unknown controls are ignored.
        /// </summary>
        public static void HideInfo( Control control )
        {
            InfoPopupForm tooltip;
            if ( popups.TryGetValue( control, out tooltip ) )
            {
                tooltip.shouldShow = false;
                tooltip.Hide( );
                tooltip.contentForm.Hide( );
            }
        }
     
        /// <summary>
        /// Traces the outline clockwise inside clR (top, right, bottom, left) with 1 px corner
        /// cuts; AddLine calls in one figure are joined, so the 1 px steps between segments are
        /// bridged. The top gets a 5 px upward notch for defaultloc (X+11 to X+21) or right
        /// (Right-20 to Right-10). The bottom gets a 5 px downward notch for bottom_left,
        /// bottom_right or bottom_center (tip at X+Width/2). The notches extend outside clR, and
        /// the caller disposes the path.
        /// </summary>
        public static GraphicsPath BuildBubblePath( Rectangle clR, ArrowStyle arrowPosition )
        {
            var gp = new GraphicsPath( );

            if ( arrowPosition == ArrowStyle.defaultloc )
            {
                gp.AddLine( clR.X + 1, clR.Y, clR.X + 11, clR.Y );
                gp.AddLine( clR.X + 11, clR.Y, clR.X + 16, clR.Y - 5 );
                gp.AddLine( clR.X + 17, clR.Y - 5, clR.X + 21, clR.Y );
                gp.AddLine( clR.X + 22, clR.Y, clR.Right - 1, clR.Y );
            }
            else if ( arrowPosition == ArrowStyle.right )
            {
                gp.AddLine( clR.X + 1, clR.Y, clR.Right - 20, clR.Y );
                gp.AddLine( clR.Right - 20, clR.Y, clR.Right - 15, clR.Y - 5 );
                gp.AddLine( clR.Right - 15, clR.Y - 5, clR.Right - 10, clR.Y );
                gp.AddLine( clR.Right - 10, clR.Y, clR.Right - 1, clR.Y );
            }
            else
            {
                gp.AddLine( clR.X + 1, clR.Y, clR.Right - 1, clR.Y );
            }
            gp.AddLine( clR.Right - 1, clR.Y + 1, clR.Right, clR.Y + 1 );
            gp.AddLine( clR.Right, clR.Y + 1, clR.Right, clR.Bottom - 1 );
            gp.AddLine( clR.Right - 1, clR.Bottom - 1, clR.Right - 1, clR.Bottom );

            if ( arrowPosition == ArrowStyle.bottom_left )
            {
                gp.AddLine( clR.Right - 1, clR.Bottom, clR.X + 22, clR.Bottom );
                gp.AddLine( clR.X + 22, clR.Bottom, clR.X + 17, clR.Bottom + 5 );
                gp.AddLine( clR.X + 16, clR.Bottom + 5, clR.X + 11, clR.Bottom );
                gp.AddLine( clR.X + 11, clR.Bottom, clR.X + 1, clR.Bottom );
            }
            else if ( arrowPosition == ArrowStyle.bottom_right )
            {
                gp.AddLine( clR.X + 1, clR.Bottom, clR.Right - 20, clR.Bottom );
                gp.AddLine( clR.Right - 20, clR.Bottom, clR.Right - 15, clR.Bottom + 5 );
                gp.AddLine( clR.Right - 15, clR.Bottom + 5, clR.Right - 10, clR.Bottom );
                gp.AddLine( clR.Right - 10, clR.Bottom, clR.Right - 1, clR.Bottom );
            }
            else if ( arrowPosition == ArrowStyle.bottom_center )
            {
                gp.AddLine( clR.X + 1, clR.Bottom, clR.X + clR.Width / 2 - 5, clR.Bottom );
                gp.AddLine( clR.X + clR.Width / 2 - 5, clR.Bottom, clR.X + clR.Width / 2, clR.Bottom + 5 );
                gp.AddLine( clR.X + clR.Width / 2, clR.Bottom + 5, clR.X + clR.Width / 2 + 5, clR.Bottom );
                gp.AddLine( clR.X + clR.Width / 2 + 5, clR.Bottom, clR.Right - 1, clR.Bottom );
            }
            else
            {
                gp.AddLine( clR.Right - 1, clR.Bottom, clR.X + 1, clR.Bottom );
            }
            gp.AddLine( clR.X + 1, clR.Bottom - 1, clR.X, clR.Bottom - 1 );
            gp.AddLine( clR.X, clR.Bottom - 1, clR.X, clR.Y + 1 );
            gp.AddLine( clR.X + 1, clR.Y + 1, clR.X + 1, clR.Y );
            gp.CloseFigure( );

            return gp;
        }

        /// <summary>
        /// Example: a 200x50 content gives a 208x63 bubble. For top arrows, the body runs from Y 5
        /// to 63, so the notch reaches Y 0. For bottom_left and bottom_right, the body runs from 0
        /// to 58, so the notch reaches 63. Other styles use the full client rectangle.
        /// </summary>
        private void UpdateShape()
        {
            Size = new Size( contentForm.Width + 8, contentForm.Height + 13 );
            Rectangle clR = this.ClientRectangle;
            switch ( arrowPosition )
            {
                case ArrowStyle.defaultloc:
                case ArrowStyle.right:
                    clR.Y += 5;
                    clR.Height -= 5;
                    break;
                case ArrowStyle.bottom_left:
                case ArrowStyle.bottom_right:
                    clR.Height -= 5;
                    break;
            }
            // The previous region is disposed only after the new one is assigned.
            Region oldRegion = this.Region;
            using ( GraphicsPath gp = BuildBubblePath( clR, arrowPosition ) )
                this.Region = new Region( gp );
            if ( oldRegion != null )
                oldRegion.Dispose( );
            // Repaints because OnPaint fills exactly the new region.
            this.Refresh( );
        }

        /// <summary>
        /// Only popups with followOwner set get the new owner; the others keep theirs.
        /// </summary>
        public static void UpdateOwner(Form f)
        {
            foreach (var entry in popups)
                if (entry.Value.followOwner)
                    entry.Value.Owner = f;
        }

        #region EventHandlers

        /// <summary>
        /// Detaches the parent handler, then closing removes the popup from popups.
        /// </summary>
        private void OnControlDisposed(object sender, EventArgs e)
        {
            if (parentControl != null)
                parentControl.LocationChanged -= this.UpdatePosition;
            CloseAll();
        }

        /// <summary>
        /// Traced: with shouldShow false, UpdatePosition takes its else branch and hides both
        /// windows; restoring the flag lets the next move, focus or layout event show the bubble
        /// again at a fresh position.
        /// </summary>
        public void RepositionNow()
        {
            shouldShow = false;
            this.UpdatePosition( null, null );
            shouldShow = true;
        }

        /// <summary>
        /// Showing must not take focus from the target, since UpdatePosition's visibility test
        /// depends on focus.
        /// </summary>
        protected override bool ShowWithoutActivation => true;

        /// <summary>
        /// Shows only while there is a target, shouldShow is true, NativeMethods reports the target
        /// visible, and either followOwner is set or the target, bubble or content has focus;
        /// otherwise both windows are hidden.
        /// </summary>
        private void UpdatePosition(object sender, EventArgs e)
        {
            bool controlIsVisible = NativeMethods.IsControlVisible( targetControl );
            if ( targetControl != null && ( followOwner || targetControl.Focused || Focused || contentForm.Focused ) && shouldShow && controlIsVisible )
            {
                // Screen point just under the target's bottom-left corner; Location is
                // parent-relative, so the parent converts it, or the form when there is no parent.
                var controlBounds = ( targetControl.Parent != null )
                                        ? targetControl.Parent.PointToScreen( new Point( targetControl.Location.X,
                                                                               targetControl.Location.Y + targetControl.Height ) )
                                        : parentForm.PointToScreen( new Point( targetControl.Location.X, targetControl.Location.Y + targetControl.Height ) );

                AdvancedComboBox.PopupBoundary textPosition;
                // Returns an on-screen location for a bubble-sized rectangle and reports in
                // textPosition which way it was placed.
                this.Location = AdvancedComboBox.CorrectPopupLocation( targetControl, new Rectangle( controlBounds, Size ), out textPosition, false );

                // Placements below put the arrow on top: left for down, right, downRight or
                // default, and right for downLeft or left. Placements above put it on the bottom.
                // Any other value keeps the previous arrow and content location.
                switch ( textPosition )
                {
                    case AdvancedComboBox.PopupBoundary.defaultLocation:
                    case AdvancedComboBox.PopupBoundary.down:
                    case AdvancedComboBox.PopupBoundary.right:
                    case AdvancedComboBox.PopupBoundary.downRight:
                        arrowPosition = ArrowStyle.defaultloc;
                        contentForm.Location = new Point( Location.X + contentOffsetX, Location.Y + contentOffsetY );
                        break;

                    case AdvancedComboBox.PopupBoundary.downLeft:
                    case AdvancedComboBox.PopupBoundary.left:
                        arrowPosition = ArrowStyle.right;
                        contentForm.Location = new Point( Location.X + contentOffsetX, Location.Y + contentOffsetY );
                        break;

                    case AdvancedComboBox.PopupBoundary.up:
                    case AdvancedComboBox.PopupBoundary.upRight:
                        arrowPosition = ArrowStyle.bottom_left;
                        contentForm.Location = new Point( Location.X + contentOffsetX, Location.Y + contentOffsetX );
                        break;

                    case AdvancedComboBox.PopupBoundary.upLeft:
                        arrowPosition = ArrowStyle.bottom_right;
                        contentForm.Location = new Point( Location.X + contentOffsetX, Location.Y + contentOffsetX );
                        break;
                }
                // Reshape for the new arrow side, then recreate handles and show both windows only
                // when either one is hidden.
                UpdateShape( );
                if ( !Visible || !contentForm.Visible )
                {
                    RecreateHandle( );
                    contentForm.RecreateWindowHandle( );
                    base.Show( );
                    contentForm.Show( );
                }
            }
            else
            {
                contentForm.Hide( );
                Hide( );
            }
        }

        #endregion EventHandlers

        /// <summary>
        /// Adds the extended-style bit that ToolTipForm names WS_EX_TOPMOST.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x8;
                return cp;
            }
        }

        /// <summary>
        /// Fills the bubble with the theme's error or info brush, then paints the transparency-key
        /// rectangle from the content offsets so that area shows through around the content window.
        /// </summary>
        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint( e );
            e.Graphics.FillRegion( this.errorMode ? ThemeManager.Instance.ActiveTheme.Brushes.ToolTipInfoErrorBrush : ThemeManager.Instance.ActiveTheme.Brushes.ToolTipInfoInfoBrush, this.Region );
            e.Graphics.FillRectangle( this.transparentBrush, contentOffsetX, contentOffsetY, this.Width - this.contentOffsetX * 2, this.Height - this.contentOffsetY * 2 );
        }

        /// <summary>
        /// A click closes info bubbles and forceRemove bubbles; an error bubble without forceRemove
        /// is only hidden by RepositionNow and returns on the next triggering event.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs e )
        {
            if ( !this.errorMode || forceRemove )
                CloseAll( );
            else
                RepositionNow( );
            base.OnMouseDown( e );
        }

        /// <summary>
        /// Without this entry, a later ShowInfo for the control builds a fresh popup.
        /// </summary>
        protected override void OnClosed( EventArgs e )
        {
            InfoPopupForm obj;
            popups.TryRemove( this.targetControl, out obj );
            base.OnClosed( e );
        }

        /// <summary>
        /// The 0.5 opacity affects only the bubble, not the separate content window; the manual
        /// start position leaves placement to UpdatePosition.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleMode = AutoScaleMode.None;
            this.Text = "";
            ClientSize = new Size( 140, 40 );
            ControlBox = false;
            DoubleBuffered = true;
            Opacity = 0.5;
            FormBorderStyle = FormBorderStyle.None;
            Name = "AdvancedToolTipInfo";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }
    }

    #endregion
}
