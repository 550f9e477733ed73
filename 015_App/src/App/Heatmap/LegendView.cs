/*
 * Shows a hover info window for the heatmap tile under the mouse. UpdateHoveredItem hit-tests the
 * area control and copies the tile's sector, industry, symbol, price and market-cap texts into
 * fields, or clears them all when nothing is hit. The four Get*Text helpers combine those fields,
 * filtered by the visibility flags that ApplySettings copies from the info-window settings, into
 * up to four rows. Draw measures the non-empty rows, keeps the window inside the control's client
 * area and stacks the rows top to bottom. The JSON properties expose the same field values and row
 * texts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using AppPaths;
using HeatMap;

namespace App.Heatmap {
    partial class LegendView: HeatmapElement, IAreaLayer {
        /// <summary>
        /// Serialized values come straight from the fields set by UpdateHoveredItem, so they are
        /// null whenever the last hit test found no CompanyMap.
        /// </summary>
        [JsonProperty("sectorname")] public string? SectorName => sectorName;
        [JsonProperty("symbolname")] public string? SymbolName => symbolName;
        [JsonProperty("industryname")] public string? IndustryName => industryName;
        [JsonProperty("lastprice")] public string? LastPrice => lastPrice;
        [JsonProperty("change")] public string? Change => change;
        [JsonProperty("changepercent")] public string? ChangePercent => changePercent;
        [JsonProperty("symboldescription")] public string? SymbolDescription => symbolDescription;
        [JsonProperty("exchange")] public string? Exchange => exchange;
        [JsonProperty("capitalization")] public string? Capitalization => capitalization;
        /// <summary>
        /// These four values are recomputed from the current fields and visibility flags on every
        /// read, exactly as Draw sees them.
        /// </summary>
        [JsonProperty("toptext")] public string? TopText => GetTopText();
        [JsonProperty("bodytextline1")] public string? BodyTextLine1 => GetBodyTextLine1();
        [JsonProperty("bodytextline2")] public string? BodyTextLine2 => GetBodyTextLine2();
        [JsonProperty("bottomtext")] public string? BottomText => GetBottomText();

        /// <summary>
        /// ApplySettings runs here, so fonts, brushes and flags exist before the first Draw; the
        /// settings objects are kept so later ApplySettings calls pick up changed values.
        /// </summary>
        public LegendView(HeatmapAreaControl heatmapAreaControl, HeatMapSettings settings) {
            areaControl = heatmapAreaControl;
            infoWindowSettings = settings.InfoWindowsSettings;
            viewSettings = settings.ViewSettings;
            ApplySettings();
        }

        /// <summary>
        /// Can be called repeatedly: each call replaces the cached flags, fonts and brushes with
        /// values read from the stored settings.
        /// </summary>
        public override void ApplySettings() {
            InfoWindowMode above = infoWindowSettings.InfoWindowMode;
            infoWindowMode = above;
            sectorVisible = infoWindowSettings.SectorVisible;
            industryVisible = infoWindowSettings.IndustryVisible;
            symbolVisible = infoWindowSettings.SymbolVisible;
            symbolDescriptionVisible = infoWindowSettings.SymbolDescriptionVisible;
            exchangeVisible = infoWindowSettings.ExchangeVisible;
            lastVisible = infoWindowSettings.LastVisible;
            changeVisible = infoWindowSettings.ChangeVisible;
            changePercentVisible = infoWindowSettings.ChangePercentVisible;
            marketCapVisible = infoWindowSettings.MarketCapVisible;
            headerFont = ThemeManager.Instance().GetFonts().GetHeaderFont();
            symbolFont = ThemeManager.Instance().GetFonts().GetLargeFont();
            descriptionFont = ThemeManager.Instance().GetFonts().GetMediumFont();
            bottomFont = ThemeManager.Instance().GetFonts().GetHeaderFont();
            // The old brushes are disposed before new ones are created so repeated calls do not
            // leak GDI handles; on the first call from the constructor the fields are still null
            // and the null-conditional skips them.
            sectorBackgroundBrush?.Dispose();
            sectorFontBrush?.Dispose();
            symbolFontBrush?.Dispose();
            backgroundBrush?.Dispose();
            sectorBackgroundBrush = new SolidBrush(viewSettings.SectorLevelBackgroundColor);
            sectorFontBrush = new SolidBrush(viewSettings.SectorLevelFontColor);
            symbolFontBrush = new SolidBrush(viewSettings.SymbolLevelFontColor);
            // Alpha 50 of 255 makes the window background a faint tint of the sector colour, while
            // the sector and market-cap rows use the opaque brush.
            Color color = Color.FromArgb(50, viewSettings.SectorLevelBackgroundColor);
            backgroundBrush = new SolidBrush(color);
        }

        /// <summary>
        /// Rows are laid out in fixed order (sector, symbol line, description line, market cap)
        /// with fixed heights of 24, 37, 26 and 32 pixels; a row whose text is empty takes no
        /// space.
        /// </summary>
        public override void Draw(Graphics? gr, Point mousePoint) {
            // Point.Empty stands for "no mouse over the control", so nothing is drawn then,
            // including when the pointer sits exactly at the top-left pixel.
            if (infoWindowMode == InfoWindowMode.Off || mousePoint == Point.Empty) {
                return;
            }

            // calculate info window height and width
            int infoWindowHeight = 0;
            int infoWindowWidth = 0;

            // Each row measures its text plus 8 pixels of padding; since the padding makes a
            // non-empty row's width at least 8, a width of 0 later means the row was skipped.
            string sectorRowText = GetTopText();
            InfoRow topRowInfo = InfoRow.None;
            InfoRow bottomRowInfo = InfoRow.None;
            int sectorRowTextWidth = 0;
            if (!string.IsNullOrEmpty(sectorRowText)) {
                sectorRowTextWidth = (int)(gr.MeasureString(sectorRowText, headerFont).Width + 8);
                infoWindowHeight += 24;
                topRowInfo = InfoRow.Sector;
                bottomRowInfo = InfoRow.Sector;
            }
            int symbolRowTextWidth = 0;
            string bodyLine1Text = GetBodyTextLine1();
            if (!string.IsNullOrEmpty(bodyLine1Text)) {
                symbolRowTextWidth = (int)(gr.MeasureString(bodyLine1Text, symbolFont).Width + 8);
                infoWindowHeight += 37;
                // topRowInfo keeps the first visible row and bottomRowInfo the last; DrawRow uses
                // them to decide which rows get rounded corners.
                if (topRowInfo == InfoRow.None) {
                    topRowInfo = InfoRow.Symbol;
                }
                bottomRowInfo = InfoRow.Symbol;
            }
            int descriptionRowTextWidth = 0;
            string bodyLine2Text = GetBodyTextLine2();
            if (!string.IsNullOrEmpty(bodyLine2Text)) {
                descriptionRowTextWidth = (int)(gr.MeasureString(bodyLine2Text, descriptionFont).Width + 8);
                infoWindowHeight += 26;
                if (topRowInfo == InfoRow.None) {
                    topRowInfo = InfoRow.Description;
                }
                bottomRowInfo = InfoRow.Description;
            }
            int bottomRowTextWidth = 0;
            string bottomText = GetBottomText();
            if (!string.IsNullOrEmpty(bottomText)) {
                // The width covers the label and the capitalization value together because both
                // are drawn on the same row, label on the left and value flush right.
                bottomRowTextWidth = (int)(gr.MeasureString($"{bottomText} {capitalization}", headerFont).Width + 8);
                infoWindowHeight += 32;
                if (topRowInfo == InfoRow.None) {
                    topRowInfo = InfoRow.MarketCap;
                }
                bottomRowInfo = InfoRow.MarketCap;
            }
            // The window is as wide as its widest row and every row is drawn at that width.
            infoWindowWidth = Math.Max(Math.Max(sectorRowTextWidth, symbolRowTextWidth), Math.Max(descriptionRowTextWidth, bottomRowTextWidth));

            // draw main rectangle
            Point temp = mousePoint;
            // The window is shifted left or up by its overflow. Example: mouse X 900, width 150,
            // client width 1000 gives difference 50, so the window starts at X 850.
            Rectangle rectangle = areaControl.ClientRectangle;
            if (mousePoint.X + infoWindowWidth > rectangle.Width) {
                int difference = mousePoint.X + infoWindowWidth - rectangle.Width;
                temp = new Point(temp.X - difference, temp.Y);
            }
            if (mousePoint.Y + infoWindowHeight > rectangle.Height) {
                int difference = mousePoint.Y + infoWindowHeight - rectangle.Height;
                temp = new Point(temp.X, temp.Y - difference);
            }
            // After shifting, a window larger than the client area would start at a negative
            // coordinate; clamping to 0 keeps its top-left visible and lets it overflow right or
            // down instead.
            if (temp.X < 0) {
                temp.X = 0;
            }
            if (temp.Y < 0) {
                temp.Y = 0;
            }
            int arc = 7;
            // The tinted background sits 4 pixels left of and 4 pixels below the rows, so a strip
            // of it shows along the left and bottom edges.
            Rectangle rect = new Rectangle(temp.X - 4, temp.Y + 4, infoWindowWidth, infoWindowHeight);
            ThemeManager.DrawRoundedRectangle(gr, rect, arc, null, backgroundBrush, Color.Empty, null, false, null, null, CornerStyle.All, Point.Empty, 2, 0);

            // draw other rectangles
            Rectangle curRect = new Rectangle(temp, new Size(0, 0));
            // Each row starts at the bottom of the previous curRect, which begins with zero height
            // at the window's corner, so rows stack without gaps.
            if (sectorRowTextWidth != 0) {
                Point point = new Point(curRect.X, curRect.Y + curRect.Height);
                curRect = new Rectangle(point, new Size(infoWindowWidth, 24));
                DrawRow(gr, curRect, arc, sectorBackgroundBrush, InfoRow.Sector, topRowInfo, bottomRowInfo);
                gr.DrawString(sectorRowText, headerFont, sectorFontBrush, point.X + 8, point.Y + 2);
            }
            if (symbolRowTextWidth != 0) {
                Point point = new Point(curRect.X, curRect.Y + curRect.Height);
                curRect = new Rectangle(point, new Size(infoWindowWidth, 37));
                // The symbol rows are filled with the hovered tile's own colour; that colour
                // changes with every hover, so a brush is created and disposed on each draw.
                using (var brush = new SolidBrush(symbolBackgroundColor)) {
                    DrawRow(gr, curRect, arc, brush, InfoRow.Symbol, topRowInfo, bottomRowInfo);
                }
                gr.DrawString(bodyLine1Text, symbolFont, symbolFontBrush, point.X + 8, point.Y + 2);
            }
            if (descriptionRowTextWidth != 0) {
                Point point = new Point(curRect.X, curRect.Y + curRect.Height);
                curRect = new Rectangle(point, new Size(infoWindowWidth, 26));
                using (var brush = new SolidBrush(symbolBackgroundColor)) {
                    DrawRow(gr, curRect, arc, brush, InfoRow.Description, topRowInfo, bottomRowInfo);
                }
                gr.DrawString(bodyLine2Text, descriptionFont, symbolFontBrush, point.X + 8, point.Y);
            }
            if (bottomRowTextWidth != 0) {
                Point point = new Point(curRect.X, curRect.Y + curRect.Height);
                curRect = new Rectangle(point, new Size(infoWindowWidth, 32));
                DrawRow(gr, curRect, arc, sectorBackgroundBrush, InfoRow.MarketCap, topRowInfo, bottomRowInfo);
                gr.DrawString(bottomText, bottomFont, sectorFontBrush, point.X + 8, point.Y + 5);
                // The value is right-aligned by subtracting its measured width from the row's
                // right edge, and no padding is added on that side.
                int temp1 = (int)gr.MeasureString(capitalization, bottomFont).Width;
                gr.DrawString(capitalization, bottomFont, sectorFontBrush, point.X + curRect.Width - temp1, point.Y + 5);
            }
        }

        /// <summary>
        /// Top corners are rounded only when this row is the window's first row and is the sector
        /// row; bottom corners only when it is the last row and is the market-cap row. Any other
        /// first or last row keeps square corners.
        /// </summary>
        private void DrawRow(Graphics gr, Rectangle rectangle, int arc, Brush brush, InfoRow curRectInfo, InfoRow topRectInfo, InfoRow bottomRectInfo) {
            CornerStyle e315 = CornerStyle.None;
            if (topRectInfo == curRectInfo && topRectInfo == InfoRow.Sector) {
                e315 |= CornerStyle.Top;
            }
            if (bottomRectInfo == curRectInfo && bottomRectInfo == InfoRow.MarketCap) {
                e315 |= CornerStyle.Bottom;
            }
            rectangle.Height += 1; //否則可能會露出基底螢幕顏色(ToolsUIConsumer的背景)
            ThemeManager.DrawRoundedRectangle(gr, rectangle, arc, null, brush, Color.Empty, null, false, null, null, e315, Point.Empty, 2, 0);
        }

        /// <summary>
        /// Every field is overwritten on each call, so the window never mixes texts from two tiles;
        /// a miss nulls every text field, which makes each Get*Text return empty, and Draw then has
        /// no rows to draw.
        /// </summary>
        public void UpdateHoveredItem(MouseEventArgs e) {
            var data = areaControl.HitTest(e.Location) as CompanyMap;
            if (data != null) {
                sectorName = data.GetIndustry().GetSector().GetName();
                industryName = data.GetIndustry().GetIndustryName();
                symbolName = data.GetSymbol().GetSymbolName();
                lastPrice = data.GetSymbol().GetLastPriceText();
                change = data.GetSymbol().GetChangeText();
                changePercent = data.GetSymbol().GetChangePercentText();
                symbolDescription = data.GetSymbol().GetDescription();
                exchange = data.GetSymbol().GetExchange();
                (bool, string) capitalizationText = Utils.FormatAbbreviated((double)data.GetSymbol().GetMarketCap(), 2);
                // Only the formatted text of the tuple is used; the boolean part is ignored.
                capitalization = capitalizationText.Item2;
                symbolBackgroundColor = data.GetColor();
            } else {
                sectorName = null;
                industryName = null;
                symbolName = null;
                lastPrice = null;
                change = null;
                changePercent = null;
                symbolDescription = null;
                exchange = null;
                capitalization = null;
                symbolBackgroundColor = Color.Empty;
            }
        }

        /// <summary>
        /// When both sector and industry are enabled and present they are joined with " • "; when
        /// only one is present, only that one is returned. Example: sector "Tech" with an empty
        /// industry gives "Tech".
        /// </summary>
        private string GetTopText() {
            if (sectorVisible && industryVisible) {
                if (!string.IsNullOrEmpty(sectorName) && !string.IsNullOrEmpty(industryName)) {
                    return $"{sectorName} • {industryName}";
                } else {
                    if (!string.IsNullOrEmpty(sectorName)) {
                        return sectorName;
                    } else if (!string.IsNullOrEmpty(industryName)) {
                        return industryName;
                    }
                }
            } else {
                // When only one of the two flags is on, only that field is considered.
                if (sectorVisible && !string.IsNullOrEmpty(sectorName)) {
                    return sectorName ?? "";
                } else {
                    if (industryVisible && !string.IsNullOrEmpty(industryName)) {
                        return industryName ?? "";
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Enabled, non-empty parts are concatenated in a fixed order, each followed by two spaces
        /// (the last by one). The trailing spaces are part of the measured width, and an empty
        /// result hides the row.
        /// </summary>
        private string GetBodyTextLine1() {
            // symbol, last, change, change percent
            string str = string.Empty;
            if (symbolVisible && !string.IsNullOrEmpty(symbolName)) {
                str += $"{symbolName}  ";
            }
            if (lastVisible && !string.IsNullOrEmpty(lastPrice)) {
                str += $"{lastPrice}  ";
            }
            if (changeVisible && !string.IsNullOrEmpty(change)) {
                str += $"{change}  ";
            }
            if (changePercentVisible && !string.IsNullOrEmpty(changePercent)) {
                str += $"{changePercent} ";
            }
            return str;
        }

        /// <summary>
        /// Uses the same rules as GetTopText: description and exchange are joined with ", " when
        /// both are enabled and present, otherwise whichever enabled one is non-empty is returned.
        /// </summary>
        private string GetBodyTextLine2() {
            // description, exchange
            if (symbolDescriptionVisible && exchangeVisible) {
                if (!string.IsNullOrEmpty(symbolDescription) && !string.IsNullOrEmpty(exchange)) {
                    return $"{symbolDescription}, {exchange}";
                } else {
                    if (!string.IsNullOrEmpty(symbolDescription)) {
                        return symbolDescription;
                    } else if (!string.IsNullOrEmpty(exchange)) {
                        return exchange;
                    }
                }
            } else {
                if (symbolDescriptionVisible && !string.IsNullOrEmpty(symbolDescription)) {
                    return symbolDescription;
                } else if (exchangeVisible && !string.IsNullOrEmpty(exchange)) {
                    return exchange;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns only the localized label; Draw appends the capitalization value itself. An empty
        /// capitalization hides the whole row, even when the flag is on.
        /// </summary>
        private string GetBottomText() {
            if (marketCapVisible && !string.IsNullOrEmpty(capitalization)) {
                return marketCapLabel;
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets the label text that GetBottomText returns for the market-cap row.
        /// </summary>
        public void Localize() {
            marketCapLabel = Localizer.GetString("panel.Heatmap.Settings.View.MarketCap");
        }
    }
}
