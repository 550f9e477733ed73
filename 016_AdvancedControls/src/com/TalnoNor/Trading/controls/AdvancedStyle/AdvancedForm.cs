/*
 * An abstract borderless WinForms base form that draws its own caption, border, close button and
 * footer, and emulates moving and resizing from mouse input. The constructor removes the native
 * border, reserves caption padding, optionally puts child controls in a docked FooterPanel, and
 * registers ThemeChanged, which caches the pens, brushes and images the paint code reads. Mouse
 * handlers classify the pointer with GetMouseAction, filter the result by the remembered border
 * style and ResizeMode, and pass drags on as non-client button-down messages. A static active-form
 * handle and a shell hook shared by visible modal forms decide which border pen each form paints.
 */
namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
  using System;
  using Interop;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;
  using System.Reflection;
  using App.Runtime;
  using App.Shared;
  using AdvancedControls;
  using Drawing;

  [ComponentName("AdvancedForm")]
  [Obfuscation(Exclude = true, ApplyToMembers = true)]
  public abstract class AdvancedForm : Form, IIdentifiedItem, IThemeListener
  {
    /// <summary>
    /// Shared by every AdvancedForm. It holds the handle of the form last passed to IAmActiveForm,
    /// and OnPaintBackground compares it with its own handle to choose the active or inactive
    /// border pen.
    /// </summary>
    public static IntPtr activeFormHandle = IntPtr.Zero;
    public bool AllowCloseButton = true;
    public bool AllowBorder = true;
    public bool AllowMove = true;
    /// <summary>
    /// Static and true by default. While it is true, constructors return before restyling the form
    /// and the FormBorderStyle setter writes the native style directly, so it must be cleared
    /// before forms are created for the custom frame to apply.
    /// </summary>
    public static bool myDesignMode = true;
    /// <summary>
    /// Corners resize only when Both is set. Top and Bottom need Vertical, and Left and Right need
    /// Horizontal. A disallowed edge starts no action on mouse down and shows the default cursor.
    /// </summary>
    public ToolStripFlags ResizeMode { get; set; } = ToolStripFlags.Both;

    /// <summary>
    /// Only the 25 by 25 size is fixed here. OnPaintBackground moves X to the right edge on every
    /// paint, and sets the rectangle to Empty when there is no caption or close button.
    /// </summary>
    protected Rectangle closeButtonRect = new Rectangle(0, 0, 25, 25);
    public bool ForbidHeaderMenuDisplaying;
    public Font FormCaptionFont;
    const int ICON_TOP_OFFSET = 0;
    const int ICON_RIGHT_OFFSET = 0;
    protected System.Drawing.Brush CustomForgroundBrush;

    /// <summary>
    /// When true, a docked FooterPanel holds the children and paints the footer; when false, the
    /// form paints the footer itself.
    /// </summary>
    bool FixProblemWithBorder = true;

    // cached resources
    private System.Drawing.Image closePanelDefaultButtonImage;
    private System.Drawing.Image closePanelHoverButtonImage;
    protected System.Drawing.Pen captionSeparatorPen;
    protected System.Drawing.Brush backgroundBrush;
    protected System.Drawing.Brush closeButtonBackgroundHoverBrush;

    // shell hook to make flashing work properly
    public bool IsFlashing;
    /// <summary>
    /// These are static, so the hook handle and the count of visible modal forms are shared by all
    /// forms. The first visible modal form installs the hook, and it is removed when the count
    /// drops back to zero.
    /// </summary>
    static int hHook = 0;
    static int modalWindowCounter = 0;
    /// <summary>
    /// Keeps the hook delegate referenced while native code may still call it.
    /// </summary>
    NativeMethods.HookProcedure ShellHookProc;

    /// <summary>
    /// Current mouse action
    /// </summary>
    protected NativeMethods.MouseAction currentMouseAction = NativeMethods.MouseAction.None;


    FooterPanel footerPanel;
    public const int CAPTION_HEIGHT = 30;
    public const int PADDING_FORM = 2;
    protected bool hasCaption = true;
    protected bool isDrawCaptionSeparator;
    /// <summary>
    /// Holds the border style requested outside design mode. The native border stays None, and this
    /// value only decides whether edge drags, resize cursors and menu sizing are offered.
    /// </summary>
    FormBorderStyle propogatedFormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
    /// <summary>
    /// Fetched once after the handle exists. While it is still zero, CreateParams keeps style bit
    /// 0x00080000 set.
    /// </summary>
    IntPtr systemMenu = IntPtr.Zero;

    /// <summary>
    /// Records the button under the pointer at the last mouse move. A change repaints the caption
    /// strip, and Close selects the hover look of the close button.
    /// </summary>
    ToggleState prevState;


    bool _drawThemeFooter = true;
    /// <summary>
    /// Stores f as the active form and refreshes both the previous active form and f, marshalling
    /// each refresh to the owning thread when needed, so both borders repaint with the right pen.
    /// Any exception is swallowed.
    /// </summary>
    public static void IAmActiveForm(System.Windows.Forms.Form f)
    {
      try
      {
        Form prevForm = null;

        if (activeFormHandle != IntPtr.Zero)
        {
          // FromHandle yields null when the stored handle is not a WinForms control, and then only
          // f is refreshed.
          prevForm = System.Windows.Forms.Control.FromHandle(activeFormHandle) as Form;
        }

        activeFormHandle = f.Handle;

        if (prevForm != null)
        {
          if (prevForm.InvokeRequired == false)
          {
            prevForm.Refresh();
          }
          else
          {
            prevForm.Invoke(new Action(() =>
            {
              prevForm.Refresh();
            }));
          }
        }

        if (f != null)
        {
          if (f.InvokeRequired == false)
          {
            f.Refresh();
          }
          else
          {
            f.Invoke(new Action(() =>
            {
              f.Refresh();
            }));
          }
        }
      }
      catch
      {
      }
    }

    protected override void WndProc(ref Message msg)
    {
      // On message 0x85, when frame extension is supported, this sets window attribute 2 to the
      // value 2 and extends the frame one pixel into the top of the client area before normal
      // processing.
      if (msg.Msg == 0x85 && NativeMethods.ExtendFrameIntoClientAreaSupported)
      {
        var value = 2;
        NativeMethods.DwmSetWindowAttribute(Handle, 2, ref value, 4);

        NativeMethods.FrameExtents margins = new NativeMethods.FrameExtents()
        {
          BottomHeight = 0,
          LeftWidth = 0,
          RightWidth = 0,
          TopHeight = 1
        };
        NativeMethods.DwmExtendFrameIntoClientArea(Handle, ref margins);
      }

      // With MaximizeBox off, a system command that carries the code the context menu labels
      // maximize is dropped here and never reaches the base handler.
      if (!MaximizeBox && msg.Msg == 0x112 && msg.WParam.ToInt32() == 0xF030)
        return;
      base.WndProc(ref msg);
    }

    private ToggleState GetHoveredButton(Point pt)
    {
      if (closeButtonRect.Contains(pt))
        return ToggleState.Close;
      return ToggleState.None;
    }



    protected bool myDesigner = false;
    private Rectangle captionRect;
    private bool rectangleCalculated = false;
    /// <summary>
    /// Chains to the main constructor with the footer panel enabled.
    /// </summary>
    protected AdvancedForm()
      : this(true)
    {
    }

    /// <summary>
    /// FixProblemWithBorder is stored before the design-mode check, which then forces it to false.
    /// Controls therefore falls back to the form's own collection while footerPanel stays null.
    /// </summary>
    protected AdvancedForm(bool FixProblemWithBorderParam)
    {
      this.Guid = SessionIdProvider.CreateSessionGuid();
      InitializeComponent();
      this.Font = ThemeManager.Instance.ThemeState.FormFont;
      FormCaptionFont = ThemeManager.Instance.ThemeState.CaptionFont;
      FixProblemWithBorder = FixProblemWithBorderParam;

      if (myDesignMode)
      {
        this.FixProblemWithBorder = false;
        return;
      }
      this.DoubleBuffered = true;
      base.Icon = ThemeManager.Buttons.Invoke("resources.Icon.ico");

      // The requested style is remembered as Sizable while the native border is removed; later
      // FormBorderStyle assignments change only the remembered value.
      propogatedFormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
      base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.SetStyle(ControlStyles.ResizeRedraw, true);

      // Sets the top padding to CAPTION_HEIGHT so docked content starts below the caption.
      this.HasCaption = true;

      if (FixProblemWithBorder)
      {
        // Added through base.Controls because the Controls property redirects to this panel's
        // collection while FixProblemWithBorder is true.
        footerPanel = new FooterPanel();
        footerPanel.Dock = DockStyle.Fill;
        base.Controls.Add(footerPanel);
      }
      // The handler is removed again in OnClosed, or in Dispose for forms that are never closed.
      ThemeManager.Instance.AddThemeHandler(new RefreshCallback(this.ThemeChanged));
    }


    /// <summary>
    /// Only modal forms are counted. The first visible one installs a hook for the current thread
    /// id, and later ones only increment the counter. If installation returns 0, the increment is
    /// undone so the next modal form tries again.
    /// </summary>
    private void SetHookShell()
    {
      if (!Modal)
        return;

      modalWindowCounter++;

      if (modalWindowCounter > 1)
        return;

      if (hHook == 0)
      {
        ShellHookProc = new NativeMethods.HookProcedure(ShellProc);
        hHook = NativeMethods.SetWindowsHookEx(10, ShellHookProc, (IntPtr)0, AppDomain.GetCurrentThreadId());
        if (hHook == 0)
        {
          modalWindowCounter--;
          return;
        }
      }
    }

    /// <summary>
    /// Mirrors SetHookShell: it clears flashing, decrements the counter and unhooks only when no
    /// visible modal form is left. It returns at once for modeless forms.
    /// </summary>
    private void RemoveHookShell()
    {
      if (!Modal)
        return;

      IsFlashing = false;

      modalWindowCounter--;

      if (modalWindowCounter > 0)
        return;

      NativeMethods.UnhookWindowsHookEx(hHook);
      hHook = 0;
    }

    /// <summary>
    /// Negative codes are forwarded untouched. For code 6, wParam is looked up as a window handle;
    /// if it belongs to an AdvancedForm, an lParam of 1 sets IsFlashing, any other value clears it,
    /// and the form repaints. Every path forwards to the next hook.
    /// </summary>
    static int ShellProc(int nCode, IntPtr wParam, IntPtr lParam)
    {
      if (nCode < 0) return NativeMethods.CallNextHookEx(hHook, nCode, wParam, lParam);
      if (nCode == 6)
      {
        AdvancedForm f = System.Windows.Forms.Control.FromHandle(wParam) as AdvancedForm;
        if (f != null)
        {
          f.IsFlashing = lParam.ToInt32() == 1;
          f.Refresh();
        }
      }
      return NativeMethods.CallNextHookEx(hHook, nCode, wParam, lParam);

    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      // Modeless forms call base.OnVisibleChanged and return here, so only modal forms manage the
      // shell hook.
      if (!Modal)
      {
        base.OnVisibleChanged(e);
        return;
      }

      // Showing registers the form with the shell hook counter and hiding unregisters it, so the
      // count follows visibility.
      if (this.Visible)
      {
        this.SetHookShell();
      }
      else
      {
        this.RemoveHookShell();
      }
      base.OnVisibleChanged(e);
    }


    /// <summary>
    /// Assignments are ignored. Outside design mode the constructor sets the icon from theme
    /// resources.
    /// </summary>
    public new Icon Icon
    {
      get
      {
        return base.Icon;
      }
      set
      {
        // nothing
      }
    }


    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // Reset first, so a press that starts nothing, such as one on the close button, leaves no
      // drag pending for OnMouseMove.
      currentMouseAction = NativeMethods.MouseAction.None;

      // if pointer in close button and left mouse pressed exit
      if (GetHoveredButton(e.Location) != ToggleState.None &&
        e.Button == MouseButtons.Left && hasCaption)
        return;
      // Example on a 386 by 332 form: a press at (200, 15) gives Caption, at (2, 200) gives Left,
      // and at (380, 5) gives TopRight.
      NativeMethods.MouseAction action = GetMouseAction(e.Location);

      // Non-sizable styles keep only the caption drag; every edge and corner becomes None.
      if (propogatedFormBorderStyle != System.Windows.Forms.FormBorderStyle.Sizable &&
        propogatedFormBorderStyle != System.Windows.Forms.FormBorderStyle.SizableToolWindow &&
        action != NativeMethods.MouseAction.Caption)
        action = NativeMethods.MouseAction.None;

      // Edges and corners whose resize direction is not allowed by ResizeMode start nothing.
      if (((action == NativeMethods.MouseAction.TopLeft || action == NativeMethods.MouseAction.TopRight ||
            action == NativeMethods.MouseAction.BottomLeft || action == NativeMethods.MouseAction.BottomRight) &&
           ResizeMode != ToolStripFlags.Both) ||
          ((action == NativeMethods.MouseAction.Top || action == NativeMethods.MouseAction.Bottom) &&
           !ResizeMode.HasFlag(ToolStripFlags.Vertical)) ||
          ((action == NativeMethods.MouseAction.Left || action == NativeMethods.MouseAction.Right) &&
           !ResizeMode.HasFlag(ToolStripFlags.Horizontal)))
        action = NativeMethods.MouseAction.None;

      if (action == NativeMethods.MouseAction.Caption && !AllowMove)
      {
        action = NativeMethods.MouseAction.None;
      }

      currentMouseAction = action;

      // A right press on the caption opens the system menu at the screen cursor position.
      if (currentMouseAction == NativeMethods.MouseAction.Caption &&
        e.Button == MouseButtons.Right && hasCaption)
        ShowContextMenu(this,
                        System.Windows.Forms.Cursor.Position,
                        systemMenu);

      // Capture is released whenever an action is stored; OnMouseMove then forwards that action as
      // a non-client press while the left button is down.
      if (currentMouseAction != NativeMethods.MouseAction.None)
        this.Capture = false;
    }

    /// <summary>
    /// A click of any button inside closeButtonRect closes the form. OnMouseDown already returned
    /// early for a left press there, so no drag starts.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      ToggleState hovered = GetHoveredButton(e.Location);
      if (hovered != ToggleState.None)
      {
        if (hovered == ToggleState.Close)
        {
          this.Close();
          return;
        }
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      // A pending action from OnMouseDown is replayed on each move while the left button is held.
      if (currentMouseAction != NativeMethods.MouseAction.None)
      {
        this.ProcessMouseAction(e, currentMouseAction);
      }
      NativeMethods.MouseAction mouseAction = this.GetMouseAction(e.Location);
      // Mirrors OnMouseDown's filtering for the cursor. An edge or corner that ResizeMode forbids
      // is shown as Caption, which ProcessCursor maps to the default cursor, and non-sizable
      // styles drop everything except Caption.
      if (this.propogatedFormBorderStyle == System.Windows.Forms.FormBorderStyle.Sizable || propogatedFormBorderStyle == System.Windows.Forms.FormBorderStyle.SizableToolWindow)
      {
        bool flag = mouseAction == NativeMethods.MouseAction.TopLeft || mouseAction == NativeMethods.MouseAction.TopRight || mouseAction == NativeMethods.MouseAction.BottomLeft || mouseAction == NativeMethods.MouseAction.BottomRight;
        bool flag2 = mouseAction == NativeMethods.MouseAction.Top || mouseAction == NativeMethods.MouseAction.Bottom;
        bool flag3 = mouseAction == NativeMethods.MouseAction.Left || mouseAction == NativeMethods.MouseAction.Right;
        if (flag && ResizeMode != ToolStripFlags.Both)
        {
          mouseAction = NativeMethods.MouseAction.Caption;
        }
        else if (flag2 && !ResizeMode.HasFlag(ToolStripFlags.Vertical))
        {
          mouseAction = NativeMethods.MouseAction.Caption;
        }
        else if (flag3 && !ResizeMode.HasFlag(ToolStripFlags.Horizontal))
        {
          mouseAction = NativeMethods.MouseAction.Caption;
        }
      }
      else if (mouseAction != NativeMethods.MouseAction.Caption)
      {
        mouseAction = NativeMethods.MouseAction.None;
      }
      Cursor cursor = AdvancedForm.ProcessCursor(mouseAction);
      ToggleState hovered = GetHoveredButton(e.Location);
      // Only a change of the hovered button invalidates, and only the top CAPTION_HEIGHT strip, so
      // ordinary moves cause no repaint.
      if (hovered != prevState)
      {
        prevState = hovered;
        this.Invalidate(new Rectangle(0, 0, this.Width, CAPTION_HEIGHT));
      }
      this.Cursor = cursor;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      this.Cursor = System.Windows.Forms.Cursors.Default;
      // Leaving the form drops any pending drag and clears the hover look.
      currentMouseAction = NativeMethods.MouseAction.None;

      if (prevState != ToggleState.None)
      {
        prevState = ToggleState.None;
        this.Invalidate(new Rectangle(0, 0, this.Width, CAPTION_HEIGHT));
      }
    }

    /// <summary>
    /// Registered in the constructor as the theme handler. It rebuilds the cached pens, brushes and
    /// close images from the active theme. backgroundBrush must be a SolidBrush because the paint
    /// code reads its Color for the caption text.
    /// </summary>
    public virtual void ThemeChanged()
    {
      Theme theme = ThemeManager.Instance.ActiveTheme;
      this.BackColor = theme.Colors.Window_BackgroundColor;
      closePanelDefaultButtonImage = theme.GetBitmap("components.window_header.16_16_close_default.png", false);
      closePanelHoverButtonImage = theme.GetBitmap("components.window_header.16_16_close_hover.png", false);
      captionSeparatorPen = ColorExtensions.ToPen(theme.Colors.Window_DarkBorderColor);
      closeButtonBackgroundHoverBrush = ColorExtensions.ToSolidBrush(theme.Colors.Window_HeaderCloseButtonHoverStateBackgroundColor);
      backgroundBrush = ColorExtensions.ToSolidBrush(theme.Colors.Window_ActiveHeaderTextColor);
    }

    protected override void OnClosed(EventArgs e)
    {
      // A new delegate over the same instance and method compares equal to the one added in the
      // constructor, so a fresh RefreshCallback is used for removal.
      ThemeManager.Instance.RemoveThemeHandler(new RefreshCallback(ThemeChanged));
      base.OnClosed(e);
    }


    /// <summary>
    /// Maps resize actions to double-arrow cursors; Caption, None and any other value get the
    /// default cursor.
    /// </summary>
    public static Cursor ProcessCursor(NativeMethods.MouseAction newMouseAction)
    {
      Cursor cursor = System.Windows.Forms.Cursors.Default;
      switch (newMouseAction)
      {
        case NativeMethods.MouseAction.Top:
        case NativeMethods.MouseAction.Bottom:
          cursor = System.Windows.Forms.Cursors.SizeNS;
          break;
        case NativeMethods.MouseAction.Left:
        case NativeMethods.MouseAction.Right:
          cursor = System.Windows.Forms.Cursors.SizeWE;
          break;
        case NativeMethods.MouseAction.TopLeft:
        case NativeMethods.MouseAction.BottomRight:
          cursor = System.Windows.Forms.Cursors.SizeNWSE;
          break;
        case NativeMethods.MouseAction.TopRight:
        case NativeMethods.MouseAction.BottomLeft:
          cursor = System.Windows.Forms.Cursors.SizeNESW;
          break;
      }
      return cursor;
    }


    /// <summary>
    /// Only the left button starts a move or resize. The action's integer value is passed as the
    /// wParam of a WM_NCLBUTTONDOWN sent to this window.
    /// </summary>
    protected void ProcessMouseAction(MouseEventArgs e, NativeMethods.MouseAction code)
    {
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        NativeMethods.SendMessage(this.Handle, NativeMethods.WM_NCLBUTTONDOWN, (IntPtr)(int)code, IntPtr.Zero);
      }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Every command key goes through ProcessKey first and then to the base, whose result is
      // returned, so closing on Escape does not stop the base from also seeing the key.
      ProcessKey(keyData);
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Virtual so derived forms can replace the Escape-closes behaviour.
    /// </summary>
    protected virtual void ProcessKey(Keys key)
    {
      if (key == Keys.Escape)
        this.Close();
    }


    /// <summary>
    /// Checks run in order and the first hit wins: 10 pixel top corners, a 3 pixel top edge, the
    /// caption band below it, bottom-left, a 5 pixel left edge, bottom-right, a 5 pixel right edge,
    /// then a 5 pixel bottom edge. Caption rows are tested before the side edges, so the left and
    /// right edges only apply below the caption.
    /// </summary>
    private NativeMethods.MouseAction GetMouseAction(Point e)
    {
      if (e.X >= 0 && e.X < 10 && e.Y < 10)
        return NativeMethods.MouseAction.TopLeft;
      if (e.X >= this.Width - 10 && e.Y < 10)
        return NativeMethods.MouseAction.TopRight;

      if (e.Y < 3)
        return NativeMethods.MouseAction.Top;
      if (e.Y < CAPTION_HEIGHT)
        return NativeMethods.MouseAction.Caption;

      if (e.X >= 0 && e.X <= 10 && e.Y > this.Height - 10)
        return NativeMethods.MouseAction.BottomLeft;

      if (e.X >= 0 && e.X <= 5)
        return NativeMethods.MouseAction.Left;
      if (e.X >= this.Width - 10 && e.Y > this.Height - 10)
        return NativeMethods.MouseAction.BottomRight;
      if (e.X >= this.Width - 5)
        return NativeMethods.MouseAction.Right;
      if (e.Y >= this.Height - 5)
        return NativeMethods.MouseAction.Bottom;
      return NativeMethods.MouseAction.None;
    }

    /// <summary>
    /// Fills a 43 pixel band at the bottom of clientRect and draws two theme separator lines on its
    /// first two rows. Example: a 386 by 332 client gives a band from y 289 to 332, with lines at y
    /// 289 and 290. Exceptions are swallowed.
    /// </summary>
    public static void DrawFooter(Graphics gr, Rectangle clientRect)
    {
      try
      {
        var footerRect = new Rectangle(clientRect.X, clientRect.Bottom - 43, clientRect.Width, 43);
        gr.FillRectangle(ThemeManager.Instance.ActiveTheme.Brushes.WindowConfirmAreaBackgroundBrush, footerRect);
        gr.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.WindowSeparatorConfirmTopPen, footerRect.X, footerRect.Y, footerRect.Right, footerRect.Y);
        gr.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.WindowSeparatorConfirmBottomPen, footerRect.X, footerRect.Y + 1, footerRect.Right, footerRect.Y + 1);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Keeps the footer panel's AutoSize in step with the form's.
    /// </summary>
    public override bool AutoSize
    {
      get
      {
        return base.AutoSize;
      }
      set
      {
        base.AutoSize = value;
        if (footerPanel != null)
          footerPanel.AutoSize = value;
      }
    }

    public override Size MinimumSize
    {
      get
      {
        return base.MinimumSize;
      }
      set
      {
        base.MinimumSize = value;
      }
    }

    public override Size MaximumSize
    {
      get
      {
        return base.MaximumSize;
      }
      set
      {
        base.MaximumSize = value;
      }
    }

    /// <summary>
    /// While the footer panel is in use, children added through this property go into the panel,
    /// which fills the padded client area; base.Controls still reaches the form itself.
    /// </summary>
    public new Control.ControlCollection Controls
    {
      get
      {
        if (FixProblemWithBorder)
          return footerPanel.Controls;
        return base.Controls;
      }
    }

    /// <summary>
    /// Assignments are ignored so the caption padding set by HasCaption is kept; SetPadding changes
    /// it.
    /// </summary>
    public new Padding Padding
    {
      get
      {
        return base.Padding;
      }
      set
      {
        // nothing
      }
    }

    public void SetPadding(Padding padding)
    {
      base.Padding = padding;
    }

    public bool HasCaption
    {
      get
      {
        return hasCaption;
      }
      set
      {
        hasCaption = value;
        // Example: true gives Padding (2, 30, 2, 2), and false gives (2, 2, 2, 2).
        base.Padding = new Padding(PADDING_FORM, (hasCaption) ? CAPTION_HEIGHT : PADDING_FORM, PADDING_FORM, PADDING_FORM);
      }
    }
    /// <summary>
    /// Outside design mode the getter reports the native style, which the constructor set to None,
    /// while the setter only updates propogatedFormBorderStyle.
    /// </summary>
    public new FormBorderStyle FormBorderStyle
    {
      get
      {
        return base.FormBorderStyle;
      }
      set
      {
        if (myDesignMode)
          base.FormBorderStyle = value;
        else
          propogatedFormBorderStyle = value;
      }
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);
      // Each activation updates the shared active handle and repaints both affected borders.
      IAmActiveForm(this);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);

      if (systemMenu == IntPtr.Zero)
      {
        systemMenu = NativeMethods.GetSystemMenu(this.Handle, false);
      }

      int windowLong = NativeMethods.GetWindowLong(this.Handle, -16);
      // -524289 is the bitwise complement of 0x00080000, so this clears that bit at index -16. The
      // bit CreateParams sets while systemMenu is zero therefore lasts only until the menu handle
      // has been obtained.
      NativeMethods.SetWindowLong(this.Handle, -16, windowLong & -524289);
    }

    protected override System.Windows.Forms.CreateParams CreateParams
    {
      get
      {
        CreateParams createParams = base.CreateParams;

        if (NativeMethods.ExtendFrameIntoClientAreaSupported == false)
        {
          // Class style 0x00020000 is added only when frame extension is unsupported.
          createParams.ClassStyle |= 0x00020000;
        }

        // enable the system menu until it is acquired
        if (systemMenu == IntPtr.Zero)
        {
          createParams.Style |= 0x00080000;
        }

        return createParams;
      }
    }

    /// <summary>
    /// Forwarded to the footer panel when one exists; without a panel, OnPaintBackground reads
    /// _drawThemeFooter directly.
    /// </summary>
    public bool DrawThemeFooter
    {
      get { return _drawThemeFooter; }
      set
      {
        _drawThemeFooter = value;
        if (footerPanel != null)
          footerPanel.ShowFooter = value;
      }
    }

    /// <summary>
    /// Builds a closed outline of clR whose top and bottom corners are either 4 pixel staircases or
    /// square. Consecutive AddLine calls are joined. Example with clR (0, 0, 100, 50) and
    /// roundedTOP: the top edge runs from x 4 to 96, then steps through (96, 1), (98, 2) and (99,
    /// 4) before the right edge at x 100.
    /// </summary>
    public static GraphicsPath GetPathRadius4(Rectangle clR, bool roundedTOP, bool roundedBOTTOM)
    {
      GraphicsPath geometry = new GraphicsPath();

      geometry.AddLine(clR.X + 4, clR.Y, clR.Right - 4, clR.Y);

      if (roundedTOP)
      {
        geometry.AddLine(clR.Right - 4, clR.Y + 1, clR.Right - 2, clR.Y + 1);
        geometry.AddLine(clR.Right - 2, clR.Y + 1, clR.Right - 2, clR.Y + 2);
        geometry.AddLine(clR.Right - 1, clR.Y + 2, clR.Right - 1, clR.Y + 4);
      }
      else
      {
        geometry.AddLine(clR.Right - 4, clR.Y, clR.Right, clR.Y);
        geometry.AddLine(clR.Right, clR.Y, clR.Right, clR.Y + 4);
      }

      geometry.AddLine(clR.Right, clR.Y + 4, clR.Right, clR.Bottom - 4);

      if (roundedBOTTOM)
      {
        geometry.AddLine(clR.Right - 1, clR.Bottom - 4, clR.Right - 1, clR.Bottom - 2);
        geometry.AddLine(clR.Right - 2, clR.Bottom - 2, clR.Right - 2, clR.Bottom - 1);
        geometry.AddLine(clR.Right - 2, clR.Bottom - 1, clR.Right - 4, clR.Bottom - 1);
      }
      else
      {
        geometry.AddLine(clR.Right, clR.Bottom - 4, clR.Right, clR.Bottom);
        geometry.AddLine(clR.Right, clR.Bottom, clR.Right - 4, clR.Bottom);
      }

      geometry.AddLine(clR.Right - 4, clR.Bottom, clR.X + 4, clR.Bottom);

      if (roundedBOTTOM)
      {
        geometry.AddLine(clR.X + 4, clR.Bottom - 1, clR.X + 2, clR.Bottom - 1);
        geometry.AddLine(clR.X + 2, clR.Bottom - 1, clR.X + 2, clR.Bottom - 2);
        geometry.AddLine(clR.X + 1, clR.Bottom - 2, clR.X + 1, clR.Bottom - 4);
      }
      else
      {
        geometry.AddLine(clR.X + 4, clR.Bottom, clR.X, clR.Bottom);
        geometry.AddLine(clR.X, clR.Bottom, clR.X, clR.Bottom - 4);
      }

      geometry.AddLine(clR.X, clR.Bottom - 4, clR.X, clR.Y + 4);

      if (roundedTOP)
      {
        geometry.AddLine(clR.X + 1, clR.Y + 4, clR.X + 1, clR.Y + 2);
        geometry.AddLine(clR.X + 2, clR.Y + 2, clR.X + 2, clR.Y + 1);
        geometry.AddLine(clR.X + 2, clR.Y + 1, clR.X + 4, clR.Y + 1);
      }
      else
      {
        geometry.AddLine(clR.X, clR.Y + 4, clR.X, clR.Y);
        geometry.AddLine(clR.X, clR.Y, clR.X + 4, clR.Y);
      }

      geometry.CloseFigure();

      return geometry;
    }

    /// <summary>
    /// Same approach with a one pixel chamfer, which is always applied at all four corners.
    /// </summary>
    public static GraphicsPath GetPathRadius1(Rectangle clR)
    {
      GraphicsPath geometry = new GraphicsPath();

      geometry.AddLine(clR.X + 1, clR.Y, clR.Right - 1, clR.Y);


      geometry.AddLine(clR.Right - 1, clR.Y + 1, clR.Right, clR.Y + 1);
      geometry.AddLine(clR.Right, clR.Y + 1, clR.Right, clR.Bottom - 1);


      geometry.AddLine(clR.Right - 1, clR.Bottom - 1, clR.Right - 1, clR.Bottom);
      geometry.AddLine(clR.Right - 1, clR.Bottom, clR.X + 1, clR.Bottom);


      geometry.AddLine(clR.X + 1, clR.Bottom - 1, clR.X, clR.Bottom - 1);
      geometry.AddLine(clR.X, clR.Bottom - 1, clR.X, clR.Y + 1);


      geometry.AddLine(clR.X + 1, clR.Y + 1, clR.X + 1, clR.Y);

      geometry.CloseFigure();

      return geometry;
    }

    /// <summary>
    /// Paints in this order: base background, caption text and optional separator, the form-drawn
    /// footer when no panel is used, the border, and the close button. Any exception silently
    /// abandons the rest of the paint.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
      try
      {
        Graphics gr = e.Graphics;
        Rectangle clientRectangle = this.ClientRectangle;
        // OnResize clears the region, so the first paint after a resize rebuilds it at the new
        // client size.
        if (this.Region == null)
        {
          this.Region = new Region(clientRectangle);
        }

        base.OnPaintBackground(e);

        if (hasCaption)
        {
          // The caption text box starts 5 pixels in and 4 down, and its width loses 30 for the
          // close button or 4 otherwise. Example: a 386 wide client gives a 356 wide box when the
          // button is shown.
          Rectangle r = new Rectangle(clientRectangle.X + 4 + 1, 4, clientRectangle.Width, CAPTION_HEIGHT);
          if (AllowCloseButton)
            r.Width -= CAPTION_HEIGHT;
          else
            r.Width -= 4;

          System.Drawing.Brush fontBrush = (CustomForgroundBrush != null) ? CustomForgroundBrush : backgroundBrush;
          TextRenderer.DrawText(gr, this.Text, this.FormCaptionFont, r, ((SolidBrush)fontBrush).Color, TextFormatFlags.EndEllipsis);
          if (isDrawCaptionSeparator)
          {
            // Keeps the separator inside the caption strip: with a 1 pixel pen and a zero top it
            // lands on y 29.
            int y = clientRectangle.Top + CAPTION_HEIGHT - (int)captionSeparatorPen.Width;
            e.Graphics.DrawLine(captionSeparatorPen, clientRectangle.Left, y, clientRectangle.Right, y);
          }
        }


        if (!FixProblemWithBorder)
        {
          if (_drawThemeFooter)
          {
            DrawFooter(gr, this.ClientRectangle);
          }
        }



        System.Drawing.Pen borderPen = null;

        if (activeFormHandle == this.Handle)
        {
          //  window is active
          borderPen = ThemeManager.Instance.ActiveTheme.Brushes.WindowActiveBorderPen;
        }
        else
        {
          // window is not active
          borderPen = ThemeManager.Instance.ActiveTheme.Brushes.WindowBorderDefaultPen;
        }

        // A flashing form uses the default border pen, whichever form is active.
        if (this.IsFlashing)
          borderPen = ThemeManager.Instance.ActiveTheme.Brushes.WindowBorderDefaultPen;


        Rectangle borderRect = this.ClientRectangle;

        // DrawRectangle covers Width + 1 by Height + 1 pixels, so a 1 pixel border shrinks by one
        // to stay inside; wider pens are inset by one pixel on each side instead.
        if (borderPen.Width == 1.0F)
        {
          borderRect.Width--;
          borderRect.Height--;
        }
        else
        {
          borderRect.Inflate(-1, -1);
        }
        // With AllowBorder false the frame is drawn in the back color, which hides it.
        gr.DrawRectangle(this.AllowBorder ? borderPen : ColorExtensions.ToPen(this.BackColor), borderRect);

        int rightBorder = clientRectangle.Right;

        if (hasCaption && AllowCloseButton)
        {
          // The button sits flush against the top right. On hover it is filled and switched to the
          // hover image, which is centred in the rectangle.
          this.closeButtonRect.X = rightBorder - this.closeButtonRect.Width;
          Image image = this.closePanelDefaultButtonImage;

          if (this.prevState == ToggleState.Close)
          {
            gr.FillRectangle(this.closeButtonBackgroundHoverBrush, this.closeButtonRect);
            image = this.closePanelHoverButtonImage;
          }

          if (image != null)
          {
            gr.DrawImage(image, ThemeManager.CenterImageOrigin(this.closeButtonRect, image.Size));
          }
          rightBorder -= this.closeButtonRect.Width;
        }
        else
        {
          // An empty rectangle makes GetHoveredButton return None, so clicks there never close the
          // form.
          this.closeButtonRect = Rectangle.Empty;
        }
      }
      catch
      {
      }
    }


    /// <summary>
    /// Shows the window menu at a screen point and posts the chosen command back to form. An
    /// AdvancedForm with ForbidHeaderMenuDisplaying set gets no menu. Exceptions are swallowed.
    /// </summary>
    public static void ShowContextMenu(Form form, Point point, IntPtr wMenu)
    {
      try
      {
        if (form is AdvancedForm f &&
          f.ForbidHeaderMenuDisplaying)
          return;

        IntPtr handle = form.Handle;

        // Each item gets the flag 0 or 2. Close is always 0. Maximize and size start at 2 and
        // change to 0 only when the form is not maximized and can be sized. Minimize is 2 for an
        // AdvancedForm and 0 otherwise.
        NativeMethods.SetMenuDefaultItem(wMenu, 0xF060, 0);        // close
        NativeMethods.SetMenuDefaultItem(wMenu, 0xF030, 2);        // maximize
        NativeMethods.SetMenuDefaultItem(wMenu, 0xF000, 2);        // size
        if (form is AdvancedForm)
        {
          NativeMethods.SetMenuDefaultItem(wMenu, 0xF020, 2);      // minimize
        }
        else
        {
          NativeMethods.SetMenuDefaultItem(wMenu, 0xF020, 0);      // minimize
        }


        // set state
        if (form.WindowState != FormWindowState.Maximized)
        {
          // For an AdvancedForm the remembered style decides, because its native style is None;
          // other forms use their native style. None counts as sizable in both cases.
          bool sizingEnabled = false;

          if (form is AdvancedForm frm)
          {
            if (frm.propogatedFormBorderStyle == System.Windows.Forms.FormBorderStyle.Sizable ||
              frm.propogatedFormBorderStyle == System.Windows.Forms.FormBorderStyle.SizableToolWindow ||
              frm.propogatedFormBorderStyle == System.Windows.Forms.FormBorderStyle.None)
            {
              sizingEnabled = true;
            }
          }
          else if (form.FormBorderStyle == System.Windows.Forms.FormBorderStyle.Sizable ||
            form.FormBorderStyle == System.Windows.Forms.FormBorderStyle.SizableToolWindow ||
            form.FormBorderStyle == System.Windows.Forms.FormBorderStyle.None)
          {
            sizingEnabled = true;
          }

          if (sizingEnabled)
          {
            NativeMethods.SetMenuDefaultItem(wMenu, 0xF030, 0);    // maximize
            NativeMethods.SetMenuDefaultItem(wMenu, 0xF000, 0);    // size
          }

          // Move and restore take opposite flags depending on whether the form is maximized.
          NativeMethods.SetMenuDefaultItem(wMenu, 0xF010, 0);      // move
          NativeMethods.SetMenuDefaultItem(wMenu, 0xF120, 2);      // restore
        }
        else
        {
          NativeMethods.SetMenuDefaultItem(wMenu, 0xF010, 2);      // move
          NativeMethods.SetMenuDefaultItem(wMenu, 0xF120, 0);      // restore
        }

        // The return value is used as the chosen command, and 0 ends the method without posting
        // anything.
        uint selection = NativeMethods.TrackPopupMenu(wMenu, 0x00000100, point.X, point.Y, handle, IntPtr.Zero);
        if (selection == 0)
          return;

        // send the selected system command
        NativeMethods.PostMessage(handle, 0x112, new IntPtr(selection), IntPtr.Zero);
      }
      catch
      {

      }
    }



    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      // Clears the region so OnPaintBackground recreates it at the new size.
      this.Region = null;
    }


    private string helpTopic;

    public string HelpTopic
    {
      get { return helpTopic; }
      set
      {
        // Null leaves the current topic in place. A value for which Menus returns true clears the
        // topic, and any other value is stored as the result of Lookup.
        if (value == null)
          return;
        if (ThemeManager.Menus.Invoke(value))
        {
          helpTopic = null;
          return;
        }
        helpTopic = ThemeManager.Lookup.Invoke(value);
      }
    }

    public string Guid { get; private set; }

    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      // A non-empty topic is passed to Toolbars and the event is marked handled before the base
      // runs.
      if (!String.IsNullOrEmpty(helpTopic))
      {
        ThemeManager.Toolbars.Invoke(helpTopic);
        hevent.Handled = true;
      }
      base.OnHelpRequested(hevent);
    }

    protected override void Dispose(bool disposing)
    {
      // Runs whether or not disposing is true; for modeless forms it returns at once.
      RemoveHookShell();
      if (disposing)
        ThemeManager.Instance.RemoveThemeHandler(new RefreshCallback(ThemeChanged));
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Escape sets DialogResult to Cancel and Return sets it to OK, each returning true. Other
    /// keys, or a sender that is not a Form, return false.
    /// </summary>
    public static bool ProcessEscEnter(object sender, Keys keyData)
    {
      Form f = sender as Form;
      if (f != null)
      {
        if (keyData == System.Windows.Forms.Keys.Escape)
        {
          f.DialogResult = DialogResult.Cancel;
          return true;
        }
        if (keyData == System.Windows.Forms.Keys.Return)
        {
          f.DialogResult = DialogResult.OK;
          return true;
        }
        return false;
      }
      return false;
    }

    #region Code

    /// <summary>
    /// Designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Method initializes forms elements
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // AdvancedForm
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(386, 332);
      this.Name = "AdvancedForm";
      this.Text = "";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Dock-fill panel that holds the form's children when FixProblemWithBorder is on. It
    /// double-buffers, resets its region to its client area on resize, and paints the theme footer
    /// behind the children unless ShowFooter is off, swallowing paint exceptions.
    /// </summary>
    private class FooterPanel : Panel
    {
      protected override void OnResize(EventArgs eventargs)
      {
        base.OnResize(eventargs);

        this.Region = new Region(this.ClientRectangle);
      }

      public bool ShowFooter = true;

      public FooterPanel()
      {
        this.DoubleBuffered = true;
      }

      protected override void OnPaintBackground(PaintEventArgs e)
      {
        try
        {
          base.OnPaintBackground(e);

          if (Region == null)
          {
            Region = new Region(ClientRectangle);
          }

          if (ShowFooter)
          {
            DrawFooter(e.Graphics, this.ClientRectangle);
          }
        }
        catch
        {
        }
      }
    }
  }
}
