/*
 * Draws the heatmap area's empty-state message: a text picked from EmptyState, with an info icon
 * to its left when there is room. Draw takes its texts from Localize and uses the icon only after
 * ThemeChanged has loaded it.
 */
using System;
using System.Drawing;
using static com.TalnoNor.Trading.util.Utils;
using Core2;
using Heatmap2;
using HeatmapMessages;
using GradationScale;
using HeatmapTypes;
using Rendering;
using Resources;
using ImageSizeMode = App.Runtime.ScaleMode;

namespace HeatmapMessages
{
  internal class HeatmapMessageRenderer : HeatmapPainterBase, IThemeCapability, ILocalizable
  {
    private readonly HeatmapAreaControl heatmapAreaControl;
    /// <summary>
    /// Starts as Initial, which GetMessageText treats the same as no data.
    /// </summary>
    private EmptyStateKind emptyState;
    private ImageResource infoImage;
    private string noDataText;
    private string noDataForFilterText;
    private string waitingDataText;

    public HeatmapMessageRenderer(HeatmapAreaControl heatmapAreaControl)
    {
      this.emptyState = EmptyStateKind.Initial;
      this.heatmapAreaControl = heatmapAreaControl;
    }

    public EmptyStateKind EmptyState
    {
      get
      {
        return this.emptyState;
      }
      set
      {
        this.emptyState = value;
      }
    }

    public override void Draw(Graphics gr, Point mousePoint)
    {
      Rectangle clientRectangle = this.heatmapAreaControl.ClientRectangle;
      Font font = this.heatmapAreaControl.Font;
      string message = this.GetMessageText();
      // Left edge of the icon-plus-text block centred in the client area, with 42 pixels kept
      // between the block's left edge and the text. For a width of 400 and a text 200 wide, (400 -
      // 200 - 42) / 2 = 79, so the icon is drawn at x 79 and the text at 121.
      int num = (clientRectangle.Width - (int) gr.MeasureString(message, font).Width - 42) / 2;
      // If the block does not fit (num 0 or less) or no icon is loaded, the text alone is centred
      // and cut off with an ellipsis.
      if (num > 0 && this.infoImage != null)
      {
        gr.DrawImageUnscaled(this.infoImage.GetImage(ImageSizeMode.Default), num, clientRectangle.Height / 2 - 16);
        gr.DrawString(message, font, AppContext2.Instance.ThemeColors.Brushes.LabelForeBrush, (float) (num + 42), (float) (clientRectangle.Height / 2 - font.Height / 2));
      }
      else
      {
        gr.DrawString(message, font, AppContext2.Instance.ThemeColors.Brushes.LabelForeBrush, (RectangleF) clientRectangle, RenderResources.CenteredEllipsisFormat);
      }
    }

    public void Localize()
    {
      this.noDataText = Charting.Localization2.Translate("panel.Heatmap.InfoText.NoData");
      this.noDataForFilterText = Charting.Localization2.Translate("panel.Heatmap.InfoText.NoDataForCurrentFilter");
      this.waitingDataText = Charting.Localization2.Translate("panel.Heatmap.InfoText.WaitingData");
    }

    public void ThemeChanged()
    {
      this.infoImage = new ImageResource("i_messagebox.32x32_icon_info.png");
    }

    private string GetMessageText()
    {
      // WaitingData and NoDataForCurrentFilter have their own texts; every other state, Initial
      // included, shows the no-data text.
      switch (this.EmptyState)
      {
        case EmptyStateKind.WaitingData:
          return this.waitingDataText;
        case EmptyStateKind.NoDataForCurrentFilter:
          return this.noDataForFilterText;
        default:
          return this.noDataText;
      }
    }

    /// <summary>
    /// This painter has no settings to apply; any call throws.
    /// </summary>
    public override void ApplySettings()
    {
      throw new NotSupportedException();
    }
  }
}
