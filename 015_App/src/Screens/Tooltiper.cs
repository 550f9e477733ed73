/*
 * Runs one borderless, always-on-top form that shows queued notifications one at a time near the
 * bottom-right corner of the working area on the main window's screen. Callers add entries with
 * Enqueue, and an outside timer drives Tick. Tick ages the current entry and calls ShowNext, which
 * takes the next entry when none is shown, or when the current one has outlived maxTicks and
 * another is waiting. ShowNext hides the form once nothing is current or pending. Painting goes
 * into an off-screen bitmap that OnResize sizes to the form, and mouse handlers let a click
 * dismiss the entry or open its details. ThemeChanged loads the theme's icons and brushes, and it
 * is subscribed in the constructor and unsubscribed in OnClosed.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Screens
{
    [Controls2.ScreenNameAttribute("Tooltiper")]
    public partial class Tooltiper : Form, IThemeListener, CellBase
    {
        public string Guid
        {
            get
            {
                return guid;
            }
        }

        /// <summary>
        /// Creates the form on first use, and again after the previous one was disposed, so callers
        /// always get a live window already placed at its corner.
        /// </summary>
        public static Tooltiper Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                {
                    instance = new Tooltiper();
                    instance.PositionWindow();
                }
                return instance;
            }
        }

        /// <summary>
        /// The queue and the StringFormat are created before anything else uses them, and the final
        /// ThemeChanged call loads every bitmap and brush, setting currentCloseImage again.
        /// </summary>
        private Tooltiper()
        {
            stringFormat = new StringFormat();
            pendingTooltips = new Queue<TooltipEntry>();
            guid = GuidFactory.NewGuid();
            InitializeComponent();
            base.DoubleBuffered = true;
            base.TopMost = true;
            // Pixels painted exactly in this colour become see-through, and DrawTooltip clears the
            // buffer to it so that anything outside the drawn tooltip is invisible.
            base.TransparencyKey = Color.Red;
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.Alignment = StringAlignment.Near;
            stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            currentCloseImage = closeImage;
            // Math.Ceiling(700 / 245.0) is Math.Ceiling(2.857), which is 3, so a shown entry can
            // be replaced once its Ticks count is above 3.
            maxTicks = (int)Math.Ceiling(700 / 245.0);
            ThemeManager.Instance.AddThemeChangedHandler(themeChangedHandler = new AppHost.ThemeChangedHandler(ThemeChanged));
            ThemeChanged();
        }

        /// <summary>
        /// Drops the shown and waiting entries without repainting, and the next ShowNext then finds
        /// nothing and hides the form.
        /// </summary>
        public void ClearQueue()
        {
            pendingTooltips.Clear();
            currentTooltip = null;
        }

        /// <summary>
        /// Unsubscribing here stops the theme manager from calling ThemeChanged on a closed form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ThemeManager.Instance.RemoveThemeChangedHandler(themeChangedHandler);
            base.OnClosed(e);
        }

        /// <summary>
        /// The background and hover brushes belong to the theme and are only referenced. The six
        /// text brushes are created here and owned by this form, so the old ones are disposed
        /// before they are replaced.
        /// </summary>
        public void ThemeChanged()
        {
            alarmIcon = AppContext2.Instance.ThemeColors.GetBitmap("d_system_alerts.32x33_alarm_icon.png", false);
            infoIcon = AppContext2.Instance.ThemeColors.GetBitmap("d_system_alerts.close_account_info.png", false);
            approveIcon = AppContext2.Instance.ThemeColors.GetBitmap("d_system_alerts.close_account_approve.png", false);
            cancelledIcon = AppContext2.Instance.ThemeColors.GetBitmap("d_system_alerts.close_account_cancelled.png", false);
            rejectedIcon = AppContext2.Instance.ThemeColors.GetBitmap("d_system_alerts.close_account_rejected.png", false);
            closeImage = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_close_default.png", false);
            closeHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_close_hover.png", false);
            hoverBackgroundBrush = AppContext2.Instance.ThemeColors.Brushes.WindowHeaderCloseButtonHoverBackBrush;
            backgroundBrush = AppContext2.Instance.ThemeColors.Brushes.WindowBackgroundBrush;
            DisposeTextBrushes();
            defaultTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DealTicket_MarginTitleColor);
            messageBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.DealTicket_MessageColor);
            infoBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.CloseAccountDealTicket_MessageColor_Info);
            approveBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.CloseAccountDealTicket_MessageColor_Approve);
            cancelledBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.CloseAccountDealTicket_MessageColor_Cancelled);
            rejectedBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.CloseAccountDealTicket_MessageColor_Rejected);
            currentCloseImage = closeImage;
            needsRedraw = true;
            base.Invalidate();
        }

        /// <summary>
        /// Releases the text brushes that ThemeChanged creates; the theme's own brushes are left alone.
        /// </summary>
        private void DisposeTextBrushes()
        {
            defaultTextBrush?.Dispose();
            messageBrush?.Dispose();
            infoBrush?.Dispose();
            approveBrush?.Dispose();
            cancelledBrush?.Dispose();
            rejectedBrush?.Dispose();
        }

        /// <summary>
        /// Only the shown entry ages, and waiting entries keep no tick count.
        /// </summary>
        public void Tick()
        {
            if (currentTooltip != null)                            
            {
                currentTooltip.Ticks++;                            
            }
            ShowNext();                            
        }

        /// <summary>
        /// When an entry is shown and nothing is waiting, it stays on screen however many ticks
        /// pass, until a click removes it.
        /// </summary>
        public void ShowNext()
        {
            if (currentTooltip == null)                            
            {
                if (pendingTooltips.Count > 0)                            
                {
                    currentTooltip = pendingTooltips.Dequeue();                            
                    needsRedraw = true;                            
                }
                else
                {
                    if (base.Visible)                            
                    {
                        base.Visible = false;                            
                    }
                }
            }
            else
            {
                // Both conditions are needed: an old entry is replaced only if something is queued
                // behind it.
                if (currentTooltip.Ticks > maxTicks && pendingTooltips.Count > 0)                            
                {
                    currentTooltip = pendingTooltips.Dequeue();                            
                    needsRedraw = true;                            
                }
            }
            
            // The form is placed again and shown only when the entry changed or the theme changed,
            // so ordinary ticks cost nothing.
            if (needsRedraw)                            
            {
                PositionWindow();                            
                if (!Visible)
                {
                    // The window is shown through ShowWindow on the static instance's handle, not
                    // by setting Visible.
                    ShowWindow(instance.Handle, 4);
                }
                Refresh();                            
            }
            
            // Cleared after every call, so one change causes exactly one repaint.
            needsRedraw = false;                            
        }

        /// <summary>
        /// A null tooltip is ignored. Queuing does not show anything by itself, so the entry
        /// appears on the next ShowNext, which comes from Tick or a click.
        /// </summary>
        public void Enqueue(Resources.ITooltip tooltip)
        {
            if(tooltip == null)
            {
                return;
            }   

            TooltipEntry t = new TooltipEntry(tooltip);
            pendingTooltips.Enqueue(t);                            
            
        }

        /// <summary>
        /// The height is forced to 66, and the form sits 10 pixels from the right edge and 35
        /// pixels above the bottom of the working area. For example, with a working area of
        /// 0,0,1920x1040 and a width of 253, the form goes to 1920-10-253 = 1657 and 1040-66-35 =
        /// 939.
        /// </summary>
        public void PositionWindow()
        {
            MainForm mainForm = MainForm.Instance;

            Height = 66;                            
            Rectangle workingArea = Screen.FromControl(mainForm).WorkingArea;                            
            Location = new Point(workingArea.Left + workingArea.Width - 10 - Width, workingArea.Top + workingArea.Height - Height - 35);                            
        }

        /// <summary>
        /// Drawing into the buffer first and then copying it in one call is paired with the empty
        /// OnPaintBackground, so the screen never shows a half-drawn frame.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);                            
            using (Graphics graphics = Graphics.FromImage(buffer))
            {
                DrawTooltip(graphics);                            
            }
            e.Graphics.DrawImageUnscaled(buffer, 0, 0);                            
        }

        /// <summary>
        /// Bounds and CloseBounds are set here on every paint, so hit testing uses the layout from
        /// the most recent draw. Any exception is swallowed, and whatever has been drawn in the
        /// buffer so far is still copied to the screen.
        /// </summary>
        private void DrawTooltip(Graphics gr)
        {
            try
            {
                gr.Clear(TransparencyKey);                            
                if (currentTooltip != null)                            
                {
                    _ = currentTooltip.Tooltip;                            
                    Bitmap bitmap;                            
                    Brush brush;                            
                    // Each close-account kind has its own icon and header brush: Reject uses the
                    // cancelled pair and Reveal uses the rejected pair. Every other kind falls
                    // back to the alarm icon and the default brush.
                    switch (currentTooltip.Tooltip.TooltipType)
                    {
                        case Resources.TooltipKind.CloseAccountDealTicket_Info:
                            bitmap = infoIcon;
                            brush = infoBrush;
                            break;
                        case Resources.TooltipKind.CloseAccountDealTicket_Approve:
                            bitmap = approveIcon;
                            brush = approveBrush;
                            break;
                        case Resources.TooltipKind.CloseAccountDealTicket_Reject:
                            bitmap = cancelledIcon;
                            brush = cancelledBrush;
                            break;
                        case Resources.TooltipKind.CloseAccountDealTicket_Reveal:
                            bitmap = rejectedIcon;
                            brush = rejectedBrush;
                            break;
                        default:
                            bitmap = alarmIcon;
                            brush = defaultTextBrush;
                            break;
                    }
                    if (currentTooltip != null)
                    {
                        currentTooltip.Bounds = new Rectangle(0, 0, 253, 63);
                    }
                    // The header sits in a 20-pixel band at the top and the body text in the 37
                    // pixels below it, both starting 50 pixels in to leave room for the 32-pixel
                    // icon at x 10.
                    Rectangle rectangle = new Rectangle(50, 3, 190, 20);
                    Rectangle rectangle2 = new Rectangle(50, 20, 190, 37);
                    if (currentTooltip!=null)
                    {
                        Rectangle rectangle3 = new Rectangle(230, 1, 24, 24);
                        if (currentTooltip != null)
                        {
                            currentTooltip.CloseBounds = rectangle3;
                        }
                        // With no body text, the header gets a taller box, 58 pixels high, and
                        // because LineAlignment is Center it is drawn vertically centred in the
                        // tooltip.
                        if (string.IsNullOrEmpty(currentTooltip.Tooltip.GetText()))
                        {
                            rectangle = new Rectangle(70, 3, 134, 58);
                        }
                        gr.FillRectangle(backgroundBrush, currentTooltip.Bounds);
                        Rectangle clientRectangle = ClientRectangle;
                        Pen borderPen = AppContext2.Instance.ThemeColors.Brushes.WindowBorderDefaultPen;
                        // A 1-pixel pen is drawn along the rectangle's right and bottom edges,
                        // which would fall one pixel outside the client area, hence the shrink.
                        // Thicker pens are inset by one pixel on every side instead.
                        if (borderPen.Width == 1f)
                        {
                            clientRectangle.Width--;
                            clientRectangle.Height--;
                        }
                        else
                        {
                            clientRectangle.Inflate(-1, -1);
                        }
                        gr.DrawRectangle(borderPen, clientRectangle);
                        // LineLimit draws only lines that fit completely inside the box, and the
                        // Trimming set in the constructor adds an ellipsis to cut text.
                        stringFormat.FormatFlags = StringFormatFlags.LineLimit;
                        AppContext2.DrawString(currentTooltip.Tooltip.GetHeader(), AppContext2.Instance.GetFonts().GetBoldFont(), gr, brush, null, rectangle, stringFormat, Core2.TextDrawOptions.None);                            
                        AppContext2.DrawString(currentTooltip.Tooltip.GetText(), AppContext2.Instance.GetFonts().GetRegularFont(), gr, messageBrush, null, rectangle2, stringFormat, Core2.TextDrawOptions.None);                            
                        gr.DrawImageUnscaledAndClipped(bitmap, new Rectangle(10, 16, 32, 32));                            
                        if (isCloseHovered)                            
                        {
                            // The hover highlight is the size of the close bitmap, placed at the
                            // close area's corner.
                            gr.FillRectangle(hoverBackgroundBrush, rectangle3.X, rectangle3.Y, currentCloseImage.Width, currentCloseImage.Height);                            
                        }
                        gr.DrawImageUnscaled(currentCloseImage, rectangle3.X, rectangle3.Y);
                    }
                    
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Left empty so the background is not erased before OnPaint covers the whole form from the
        /// buffer.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// The close-button state is refreshed on every move over the tooltip, but a full Refresh
        /// happens only when the hovered entry changes.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            TooltipEntry t = HitTest(e.Location);                            
            if (t != null)                                
            {
                isCloseHovered = t.CloseBounds.Contains(e.Location);                                
                Cursor = isCloseHovered ? Cursors.Hand : Cursors.Default;                                
                currentCloseImage = isCloseHovered ? closeHoverImage : closeImage;                                
                base.Invalidate(t.CloseBounds);                                
            }
            
            if ((object)t != (object)hoveredTooltip)                                
            {
                hoveredTooltip = t;                                
                base.Refresh();                                
            }
            
        }

        /// <summary>
        /// Resets the hover state so the close button goes back to its normal image once the
        /// pointer leaves.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);                                
            currentCloseImage = closeImage;                                
            hoveredTooltip = null;                                
            isCloseHovered = false;                                
            base.Refresh();                                
        }

        /// <summary>
        /// Only the shown entry can be hit, and it is tested against the Bounds set by the last
        /// DrawTooltip.
        /// </summary>
        private TooltipEntry HitTest(Point pt)
        {
            if (currentTooltip != null)                                
            {
                if (currentTooltip.Bounds.Contains(pt))                                
                {
                    return currentTooltip;
                }
            }
            return null;
        }

        /// <summary>
        /// Pressing on the close area only restores the normal image, and the dismissal happens in
        /// OnMouseUp. Any other press, even outside the tooltip, clears the current entry, and
        /// ShowNext then shows the next one or hides the form.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);                                
            TooltipEntry t = HitTest(e.Location);                                
            if (t != null && t.CloseBounds.Contains(e.Location))                                
            {
                currentCloseImage = closeImage;                                    
                base.Invalidate(t.CloseBounds);                                    
                return;                                    
            }
            currentTooltip = null;                                    
            if (t != null)                                    
            {
                // Only a left click opens details, so another button just dismisses the entry.
                // Kinds not listed in the switch are dismissed with no further action.
                if (e.Button == MouseButtons.Left)                                    
                {
                    switch (t.Tooltip.TooltipType)
                    {
                        case Resources.TooltipKind.TableField:
                            // TableField entries are cast to ReportMessageTooltip, so that kind
                            // must always be queued as that type. The click opens the message's details
                            // pop-up, as the main window does for a clicked deal ticket (MainForm.HelperTypes).
                            App.Panels.AccessControl.Instance.ShowEventDialog(((ReportMessageTooltip)t.Tooltip).ReportMessage, Charting.AppContext.Instance.GetSettings(), global::Charting.UserSession.Current.DCache);                                        
                            break;
                        // The alert kinds are cast to SimpleTooltip, so an entry of one of these
                        // kinds with another tooltip type throws InvalidCastException.
                        case Resources.TooltipKind.AlertNotification:
                        case Resources.TooltipKind.AlertNotification_HelpMe:
                            EventSender.ShowMessage(((SimpleTooltip)t.Tooltip).GetHeader(), ((SimpleTooltip)t.Tooltip).GetText(), OrderTypes.QuoteField2.Info, false);                                        
                            break;
                        case Resources.TooltipKind.AlertNotification_Close_Message:
                        case Resources.TooltipKind.AlertNotification_Close_Message_ClickAccept:
                            EventSender.ShowMessage(((SimpleTooltip)t.Tooltip).GetHeader(), ((SimpleTooltip)t.Tooltip).GetText(), OrderTypes.QuoteField2.Error, false);                                        
                            break;
                        case Resources.TooltipKind.CloseAccountDealTicket_Info:
                        case Resources.TooltipKind.CloseAccountDealTicket_Approve:
                        case Resources.TooltipKind.CloseAccountDealTicket_Reject:
                        case Resources.TooltipKind.CloseAccountDealTicket_Reveal:
                            EventSender.ShowMessage(t.Tooltip.GetHeader(), t.Tooltip.GetText(), OrderTypes.QuoteField2.Error, false);                                        
                            break;
                    }
                }
            }
            ShowNext();                               
        }

        /// <summary>
        /// Releasing over the close area dismisses the entry and moves on to the next one.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);                                
            TooltipEntry t = HitTest(e.Location);                                
            if (t != null && t.CloseBounds.Contains(e.Location))            
            {
                currentCloseImage = closeImage;                                    
                currentTooltip = null;                                    
                base.Invalidate(t.CloseBounds);                                    
                ShowNext();                                    
            }
        }

        /// <summary>
        /// The buffer is rebuilt to match the form each time it is resized, a zero width or height
        /// keeps the previous buffer, and exceptions are swallowed.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);            
            try
            {
                bufferWidth = Width;                            
                bufferHeight = Height;                            
                if (bufferWidth > 0 && bufferHeight > 0)                                    
                {
                    buffer = new Bitmap(bufferWidth, bufferHeight);                                
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Message 33 is answered with a result of 3 and is not passed on, while every other
        /// message goes to the normal form handling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 33)                             
            {
                m.Result = new IntPtr(3);                                
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Only the brushes this form created are disposed here; the theme's brushes and bitmaps
        /// are left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();                                
            }
            if (disposing)
            {
                DisposeTextBrushes();
            }
            base.Dispose(disposing);                                
        }

        /// <summary>
        /// Equal minimum and maximum widths fix the width at 253, matching the drawn bounds. The
        /// height is free up to 1000, and PositionWindow sets it to 66.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6f, 13f);
            ClientSize = new Size(253, 100);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MaximumSize = new Size(253, 1000);
            MinimizeBox = false;
            MinimumSize = new Size(253, 0);
            Name = "Tooltiper";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Tooltiper";
            ResumeLayout(false);
        }

        private Bitmap alarmIcon;

        private Bitmap infoIcon;

        private Bitmap approveIcon;

        private Bitmap cancelledIcon;

        private Bitmap rejectedIcon;

        private Bitmap closeImage;

        private Bitmap closeHoverImage;

        private Brush defaultTextBrush;

        private Brush messageBrush;

        private Brush infoBrush;

        private Brush approveBrush;

        private Brush cancelledBrush;

        private Brush rejectedBrush;

        private Brush backgroundBrush;

        private Brush hoverBackgroundBrush;

        /// <summary>
        /// Entries waiting to be shown, in arrival order.
        /// </summary>
        private Queue<TooltipEntry> pendingTooltips;

        private StringFormat stringFormat;

        /// <summary>
        /// The entry on screen, or null when nothing is shown. Clicks and ClearQueue null it, and
        /// ShowNext refills it.
        /// </summary>
        private TooltipEntry currentTooltip = null;

        private Bitmap currentCloseImage;

        private string guid;

        private TooltipEntry hoveredTooltip;

        private bool isCloseHovered;

        private int bufferWidth = 0;

        private int bufferHeight = 0;

        /// <summary>
        /// The tick count after which a waiting entry may replace the shown one; it is set once in
        /// the constructor.
        /// </summary>
        private int maxTicks;

        /// <summary>
        /// The off-screen bitmap OnPaint draws into, sized by OnResize.
        /// </summary>
        private Bitmap buffer;

        /// <summary>
        /// Set when the shown entry or the theme changes, and acted on and cleared by ShowNext.
        /// </summary>
        private bool needsRedraw = false;

        private AppHost.ThemeChangedHandler themeChangedHandler;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Backing field for Instance.
        /// </summary>
        private static Tooltiper instance = null;
    }
}
