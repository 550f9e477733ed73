/*
 * Shows a single hover tooltip window for many controls. Controls register settings in a
 * per-control table, and mouse enter starts a show countdown driven by the shared theme refresh
 * timer. When it expires, ShowNow picks the text, sizes and places the window near the cursor or
 * beside a given area, and PlaceTooltip and UpdateRegion shape it with an optional arrow. A second
 * countdown from the tip's Duration hides it. Leaving the control, clicking the tip, or listed
 * messages seen by a static Windows hook can hide it sooner. The hook is installed when a tip is
 * requested and removed by HideTip.
 */
using System;
using Interop;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using App.Shared;

using com.TalnoNor.Trading.controls.AdvancedStyle;

using App.Runtime;

namespace AdvancedControls
{
    [ComponentName( "AdvancedToolTip" )]
    public class ToolTipForm : Form, IIdentifiedItem
    {
        public string Guid => guid;

        readonly string guid;

        /// <summary>
        /// Lazily created; the static hook callback always acts on this instance, not on any
        /// instance made through the public constructor.
        /// </summary>
        public static ToolTipForm Instance
        {
            get
            {
                if ( instance == null )
                    instance = new ToolTipForm();
                return instance;
            }
        }

        /// <summary>
        /// Hide delay in milliseconds for tips created here; ShowNow divides it by the timer
        /// interval.
        /// </summary>
        protected int  defaultDuration = 7000;
        Point lastCursorPosition;

        /// <summary>
        /// Window style bits combined in CreateParams.
        /// </summary>
        private const long WS_POPUP = 0x80000000L;
        private const long WS_CLIPSIBLINGS = 0x4000000L;
        private const long WS_CLIPCHILDREN = 0x2000000L;
        private const long WS_EX_TOOLWINDOW = 0x80L;
        private const long WS_EX_TOPMOST = 0x8L;
        /// <summary>
        /// Checked in ShowNow; when false, only tips with ForceShow appear.
        /// </summary>
        public static bool IsEnabled = true;

        /// <summary>
        /// Set on mouse enter or by showImmediate; ShowNow reads its entry from tooltips.
        /// </summary>
        Control currentControl;

        /// <summary>
        /// A control gets its MouseEnter, MouseLeave and Disposed handlers the first time it is
        /// added here.
        /// </summary>
        Dictionary<Control, ToolTipProperties> tooltips = new Dictionary<Control, ToolTipProperties>();

        StringFormat textFormat;

        /// <summary>
        /// Chosen by ShowNow, drawn by OnPaint, cleared by HideTip.
        /// </summary>
        string currentText;

        /// <summary>
        /// Body area without the arrow, set by UpdateRegion and used by OnPaint.
        /// </summary>
        Rectangle textRectangle;
        System.ComponentModel.IContainer components;

        /// <summary>
        /// Tick counters where -1 means idle; an action fires on the tick that takes a counter from
        /// 0 to -1.
        /// </summary>
        int showCountdown = -1;
        int hideCountdown = -1;

        private static ToolTipForm instance = null;

        /// <summary>
        /// Subscribes to the theme refresh timer and to theme changes, and applies the current
        /// theme once.
        /// </summary>
        public ToolTipForm()
        {
            guid = SessionIdProvider.CreateSessionGuid( );
            InitializeComponent( );
            DoubleBuffered = true;
            textFormat = new StringFormat( );
            textFormat.Alignment = StringAlignment.Near;
            textFormat.LineAlignment = StringAlignment.Center;
            // Not selectable, so the tip cannot take focus.
            SetStyle( ControlStyles.Selectable, false );
            ThemeManager.Instance.RefreshTimer.Tick += OnTimerTick;
            ThemeManager.Instance.AddThemeHandler( ApplyTheme );
            ApplyTheme( );
        }

        #region ApplyTheme

        /// <summary>
        /// The text itself is drawn with the theme's TooltipFont and brush in OnPaint, not with
        /// Font or ForeColor.
        /// </summary>
        public void ApplyTheme()
        {
            BackColor = ThemeManager.Instance.ActiveTheme.Colors.Tooltip_BackColor;
            ForeColor = ThemeManager.Instance.ActiveTheme.Colors.Tooltip_ForeColor;
            Font = ThemeManager.Instance.ThemeState.DefaultFont;
        }

        #endregion

