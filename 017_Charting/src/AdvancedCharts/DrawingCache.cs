/*
 * Keeps the named drawings that a script creates on a chart, and gives the script runtime calls to
 * create, query, edit and delete them. All drawings sit in one sorted list keyed by the
 * lower-cased name. Integer object codes from the script become tool types through the nested
 * mapper, and anchor times are converted from trade time to local time on the way in and back on
 * the way out. Most failing calls set a runtime error on the sender and return false, -1, 0 or an
 * empty string, and most mutating calls then ask the owning chart control to redraw. That
 * control's paint pass calls PaintDrawings, which draws each stored tool in its window and layer,
 * while text fonts come from a static cache shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Runtime.Script;
using Runtime.Script.Charts;
using ScriptEngine;
using Charting;
using ChartTools;
using ChartTools2;
using ScriptConvert = Runtime.ScriptSystem.Convert;

using com.TalnoNor.Trading.cache.Tools;
using ChartObject = Indicators.ScriptIndicator;

namespace AdvancedCharts
{
    internal partial class DrawingCache : ChartStyles.ChartObjectBase
    {
        /// <summary>
        /// Starts with an empty drawing list and takes the time converter and date cache from the
        /// current application context; every anchor-time conversion in the class goes through
        /// these two objects.
        /// </summary>
        internal DrawingCache()
        {
            // Keys are lower-cased names and the list stays sorted by key, so GetDrawingName and
            // RemoveDrawings walk the drawings in key order, not in the order they were added.
            list = new SortedList<string, ChartDrawing>();
            timeConverter = AppHost.AppContext.CurrentContext().GetTimeConverter();
            dateCache = AppHost.AppContext.CurrentContext().DateCache;
        }

        /// <summary>
        /// Validates the request, builds a tool of the mapped type, applies per-type defaults,
        /// stores three anchor points and registers the result under the lower-cased name. The name
        /// must be non-empty and not already used, the type must lie in 0..23, and the window must
        /// be non-negative. The window is checked against the window count only when the sender's
        /// main chart is an AdvancedChartControl. Without such a chart the drawing is still stored,
        /// with chart ID -1 and no redraw.
        /// </summary>
        public bool AddDrawing(ChartObject sender, string name, int type, int window, long time1, double price1, long time2, double price2, long time3, double price3)
        {
            // Stays null when the sender has no main chart or that chart is another kind of
            // control; the window upper bound, the Expert flag and the redraw are then all
            // skipped.
            AdvancedChartControl cform = null;
            if (sender.MainChart != null)
            {
                cform = sender.MainChart as AdvancedChartControl;
            }
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            // Only codes 0..23 pass here, even though the mapper also knows 24..31 and 100.
            if (type < 0 || type > 23)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            if (window < 0 || (cform != null && window >= cform.ChartContainer.ChartWindows.Count))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            // The lookup lower-cases the name, so "Trend" and "trend" count as the same drawing
            // and the second add fails.
            if (GetTool(name) != null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }

            // Codes 6 and 20 map to Uncpecified in the mapper; whatever CreateTool returns for a
            // type is used as is, and the Expert flag is set only when both the chart and the tool
            // exist.
            DrawingTool ct = DrawingTool.CreateTool(ToolTypeMapper.ToToolType(type), false);
            // fibo_enable becomes true only when the chart's behaviour is Expert, and false for
            // any other behaviour.
            if (cform != null && ct != null) ct.fibo_enable = cform.Behavior == DrawingBehavior.Expert;

            // The fourth slot of each array is zero and is never read, because the coordinate loop
            // below copies only three points.
            long[] times = new long[] { time1, time2, time3, 0 };
            double[] prices = new double[] { price1, price2, price3, 0 };

            FibonacciToolBase ctsc;
            CornerLabelTool cttd;

            // Per-type defaults for colour, ray direction, line style, fill and background layer.
            // The casts for rectangle, triangle, ellipse, arrow and label depend on CreateTool
            // returning the matching tool class for those types; any other class makes the cast
            // throw out of this method before the drawing is stored.
            switch (type)
            {
                case 0: // OBJ_VLINE
                    ct.Color = System.Drawing.Color.Red;
                    break;
                case 1: // OBJ_HLINE
                    ct.Color = System.Drawing.Color.Red;
                    break;
                case 2: // OBJ_TREND
                    ct.Color = System.Drawing.Color.Red;
                    ct.Ray = RayDirection.Right;
                    ct.StyleRay = 0;
                    break;
                case 3: // OBJ_TREND_BY_ANGLE
                    ct.Color = System.Drawing.Color.Red;
                    ct.Ray = RayDirection.Right;
                    break;
                case 4: // OBJ_REGRESSION
                    ct.Color = System.Drawing.Color.Blue;
                    ct.OnBackground = false;
                    break;
                case 5: // OBJ_CHANNEL
                    ct.Color = System.Drawing.Color.Blue;
                    ct.Ray = RayDirection.Right;
                    break;
                case 7: // OBJ_GANNLINE
                    ct.Color = System.Drawing.Color.Blue;
                    ct.Ray = RayDirection.Right;
                    break;
                case 8: // OBJ_GANNFAN
                    ct.Color = System.Drawing.Color.Blue;
                    ct.Ray = RayDirection.Right;
                    break;
                case 9: // OBJ_GANNGRID
                    ct.Color = System.Drawing.Color.Blue;
                    ct.Ray = RayDirection.Right;
                    break;
                // The five Fibonacci codes 10 to 14 share the same defaults: red, line style 3 and
                // a ray to the right.
                case 10: // OBJ_FIBO
                    ct.Color = System.Drawing.Color.Red;
                    ct.LineStyle = 3;
                    ct.Ray = RayDirection.Right;
                    break;
                case 11: // OBJ_FIBOTIMES
                    ct.Color = System.Drawing.Color.Red;
                    ct.LineStyle = 3;
                    ct.Ray = RayDirection.Right;
                    break;
                case 12: // OBJ_FIBOFAN
                    ct.Color = System.Drawing.Color.Red;
                    ct.LineStyle = 3;
                    ct.Ray = RayDirection.Right;
                    break;
                case 13: // OBJ_FIBOARC
                    ct.Color = System.Drawing.Color.Red;
                    ct.LineStyle = 3;
                    ct.Ray = RayDirection.Right;
                    break;
                case 14: // OBJ_FIBOEXT
                    ct.Color = System.Drawing.Color.Red;
                    ct.LineStyle = 3;
                    ct.Ray = RayDirection.Right;
                    break;
                case 15: // OBJ_FIBOCHANNEL
                    ct.Color = System.Drawing.Color.Blue;
                    ct.Ray = RayDirection.Right;
                    break;
                // Rectangle, triangle and ellipse are filled and drawn in the background pass of
                // PaintDrawings, because OnBackground is true.
                case 16: // OBJ_RECTANGLE
                    ct.Color = System.Drawing.Color.Blue;
                    ((ColoredDrawingTool)ct).IsFilled = true;
                    ct.OnBackground = true;
                    break;
                case 17: // OBJ_TRIANGLE
                    ct.Color = System.Drawing.Color.Blue;
                    ((ColoredDrawingTool)ct).IsFilled = true;
                    ct.OnBackground = true;
                    break;
                case 18: // OBJ_ELLIPSE
                    ct.Color = System.Drawing.Color.DarkSlateGray;
                    ct.Ray = RayDirection.None;
                    ((ColoredDrawingTool)ct).IsFilled = true;
                    ct.OnBackground = true;
                    break;
                case 19: // OBJ_ANDREWS
                    ct.Color = System.Drawing.Color.Blue;
                    ct.Ray = RayDirection.Right;
                    break;
                // The size-10 font comes from the shared cache and keeps the tool's current font
                // name and style, so text drawings with the same font share one Font object.
                case 21: // OBJ_TEXT
                    ct.Color = System.Drawing.Color.Gray;
                    ct.LineWidth = 1;
                    ct.TextFont = setFont(ct.TextFont.Name, 10, ct.TextFont.Style);
                    ct.ObjectDescription = "Text";
                    break;
                case 22: // OBJ_ARROW
                    ct.Color = System.Drawing.Color.Red;
                    ct.LineWidth = 1;
                    ((ArrowTool)ct).ArrowCode = 241;
                    break;
                // A label sits 200 and 50 units from its corner, and both distances can later be
                // changed through properties 102 and 103.
                case 23: // OBJ_LABEL
                    cttd = (CornerLabelTool)ct;
                    cttd.Color = System.Drawing.Color.Gray;
                    cttd.LineWidth = 1;
                    cttd.TextFont = setFont(cttd.TextFont.Name, 10, cttd.TextFont.Style);
                    cttd.XDistance = 200;
                    cttd.YDistance = 50;
                    cttd.ObjectDescription = "Label";
                    ct = cttd;
                    break;
                // Codes 6 and 20 get no defaults here.
                case 6:
                    break;
                case 20:
                    break;
                case 100: // OBJ_SYMBOL
                    break;
            }

            // A tool that CreateTool did not build ends the call with false, without a runtime
            // error and without storing anything.
            if (ct == null) return false;

            // Fibonacci-family tools start with no levels and no level texts. A script must set a
            // level count through property 200 before level values or level descriptions can be
            // read or written.
            ctsc = ct as FibonacciToolBase;
            if ((ctsc != null) && (ctsc.ExtremumsLevels != null) && ctsc.ExtremumsLevels.Length > 0)
            {
                ctsc.ExtremumsLevels = new global::Charting.FibonacciLevel[0];
                ctsc.Args = new string[0];
            }

            // Text keeps the name in its original case; GetDrawingName returns it, while the list
            // key is the lower-cased form.
            ct.Text = name;
            ct.StickTo = 4;
            // Each anchor is stored as a pair of local-time ticks and price. Script times arrive
            // as trade-time ticks and are converted before storage, and a zero time for an unused
            // anchor goes through the same conversion.
            ct.ExtremumsCoordinates = new double[3][];
            for (int i = 0; i < 3; i++)
            {
                ct.ExtremumsCoordinates[i] = new double[] {
                    timeConverter.TradeTimeToLocalTimeConvert(new DateTime(times[i]), dateCache.DCache, false).Ticks,
                    prices[i] };
            }

            // Screen coordinates are seeded from the same pairs. The loop stops at the shorter
            // array, so a tool with fewer screen points keeps its extra anchors only in
            // ExtremumsCoordinates, which is where the property getters and setters fall back for
            // those points.
            for (int i = 0; i < ct.ExtremumsScreenCoordinates.Length && i < ct.ExtremumsCoordinates.Length; i++)
            {
                ct.ExtremumsScreenCoordinates[i][0] = ct.ExtremumsCoordinates[i][0];
                ct.ExtremumsScreenCoordinates[i][1] = ct.ExtremumsCoordinates[i][1];
            }
            // The ellipse's aspect ratio is set after its anchors; property 12 reads and writes
            // this value later.
            if (type == 18)
            {
                ((EllipseTool)ct).AspectRatio = 1.618;
            }
            // The chart ID is -1 when the sender has no AdvancedChartControl. The window is set on
            // the wrapped tool, where PaintDrawings and the window filters read it.
            ChartDrawing tool = ChartDrawing.CreateTool(ct, cform != null ? cform.ChartID : -1, null);
            tool.Tool.Window = window;
            // The lock is the one PaintDrawings takes, so an insert does not interleave with a
            // paint pass iterating the values. The indexer would overwrite an existing key, but
            // the duplicate check above has already rejected used names.
            lock (list) { list[name.ToLower()] = tool; }
            reDrawChart(sender);
            return true;
        }
        /// <summary>
        /// Asks the sender's AdvancedChartControl to redraw and swallows any exception, so a
        /// failing redraw never turns a completed change into a failed call. Nothing happens when
        /// the sender has no such chart.
        /// </summary>
        private void reDrawChart(ChartObject sender)
        {
            try
            {
                AdvancedChartControl cform = null;
                if (sender.MainChart != null)
                {
                    cform = sender.MainChart as AdvancedChartControl;
                }
                if (cform != null)
                {
                    cform.RequestRedraw();
                }
            }
            catch { }

        }
        /// <summary>
        /// Case-insensitive lookup through the lower-cased key; returns null when no drawing has
        /// that name.
        /// </summary>
        private ChartDrawing GetTool(string name)
        {
            ChartDrawing ret = null;
            this.list.TryGetValue(name.ToLower(), out ret);
            return ret;
        }

        /// <summary>
        /// Returns the window index stored at creation. An empty name sets a runtime error, while
        /// an unknown name returns -1 without one.
        /// </summary>
        public int GetDrawingWindow(ChartObject sender, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return -1;
            }
            ChartDrawing ct = GetTool(name);
            if (ct == null) return -1;
            return ct.Tool.Window;
        }
        /// <summary>
        /// Removes the drawing with the given name in any letter case and redraws; an unknown name
        /// sets a runtime error and returns false.
        /// </summary>
        public bool RemoveDrawing(ChartObject sender, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            if (GetTool(name) != null)
            {
                lock (list) { list.Remove(name.ToLower()); }
                reDrawChart(sender);
                return true;
            }
            ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
            return false;
        }
        /// <summary>
        /// Удаление всех объектов/удаление всех объектов указанного окна/удаление всех объектов указанного типа/удаление объектов указанного вида в указанном окне
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="window"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int RemoveDrawings(ChartObject sender, int window, int type)
        {
            // -1 in either argument acts as a wildcard. When both are -1 the whole list is cleared
            // in one step; otherwise every entry matching both filters is removed. The return
            // value is the number of drawings removed.
            int removed = 0;
            lock (list)
            {
                if (window == -1 && type == -1)
                {
                    removed += list.Count;
                    list.Clear();
                }
                else
                {
                    // A code the mapper does not know becomes Uncpecified, so only drawings of
                    // that type would match the type filter.
                    DataCacheToolToolType ttypes = ToolTypeMapper.ToToolType(type);
                    for (int i = 0; i < list.Count; i++)
                    {
                        ChartDrawing t = list.Values[i];
                        if (t.Tool.Window == window || window == -1)
                        {
                            if (t.Tool.ToolType == ttypes || type == -1)
                            {
                                // The decrement keeps the loop on the element that moved into the
                                // freed slot. Example: removing index 2 of 5 moves the old index 3
                                // down to 2, and i-- followed by i++ visits it next.
                                list.RemoveAt(i--);
                                removed++;
                            }
                        }
                    }
                }
            }
            // No redraw is requested when nothing matched.
            if (removed > 0)
            {
                reDrawChart(sender);
            }
            return removed;
        }
        /// <summary>
        /// Получить общее число объектов с указанным названием типа
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int CountDrawings(ChartObject sender, int type)
        {
            // -1 counts every drawing. Any other code is mapped first, so a code the mapper does
            // not know counts the drawings whose type is Uncpecified.
            if (type == -1) return list.Count;
            int ret = 0;
            DataCacheToolToolType ttypes = ToolTypeMapper.ToToolType(type);
            lock (list)
            {
                foreach (ChartDrawing t in list.Values)
                {
                    if (t.Tool.ToolType == ttypes) ret++;
                }
            }
            return ret;
        }
        /// <summary>
        /// Поиск объекта по порядковому номеру
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetDrawingName(ChartObject sender, int index)
        {
            if (index < 0)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return "";
            }
            // The index is a position in key order, valid from 0 to Count-1. The returned value is
            // the name as first given, not the lower-cased key.
            if (index < list.Count) return list.Values[index].Tool.Text;
            ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
            return "";
        }
        /// <summary>
        /// Получение типа объекта
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetDrawingType(ChartObject sender, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return -1;
            }
            ChartDrawing ct = GetTool(name);
            if (ct != null)
            {
                // The stored tool type is mapped back to its script code, so a drawing created
                // with code 2 reports 2.
                return ToolTypeMapper.ToToolCode(ct.Tool.ToolType);
            }
            ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
            return -1;
        }

        /// <summary>
        /// Moves anchor 0, 1 or 2 to a new trade time and price and writes only to the screen
        /// coordinates, converting the time to local ticks first. Times at or below
        /// ScriptConvert.MinTime are rejected with a runtime error.
        /// </summary>
        public bool MovePoint(ChartObject sender, string name, int point, long newTime, double newPrice)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            if (point < 0 || point > 2 || newTime <= ScriptConvert.MinTime)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            ChartDrawing obj = GetTool(name);
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            // A point beyond the tool's screen array returns false with no runtime error and no
            // redraw.
            if (point < obj.Tool.ExtremumsScreenCoordinates.Length)
            {
                obj.Tool.ExtremumsScreenCoordinates[point][0] = timeConverter.TradeTimeToLocalTimeConvert(new DateTime(newTime), dateCache.DCache, false).Ticks;
                obj.Tool.ExtremumsScreenCoordinates[point][1] = newPrice;
                reDrawChart(sender);
                return true;
            }
            return false;
        }

        /// <summary>
        /// An existing drawing with a null description yields an empty string and no error; an
        /// empty or unknown name also yields an empty string, but with a runtime error set.
        /// </summary>
        public string GetDrawingDescription(ChartObject sender, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return "";
            }
            ChartDrawing obj = GetTool(name);
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return "";
            }
            if (obj.Tool.ObjectDescription == null) return "";
            return obj.Tool.ObjectDescription;
        }

        /// <summary>
        /// Returns a shared Font from the static cache when name hash, size and style all match,
        /// and otherwise builds a new Font, adds it and returns it. Matching uses the name's hash
        /// code, not the name string. Entries are never removed here, so each distinct combination
        /// is kept for the life of the cache.
        /// </summary>
        private static Font setFont(string fontName, int fontSize, FontStyle style)
        {
            //объект уже создан
            int fnt_hash = fontName.GetHashCode();
            for (int i = 0; i < chache_fonts.Count; i++)
            {
                FontCacheEntry tt = chache_fonts[i];
                if (tt.FontNameHash == fnt_hash && tt.FontSize == fontSize && tt.FontStyle == style)
                {
                    return tt.FontChache;
                }
            }
            //объекта нет. Создаём новый
            FontCacheEntry new_tt = new FontCacheEntry(fontName, fontSize, style);
            chache_fonts.Add(new_tt);
            return new_tt.FontChache;
        }
        /// <summary>
        /// Sets the description for any drawing type. For an App.Drawing.TextTool it can also
        /// change the colour and the font. A colour of Int32.MinValue or -1 leaves the colour as it
        /// is, and a font size of 0 or less leaves the font as it is.
        /// </summary>
        public bool SetDrawingText(ChartObject sender, string name, string text, int fontSize, string fontName, int textColor)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            ChartDrawing obj = GetTool(name);
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }

            App.Drawing.TextTool wcd = obj as App.Drawing.TextTool;
            if (wcd != null)
            {
                // The script colour goes through ScriptConvert.FromRGB and Color.FromArgb, and is
                // assigned only when it differs from the current colour.
                if (textColor != Int32.MinValue && textColor != -1 && obj.Tool.Color != Color.FromArgb(ScriptConvert.FromRGB(textColor))) obj.Tool.Color = Color.FromArgb(ScriptConvert.FromRGB(textColor));
                if (fontSize > 0)
                {
                    Font old_font = wcd.Tool.TextFont;
                    // The font is replaced only when the size or the name changes. The old style
                    // is kept, and the new Font comes from the shared cache.
                    if (old_font.Size != fontSize || old_font.Name != fontName) wcd.Tool.TextFont = setFont(fontName, fontSize, old_font.Style);
                }
            }

            // The description is written for every drawing type, including ones that show no text.
            obj.Tool.ObjectDescription = text;
            reDrawChart(sender);
            return true;
        }

        /// <summary>
        /// Reads one property by script id and returns it as a double. Ids 0 to 5 are the three
        /// anchors, with times converted from local back to trade time and returned as ticks. Ids
        /// 11, 12, 13, 14 and 300 return a neutral 0 or 1 without an error when the drawing type
        /// does not apply. The other inapplicable ids, and unknown ids, set a runtime error and
        /// return 0.
        /// </summary>
        public double GetDrawingProperty(ChartObject sender, string name, int prop_id)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return 0;
            }
            ChartDrawing obj = GetTool(name);
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return 0;
            }
            int type;
            switch (prop_id)
            {
                case 0: // OBJPROP_TIME1
                    // Point 1 is always read from the screen array, and the stored double is
                    // truncated to long ticks before conversion.
                    DateTime time1 = timeConverter.LocalTimeToTradeTimeConvert(
                        new DateTime((long)obj.Tool.ExtremumsScreenCoordinates[0][0]), dateCache.DCache);
                    return time1.Ticks;
                case 1: // OBJPROP_PRICE1
                    return obj.Tool.ExtremumsScreenCoordinates[0][1];
                case 2: // OBJPROP_TIME2
                    // Point 2 comes from the screen array when it holds at least two points,
                    // otherwise from ExtremumsCoordinates. This matches where SetDrawingProperty
                    // writes it.
                    double t2 = obj.Tool.ExtremumsScreenCoordinates.Length >= 2 ? obj.Tool.ExtremumsScreenCoordinates[1][0] : obj.Tool.ExtremumsCoordinates[1][0];
                    DateTime time2 = timeConverter.LocalTimeToTradeTimeConvert(new DateTime((long)t2), dateCache.DCache);
                    return time2.Ticks;
                case 3: // OBJPROP_PRICE2
                    if (obj.Tool.ExtremumsScreenCoordinates.Length < 2) return obj.Tool.ExtremumsCoordinates[1][1];
                    return obj.Tool.ExtremumsScreenCoordinates[1][1];
                case 4: // OBJPROP_TIME3
                    // For ellipses, point 3 is always read from ExtremumsCoordinates whatever the
                    // screen array length, mirroring the setter's ellipse rule.
                    double t3 = (obj.Tool.ToolType != DataCacheToolToolType.Ellipse && obj.Tool.ExtremumsScreenCoordinates.Length >= 3) ? obj.Tool.ExtremumsScreenCoordinates[2][0] : obj.Tool.ExtremumsCoordinates[2][0];
                    DateTime time3 = timeConverter.LocalTimeToTradeTimeConvert(new DateTime((long)t3), dateCache.DCache);
                    return time3.Ticks;
                case 5: // OBJPROP_PRICE3
                    if (obj.Tool.ToolType == DataCacheToolToolType.Ellipse || obj.Tool.ExtremumsScreenCoordinates.Length < 3) return obj.Tool.ExtremumsCoordinates[2][1];
                    return obj.Tool.ExtremumsScreenCoordinates[2][1];
                case 6: // OBJPROP_COLOR
                    return ScriptConvert.ToRGB(obj.Tool.Color);
                case 7: // OBJPROP_STYLE
                    return obj.Tool.LineStyle;
                case 8: // OBJPROP_WIDTH
                    return obj.Tool.LineWidth;
                case 9: // OBJPROP_FILL
                    // The fill flag is reported from OnBackground as 1 or 0. The setter writes
                    // OnBackground together with IsFilled.
                    return Convert.ToDouble(obj.Tool.OnBackground);
                case 10: // OBJPROP_RAY
                    return Convert.ToDouble((object)obj.Tool.Ray);
                case 11: // OBJPROP_ELLIPSE
                    FibonacciArcTool arc = obj.Tool as FibonacciArcTool;
                    // Non-arc tools report 0 here without a runtime error.
                    return Convert.ToDouble(arc != null ? arc.DrawEllipse : false);
                case 12: // OBJPROP_SCALE_TO_Y
                    if (obj.Tool.ToolType == DataCacheToolToolType.Ellipse)
                    {
                        return ((EllipseTool)obj.Tool).AspectRatio;
                    }
                    // Every type except the ellipse reports a scale of 1.
                    return 1;
                case 13: // OBJPROP_ANGLE
                    if (obj.Tool.ToolType != DataCacheToolToolType.LineByAngle) return 0;
                    return ((AngleLineTool)obj.Tool).Angle;
                case 14: // OBJPROP_ARROW
                    return obj.Tool.ToolType == DataCacheToolToolType.Arrow ? ((ArrowTool)obj.Tool).ArrowCode : 0;
                case 15: // OBJPROP_TIMEFRAMES
                    // The tool's list of visible timeframes is folded back into the script's
                    // bitmask; see TF2OWFilter.
                    return TF2OWFilter(obj.Tool.VisibilityOfItemsOnTimeFrames);
                case 100: // OBJPROP_FONTSIZE
                    // Only text and label drawings have a font size; all other types set a runtime
                    // error.
                    if (obj.Tool.ToolType == DataCacheToolToolType.Text || obj.Tool.ToolType == DataCacheToolToolType.Label)
                        return ((App.Drawing.TextTool)obj).Tool.TextFont.Size;
                    ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                    return 0;
                case 101: // OBJPROP_CORNER
                    if (obj.Tool.ToolType == DataCacheToolToolType.Label)
                        return ((CornerLabelTool)obj.Tool).CornerNumber;
                    ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                    return 0;
                case 102: // OBJPROP_XCORNER
                    if (obj.Tool.ToolType == DataCacheToolToolType.Label)
                        return ((CornerLabelTool)obj.Tool).XDistance;
                    ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                    return 0;
                case 103: // OBJPROP_YCORNER
                    if (obj.Tool.ToolType == DataCacheToolToolType.Label)
                        return ((CornerLabelTool)obj.Tool).YDistance;
                    ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                    return 0;
                //_LEVELS = 200    Необходимое число уровней в объекте. Используется только для доступа к размеру массива
                case 200:
                    // Returns the current level count, which is 0 after AddDrawing until property
                    // 200 is set.
                    FibonacciToolBase levels = obj.Tool as FibonacciToolBase;
                    if (levels != null && levels.ExtremumsLevels != null) return levels.ExtremumsLevels.Length;
                    ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                    return 0;
                //_LEVELCOLOR = 201 //Значение цвета указанного уровня в объекте
                case 201:
                    // Level colour, style and width are the tool's own colour, style and width.
                    // They can be read only for codes 10 to 14.
                    type = ToolTypeMapper.ToToolCode(obj.Tool.ToolType);
                    if (type < 10 || type > 14)
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return 0;
                    }
                    return ScriptConvert.ToRGB(obj.Tool.Color);
                //_LEVELSTYLE = 202 //Значение стиля линии указанного уровня в объекте
                case 202:
                    type = ToolTypeMapper.ToToolCode(obj.Tool.ToolType);
                    if (type < 10 || type > 14)
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return 0;
                    }
                    return obj.Tool.LineStyle;
                //_LEVELWIDTH = 203 //Значение толщины линии указанного уровня в объекте
                case 203:
                    type = ToolTypeMapper.ToToolCode(obj.Tool.ToolType);
                    if (type < 10 || type > 14)
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return 0;
                    }
                    return obj.Tool.LineWidth;
                //_SECOND_LEVEL = 300
                case 300:
                    // Non-symbol tools report 0 here without a runtime error.
                    SymbolTool act1 = obj.Tool as SymbolTool;
                    return act1 != null ? act1.MarkIcon : 0;
                default://+210
                    // Ids from 210 upward address level n = id - 210, and the stored level value
                    // is divided by 100. Example: id 212 reads level 2, and a stored 61.8 comes
                    // back as 0.618. A negative or too-large index, or a non-Fibonacci tool, sets
                    // a runtime error and returns 0.
                    if (prop_id >= 210)
                    {
                        int indexForLevel = prop_id - 210;
                        FibonacciToolBase leveldct = obj.Tool as FibonacciToolBase;
                        if (leveldct != null && leveldct.ExtremumsLevels != null
                              && indexForLevel < leveldct.ExtremumsLevels.Length && indexForLevel >= 0) return leveldct.ExtremumsLevels[indexForLevel].GetValue() / 100.0;
                    }//Процентный уровень value Num = OBJPROP_FIRSTLEVEL + n
                    ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT); return 0;
            }
        }


        /// <summary>
        /// Writes one property by script id, using the getter's numbering, and then requests a
        /// redraw. Several setters skip the write when the value is unchanged. Ids 11 and 12 return
        /// true without a change or a redraw for tools they do not apply to. Ids 13 and 14 do
        /// nothing for such tools but still redraw, and id 300 returns false without an error.
        /// Other inapplicable ids set a runtime error and return false.
        /// </summary>
        public bool SetDrawingProperty(ChartObject sender, string name, int prop_id, double value)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            ChartDrawing obj = GetTool(name);
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }


            // ctl is null for non-Fibonacci tools, and both the level count and the per-level ids
            // check for that.
            FibonacciToolBase ctl = obj.Tool as FibonacciToolBase;

            // The script code is worked out once here for the range checks in ids 201 to 203.
            int type = ToolTypeMapper.ToToolCode(obj.Tool.ToolType);
            switch (prop_id)
            {
                // Point 1 is always written to the screen array. The value is truncated to long
                // ticks and converted from trade to local time.
                case 0: // OBJPROP_TIME1
                    obj.Tool.ExtremumsScreenCoordinates[0][0] = timeConverter.TradeTimeToLocalTimeConvert(
                        new DateTime((long)(value)), dateCache.DCache, false).Ticks;
                    break;
                case 1: // OBJPROP_PRICE1
                    if (obj.Tool.ExtremumsScreenCoordinates[0][1] != value) obj.Tool.ExtremumsScreenCoordinates[0][1] = value;
                    break;
                case 2: // OBJPROP_TIME2
                    long a1 = timeConverter.TradeTimeToLocalTimeConvert(new DateTime((long)value), dateCache.DCache, false).Ticks;
                    // Tools whose screen array has fewer than two points keep point 2 only in
                    // ExtremumsCoordinates, so the write goes there.
                    if (obj.Tool.ExtremumsScreenCoordinates.Length < 2)
                    {
                        obj.Tool.ExtremumsCoordinates[1][0] = a1;
                    }
                    else if (obj.Tool.ExtremumsScreenCoordinates[1][0] != a1)
                    {
                        obj.Tool.ExtremumsScreenCoordinates[1][0] = a1;
                    }
                    break;
                case 3: // OBJPROP_PRICE2
                    if (obj.Tool.ExtremumsScreenCoordinates.Length < 2)
                    {
                        obj.Tool.ExtremumsCoordinates[1][1] = value;
                    }
                    else if (obj.Tool.ExtremumsScreenCoordinates[1][1] != value)
                    {
                        obj.Tool.ExtremumsScreenCoordinates[1][1] = value;
                    }
                    break;
                case 4: // OBJPROP_TIME3
                    a1 = timeConverter.TradeTimeToLocalTimeConvert(new DateTime((long)value), dateCache.DCache, false).Ticks;
                    // Ellipses, like tools with fewer than three screen points, keep point 3 in
                    // ExtremumsCoordinates.
                    if (obj.Tool.ExtremumsScreenCoordinates.Length < 3 || obj.Tool.ToolType == DataCacheToolToolType.Ellipse)
                    {
                        obj.Tool.ExtremumsCoordinates[2][0] = a1;
                    }
                    else if (obj.Tool.ExtremumsScreenCoordinates[2][0] != a1)
                    {
                        obj.Tool.ExtremumsScreenCoordinates[2][0] = a1;
                    }
                    break;
                case 5: // OBJPROP_PRICE3
                    if (obj.Tool.ExtremumsScreenCoordinates.Length < 3 || obj.Tool.ToolType == DataCacheToolToolType.Ellipse)
                    {
                        obj.Tool.ExtremumsCoordinates[2][1] = value;
                    }
                    else if (obj.Tool.ExtremumsScreenCoordinates[2][1] != value)
                    {
                        obj.Tool.ExtremumsScreenCoordinates[2][1] = value;
                    }
                    break;
                case 6: // OBJPROP_COLOR
                    // The value is rounded to an int before conversion. For a ColoredDrawingTool
                    // the same colour also becomes the fill colour, so line and fill always change
                    // together.
                    Color clr = Color.FromArgb(ScriptConvert.FromRGB((int)Math.Round(value)));
                    if (obj.Tool.Color != clr) obj.Tool.Color = clr;
                    ColoredDrawingTool liner = obj.Tool as ColoredDrawingTool;
                    if (liner != null)
                    {
                        liner.FillColor = clr;
                    }
                    break;
                case 7: // OBJPROP_STYLE
                    int idata = (int)Math.Round(value);
                    if (obj.Tool.LineStyle != idata) obj.Tool.Style = idata;
                    break;
                case 8: // OBJPROP_WIDTH
                    obj.Tool.LineWidth = (int)Math.Round(value);
                    break;
                case 9: // OBJPROP_FILL
                    // Convert.ToBoolean treats any non-zero double as true, so 0.5 turns fill on.
                    // The flag moves the drawing to the background pass of PaintDrawings and, for
                    // a ColoredDrawingTool, also sets IsFilled.
                    obj.Tool.OnBackground = Convert.ToBoolean(value);
                    ColoredDrawingTool ct_iso = obj.Tool as ColoredDrawingTool;
                    if (ct_iso != null)
                    {
                        ct_iso.IsFilled = Convert.ToBoolean(value);
                    }
                    break;
                case 10: // OBJPROP_RAY
                    // The rounded value is cast straight to RayDirection with no range check on
                    // the number.
                    obj.Tool.Ray = (RayDirection)(int)Math.Round(value);
                    break;
                case 11: // OBJPROP_ELLIPSE
                    FibonacciArcTool arc = obj.Tool as FibonacciArcTool;
                    if (arc != null)
                    {
                        arc.DrawEllipse = Convert.ToBoolean(value);
                    }
                    else
                    {
                        // Non-arc tools return true with no change and no redraw.
                        return true;
                    }
                    break;
                case 12: // OBJPROP_SCALE_TO_Y
                    if (obj.Tool.ToolType == DataCacheToolToolType.Ellipse)
                    {
                        ((EllipseTool)obj.Tool).AspectRatio = value;
                    }
                    else
                    {
                        // Non-ellipse tools return true with no change and no redraw.
                        return true;
                    }
                    break;
                case 13: // OBJPROP_ANGLE
                    if (obj.Tool.ToolType == DataCacheToolToolType.LineByAngle)
                    {
                        ((AngleLineTool)obj.Tool).Angle = value;
                    }
                    break;
                case 14: // OBJPROP_ARROW
                    if (obj.Tool.ToolType == DataCacheToolToolType.Arrow)
                    {
                        ((ArrowTool)obj.Tool).ArrowCode = (int)Math.Round(value);
                    }
                    break;
                case 15: // OBJPROP_TIMEFRAMES
                    // The bitmask is expanded into the list of visible timeframes; see
                    // OWFilter2TF.
                    obj.Tool.VisibilityOfItemsOnTimeFrames = OWFilter2TF((int)Math.Round(value));
                    break;
                case 100: // OBJPROP_FONTSIZE
                    // Text and label drawings take a new cached font only when the rounded size is
                    // positive and differs from the current size. A size of 0 or less is ignored
                    // but still counts as success.
                    if (obj.Tool.ToolType == DataCacheToolToolType.Text || obj.Tool.ToolType == DataCacheToolToolType.Label)
                    {
                        Int32 size = (Int32)Math.Round(value);
                        if (size > 0)
                        {
                            TextTool cttd = obj.Tool as TextTool;
                            if (cttd.TextFont.Size != size) cttd.TextFont = setFont(cttd.TextFont.Name, size, cttd.TextFont.Style);
                        }
                    }
                    else
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return false;
                    }
                    break;
                case 101: // OBJPROP_CORNER
                    if (obj.Tool.ToolType == DataCacheToolToolType.Label)
                    {
                        ((CornerLabelTool)obj.Tool).CornerNumber = (Int32)Math.Round(value);
                    }
                    else
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return false;
                    }
                    break;
                case 102: // OBJPROP_XCORNER
                    if (obj.Tool.ToolType == DataCacheToolToolType.Label)
                    {
                        ((CornerLabelTool)obj.Tool).XDistance = (Int32)Math.Round(value);
                    }
                    else
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return false;
                    }
                    break;
                case 103: // OBJPROP_YCORNER
                    if (obj.Tool.ToolType == DataCacheToolToolType.Label)
                    {
                        ((CornerLabelTool)obj.Tool).YDistance = (Int32)Math.Round(value);
                    }
                    else
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return false;
                    }
                    break;
                case 200: // OBJPROP_LEVELS
                    // The new level count is rounded and must be at most 30. The raw value must be
                    // positive, and the tool must have a level array; the empty array left by
                    // AddDrawing is enough.
                    Int32 countLevel = (Int32)Math.Round(value);
                    if (ctl == null || ctl.ExtremumsLevels == null // не объект левеллед
                        || value <= 0 || countLevel > 30)
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return false;
                    }
                    // Both arrays are resized to the new count. Shrinking drops the trailing
                    // levels and texts, while growing adds default level slots and empty texts.
                    // Example: going from 2 to 4 levels turns the texts [a, b] into [a, b, "",
                    // ""].
                    Array.Resize<global::Charting.FibonacciLevel>(ref ctl.ExtremumsLevels, countLevel);//изменение размера
                    int lenOLev = ctl.Args.Length;
                    Array.Resize<string>(ref ctl.Args, countLevel);
                    for (int i = lenOLev; i < countLevel; i++)
                    {
                        ctl.Args[i] = "";
                    }
                    break;
                case 201: // OBJPROP_LEVELCOLOR
                    // Codes 10 to 15 are accepted. The level colour is the tool colour, and a
                    // FibonacciRetracementTool2 also gets it as its ForeColor.
                    if (type < 10 || type > 15)
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return false;
                    }
                    Color clr1 = Color.FromArgb(ScriptConvert.FromRGB((int)Math.Round(value)));
                    obj.Tool.Color = clr1;
                    FibonacciRetracementTool2 ct_af = obj.Tool as FibonacciRetracementTool2;
                    if (ct_af != null) ct_af.ForeColor = clr1;
                    break;
                case 202: // OBJPROP_LEVELSTYLE
                    if (type < 10 || type > 15)
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return false;
                    }
                    obj.Tool.Style = (Int32)Math.Round(value);
                    break;
                case 203: // OBJPROP_LEVELWIDTH
                    if (type < 10 || type > 15)
                    {
                        ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);//для других ошибка
                        return false;
                    }
                    obj.Tool.LineWidth = (Int32)Math.Round(value);
                    break;
                case 300: // OBJPROP_SECOND_LEVEL
                    SymbolTool act = obj.Tool as SymbolTool;
                    // Non-symbol tools return false without setting a runtime error.
                    if (act != null) act.MarkIcon = (Int32)Math.Round(value);
                    else return false;
                    break;
                default://+210
                    // The level index is id - 210, and the script's fraction is stored multiplied
                    // by 100. Example: id 210 with 0.382 stores 38.2 in level 0, which the getter
                    // returns as 0.382 again.
                    if (prop_id >= 210)
                    {
                        int indexForLevel = prop_id - 210;
                        if (ctl != null && ctl.ExtremumsLevels != null
                              && indexForLevel < ctl.ExtremumsLevels.Length && indexForLevel >= 0)
                        {
                            ctl.ExtremumsLevels[indexForLevel].SetValue(value * 100.0);//Процентный уровень value Num = OBJPROP_FIRSTLEVEL + n
                            break;
                        }
                    }
                    ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                    return false;
            }
            // Reached only through a break, so every case that falls through to here triggers a
            // redraw.
            reDrawChart(sender);
            return true;
        }
        /// <summary>
        /// Stores the text for one Fibonacci level. The index must be 0 to 31 and also below the
        /// tool's current level-text count, which property 200 sets. No redraw is requested here.
        /// </summary>
        public bool SetLevelDescription(ChartObject sender, string name, int index, string text)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            if (index < 0 || index > 31)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            ChartDrawing obj = GetTool(name);
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            FibonacciToolBase ctl = obj.Tool as FibonacciToolBase;
            if (ctl == null || ctl.Args == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            if (index >= ctl.Args.Length)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return false;
            }
            ctl.Args[index] = text;
            return true;
        }
        /// <summary>
        /// Reads the text for one Fibonacci level under the same index rules as
        /// SetLevelDescription. Each failure returns an empty string with a runtime error set.
        /// </summary>
        public string GetLevelDescription(ChartObject sender, string name, int index)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return "";
            }
            if (index < 0 || index > 31)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return "";
            }
            ChartDrawing obj = GetTool(name);
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return "";
            }
            FibonacciToolBase ctl = obj.Tool as FibonacciToolBase;
            if (ctl == null || ctl.Args == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return "";
            }
            if (index >= ctl.Args.Length)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return "";
            }
            return ctl.Args[index];
        }

        /// <summary>
        /// Finds the bar shift at which the line through the drawing's first two screen anchors
        /// reaches a given price. The bar is searched in the sender's parent host, and the shift
        /// counts back from the newest bar.
        /// </summary>
        public int GetShiftByValue(ChartObject sender, string name, double value)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return -1;
            }
            ChartDrawing obj = GetTool(name);
            Charting3.ChartHost cr = sender.Parent;
            // With no parent host the method returns -1 without a runtime error, even before the
            // name is checked.
            if (cr == null) return -1;
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return -1;
            }
            if (obj.Tool.ExtremumsScreenCoordinates.Length < 2)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return -1;
            }
            double targetPrice = value;
            double startTime = obj.Tool.ExtremumsScreenCoordinates[0][0];
            double startPrice = obj.Tool.ExtremumsScreenCoordinates[0][1];
            double endTime = obj.Tool.ExtremumsScreenCoordinates[1][0];
            double endPrice = obj.Tool.ExtremumsScreenCoordinates[1][1];
            // Linear interpolation of time from price along the line through the first two points.
            // Example: a start at t=100, p=1.0 and an end at t=200, p=2.0 with a target of 1.5
            // gives t=150. Equal start and end prices have no single time for a price, so they
            // are reported as an error rather than dividing by zero.
            if (endPrice == startPrice)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return -1;
            }
            // The anchors hold local-time ticks as stored by this class, so the predicted time is
            // in the same basis before the bar search.
            double predictedTime =
                 (endTime - startTime) * (targetPrice - startPrice) / (endPrice - startPrice) + startTime;
            // The search covers bars 0 to Count; -1 means no bar matched the predicted time.
            int index = Charting3.ChartHost.FindBarIndex(cr.GetBars(),
                (long)predictedTime, 0, cr.Count, false);
            // A found index becomes a shift counted from the end. Example: with 100 bars, index 97
            // gives shift 2.
            if (index == -1)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return -1;
            }
            else
                return cr.Count - index - 1;
        }
        /// <summary>
        /// Evaluates the line through the drawing's first two screen anchors at the open time of
        /// the bar that lies shift bars back from the newest. Example: anchors (100, 1.0) and (200,
        /// 3.0) with a bar opening at 150 give 2.0. Equal anchor times set a runtime error and
        /// return 0.
        /// </summary>
        public double GetPriceAtShift(ChartObject sender, string name, int shift)
        {
            if (string.IsNullOrEmpty(name))
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return 0;
            }
            ChartDrawing obj = GetTool(name);
            Charting3.ChartHost cr = sender.Parent;
            // With no parent host the method returns -1 without a runtime error.
            if (cr == null) return -1;
            if (obj == null)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return 0;
            }
            if (obj.Tool.ExtremumsScreenCoordinates.Length < 2)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return 0;
            }
            // Shift 0 is the bar at index Count-1. Its open time is used as is, with no time
            // conversion, against the anchors' stored times.
            double baseTime = cr.GetOpenTime(cr.Count - shift - 1); // indexing bars from the end.
            double startTime = obj.Tool.ExtremumsScreenCoordinates[0][0];
            double startPrice = obj.Tool.ExtremumsScreenCoordinates[0][1];
            double endTime = obj.Tool.ExtremumsScreenCoordinates[1][0];
            double endPrice = obj.Tool.ExtremumsScreenCoordinates[1][1];
            if (endTime == startTime)
            {
                ((ScriptRuntime)sender).SetRuntimeError(ErrorCodes.ERR_WRONG_PARAMETERS_COUNT);
                return 0;
            }
            return (baseTime - startTime) * (endPrice - startPrice) / (endTime - startTime) + startPrice;

        }




        /// <summary>
        /// Turns a script timeframe bitmask into the list of timeframe values that the tool uses
        /// for visibility. Each of the nine low bits adds one value in ascending order, and higher
        /// bits are ignored. Example: 0x0011 gives [1, 60].
        /// </summary>
        private List<int> OWFilter2TF(int timeframe)
        {
            if (timeframe == -1) return new List<int>() { Int32.MinValue }; // это значит что мы не устанавливали и не хотим устанавливать
            if (timeframe == 0)
            {
                return new List<int>(); //или не показывать на всех
            }

            List<int> tims = new List<int>();
            if ((timeframe & 0x0001) > 0)
                tims.Add(1);
            if ((timeframe & 0x0002) > 0)
                tims.Add(5);
            if ((timeframe & 0x0004) > 0)
                tims.Add(15);
            if ((timeframe & 0x0008) > 0)
                tims.Add(30);
            if ((timeframe & 0x0010) > 0)
                tims.Add(60);
            if ((timeframe & 0x0020) > 0)
                tims.Add(240);
            if ((timeframe & 0x0040) > 0)
                tims.Add(1440);
            if ((timeframe & 0x0080) > 0)
                tims.Add(10080);
            if ((timeframe & 0x0100) > 0)
                tims.Add(43200);
            return tims;

        }
        /// <summary>
        /// Inverse of OWFilter2TF. A null or empty list gives 0, a list holding only the
        /// Int32.MinValue marker gives -1, and values outside the nine known timeframes add no bit.
        /// Example: [1, 60, 7] gives 0x0011.
        /// </summary>
        private Int32 TF2OWFilter(List<int> list)
        {
            if (list == null || list.Count == 0) return 0;
            if (list.Count == 1 && list[0] == Int32.MinValue) return -1;

            Int32 ret = 0;
            foreach (Int32 tf in list)
            {
                switch (tf)
                {
                    case 1:
                        ret |= 0x0001;
                        break;
                    case 5:
                        ret |= 0x0002;
                        break;
                    case 15:
                        ret |= 0x0004;
                        break;
                    case 30:
                        ret |= 0x0008;
                        break;
                    case 60:
                        ret |= 0x0010;
                        break;
                    case 240:
                        ret |= 0x0020;
                        break;
                    case 1440:
                        ret |= 0x0040;
                        break;
                    case 10080:
                        ret |= 0x0080;
                        break;
                    case 43200:
                        ret |= 0x0100;
                        break;
                }
            }
            return ret;

        }

        /// <summary>
        /// Draws only the drawings whose OnBackground flag equals the pass's DrawBackground flag,
        /// so background and foreground drawings are painted in separate passes. Each drawing is
        /// clipped to its window's client rectangle, has its screen points recomputed and is then
        /// drawn. Drawings with an out-of-range window are skipped, and an exception from one
        /// drawing is swallowed so the rest still paint. When chart is not an AdvancedChartControl,
        /// every drawing fails inside the try and nothing is drawn.
        /// </summary>
        public void PaintDrawings(object chart, PaintChartEventArgs ev)
        {
            System.Drawing.Graphics g = ev.Graphics;
            bool is_background = ev.DrawBackground;
            AdvancedChartControl cform = chart as AdvancedChartControl;
            lock (list)
            {
                foreach (ChartDrawing t in list.Values)
                {
                    try
                    {
                        if (t.Tool.Window < 0 || t.Tool.Window >= cform.ChartContainer.ChartWindows.Count) continue;
                        if (t.Tool.OnBackground != is_background) continue;
                        ChartWindow w = cform.ChartContainer.ChartWindows[t.Tool.Window];
                        g.SetClip(w.ClientRectangle);

                        t.UpdateScreenPoints(w, null);
                        t.Draw(g, w, null);
                    }
                    catch { }
                }
            }
            // Resetting the clip after the loop keeps later painting from being limited to the
            // last drawing's window.
            g.ResetClip();
        }

        /// <summary>
        /// The font cache is created once per type and shared by every DrawingCache instance.
        /// </summary>
        static DrawingCache()
        {
            chache_fonts = new List<FontCacheEntry>();
        }

        /// <summary>
        /// Two-way mapping between script integer codes and DataCacheToolToolType values. Codes 6
        /// and 20, -1 and any other unlisted code map to Uncpecified, while ToToolCode gives -1 for
        /// Uncpecified and any unlisted type. For every listed code the two switches are inverses,
        /// so mapping a code to a type and back returns the same code.
        /// </summary>
        private static class ToolTypeMapper
        {
            public static DataCacheToolToolType ToToolType(int type)
            {
                switch (type)
                {
                    case 0:
                        return DataCacheToolToolType.VerticalLine;
                    case 1:
                        return DataCacheToolToolType.HorizontalLine;
                    case 2:
                        return DataCacheToolToolType.Line;
                    case 3:
                        return DataCacheToolToolType.LineByAngle;
                    case 4:
                        return DataCacheToolToolType.RegressionChanel;
                    case 5:
                        return DataCacheToolToolType.PriceChannel;
                    case 7:
                        return DataCacheToolToolType.GannLine;
                    case 8:
                        return DataCacheToolToolType.GannFan;
                    case 9:
                        return DataCacheToolToolType.GannGrid;
                    case 10:
                        return DataCacheToolToolType.FibonacciRetracement;
                    case 11:
                        return DataCacheToolToolType.FibonacciTimeZone;
                    case 12:
                        return DataCacheToolToolType.FibonacciFans;
                    case 13:
                        return DataCacheToolToolType.FibonacciArc;
                    case 14:
                        return DataCacheToolToolType.FibonacciExpansion;
                    case 15:
                        return DataCacheToolToolType.FibonacciPhiChannel;
                    case 16:
                        return DataCacheToolToolType.Rectangle;
                    case 17:
                        return DataCacheToolToolType.Triangle;
                    case 18:
                        return DataCacheToolToolType.Ellipse;
                    case 19:
                        return DataCacheToolToolType.AndrewsPitchFork;
                    case 21:
                        return DataCacheToolToolType.Text;
                    case 22:
                        return DataCacheToolToolType.Arrow;
                    case 23:
                        return DataCacheToolToolType.Label;
                    case 100:
                        return DataCacheToolToolType.Symbol;
                    case 24:
                        return DataCacheToolToolType.PriceLabel;
                    case 25:
                        return DataCacheToolToolType.ElliottImpulse;
                    case 26:
                        return DataCacheToolToolType.ElliottCorrection;
                    case 27:
                        return DataCacheToolToolType.ElliottTriangle;
                    case 28:
                        return DataCacheToolToolType.ElliottTripleCombo;
                    case 29:
                        return DataCacheToolToolType.ElliottDoubleCombo;
                    case 30:
                        return DataCacheToolToolType.LongPosition;
                    case 31:
                        return DataCacheToolToolType.ShortPosition;
                    case -1:
                    default:
                        return DataCacheToolToolType.Uncpecified;
                }
            }

            public static int ToToolCode(DataCacheToolToolType type)
            {
                switch (type)
                {
                    case DataCacheToolToolType.VerticalLine:
                        return 0;
                    case DataCacheToolToolType.HorizontalLine:
                        return 1;
                    case DataCacheToolToolType.Line:
                        return 2;
                    case DataCacheToolToolType.LineByAngle:
                        return 3;
                    case DataCacheToolToolType.RegressionChanel:
                        return 4;
                    case DataCacheToolToolType.PriceChannel:
                        return 5;
                    case DataCacheToolToolType.GannLine:
                        return 7;
                    case DataCacheToolToolType.GannFan:
                        return 8;
                    case DataCacheToolToolType.GannGrid:
                        return 9;
                    case DataCacheToolToolType.FibonacciRetracement:
                        return 10;
                    case DataCacheToolToolType.FibonacciTimeZone:
                        return 11;
                    case DataCacheToolToolType.FibonacciFans:
                        return 12;
                    case DataCacheToolToolType.FibonacciArc:
                        return 13;
                    case DataCacheToolToolType.FibonacciExpansion:
                        return 14;
                    case DataCacheToolToolType.FibonacciPhiChannel:
                        return 15;
                    case DataCacheToolToolType.Rectangle:
                        return 16;
                    case DataCacheToolToolType.Triangle:
                        return 17;
                    case DataCacheToolToolType.Ellipse:
                        return 18;
                    case DataCacheToolToolType.AndrewsPitchFork:
                        return 19;
                    case DataCacheToolToolType.Text:
                        return 21;
                    case DataCacheToolToolType.Arrow:
                        return 22;
                    case DataCacheToolToolType.Label:
                        return 23;
                    case DataCacheToolToolType.Symbol:
                        return 100;
                    case DataCacheToolToolType.PriceLabel:
                        return 24;
                    case DataCacheToolToolType.ElliottImpulse:
                        return 25;
                    case DataCacheToolToolType.ElliottCorrection:
                        return 26;
                    case DataCacheToolToolType.ElliottTriangle:
                        return 27;
                    case DataCacheToolToolType.ElliottTripleCombo:
                        return 28;
                    case DataCacheToolToolType.ElliottDoubleCombo:
                        return 29;
                    case DataCacheToolToolType.LongPosition:
                        return 30;
                    case DataCacheToolToolType.ShortPosition:
                        return 31;
                    default:
                        return -1;
                }
            }
        }

        private partial class FontCacheEntry
        {
            /// <summary>
            /// Stores the keys that setFont matches on (name hash, size and style) together with
            /// the Font built from them, with the integer size passed as a float em-size.
            /// </summary>
            internal FontCacheEntry(string fontName, int fontSize, FontStyle style)
            {
                FontNameHash = fontName.GetHashCode();
                FontSize = fontSize;
                FontStyle = style;
                FontChache = new Font(fontName, (float)fontSize, style);
            }

        #region Fields

        /// <summary>
        /// This Font instance is handed to every caller asking for the same key, so all matching
        /// drawings share one object.
        /// </summary>
        public Font FontChache { get; set; }
        public int FontNameHash { get; set; }
        public int FontSize { get; set; }
        public FontStyle FontStyle { get; set; }

        #endregion
    }
    }
}
