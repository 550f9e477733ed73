/*
 * A Windows Forms check box that paints its own square and label with pens, brushes and check-mark
 * images taken from the active theme instead of the system look. A static constructor builds these
 * shared resources once and registers the same loader as a callback with the theme manager. Mouse
 * enter and leave set a hover flag and repaint. OnPaint paints the background, then calls the
 * static DrawCheckBox, which picks a pen and brush by enabled, hover, checked and style, takes
 * per-scale-mode copies of them and draws fill, border and mark under a shared lock, before the
 * label is drawn to the right.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using App.Runtime;
using App.Shared;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Drawing;

namespace AdvancedControls;

[ComponentName("AdvancedCheckBox")]
public class AdvancedCheckBox : CheckBox, IIdentifiedItem
{
    private const int CheckBoxSize = 15;

    /// <summary>
    /// Selects the alternative set of pens, brushes, images and text brushes, both in DrawCheckBox
    /// and in the label colour chosen by OnPaint.
    /// </summary>
    public bool AlternativeStyle;

    /// <summary>
    /// Built once per instance in the constructor and reused by every paint: a single line,
    /// vertically centered, cut with an ellipsis when too long.
    /// </summary>
    private readonly StringFormat _textFormat;

    /// <summary>
    /// Set by OnMouseEnter and OnMouseLeave; DrawCheckBox uses it to choose the hover pens and
    /// brushes.
    /// </summary>
    private bool _mouseInside;

    private Color _customColor;

    /// <summary>
    /// Owned by this instance and replaced only by the CustomColor setter; when null, OnPaint falls
    /// back to the theme text brush.
    /// </summary>
    private Brush _customBrush;

    /// <summary>
    /// Static, so the drawing inside DrawCheckBox is serialized across every instance and every
    /// caller.
    /// </summary>
    private static readonly object DrawLock;

    private readonly string _guid;

    private TextRenderingHint _renderingHint;

    private static string _checkedImage;

    private static string _checkedDisabledImage;

    private static string _alternativeCheckedImage;

    private static string _alternativeCheckedDisabledImage;

    /// <summary>
    /// These static border pens and background brushes are shared by all instances and replaced
    /// together by LoadThemeResources; DrawCheckBox draws with per-scale-mode copies of them rather
    /// than the originals.
    /// </summary>
    private static Pen _borderDefaultPen;

    private static Pen _borderCheckedPen;

    private static Pen _borderHoverPen;

    private static Pen _borderHoverCheckedPen;

    private static Pen _borderDisabledPen;

    private static SolidBrush _backgroundDefaultBrush;

    private static SolidBrush _backgroundCheckedBrush;

    private static SolidBrush _backgroundHoverBrush;

    private static SolidBrush _backgroundHoverCheckedBrush;

    private static SolidBrush _backgroundDisabledBrush;

    /// <summary>
    /// Unlike the pens and background brushes, the text brushes are used directly by OnPaint
    /// without being copied.
    /// </summary>
    private static SolidBrush _textDefaultBrush;

    private static SolidBrush _textDisabledBrush;

    private static Pen _altBorderDefaultPen;

    private static Pen _altBorderCheckedPen;

    private static Pen _altBorderHoverPen;

    private static Pen _altBorderHoverCheckedPen;

    private static Pen _altBorderDisabledPen;

    private static SolidBrush _altBackgroundDefaultBrush;

    private static SolidBrush _altBackgroundCheckedBrush;

    private static SolidBrush _altBackgroundHoverBrush;

    private static SolidBrush _altBackgroundHoverCheckedBrush;

    private static SolidBrush _altBackgroundDisabledBrush;

    private static SolidBrush _altTextDefaultBrush;

    private static SolidBrush _altTextDisabledBrush;

    public string Guid => _guid;

    public TextRenderingHint RenderingHint
    {
        get
        {
            return _renderingHint;
        }
        set
        {
            _renderingHint = value;
        }
    }

    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public Color CustomColor
    {
        get
        {
            return _customColor;
        }
        set
        {
            _customColor = value;
            // The previous brush is disposed before being replaced, so each instance holds at most
            // one custom brush; Empty or Transparent leaves it null, which restores the theme
            // colour.
            _customBrush?.Dispose();
            if (_customColor == Color.Empty || _customColor == Color.Transparent)
            {
                _customBrush = null;
            }
            else
            {
                _customBrush = new SolidBrush(_customColor);
            }
        }
    }

    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public override Font Font
    {
        get
        {
            return base.Font;
        }
        set
        {
            base.Font = value;
        }
    }

    /// <summary>
    /// The getter always reports the default cursor and the setter ignores the value it is given,
    /// so the control's cursor cannot be changed.
    /// </summary>
    public override Cursor Cursor
    {
        get
        {
            return Cursors.Default;
        }
        set
        {
            base.Cursor = Cursors.Default;
        }
    }

    public AdvancedCheckBox()
    {
        // Each instance gets its own id once, exposed through Guid for IIdentifiedItem.
        _guid = SessionIdProvider.CreateSessionGuid();
        _textFormat = new StringFormat
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center,
            FormatFlags = StringFormatFlags.NoWrap,
            Trimming = StringTrimming.EllipsisCharacter
        };
    }

    static AdvancedCheckBox()
    {
        // The lock object is created before any resources are loaded, so it already exists by the
        // time anything can be drawn.
        DrawLock = new object();
        // The loader is registered as a callback with the theme manager and then also run at once,
        // so the static resources are filled in before the first paint.
        ThemeManager.Instance.AddBaseThemeHandler(new RefreshCallback(LoadThemeResources), true);
        LoadThemeResources();
    }

    private static void LoadThemeResources()
    {
        // These are resource keys; they are resolved to bitmaps by the active theme's GetBitmap
        // only at draw time, for the requested scale mode.
        _checkedImage = "components.checkbox.checkbox_checked.png";
        _checkedDisabledImage = "components.checkbox.checkbox_checked_disabled.png";
        _alternativeCheckedImage = "components.checkbox.checkbox_alternative_checked.png";
        _alternativeCheckedDisabledImage = "components.checkbox.checkbox_alternative_checked_disabled.png";
        ThemeColors colors = ThemeManager.Instance.ActiveTheme.Colors;
        _borderDefaultPen = ColorExtensions.ToPen(colors.CheckBoxBorderDefaultColor);
        _borderCheckedPen = ColorExtensions.ToPen(colors.CheckBoxBorderDefaultCheckedColor);
        _borderHoverCheckedPen = ColorExtensions.ToPen(colors.CheckBoxBorderHoverCheckedColor);
        _borderHoverPen = ColorExtensions.ToPen(colors.CheckBoxBorderHoverColor);
        _borderDisabledPen = ColorExtensions.ToPen(colors.CheckBoxBorderDisableColor);
        _backgroundDefaultBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxBackgroundDefaultColor);
        _backgroundCheckedBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxBackgroundDefaultCheckedColor);
        _backgroundHoverBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxBackgroundHoverColor);
        _backgroundHoverCheckedBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxBackgroundHoverCheckedColor);
        _backgroundDisabledBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxBackgroundDisableColor);
        _textDefaultBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxTextDefault);
        _textDisabledBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxTextDisable);
        _altBorderDefaultPen = ColorExtensions.ToPen(colors.CheckBoxAlternativeBorderDefaultColor);
        _altBorderCheckedPen = ColorExtensions.ToPen(colors.CheckBoxAlternativeBorderDefaultCheckedColor);
        _altBorderHoverCheckedPen = ColorExtensions.ToPen(colors.CheckBoxAlternativeBorderHoverCheckedColor);
        _altBorderHoverPen = ColorExtensions.ToPen(colors.CheckBoxAlternativeBorderHoverColor);
        _altBorderDisabledPen = ColorExtensions.ToPen(colors.CheckBoxAlternativeBorderDisableColor);
        _altBackgroundDefaultBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxAlternativeBackgroundDefaultColor);
        _altBackgroundCheckedBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxAlternativeBackgroundDefaultCheckedColor);
        _altBackgroundHoverBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxAlternativeBackgroundHoverColor);
        _altBackgroundHoverCheckedBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxAlternativeBackgroundHoverCheckedColor);
        _altBackgroundDisabledBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxAlternativeBackgroundDisableColor);
        _altTextDefaultBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxAlternativeTextDefault);
        _altTextDisabledBrush = ColorExtensions.ToSolidBrush(colors.CheckBoxAlternativeTextDisable);
    }

    protected override void OnMouseEnter(EventArgs eventargs)
    {
        base.OnMouseEnter(eventargs);
        _mouseInside = true;
        // Refresh repaints straight away, so the hover colours appear as soon as the pointer
        // crosses the edge.
        Refresh();
    }

    protected override void OnMouseLeave(EventArgs eventargs)
    {
        base.OnMouseLeave(eventargs);
        _mouseInside = false;
        Refresh();
    }

    private static Pen ClonePen(Pen source, ScaleMode thread)
    {
        // A null source gives a null result instead of a call to ResourceCloner.
        return source == null ? null : ResourceCloner.GetPenForThread(source, thread);
    }

    private static Brush CloneBrush(SolidBrush source, ScaleMode thread)
    {
        return source == null ? null : ResourceCloner.GetBrushForThread(source, thread);
    }

    /// <summary>
    /// All state comes in as parameters, so the method depends on no instance. Disabled takes
    /// priority over hover, and hover over normal; the checked state changes the colours only for
    /// hover and normal. For example, enabled, hovered, checked and alternative gives
    /// _altBorderHoverCheckedPen and _altBackgroundHoverCheckedBrush.
    /// </summary>
    public static void DrawCheckBox(System.Drawing.Graphics gr, Rectangle checkRect, CheckState CheckState, bool Enabled, bool mouseInside, bool isAlternativeStyle, ScaleMode thread)
    {
        string resource;
        if (isAlternativeStyle)
        {
            resource = (Enabled ? _alternativeCheckedImage : _alternativeCheckedDisabledImage);
        }
        else
        {
            resource = (Enabled ? _checkedImage : _checkedDisabledImage);
        }
        // A mark image is fetched only for Checked; Unchecked and Indeterminate draw just the
        // frame.
        Image image = ((CheckState == CheckState.Checked) ? ThemeManager.Instance.ActiveTheme.GetBitmap(resource, thread) : null);
        bool isChecked = CheckState == CheckState.Checked;
        Pen pen;
        Brush brush;
        if (!Enabled)
        {
            if (isAlternativeStyle)
            {
                pen = ClonePen(_altBorderDisabledPen, thread);
                brush = CloneBrush(_altBackgroundDisabledBrush, thread);
            }
            else
            {
                pen = ClonePen(_borderDisabledPen, thread);
                brush = CloneBrush(_backgroundDisabledBrush, thread);
            }
        }
        else if (mouseInside)
        {
            if (isAlternativeStyle)
            {
                pen = ClonePen(isChecked ? _altBorderHoverCheckedPen : _altBorderHoverPen, thread);
                brush = CloneBrush(isChecked ? _altBackgroundHoverCheckedBrush : _altBackgroundHoverBrush, thread);
            }
            else
            {
                pen = ClonePen(isChecked ? _borderHoverCheckedPen : _borderHoverPen, thread);
                brush = CloneBrush(isChecked ? _backgroundHoverCheckedBrush : _backgroundHoverBrush, thread);
            }
        }
        else if (isAlternativeStyle)
        {
            pen = ClonePen(isChecked ? _altBorderCheckedPen : _altBorderDefaultPen, thread);
            brush = CloneBrush(isChecked ? _altBackgroundCheckedBrush : _altBackgroundDefaultBrush, thread);
        }
        else
        {
            pen = ClonePen(isChecked ? _borderCheckedPen : _borderDefaultPen, thread);
            brush = CloneBrush(isChecked ? _backgroundCheckedBrush : _backgroundDefaultBrush, thread);
        }
        Rectangle r = checkRect;
        // The fill rectangle is one pixel shorter than the border rectangle, for example 15 by 14
        // inside a 15 by 15 border.
        r.Height--;
        lock (DrawLock)
        {
            // The fill is drawn first with a brush only, then the border with a pen only, so the
            // outline lies on top of the fill.
            ThemeManager.DrawButtonFrame(gr, brush, null, r, null, AdvancedButtonGroupLocation.None, true, 2);
            ThemeManager.DrawButtonFrame(gr, null, pen, checkRect, null, AdvancedButtonGroupLocation.None, true, 2);
            if (image != null)
            {
                // The mark is drawn at its native size, offset by 2 and 4 pixels; a box at (3, 4)
                // puts it at (5, 8).
                gr.DrawImageUnscaled(image, new Rectangle(checkRect.X + 2, checkRect.Y + 4, checkRect.Width, checkRect.Height));
            }
        }
    }

    protected override void OnPaint(PaintEventArgs pevent)
    {
        pevent.Graphics.TextRenderingHint = RenderingHint;
        // Only the background is painted and base.OnPaint is not called, so the standard check box
        // glyph and text never appear.
        base.OnPaintBackground(pevent);
        // A 15 by 15 box at x 3, vertically centred: a Height of 24 gives y 4, and a Height of 23
        // gives y 3 through integer division.
        Rectangle rectangle = new Rectangle(3, base.Height / 2 - 8, 15, 15);
        // The default ScaleMode is passed, so the bitmap and copied pens and brushes are the ones
        // for that mode.
        DrawCheckBox(pevent.Graphics, rectangle, CheckState, Enabled, _mouseInside, AlternativeStyle, default(ScaleMode));
        // Moving X from 3 to 5 moves Right from 18 to 20, where the label starts.
        rectangle.X += 2;
        Brush brush;
        // The custom brush applies only while enabled; a disabled box always uses the theme's
        // disabled text brush.
        if (Enabled)
        {
            if (_customBrush != null)
            {
                brush = _customBrush;
            }
            else if (AlternativeStyle)
            {
                brush = _altTextDefaultBrush;
            }
            else
            {
                brush = _textDefaultBrush;
            }
        }
        else if (AlternativeStyle)
        {
            brush = _altTextDisabledBrush;
        }
        else
        {
            brush = _textDisabledBrush;
        }
        // The label rectangle spans the full control height, so the centered line alignment lines
        // the text up with the box; its width is the control width minus the box width.
        pevent.Graphics.DrawString(Text, Font, brush, new Rectangle(rectangle.Right, 0, base.Width - rectangle.Width, base.Height), _textFormat);
    }
}