        /// <summary>
        /// With no entry yet, the caption becomes the new entry's main Text (default duration,
        /// width 200); otherwise only ButtonText changes, which ShowNow prefers for AdvancedButton
        /// controls.
        /// </summary>
        public void SetButtonCaption( Control control, string caption )
        {
            ToolTipProperties prop;
            tooltips.TryGetValue( control, out prop );
            if ( prop == null )
                ShowTipProperties( control, new ToolTipProperties( caption, defaultDuration, 200, false ) );
            else
                prop.ButtonText = caption;
        }

        /// <summary>
        /// Same pattern: a new entry takes the caption as Text, while an existing one gets AltText,
        /// which ShowNow uses instead of Text when set.
        /// </summary>
        public void SetAltCaption( Control control, string caption )
        {
            ToolTipProperties prop;
            tooltips.TryGetValue( control, out prop );
            if ( prop == null )
                ShowTipProperties( control, new ToolTipProperties( caption, defaultDuration, 200, false ) );
            else
                prop.AltText = caption;
        }

        /// <summary>
        /// Installs the static hook, then registers; the tip waits for mouse enter, or for the
        /// countdown when showImmediate is true.
        /// </summary>
        public void ShowTip( Control control, string caption, bool showImmediate = false, bool forceShow = false )
        {
            SetKeyboardHook( true );
            ShowTipProperties( control, new ToolTipProperties( caption, defaultDuration, 200, forceShow ), showImmediate );
        }

        /// <summary>
        /// Also stores a placement and target area; ShowNow replaces an empty area with the
        /// control's screen bounds.
        /// </summary>
        public void ShowTipDirected( Control control, string caption, TooltipPlacement tooltipDirection, Rectangle tooltipArea,
                         bool showImmediate = false, bool forceShow = false )
        {
            SetKeyboardHook( true );
            ShowTipProperties( control, new ToolTipProperties( caption, defaultDuration, 200, forceShow, tooltipDirection, tooltipArea ), showImmediate );
        }

        /// <summary>
        /// Null control or properties are ignored. Handlers are attached only for a new key, so
        /// repeated calls don't stack them, and the entry is always replaced.
        /// </summary>
        public void ShowTipProperties( Control control, ToolTipProperties prop, bool showImmediate = false )
        {
            if ( control == null || prop == null )
                return;

            if ( !tooltips.ContainsKey( control ) )
            {
                control.MouseEnter += OnControlMouseEnter;
                control.MouseLeave += OnControlMouseLeave;
                control.Disposed += OnControlDisposed;
            }
            tooltips[control] = prop;
            // Updating the control under the mouse: empty text hides a tip whose hide countdown is
            // running, and other text restarts the show countdown.
            if ( currentControl == control )
            {
                if ( string.IsNullOrEmpty( prop.Text ) )
                {
                    if ( hideCountdown > -1 )
                        HideTip( );
                }
                else
                {
                    showCountdown = 10;
                }
            }
            // Still waits for the countdown: from 10 it reaches -1 and calls ShowNow on the 11th
            // tick.
            if ( showImmediate )
            {
                currentControl = control;
                showCountdown = 10;
            }
        }

        public ToolTipProperties GetProperties( Control c )
        {
            ToolTipProperties toolTip;
            tooltips.TryGetValue( c, out toolTip );
            return toolTip;
        }

        /// <summary>
        /// Empty string when there is no entry or its Text is null.
        /// </summary>
        public string GetTipText( Control c ) => GetProperties( c )?.Text ?? string.Empty;

        /// <summary>
        /// Only the entry goes; the handlers stay attached, and OnControlMouseEnter then finds no
        /// entry and starts nothing.
        /// </summary>
        public void RemoveTip( Control c )
        {
            if ( c == null )
                return;

            tooltips.Remove( c );
        }

