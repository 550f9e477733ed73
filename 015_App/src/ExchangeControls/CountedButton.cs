/*
 * Draws a fixed-height 24-pixel button whose text is the item's label, followed by the badge count
 * in parentheses when that count is nonzero. Its width is recomputed from that text whenever the
 * count or the parent font changes. Painting picks one of three frame styles from the selected and
 * hovered flags, using brushes kept in fields. The foreground and selected-background brushes are
 * rebuilt by ThemeChanged, while the parent background brush follows the parent's colour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Core2;
using Resources;
using IThemeChangeListener = Resources.IThemeable;

namespace ExchangeControls
{
  internal class CountedButton : Control, IThemeChangeListener
  {
    private readonly ProductInfo item;
    /// <summary>
    /// Built once from the item's colour; it fills the frame in the normal and hovered states.
    /// </summary>
    private readonly SolidBrush unreadBrush;
    private readonly Pen unreadPen;
    private readonly StringFormat textFormat;
    /// <summary>
    /// Stays null while the control has no parent.
    /// </summary>
    private SolidBrush parentBackBrush;
    private SolidBrush defaultForeBrush;
    private SolidBrush selectedForeBrush;
    private SolidBrush selectedBackBrush;
    private int badgeCount;
    private bool isSelected;
    private bool isHovered;

    public int ItemCount => this.item.tagStoryId;

    public int BadgeCount
    {
      get => this.badgeCount;
      set
      {
        // The width is recomputed before repainting so the new text fits; for example, a count of
        // 3 turns "News" into "News (3)".
        this.badgeCount = value;
        this.updateButtonSize();
        this.Invalidate();
      }
    }

    public bool IsSelected
    {
      get => this.isSelected;
      set
      {
        this.isSelected = value;
        this.Invalidate();
      }
    }

    public bool IsHovered
    {
      get => this.isHovered;
      set
      {
        this.isHovered = value;
        this.Invalidate();
      }
    }

    public CountedButton(ProductInfo item)
    {
      // Centres the text both ways inside the client rectangle without trimming it.
      this.textFormat = new StringFormat()
      {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.None
      };
      this.DoubleBuffered = true;
      this.Height = 24;
      // The item must be assigned before updateButtonSize runs, since the label is read from it;
      // ThemeChanged then creates the foreground brushes before the first paint.
      this.item = item;
      this.unreadBrush = BrushFactory.CreateSolidBrush(item.tagStoryUnread);
      this.unreadPen = BrushFactory.CreatePen(item.tagStoryUnread);
      this.updateButtonSize();
      this.ThemeChanged();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Rectangle clientRectangle = this.ClientRectangle;
      string text = this.calculateStoriesCountString();
      // The text brush depends only on selection, so a hovered but unselected button keeps the
      // default foreground.
      Brush brush = this.IsSelected ? this.selectedForeBrush : this.defaultForeBrush;
      if (this.IsSelected)
        App.Runtime.ThemeManager.DrawButtonFrame(e.Graphics, this.parentBackBrush, this.unreadPen, clientRectangle, (Image) null, AdvancedButtonGroupLocation.Left, true, 7);
      else if (this.IsHovered)
      {
        // A hovered button draws two frames, the item-colour fill and then the selected background
        // over it, in this order.
        App.Runtime.ThemeManager.DrawButtonFrame(e.Graphics, this.unreadBrush, (Pen) null, clientRectangle, (Image) null, AdvancedButtonGroupLocation.Left, true, 7);
        App.Runtime.ThemeManager.DrawButtonFrame(e.Graphics, this.selectedBackBrush, (Pen) null, clientRectangle, (Image) null, AdvancedButtonGroupLocation.Left, true, 7);
      }
      else
        App.Runtime.ThemeManager.DrawButtonFrame(e.Graphics, this.unreadBrush, (Pen) null, clientRectangle, (Image) null, AdvancedButtonGroupLocation.Left, true, 7);
      e.Graphics.DrawString(text, this.Font, brush, (RectangleF) clientRectangle, this.textFormat);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      this.IsHovered = true;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      this.IsHovered = false;
    }

    protected override void OnParentFontChanged(EventArgs e)
    {
      base.OnParentFontChanged(e);
      // Adopts the parent's font and remeasures, because the width depends on the font.
      this.Font = this.Parent?.Font;
      this.updateButtonSize();
    }

    protected override void OnParentBackColorChanged(EventArgs e)
    {
      base.OnParentBackColorChanged(e);
      this.parentBackBrush = this.Parent != null ? BrushFactory.CreateSolidBrush(this.Parent.BackColor) : (SolidBrush) null;
    }

    protected override void OnParentChanged(EventArgs e)
    {
      base.OnParentChanged(e);
      this.parentBackBrush = this.Parent != null ? BrushFactory.CreateSolidBrush(this.Parent.BackColor) : (SolidBrush) null;
    }

    private void updateButtonSize()
    {
      using (Graphics graphics = this.CreateGraphics())
      {
        // SizeF.ToSize truncates, so a measured width of 40.7 gives 40 + 6 = 46 pixels.
        int width = graphics.MeasureString(this.calculateStoriesCountString(), this.Font).ToSize().Width + 6;
        this.Width = width;
      }
    }

    private string calculateStoriesCountString()
    {
      // A zero count shows only the label, with no "(0)" suffix.
      return this.BadgeCount == 0 ? this.item.tagStoryText : string.Format("{0} ({1})", (object) this.item.tagStoryText, (object) this.BadgeCount);
    }

    public void ThemeChanged()
    {
      com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
      this.defaultForeBrush = BrushFactory.CreateSolidBrush(colors.NotificationCarouselItem_Default_ForegroundColor);
      this.selectedForeBrush = BrushFactory.CreateSolidBrush(colors.NotificationCarouselItem_Selected_ForegroundColor);
      this.selectedBackBrush = BrushFactory.CreateSolidBrush(colors.NotificationCarouselItem_Selected_BackgroundColor);
    }
  }
}
