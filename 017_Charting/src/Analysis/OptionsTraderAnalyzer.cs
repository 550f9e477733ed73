/*
 * Draws two thick horizontal bands just below a chart window's client area, labelled σ and 2σ, and
 * exposes its settings as property items. UpdateStatistics asks optionTrader for two results, with
 * 1.0 and 2.0 as the second argument, and stores each result's two ends in the min and max fields.
 * Draw shows nothing until one of those ends is non-zero and ColoringMethod is
 * HistoricalVolatility. Properties builds the items from the current fields, and callBack copies
 * edited values back by the same keys. callBack does not recompute the band ends itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using Charting;
using ChartStyles;
using ConversionOptions = global::Charting.RenderSettings;
namespace Analysis
{
  public class OptionsTraderAnalyzer : ChartIndicatorBase
  {
    /// <summary>
    /// greenLinePen and greenBrush paint the σ band and its labels, and cyanLinePen and cyanBrush
    /// the 2σ band and its labels. All four start as Color.Empty and get colors in the constructor,
    /// ThemeChanged or callBack.
    /// </summary>
    private Pen greenLinePen;
    private Pen cyanLinePen;
    private SolidBrush greenBrush;
    private SolidBrush cyanBrush;
    private Font labelFont;
    /// <summary>
    /// Band ends in chart values. All four stay zero until UpdateStatistics gets two non-null
    /// results, and Draw reads all zero as nothing to show.
    /// </summary>
    private double minLeft;
    private double minRight;
    private double maxLeft;
    private double maxRight;
    /// <summary>
    /// Draw paints only when this is HistoricalVolatility, and Properties sets the flag on the four
    /// dependent items by the same test.
    /// </summary>
    private __n3f610341572e336bde1169bc.__nb361ede055efb6092f7c2f89 ColoringMethod;
    private __n3f610341572e336bde1169bc.__n4f13092d890c46d6326e5bf2 priceType;
    private double currentPercents;
    private __n3f610341572e336bde1169bc.__n9527c3022202c6376a68c4dd optionTrader;

    public OptionsTraderAnalyzer(__n3f610341572e336bde1169bc.__n9527c3022202c6376a68c4dd optionTrader)
    {
      this.greenLinePen = new Pen(Color.Empty);
      this.cyanLinePen = new Pen(Color.Empty);
      this.greenBrush = new SolidBrush(Color.Empty);
      this.cyanBrush = new SolidBrush(Color.Empty);
      this.ColoringMethod = __n3f610341572e336bde1169bc.__nb361ede055efb6092f7c2f89.HistoricalVolatility;
      this.currentPercents = 30.0;
      this.greenLinePen.Color = Color.FromArgb(76, 65, byte.MaxValue, 151);
      this.cyanLinePen.Color = Color.FromArgb(76, 0, 237, byte.MaxValue);
      this.greenLinePen.Width = this.cyanLinePen.Width = 17f;
      this.labelFont = AppHost.AppContext2.__n1726a305706235c2965a0b20().__nfaa755ef422f60b294179d41().__n96d125b3837960c7ec6897b7();
      this.optionTrader = optionTrader;
      // Runs here because the label brushes are still Color.Empty at this point.
      this.ThemeChanged();
    }

    public override void ThemeChanged()
    {
      // Both label brushes get one color: white for the Dark theme, otherwise RGB 34,34,34. This
      // replaces any label colors set through callBack.
      this.greenBrush.Color = this.cyanBrush.Color = AppHost.AppContext2.__n1726a305706235c2965a0b20().__nc0c339170ebaa2456c605a1a() == ThemeCode.Dark ? Color.FromArgb((int) byte.MaxValue, (int) byte.MaxValue, (int) byte.MaxValue) : Color.FromArgb(34, 34, 34);
    }

    public void UpdateStatistics()
    {
      // The result for 1.0 fills minLeft and minRight, drawn as the σ band. The result for 2.0
      // fills maxLeft and maxRight, drawn as the 2σ band.
      __n3f610341572e336bde1169bc.__n7548fdfca422e38d57fe9f0d averageDataForDuration1 = this.optionTrader.__n842ff29b0af971cea5e2c6d0(this.priceType, 1.0, this.currentPercents);
      __n3f610341572e336bde1169bc.__n7548fdfca422e38d57fe9f0d averageDataForDuration2 = this.optionTrader.__n842ff29b0af971cea5e2c6d0(this.priceType, 2.0, this.currentPercents);
      // If either result is null all four old values are kept, so the two bands always come from
      // the same call.
      if (averageDataForDuration1 == null || averageDataForDuration2 == null)
        return;
      this.minLeft = Utils.__n36e2799ffcc205e2cf9af2ae(averageDataForDuration1.__na336fa04f6ebb0d67cc3ea0d(), 0.0);
      this.minRight = Utils.__n36e2799ffcc205e2cf9af2ae(averageDataForDuration1.__n5121a2bdfd2dd103e7319600(), 0.0);
      this.maxLeft = Utils.__n36e2799ffcc205e2cf9af2ae(averageDataForDuration2.__na336fa04f6ebb0d67cc3ea0d(), 0.0);
      this.maxRight = Utils.__n36e2799ffcc205e2cf9af2ae(averageDataForDuration2.__n5121a2bdfd2dd103e7319600(), 0.0);
    }

    private bool hasMeans
    {
      get
      {
        // True if any of the four ends is non-zero. Ends that are exactly zero on both bands count
        // as no data.
        return this.minLeft != 0.0 || this.minRight != 0.0 || this.maxLeft != 0.0 || !(this.maxRight == 0.0);
      }
    }

    /// <summary>
    /// Clamps a pixel X into [area.X, area.Right], so band ends off screen are pinned to the
    /// window's edge. With area from 10 to 500, -40 becomes 10 and 620 becomes 500.
    /// </summary>
    private float ValidateX(float position, Rectangle area)
    {
      if ((double) position < (double) area.X)
        return (float) area.X;
      return (double) position > (double) area.Right ? (float) area.Right : position;
    }

    public override void Draw(Graphics gr, ChartWindow wnd, ChartWindowManager windowsContainer, object advParams = null)
    {
      if (this.ColoringMethod != __n3f610341572e336bde1169bc.__nb361ede055efb6092f7c2f89.HistoricalVolatility || !this.hasMeans || !this.Visible)
        return;
      Rectangle bounds = wnd.ClientRectangle;
      // Each end is converted through the window's fie and then clamped. A band lying fully off
      // one side shrinks onto that edge.
      float maxLeftX = (float) wnd.fie.__n84cfae9b5d274466348d3427((Decimal) this.maxLeft, (ConversionOptions) null);
      float maxRightX = (float) wnd.fie.__n84cfae9b5d274466348d3427((Decimal) this.maxRight, (ConversionOptions) null);
      float minLeftX = (float) wnd.fie.__n84cfae9b5d274466348d3427((Decimal) this.minLeft, (ConversionOptions) null);
      float minRightX = (float) wnd.fie.__n84cfae9b5d274466348d3427((Decimal) this.minRight, (ConversionOptions) null);
      maxLeftX = this.ValidateX(maxLeftX, bounds);
      maxRightX = this.ValidateX(maxRightX, bounds);
      minLeftX = this.ValidateX(minLeftX, bounds);
      minRightX = this.ValidateX(minRightX, bounds);
      // The 2σ band is drawn first, so the σ band lies over it where they overlap. Both sit at
      // Bottom + 30, outside the client rectangle, and the labels are placed at Bottom + 23.
      gr.DrawLine(this.cyanLinePen, maxLeftX, (float) (wnd.ClientRectangle.Bottom + 30), maxRightX, (float) (wnd.ClientRectangle.Bottom + 30));
      gr.DrawLine(this.greenLinePen, minLeftX, (float) (wnd.ClientRectangle.Bottom + 30), minRightX, (float) (wnd.ClientRectangle.Bottom + 30));
      // A left-end label is skipped when its end is pinned to the left edge or within 15 px of the
      // right edge. Right-end labels are drawn 10 or 17 px left of their end and use the mirrored
      // test. With X 0 and Right 500, a minRightX of 12 gets no label.
      if ((double) minLeftX > (double) bounds.X && (double) minLeftX < (double) bounds.Right - 15.0)
        gr.DrawString("σ", this.labelFont, (Brush) this.greenBrush, minLeftX, (float) (wnd.ClientRectangle.Bottom + 23));
      if ((double) maxLeftX > (double) bounds.X && (double) maxLeftX < (double) bounds.Right - 15.0)
        gr.DrawString("2σ", this.labelFont, (Brush) this.cyanBrush, maxLeftX, (float) (wnd.ClientRectangle.Bottom + 23));
      if ((double) minRightX > (double) bounds.X + 15.0 && (double) minRightX < (double) bounds.Right)
        gr.DrawString("σ", this.labelFont, (Brush) this.greenBrush, (float) ((double) minRightX - 10.0), (float) (wnd.ClientRectangle.Bottom + 23));
      // This early return is the same test as the σ right label: the 2σ label is drawn only when
      // maxRightX is more than 15 px right of X and left of Right.
      if ((double) maxRightX <= (double) bounds.X + 15.0 || (double) maxRightX >= (double) bounds.Right)
        return;
      gr.DrawString("2σ", this.labelFont, (Brush) this.cyanBrush, (float) ((double) maxRightX - 17.0), (float) (wnd.ClientRectangle.Bottom + 23));
    }

    /// <summary>
    /// Built fresh on each read from the current fields, so edits reach the indicator only through
    /// callBack, which looks items up by these same keys. All five items get the same str in
    /// __n84ef154e96b40e15e710ae06.
    /// </summary>
    public override ArrayList Properties
    {
      get
      {
        ArrayList arrayList = new ArrayList();
        string str = "#2#" + Localizer.__n26c95e9aacd01c8c413fba40("property.View");
        // ColoringMethod goes out as an int with combo values 0 and 1. callBack casts the chosen
        // int straight back to the enum, so these values are read as its underlying values.
        PropertyItem property1 = new PropertyItem("OptionsTraderAnalyzer.ColoringMethod", (object) (int) this.ColoringMethod, 185, "property.Options analyzer");
        property1.__nc886bc6262302a859163d5fb = 0;
        property1.__nc75f4c28d7117cb51695ecb2 = 1;
        property1.__n84ef154e96b40e15e710ae06 = str;
        property1.__n7f6eac47f3bdfcfe6f3a0c8a = new object[2]{ (object) new Utils.ComboItem(Localizer.__n26c95e9aacd01c8c413fba40("OptionsTraderAnalyzer.None"), (object) 0), (object) new Utils.ComboItem(Localizer.__n26c95e9aacd01c8c413fba40("OptionsTraderAnalyzer.HistoricalVolatility"), (object) 1) };
        // These are the keys of the four items that follow, each of which gets its
        // __n08068ad98770b287471f0e69 flag from ColoringMethod.
        property1.__n6b4a744a55c73627b47ace93.AddRange((IEnumerable<string>) new string[4]{ "OptionsTraderAnalyzer.HV.CurrentPercents", "OptionsTraderAnalyzer.HV.PriceType", "OptionsTraderAnalyzer.HV.STDColor", "OptionsTraderAnalyzer.HV.2xSTDColor" });
        property1.__n3ffad11215161126a96a8f63 = PropertyEditorKind.ComboBox;
        arrayList.Add((object) property1);
        PropertyItem property2 = new PropertyItem("OptionsTraderAnalyzer.HV.CurrentPercents", (object) this.currentPercents, 200, "property.Options analyzer");
        property2.__n6a3a39b0f7063eb8b5a13caa(0.0);
        property2.__n31f7d6dbb5b94618597bff55(1000.0);
        property2.__nfc7f216bed26945c690f11bb(0.1);
        property2.__n3c531ca13e70c004d184a6a4(1);
        property2.__nc75f4c28d7117cb51695ecb2 = 2;
        property2.__n84ef154e96b40e15e710ae06 = str;
        // The optionTrader method is attached only when optionTrader is set, but the item is added
        // either way.
        if (this.optionTrader != null)
          property2.__n7f6eac47f3bdfcfe6f3a0c8a = new object[1]{ (object) new Func<Decimal>(this.optionTrader.__n87abc66025c0cfc71720dbc3) };
        property2.__nd608bf9d82fc7a01f64ebe2d = (object) 1;
        // True only while ColoringMethod is HistoricalVolatility. The same test is repeated for
        // the price type and both color items.
        property2.__n08068ad98770b287471f0e69 = this.ColoringMethod == __n3f610341572e336bde1169bc.__nb361ede055efb6092f7c2f89.HistoricalVolatility;
        arrayList.Add((object) property2);
        // priceType goes out as an int with combo entries 0 to 3, cast back to the enum in
        // callBack.
        PropertyItem property3 = new PropertyItem("OptionsTraderAnalyzer.HV.PriceType", (object) (int) this.priceType, 185, "property.Options analyzer");
        property3.__n7f6eac47f3bdfcfe6f3a0c8a = new object[4]{ (object) new Utils.ComboItem(Localizer.__n26c95e9aacd01c8c413fba40("OptionsTraderAnalyzer.HV.PriceType.Last"), (object) 0), (object) new Utils.ComboItem(Localizer.__n26c95e9aacd01c8c413fba40("OptionsTraderAnalyzer.HV.PriceType.(Bid+Ask)/2"), (object) 1), (object) new Utils.ComboItem(Localizer.__n26c95e9aacd01c8c413fba40("OptionsTraderAnalyzer.HV.PriceType.OHLC/4"), (object) 2), (object) new Utils.ComboItem(Localizer.__n26c95e9aacd01c8c413fba40("OptionsTraderAnalyzer.HV.PriceType.OHL/3"), (object) 3) };
        property3.__nc886bc6262302a859163d5fb = 0;
        property3.__nc75f4c28d7117cb51695ecb2 = 3;
        property3.__n84ef154e96b40e15e710ae06 = str;
        property3.__n08068ad98770b287471f0e69 = this.ColoringMethod == __n3f610341572e336bde1169bc.__nb361ede055efb6092f7c2f89.HistoricalVolatility;
        property3.__nd608bf9d82fc7a01f64ebe2d = (object) 1;
        arrayList.Add((object) property3);
        // Each color item pairs a brush color with a pen color taken from the fields, and callBack
        // splits the pair back into brush and pen.
        PropertyItem property4 = new PropertyItem("OptionsTraderAnalyzer.HV.STDColor", (object) new ColorPair(this.greenBrush.Color, this.greenLinePen.Color), 183, "property.Options analyzer");
        property4.__nc75f4c28d7117cb51695ecb2 = 4;
        property4.__n84ef154e96b40e15e710ae06 = str;
        property4.__n08068ad98770b287471f0e69 = this.ColoringMethod == __n3f610341572e336bde1169bc.__nb361ede055efb6092f7c2f89.HistoricalVolatility;
        property4.__nd608bf9d82fc7a01f64ebe2d = (object) 1;
        arrayList.Add((object) property4);
        PropertyItem property5 = new PropertyItem("OptionsTraderAnalyzer.HV.2xSTDColor", (object) new ColorPair(this.cyanBrush.Color, this.cyanLinePen.Color), 183, "property.Options analyzer");
        property5.__nc75f4c28d7117cb51695ecb2 = 5;
        property5.__n84ef154e96b40e15e710ae06 = str;
        property5.__n08068ad98770b287471f0e69 = this.ColoringMethod == __n3f610341572e336bde1169bc.__nb361ede055efb6092f7c2f89.HistoricalVolatility;
        property5.__nd608bf9d82fc7a01f64ebe2d = (object) 1;
        arrayList.Add((object) property5);
        return arrayList;
      }
    }

    /// <summary>
    /// Each key is looked up and applied only if present. The first three also need a value of the
    /// expected type and are ignored otherwise.
    /// </summary>
    public override void callBack(ArrayList v)
    {
      PropertyItem property1 = PropertyItem.__n15cc978ea4aca51199574e49(v, "OptionsTraderAnalyzer.ColoringMethod");
      if (property1 != null && property1.__n52a838dbc41e7db394fb808d() is int)
        this.ColoringMethod = (__n3f610341572e336bde1169bc.__nb361ede055efb6092f7c2f89) (int) property1.__n52a838dbc41e7db394fb808d();
      PropertyItem property2 = PropertyItem.__n15cc978ea4aca51199574e49(v, "OptionsTraderAnalyzer.HV.CurrentPercents");
      if (property2 != null && property2.__n52a838dbc41e7db394fb808d() is double)
        this.currentPercents = (double) property2.__n52a838dbc41e7db394fb808d();
      PropertyItem property3 = PropertyItem.__n15cc978ea4aca51199574e49(v, "OptionsTraderAnalyzer.HV.PriceType");
      if (property3 != null && property3.__n52a838dbc41e7db394fb808d() is int)
        this.priceType = (__n3f610341572e336bde1169bc.__n4f13092d890c46d6326e5bf2) (int) property3.__n52a838dbc41e7db394fb808d();
      PropertyItem property4 = PropertyItem.__n15cc978ea4aca51199574e49(v, "OptionsTraderAnalyzer.HV.STDColor");
      // Unlike the three items above, the color values are cast to ColorPair without an is check.
      if (property4 != null)
      {
        ColorPair colorPair = (ColorPair) property4.__n52a838dbc41e7db394fb808d();
        this.greenBrush.Color = colorPair.__nd33fa3850ca81cb4bd5079b6();
        this.greenLinePen.Color = colorPair.__n66c702d7d4b7c4184dae33e2();
      }
      PropertyItem property5 = PropertyItem.__n15cc978ea4aca51199574e49(v, "OptionsTraderAnalyzer.HV.2xSTDColor");
      if (property5 == null)
        return;
      ColorPair colorPair1 = (ColorPair) property5.__n52a838dbc41e7db394fb808d();
      this.cyanBrush.Color = colorPair1.__nd33fa3850ca81cb4bd5079b6();
      this.cyanLinePen.Color = colorPair1.__n66c702d7d4b7c4184dae33e2();
    }
  }
}