        /// <summary>
        /// Any exception is swallowed, so a failure part-way leaves the earlier steps applied and
        /// no hide countdown started.
        /// </summary>
        void ShowNow()
        {
            try
            {
                // Nothing shows without a current entry, when both Text and ButtonText are empty,
                // or when tips are disabled and this one lacks ForceShow.
                if ( currentControl == null || !tooltips.ContainsKey( currentControl ) || ( ( string.IsNullOrEmpty( tooltips[currentControl].Text ) && string.IsNullOrEmpty( tooltips[currentControl].ButtonText ) ) ||
                                                                 ( !IsEnabled && !tooltips[currentControl].ForceShow ) ) )
                    return;

                // ButtonText wins for AdvancedButton controls; otherwise AltText replaces Text
                // when it is set.
                currentText = currentControl is AdvancedButton && !string.IsNullOrEmpty( tooltips[currentControl].ButtonText )
                          ? tooltips[currentControl].ButtonText
                          : string.IsNullOrEmpty( tooltips[currentControl].AltText ) ? tooltips[currentControl].Text : tooltips[currentControl].AltText;
                // A control without a parent is taken to be in screen coordinates already.
                Rectangle shownControlBounds = currentControl.Parent == null ? currentControl.Bounds : currentControl.Parent.RectangleToScreen( currentControl.Bounds );
                Point location = shownControlBounds.Location;
                // The default top is 21 px below the cursor. Controls taller than 30 px always use
                // it; shorter ones use the lower of it and 1 px under the control. Example: a
                // control with top 100 and height 24, and a cursor at Y 102, gives max(125, 123) =
                // 125.
                var cursorTopPos = Cursor.Position.Y + 20 + 1;

                int toolTipTopPos;
                if ( currentControl.Height > 30 )
                {
                    toolTipTopPos = cursorTopPos;
                }
                else
                {
                    toolTipTopPos = Math.Max( location.Y + currentControl.Height + 1, cursorTopPos );
                }

                // If the cursor has left the control by the time the countdown ends, the tip is
                // not shown.
                if ( currentControl.Parent != null )
                {
                    var parentControlBounds = currentControl.Parent.RectangleToScreen( currentControl.Bounds );
                    if ( parentControlBounds.Contains( Cursor.Position ) )
                        Location = new Point( Cursor.Position.X, toolTipTopPos );
                    else
                        return;
                }
                else
                {
                    Location = new Point( Cursor.Position.X, toolTipTopPos );
                }

                SizeF textSize;
                // Measured with TooltipFont, wrapped at MaxWidth, then padded by 18x16 px; a
                // 150x15 measurement gives a 168x31 window.
                using ( var gr = Graphics.FromHwnd( Handle ) )
                {
                    textSize = gr.MeasureString( currentText, ThemeManager.Instance.ThemeState.TooltipFont, tooltips[currentControl].MaxWidth );
                }
                textSize.Width += 18;
                textSize.Height += 16;
                Size = new Size( ( int )textSize.Width, ( int )textSize.Height );
                TooltipPlacement tooltipDirection = tooltips[currentControl].Direction;
                Rectangle tooltipArea = tooltips[currentControl].Area;
                // An ITooltipProvider control overrides the stored placement and area.
                if ( currentControl is ITooltipProvider tooltipableControl )
                {
                    tooltipDirection = tooltipableControl.TooltipDirection;
                    tooltipArea = tooltipableControl.TooltipArea;
                }
                // A directed tip with an empty area points at the control itself.
                if ( tooltipDirection != TooltipPlacement.defaultloc
                     && tooltipArea == new Rectangle( ) )
                {
                    tooltipArea = shownControlBounds;
                }
                PlaceTooltip( tooltipDirection, tooltipArea );
                Refresh( );
                // SetWindowPos with zero position and size and the flags shown; ShowNow has no
                // Show() call of its own.
                NativeMethods.SetWindowPos( Handle, ( IntPtr )( -1 ), 0, 0, 0, 0,
                                 ( uint )( 0x1 | 0x2 | 0x10 | 0x40 ) );
                // Example: 7000 ms with a 100 ms interval gives 70. OnTimerTick decrements it in
                // the same tick that ShowNow ran, so the tip stays 70 more ticks.
                hideCountdown = tooltips[currentControl].Duration / ThemeManager.Instance.RefreshTimer.Interval;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cuts 5 px from the side facing the target and adds a 5 px arrow there, at Bottom/2 for
        /// left and right or Right/2 for up and down. Example for left on a 168x31 window: the body
        /// spans X 5 to 168, with the arrow tip at (0, 15) and its base from Y 10 to 20. Any other
        /// direction gives a plain rectangle.
        /// </summary>
        void UpdateRegion( TooltipPlacement tooltipDirection )
        {
            Rectangle tooltipCustomableRect = ClientRectangle;
            Point[] pointsArray;
            var arrowWid = 5;
            switch ( tooltipDirection )
            {
            case TooltipPlacement.left: //Tooltip is at the right side of target
                tooltipCustomableRect.X += arrowWid;
                tooltipCustomableRect.Width -= arrowWid;
                pointsArray = new Point[]
                              {
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Bottom ),
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Bottom ),
                                      new Point( tooltipCustomableRect.Left,
                                                 tooltipCustomableRect.Bottom/ 2 + arrowWid ),
                                      new Point( tooltipCustomableRect.Left - arrowWid,
                                                 tooltipCustomableRect.Bottom/ 2 ),
                                      new Point( tooltipCustomableRect.Left,
                                                 tooltipCustomableRect.Bottom/ 2 - arrowWid ),
                              };
                break;
            case TooltipPlacement.up: //Tooltip is at the down of target
                tooltipCustomableRect.Y += arrowWid;
                tooltipCustomableRect.Height -= arrowWid;
                pointsArray = new Point[]
                              {
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right / 2 - arrowWid, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right / 2, tooltipCustomableRect.Top - arrowWid ),
                                      new Point( tooltipCustomableRect.Right / 2 + arrowWid, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Bottom ),
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Bottom )
                              };
                break;

