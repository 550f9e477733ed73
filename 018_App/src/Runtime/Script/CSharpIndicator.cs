/*
 * Base for script indicators: it records indicator lines as keyed settings, keeps horizontal level
 * lines in a list, and forwards drawing calls to ScriptCache.Indicator. The constructor creates a
 * default first line, which the first SetIndicatorLine call replaces. Level lines are numbered
 * after the indicator lines and pushed to a target ScriptIndicator by PopulateLevels, either
 * directly when its script is also a CSharpIndicator or by name through its PlatformExecutor;
 * after that, each level writes value changes straight into its bound series. Marker, cloud and
 * bar stamp methods take offsets counted back from the newest element and convert them to
 * positions from the start.
 */
using Bytecode;
using TradeHistory;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace Runtime.Script
{
    /// <summary>
    /// Класс, производный от CSharpIndicator предназначен для создания своих индикаторов.
    /// Функции, объявленные в классе, могут использоваться в качестве платформенных.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class CSharpIndicator : CSharpScript, ICSharpIndicator
    {
        #region Fields

        /// <summary>
        /// Suffixes joined to a line prefix such as line2. to form setting keys like line2.Color.
        /// </summary>
        internal const string CONST_NAME = "Name";
        internal const string CONST_COLOR = "Color";
        internal const string CONST_WIDTH = "Width";
        internal const string CONST_STYLE = "Style";
        internal const string CONST_SYMBOL = "Symbol";

        /// <summary>
        /// Number of indicator lines written so far; it also sets the prefix of the next line.
        /// </summary>
        private int FLinesCount;
        private bool FSeparateWindow;
        /// <summary>
        /// True only while the constructor's default line is the sole line, which tells
        /// SetIndicatorLine to overwrite it rather than add a second one.
        /// </summary>
        private bool onlyDefaultline = false;

        #endregion

        #region Properties

        internal int LinesCount
        {
            get { return FLinesCount; }
        }

        public bool SeparateWindow
        {
            get { return FSeparateWindow; }
            set
            {
                FSeparateWindow = value;
                // The flag is also stored as a setting, as the text produced by bool.ToString.
                SetValue("separateWindow", value.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Level lines in creation order; PopulateLevels walks this list, and the LineNumber values
        /// assigned by SetLevelLine index into the target's data.
        /// </summary>
        internal List<LevelLine> LevelLines;

        #region Initialize

        /// <summary>
        /// Создает новый экземпляр CSharpIndicator.
        /// </summary>
        protected CSharpIndicator()
        {
            // Setup happens only while the inherited _inited flag is false; once it is set, later
            // passes return without touching lines or levels.
            if (!_inited)
                _inited = true;
            else
                return;

            SetProjectType(Shared.ProjectType.Indicator);
            FLinesCount = 0;
            // The default line is written as line1 with a count of 1, and onlyDefaultline is set
            // only afterwards so that this call does not reset the count itself.
            SetIndicatorLine("line1", Color.Wheat, 1, LineStyle.SimpleChart);
            onlyDefaultline = true;
            FSeparateWindow = false;
            LevelLines = new List<LevelLine>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Устанавливает линию в индикаторе, используя ее ID (номер), цвет, ширину, стиль
        /// </summary>
        /// <param name="name">Имя индикатора</param>
        /// <param name="color">Цвет индикатора</param>
        /// <param name="width">Ширина линии индикатора</param>
        /// <param name="style">Стиль линии индикатора</param>
        internal void SetIndicatorLine(string name, Color color, int width, LineStyle style)
        {
            if (name == null)
                name = "";

            // A zero width becomes 1 and a negative width its absolute value, so -3 gives 3.
            if (width == 0)
                width = 1;
            else
                width = Math.Abs(width);

            // Trace: after the constructor the count is 1 with the flag set. The first call clears
            // the flag, drops the count to 0 and writes line1 again, replacing the default; the
            // second call writes line2 and stores linesCount 2.
            if (onlyDefaultline)
            {
                onlyDefaultline = false;
                FLinesCount--;
            }
            string line = "line" + (++FLinesCount).ToString() + ".";
            SetValue(line + CONST_NAME, name);
            // The color is stored as its ARGB integer and the style as its enum integer.
            SetValue(line + CONST_COLOR, color.ToArgb());
            SetValue(line + CONST_WIDTH, width);
            SetValue(line + CONST_STYLE, (int)style);
            SetValue("linesCount", FLinesCount);
        }

        internal void SetLevelLine(string name, double level, Color color, int width, LineStyle style)
        {
            LevelLine levelLine = new LevelLine(name, level, color, width, style);

            // Levels are numbered after the indicator lines: with two lines and no levels, the
            // first level gets 2 and the next gets 3. The number is fixed at creation and does not
            // move if more lines are set later.
            levelLine.LineNumber = LinesCount + LevelLines.Count;
            LevelLines.Add(levelLine);
        }

        internal void SetLevelLine(string name, double level)
        {
            // Updates the first level with this name; if none exists, a red SimpleChart level of
            // width 1 is added with the next free number.
            foreach (LevelLine levelLine in LevelLines)
            {
                if (levelLine.Name == name)
                {
                    levelLine.LevelValue = level;
                    return;
                }
            }

            this.SetLevelLine(name, level, Color.Red, 1, LineStyle.SimpleChart);
        }

        internal void SetLevelLine(int lineNumber, double level)
        {
            // Finds a level by its assigned number; on a miss, a red level of width 1 named line
            // followed by the requested number is added.
            foreach (LevelLine levelLine in LevelLines)
            {
                if (levelLine.LineNumber == lineNumber)
                {
                    levelLine.LevelValue = level;
                    return;
                }
            }

            SetLevelLine("line" + lineNumber.ToString(), level, Color.Red, 1, LineStyle.SimpleChart);
        }

        internal void PopulateLevels(Indicators.ScriptIndicator target)
        {
            // Each level is applied at its LineNumber, so the target's LineNames, ShowLines and
            // Data must have an entry at that number.
            foreach (LevelLine levelLine in LevelLines)
            {
                CSharpIndicator csind = target.Script as CSharpIndicator;

                // When the target's script is a CSharpIndicator, its level methods are called
                // directly; otherwise the same calls go through PlatformExecutor, using signature
                // names built the way BuildFunctionName builds them.
                if (csind != null)
                {
                    csind.SetLevelValue(levelLine.LineNumber, levelLine.LevelValue);
                    csind.SetLevelStyle(levelLine.LineNumber,
                        (int)levelLine.Style,
                        levelLine.Width,
                        levelLine.ColorArgb);

                    target.LineNames[levelLine.LineNumber] = levelLine.Name;
                    target.ShowLines[levelLine.LineNumber] = levelLine.Visible;
                }
                else
                {
                    target.PlatformExecutor.Invoke(target, "platform.SetLevelValue.Int.Double",
                        new object[] { levelLine.LineNumber, levelLine.LevelValue });
                    target.PlatformExecutor.Invoke(target, "platform.SetLevelStyle.Int.Int.Int.Color",
                        new object[] { levelLine.LineNumber, levelLine.Style, levelLine.Width, levelLine.ColorArgb });
                }

                // Binds the level to the target's series at its number; the as cast leaves
                // TargetBuffer null when that series is not a ConstantSeries, and later LevelValue
                // changes reach the chart only when it is bound.
                levelLine.TargetBuffer = target.Data[levelLine.LineNumber] as ConstantSeries;
            }
        }

        /// <summary>
        /// Используется для добавления кода в ON_INIT
        /// </summary>
        public virtual void Init()
        {
            return;
        }

        /// <summary>
        /// Используется для добавления кода в ON_RESET
        /// </summary>
        public virtual void Complete()
        {
            return;
        }

        /// <summary>
        /// Используется для добавления кода в ON_CALCULATE
        /// </summary>
        public virtual void Update(TickStatus args)
        {
            return;
        }

        #endregion

        #region Platform Methods

        internal void SetCloudGradient(int cloudNumber, GradientMode gradientMethod)
        {
            ScriptCache.Indicator.osSetCloudGradient(cloudNumber, (int)gradientMethod);
        }

        internal void SetCloudColors(int cloudNumber, int color1, int color2)
        {
            ScriptCache.Indicator.osSetCloudColors(cloudNumber, color1, color2);
        }

        internal void SetCloudValueShift(int cloudNumber, double valueShift)
        {
            ScriptCache.Indicator.osSetCloudValueShift(cloudNumber, valueShift);
        }

        internal void SetCloudTimeShift(int cloudNumber, int timeShift)
        {
            ScriptCache.Indicator.osSetCloudTimeShift(cloudNumber, timeShift);
        }

        internal void SetCloud(int cloudNumber, int index, double value1, double value2, int color1, int color2, GradientMode gradientMethod, int timeShift)
        {
            // The index counts back from the newest value and is converted to a position from the
            // start, so with Count 100, index 0 becomes 99; both colors go through Convert.FromRGB
            // first.
            ScriptCache.Indicator.osSetCloud(cloudNumber, (ScriptCache.Indicator.Count - 1 - index), value1, value2,
                    Runtime.ScriptSystem.Convert.FromRGB(color1), Runtime.ScriptSystem.Convert.FromRGB(color2), (int)gradientMethod, timeShift);
        }

        internal void SetMarker(int line, int offset, Color color)
        {
            // An out-of-range line or offset throws ArgumentOutOfRangeException before anything is
            // changed.
            if (line < 0 || line >= ScriptCache.Indicator.Data.Length)
                throw new ArgumentOutOfRangeException("line");

            Indicators.IndicatorLine curline = ScriptCache.Indicator.Lines[line];

            if (offset < 0 || offset >= curline.IndicCount)
                throw new ArgumentOutOfRangeException("offset");

            // Offset 0 is the newest value: with IndicCount 50 it marks position 49.
            curline.SetMarker(curline.IndicCount - 1 - offset, color);
        }

        internal void RemoveMarker(int line, int offset, Color color)
        {
            if (line < 0 || line >= ScriptCache.Indicator.Data.Length)
                throw new ArgumentOutOfRangeException("line");

            Indicators.IndicatorLine curline = ScriptCache.Indicator.Lines[line];

            if (offset < 0 || offset >= curline.IndicCount)
                throw new ArgumentOutOfRangeException("offset");

            // Uses the same newest-first offset conversion as SetMarker.
            curline.RemoveMarker(curline.IndicCount - 1 - offset);
        }

        internal void ClearMarkers(int line)
        {
            if (line < 0 || line >= ScriptCache.Indicator.Data.Length)
                throw new ArgumentOutOfRangeException("line");

            // Clears every marker on the given line.
            ScriptCache.Indicator.Lines[line].ClearMarkers();
        }

        internal void BarStampSetBarColor(Color barColor, Color wickColor, int offset)
        {
            ScriptCache.Indicator.BarStamps.SetBarColor(barColor, wickColor, GetBarStampOffset(offset));
        }

        internal void BarStampSetPrimitiveFigure(Indicators.RuntimeStage primitiveFigure, Color figureColor, double value, int offset)
        {
            ScriptCache.Indicator.BarStamps.SetPrimitiveFigure(primitiveFigure, figureColor, value, GetBarStampOffset(offset));
        }

        internal void BarStampSetGraphicPath(System.Drawing.Drawing2D.GraphicsPath graphicsPath, Color graphicsPathColor, double value, int offset)
        {
            ScriptCache.Indicator.BarStamps.SetGraphicPath(graphicsPath, graphicsPathColor, value, GetBarStampOffset(offset));
        }

        internal void BarStampSetImage(System.Drawing.Image image, double value, int offset)
        {
            ScriptCache.Indicator.BarStamps.SetImage(image, value, GetBarStampOffset(offset));
        }

        internal void BarStampSetText(string text, System.Drawing.Font font, Color foreColor, Color backColor, double value, int offset)
        {
            ScriptCache.Indicator.BarStamps.SetText(text, font, foreColor, backColor, value, GetBarStampOffset(offset));
        }

        internal void BarStampSetHorizontalLine(Color graphicsPathColor, double value, int offset)
        {
            ScriptCache.Indicator.BarStamps.SetHorizontalLine(graphicsPathColor, value, GetBarStampOffset(offset));
        }

        internal void BarStampClear()
        {
            ScriptCache.Indicator.BarStamps.Clear();
        }

        internal void BarStampRemove(int fromOffset, int toOffset)
        {
            // The two bounds are converted separately, so fromOffset 0 and toOffset 3 with 10
            // stamps pass 9 and 6, and the start position is the larger of the two.
            ScriptCache.Indicator.BarStamps.Remove(GetBarStampOffset(fromOffset), GetBarStampOffset(toOffset));
        }

        private void CheckBarStampsOffset(int offset)
        {
            Indicators.IndicatorBarStamps stamps = ScriptCache.Indicator.BarStamps;
            if (offset < 0 || offset >= stamps.Count)
                throw new ArgumentOutOfRangeException("offset");
        }

        /// <summary>
        /// Validates and then converts a newest-first offset: with 10 stamps, offset 2 gives
        /// position 7, and any offset outside 0 to Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        private int GetBarStampOffset(int offset)
        {
            CheckBarStampsOffset(offset);
            return ScriptCache.Indicator.BarStamps.Count - 1 - offset;
        }

        #endregion

        #region Internal properties

        internal void SetIndexEmptyValue(int index, double value)
        {
            // An index outside the EmptyIndicatorValue array is ignored without an error.
            if (index >= 0 && index < ScriptCache.Indicator.EmptyIndicatorValue.Length)
                ScriptCache.Indicator.EmptyIndicatorValue[index] = value;
        }

        #endregion

        #region Привязка/отвязка индикаторов к графику

        /// <summary>
        /// Группа:CustomIndicators.<br/>
        /// Тип:Индикатор.
        /// <para> Функция устанавливает новый стиль, цвет, и ширину для заданного горизонтального уровня индикатора,
        /// выводящегося в отдельном окне.</para>
        /// <para> Предназначена только для пользовательских индикаторов, созданных с помощью MQL4 (*.mq4).</para>
        /// </summary>
        /// <param name="levelIndex"> Индекс линии отсчета. </param>
        /// <param name="draw_style"> Стиль линии. Значением может быть любое значение из
        ///  <a href="Array/Custom_Indicators.htm#DrawMQLStyles">DrawMQLStyles</a>. </param>
        /// <param name="line_width"> Толщина линии. Значением может быть любое значение из
        ///  <a href="Array/Custom_Indicators.htm#DrawMQLStyles">DrawMQLStyles</a>. </param>
        /// <param name="clr"> Цвет линии уровня. </param>
        [PlatformFunctionAttribute("Group: CustomIndicators; Type: Indicator; The function sets a new style, width and color for the specified horizontal level of indicator to be output in a separate window;")]
        internal void SetLevelStyle(int levelIndex, int draw_style, int line_width, int clr)
        {
            // Delegates to ScriptCache.SetLineStyle; PopulateLevels calls this directly for each
            // level, with its number, style, width and ARGB color.
            ScriptCache.SetLineStyle(levelIndex, draw_style, line_width, clr);
        }

        /// <summary>
        /// Группа:CustomIndicators.<br/>
        /// Тип:Индикатор.
        /// <para> Функция устанавливает значение для заданного горизонтального уровня индикатора,
        /// выводящегося в отдельном окне.</para>
        /// <para> Предназначена только для пользовательских индикаторов, созданных с помощью MQL4 (*.mq4).</para>
        /// </summary>
        /// <param name="index"> Индекс линии отсчета. </param>
        /// <param name="value"> Значение линии отсчета. </param>
        [PlatformFunctionAttribute("Group: CustomIndicators; Type: Indicator; The function sets a value for a given horizontal level of the indicator to be output in a separate window;")]
        internal void SetLevelValue(int index, double value)
        {
            // Delegates to ScriptCache.SetRowValue with the level's number and value.
            ScriptCache.SetRowValue(index, value);
        }
        #endregion

        #region NESTED CLASSES
        /// <summary>
        /// Holds one horizontal level: its name, value, look and assigned number. Once TargetBuffer
        /// is bound, setting LevelValue also writes the value into that series; before binding,
        /// only the field changes.
        /// </summary>
        internal class LevelLine
        {
            internal string Name;
            private double levelValue;
            internal int ColorArgb;
            internal int Width;
            internal LineStyle Style;
            private ConstantSeries targetBuffer = null;

            internal LevelLine(double level)
            {
                this.LevelValue = level;
            }

            internal LevelLine(string name, double level, Color color, int width, LineStyle style)
                : this(level)
            {
                this.Name = name;
                this.ColorArgb = color.ToArgb();
                this.Width = width;
                this.Style = style;
            }

            /// <summary>
            /// Stays -1 until SetLevelLine assigns a number after the indicator lines.
            /// </summary>
            internal int LineNumber { get; set; } = -1;

            /// <summary>
            /// Whether the level is drawn.
            /// </summary>
            internal bool Visible { get; set; } = true;

            public double LevelValue
            {
                get { return levelValue; }
                set
                {
                    levelValue = value;
                    if (targetBuffer != null)
                        targetBuffer.Value = levelValue;
                }
            }

            internal ConstantSeries TargetBuffer
            {
                get { return targetBuffer; }
                set { targetBuffer = value; }
            }
        }
        #endregion
    }
}