            case TooltipPlacement.right: //Tooltip is at the left side of target
                tooltipCustomableRect.Width -= arrowWid;
                pointsArray = new Point[]
                              {
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Bottom / 2 - arrowWid ),
                                      new Point( tooltipCustomableRect.Right + arrowWid, tooltipCustomableRect.Bottom / 2 ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Bottom / 2 + arrowWid ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Bottom ),
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Bottom )
                              };
                break;
            case TooltipPlacement.down: //Tooltip is at the top of target
                tooltipCustomableRect.Height -= arrowWid;
                pointsArray = new Point[]
                              {
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Bottom ),
                                      new Point( tooltipCustomableRect.Right / 2 + arrowWid, tooltipCustomableRect.Bottom ),
                                      new Point( tooltipCustomableRect.Right / 2, tooltipCustomableRect.Bottom + arrowWid ),
                                      new Point( tooltipCustomableRect.Right / 2 - arrowWid, tooltipCustomableRect.Bottom ),
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Bottom )
                              };
                break;
            default:
                pointsArray = new Point[]
                              {
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Top ),
                                      new Point( tooltipCustomableRect.Right, tooltipCustomableRect.Bottom ),
                                      new Point( tooltipCustomableRect.Left, tooltipCustomableRect.Bottom )
                              };
                break;
            }

            // Text is indented 8 px inside the body.
            textRectangle = tooltipCustomableRect;
            textRectangle.X += 8;
            textRectangle.Width -= 8;

            // The old region is disposed only after the new one is set.
            Region oldRegion = Region;
            using ( var path = new System.Drawing.Drawing2D.GraphicsPath( ) )
            {
                path.AddPolygon( pointsArray );
                Region = new Region( path );
            }
            if ( oldRegion != null )
                oldRegion.Dispose( );
        }

        /// <summary>
        /// Places the window against tooltipArea, then checks the result with CorrectPopupLocation.
        /// If nothing changes, the tip keeps its directed arrow; if it had to move, it is moved and
        /// drawn without an arrow. Example for left: area Right 300, Top 100, Height 20 and window
        /// height 31 give X 300, Y 100 + 10 - 15 = 95.
        /// </summary>
        void PlaceTooltip( TooltipPlacement tooltipDirection, Rectangle tooltipArea )
        {
            var tooltipBounds = Bounds;
            switch ( tooltipDirection )
            {
            case TooltipPlacement.left:
                tooltipBounds.X = tooltipArea.Right;
                tooltipBounds.Y = tooltipArea.Top + tooltipArea.Height / 2 - Height / 2;
                break;

            case TooltipPlacement.up:
                tooltipBounds.Y = tooltipArea.Bottom;
                tooltipBounds.X = tooltipArea.Left + tooltipArea.Width / 2 - Width / 2;
                break;

            case TooltipPlacement.right:
                tooltipBounds.X = tooltipArea.Left - Width;
                tooltipBounds.Y = tooltipArea.Top + tooltipArea.Height / 2 - Height / 2;
                break;

            case TooltipPlacement.down:
                tooltipBounds.Y = tooltipArea.Top - Height;
                tooltipBounds.X = tooltipArea.Left + tooltipArea.Width / 2 - Width / 2;
                break;

            // Centred on the area both ways; UpdateRegion gives it no arrow (its default branch).
            case TooltipPlacement.Center:
                tooltipBounds.X = tooltipArea.Left + tooltipArea.Width / 2 - Width / 2;
                tooltipBounds.Y = tooltipArea.Top + tooltipArea.Height / 2 - Height / 2;
                break;

            default:
                // With no direction, only CorrectPopupLocation adjusts the near-cursor bounds set
                // by ShowNow.
                tooltipBounds.Location = AdvancedComboBox.CorrectPopupLocation( currentControl, Bounds, true );
                break;
            }
            if ( tooltipDirection != TooltipPlacement.defaultloc )
            {
                Point newBounds = AdvancedComboBox.CorrectPopupLocation( currentControl, tooltipBounds, true );
                if ( newBounds == tooltipBounds.Location )
                {
                    Bounds = tooltipBounds;
                    UpdateRegion( tooltipDirection );
                    return;
                }
                Location = newBounds;
            }
            else
            {
                Bounds = tooltipBounds;
            }
            UpdateRegion( TooltipPlacement.defaultloc );
        }

        /// <summary>
        /// Removes the static hook, hides the window on its UI thread when a handle exists, and
        /// resets both countdowns, which also cancels a pending show; with nothing shown it only
        /// resets this state.
        /// </summary>
        public void HideTip()
        {
            SetKeyboardHook( false );
            if ( IsHandleCreated )
            {
                if ( InvokeRequired )
                    Invoke( new Action( ( ) => Hide( ) ) );
                else
                    Hide( );
            }
            currentText = null;
            hideCountdown = -1;
            showCountdown = -1;
        }

        /// <summary>
        /// Show is checked before hide within one tick.
        /// </summary>
        void OnTimerTick( object sender, EventArgs e )
        {
            if ( showCountdown > -1 )
            {
                showCountdown--;
                if ( showCountdown == -1 )
                    ShowNow( );
            }
            if ( hideCountdown > -1 )
            {
                hideCountdown--;
                if ( hideCountdown == -1 )
                    HideTip( );
            }
        }

        /// <summary>
        /// Nothing is drawn without a current control and text.
        /// </summary>
        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint( e );
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
      
            if ( currentControl != null && !string.IsNullOrEmpty( currentText ) )
                e.Graphics.DrawString( currentText, ThemeManager.Instance.ThemeState.TooltipFont, ThemeManager.Instance.ActiveTheme.Brushes.TooltipForeBrush, textRectangle, textFormat );
        }

        /// <summary>
        /// A click on the tip hides it.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs e )
        {
            base.OnMouseDown( e );
            HideTip( );
        }

        /// <summary>
        /// For registered controls only: a visible tip for it is hidden, its three handlers are
        /// detached and its entry is removed; errors are swallowed.
        /// </summary>
        void OnControlDisposed( object sender, EventArgs e )
        {
            try
            {
                var control = ( Control )sender;
                if ( tooltips.ContainsKey( control ) )
                {
                    if ( currentControl == sender && hideCountdown > -1 )
                        HideTip( );
                    control.MouseEnter -= OnControlMouseEnter;
                    control.MouseLeave -= OnControlMouseLeave;
                    control.Disposed -= OnControlDisposed;
                    tooltips.Remove( control );
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Leaving for a child keeps the cursor inside the current control's screen bounds, and
        /// then the tip stays, unless it is an AdvancedComboBox with its list dropped down.
        /// Otherwise it hides only if the leaving control is the current one.
        /// </summary>
        void OnControlMouseLeave( object sender, EventArgs e )
        {
            try
            {
                lastCursorPosition = Cursor.Position;

                if ( currentControl != null && currentControl.Parent != null )
                {
                    var parentControlBounds = currentControl.Parent.RectangleToScreen( currentControl.Bounds );
                    if ( parentControlBounds.Contains( Cursor.Position ) )
                    {
                        if ( !( currentControl is AdvancedComboBox ) || !( ( AdvancedComboBox )currentControl ).DroppedDown )
                            return;
                    }
                }

                if ( currentControl == sender )
                    HideTip( );
            }
            catch
            {
            }
        }

        /// <summary>
        /// The current control is set even without an entry; the hook and countdown start only when
        /// the entry has Text or ButtonText.
        /// </summary>
        public void OnControlMouseEnter( object sender, EventArgs e )
        {
            currentControl = sender as Control;

            if ( currentControl != null && tooltips.ContainsKey( currentControl ) )
                if ( !string.IsNullOrEmpty( tooltips[currentControl].Text ) || !string.IsNullOrEmpty( tooltips[currentControl].ButtonText ) )
                {
                    SetKeyboardHook( true );
                    showCountdown = 10;
                }
        }

        /// <summary>
        /// Replaces the styles outright: popup with clipping, plus the tool-window, 0x20 and
        /// topmost extended bits, and no caption.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style = unchecked( ( int )( WS_POPUP | WS_CLIPSIBLINGS | WS_CLIPCHILDREN ) );
                cp.ExStyle = ( int )( WS_EX_TOOLWINDOW | 0x20L | WS_EX_TOPMOST );
                cp.Caption = "";
                return cp;
            }
        }

        /// <summary>
        /// Exceptions from base handle creation are swallowed.
        /// </summary>
        protected override void OnHandleCreated( EventArgs e )
        {
            try
            {
                base.OnHandleCreated( e );
            }
            catch
            {
            }
        }

        /// <summary>
        /// The hook is static, so disposing removes it for the singleton too.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            SetKeyboardHook( false );
            if ( disposing && ( components != null ) )
                components.Dispose( );
            base.Dispose( disposing );
        }

        /// <summary>
        /// 0 when no hook is installed.
        /// </summary>
        static int hookHandle = 0;

        /// <summary>
        /// Keeps the delegate given to SetWindowsHookEx referenced, so the garbage collector cannot
        /// collect it while native code still calls it.
        /// </summary>
        static NativeMethods.HookProcedure hookProcedure;

        /// <summary>
        /// For nCode &gt;= 0, the listed codes in wParam hide the singleton's tip, and every path,
        /// including errors, passes the call on with CallNextHookEx. HideTip also removes the hook,
        /// so the first match ends it until ShowTip or a mouse enter installs it again.
        /// </summary>
        public static int KeyboardHookCallback( int nCode, IntPtr wParam, IntPtr lParam )
        {
            try
            {
                var objMsg = ( NativeMethods.MouseHookStruct )Marshal.PtrToStructure( lParam, typeof( NativeMethods.MouseHookStruct ) );
                if ( nCode >= 0 )
                {
                    if ( wParam.ToInt32( ) == 0x201 )
                    {
                        instance.HideTip( );
                    }
                    else if ( wParam.ToInt32( ) == 0x204 )
                    {
                        instance.HideTip( );
                    }
                    else if ( wParam.ToInt32( ) == 0xA1 )
                    {
                        instance.HideTip( );
                    }
                    else if ( wParam.ToInt32( ) == 0x207 )
                    {
                        instance.HideTip( );
                    }
                    return NativeMethods.CallNextHookEx( hookHandle, nCode, wParam, lParam );
                }
                else
                {
                    return NativeMethods.CallNextHookEx( hookHandle, nCode, wParam, lParam );
                }
            }
            catch
            {
                return NativeMethods.CallNextHookEx( hookHandle, nCode, wParam, lParam );
            }
        }

        /// <summary>
        /// true installs hook type 7 for the current thread only when no delegate is held,
        /// unhooking any leftover handle first, so repeated calls keep one hook. false unhooks and
        /// clears both fields. Exceptions are swallowed.
        /// </summary>
        public static void SetKeyboardHook( bool state )
        {
            try
            {
                if ( state )
                {
                    if ( hookProcedure == null )
                    {
                        if ( hookHandle != 0 )
                            NativeMethods.UnhookWindowsHookEx( hookHandle );
                        hookProcedure = KeyboardHookCallback;
                        hookHandle = NativeMethods.SetWindowsHookEx( 7, hookProcedure, IntPtr.Zero, AppDomain.GetCurrentThreadId( ) );
                    }
                }
                else
                {
                    if ( hookHandle != 0 )
                    {
                        NativeMethods.UnhookWindowsHookEx( hookHandle );
                        hookHandle = 0;
                        hookProcedure = null;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// ShowNow resizes the window to the measured text before each display.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout( );
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size( 319, 242 );
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Name = "AdvancedToolTip";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "AdvancedToolTip";
            ResumeLayout( false );
        }
    }
}
