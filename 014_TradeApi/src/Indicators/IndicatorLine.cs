using System.Drawing;
using System.Linq;
using Runtime.Script;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Линия индкатора.
    /// </summary>
	public sealed class IndicatorLine
    {
        CSharpIndicator indicator;
        int lineIndex;

        Markers markers;

        /// <summary>
        /// Имя линии заданное в редакторе (пользовательский интерфейс)
        /// </summary>
        public string Name
        {
            get
            {
                // Line settings are numbered from 1, so lineIndex 0 reads the entry for line 1.
                return indicator.getValue("Name", lineIndex + 1);
            }
        }

        /// <summary>
        /// Текущий цвет линии.
        /// </summary>
        public Color Color
        {
            get
            {
                string tmp = indicator.getValue("Color", lineIndex + 1);
                // A missing or non-numeric colour value is returned as Color.Empty.
                if (string.IsNullOrEmpty(tmp))
                    return Color.Empty;
                int result=0;
                if (int.TryParse(tmp, out result))
                    return Color.FromArgb(result);
                return Color.Empty;
            }
            set
            {
                // The colour is stored as a decimal ARGB string, which is what the getter parses
                // back.
                indicator.setValue("Color", lineIndex + 1, value.ToArgb().ToString());
            }
        }

        /// <summary>
        /// Стиль линии.
        /// </summary>
        public LineStyle Style
        {
            get
            {
                var sTmp = indicator.getValue("Style", lineIndex + 1);
                int tmp = 0;
                // Any integer is cast to LineStyle without a range check. A value that does not
                // parse falls back to Solid.
                if (int.TryParse(sTmp, out tmp))
                    return (LineStyle)tmp;
                return LineStyle.Solid;
            }
            set
            {
                indicator.setValue("Style", lineIndex + 1, ((int)value).ToString());
            }
        }

        /// <summary>
        /// Смещение бара по дате/времени на которых текущая линия должна быть отображена.
        /// </summary>
        public int TimeShift
        {
            get
            {
                var LineDisplayTimeFrameList = indicator.ScriptCache.Indicator.FirstBar;
                // Lines without an entry read as 0, and writes to them are dropped silently.
                if (lineIndex >= LineDisplayTimeFrameList.Count)
                    return 0;
                return LineDisplayTimeFrameList[lineIndex];
            }
            set
            {
                var LineDisplayTimeFrameList = indicator.ScriptCache.Indicator.FirstBar;
                if (lineIndex >= LineDisplayTimeFrameList.Count)
                    return;
                LineDisplayTimeFrameList[lineIndex] = value;
            }
        }

        /// <summary>
        /// Смещение линии по вертикали задается как операционная цена.
        /// </summary>
        public double ValueShift
        {
            get
            {
                var LineShiftValueList = indicator.ScriptCache.Indicator.LastBar;
                // Lines without an entry read as 0, and writes to them are dropped silently.
                if (lineIndex >= LineShiftValueList.Count)
                    return 0;
                return LineShiftValueList[lineIndex];
            }
            set
            {
                var LineShiftValueList = indicator.ScriptCache.Indicator.LastBar;
                if (lineIndex >= LineShiftValueList.Count)
                    return;
                LineShiftValueList[lineIndex] = value;
            }
        }

        /// <summary>
        /// Видимость линии.
        /// </summary>
		public bool Visible
        {
            get
            {
                // Before the host attaches the script (in its constructor) visibility is a line
                // setting, which the host reads as lineN.Visible when it attaches.
                if (indicator.ScriptCache.Indicator == null)
                    return indicator.getValue("Visible", lineIndex + 1) != false.ToString();
                // No bounds guard here, unlike TimeShift. An index past ShowLines is not caught.
                return indicator.ScriptCache.Indicator.ShowLines[lineIndex];
            }
            set
            {
                if (indicator.ScriptCache.Indicator == null)
                {
                    indicator.setValue("Visible", lineIndex + 1, value.ToString());
                    return;
                }
                indicator.ScriptCache.Indicator.ShowLines[lineIndex] = value;
            }
        }

        /// <summary>
        /// Получает значение линии.
        /// </summary>
        /// <param name="offset">Смещение бара, на котором необходимо прочитать значение линии. 0 - для текущего бара.</param>
        /// <returns>Значение линии индикатора.</returns>
        public double GetValue(int offset = 0)
        {
            // Offset 0 is the current bar. Larger offsets read older bars.
            return indicator.ScriptCache.GetValue(lineIndex, offset);
        }

        /// <summary>
        /// Задает значение линии индикатора.
        /// </summary>
        /// <param name="value">Значение линии.</param>
        /// <param name="offset">Смещение бара, на котором необходимо установить значение. 0 - текущий бар.</param>
        public void SetValue(double value, int offset = 0)
        {
            indicator.ScriptCache.SetValue(lineIndex, offset, value);
        }

        /// <summary>
        /// this[offset] is shorthand for GetValue and SetValue with the same offset.
        /// </summary>
        public double this[int offset]
        {
            get { return GetValue(offset); }
            set { SetValue(value, offset); }
        }


        /// <summary>
        /// Устанавливает бар начала отображения индикатора.
        /// </summary>
        /// <param name="offset">Смещение бара, на котором необходимо установить начало отображения линии. 0 - для текущего бара.</param>
        public void SetLineBegin(int offset = 0)
        {
            // The begin bar is stored per line in the scripts cache.
            indicator.ScriptCache.Indicator.BeginLineIndex[lineIndex] = offset;
        }

        /// <summary>
        /// Устанавливает пустое значение линии, при котором линия не отображается.
        /// </summary>
        /// <param name="offset">Смещение бара. 0 - для текущего бара.</param>
        public void SetEmptyValue(int offset = 0)
        {
            // Marks the line as hidden where its value is NaN.
            indicator.SetIndexEmptyValue(lineIndex, double.NaN);
        }

        /// <summary>
        /// Управляет маркерами линии индикатора. Маркер отображается в точке пересечения бара и линии индикатора над или под ним.
        /// </summary>
        public Markers Markers { get { return markers; } }


        /// <summary>
        /// Возвращает или задает ширину линии индикатора.
        /// </summary>
        public int Width
        {
            get
            {
                // The scripts cache, when present, holds the width. Otherwise the width is parsed
                // from line settings, and text that does not parse gives 0.
                if (indicator.ScriptCache.Indicator != null)
                    return indicator.ScriptCache.Indicator.LineWidths[lineIndex];

                int tmp;
                int.TryParse(indicator.getValue("Width", lineIndex + 1), out tmp);
                return tmp;
            }
            set
            {
                if (indicator.ScriptCache.Indicator != null)
                    indicator.ScriptCache.Indicator.LineWidths[lineIndex] = value;

                // The width is written to both stores so they agree when the cache is later
                // missing or present.
                indicator.setValue("Width", lineIndex + 1, value.ToString());
            }
        }

        /// <summary>
        /// Возвращает или задает код символа стрелок, используемых для отображения маркеров индикатора.
        /// </summary>
        public int ArrowCode
        {
            get
            {
                // Same rule as Width: cache first, then the "Symbol" setting. Text that does not
                // parse gives 0.
                if (indicator.ScriptCache.Indicator != null)
                    return indicator.ScriptCache.Indicator.LineArrowCode[lineIndex];

                int tmp;
                int.TryParse(indicator.getValue("Symbol", lineIndex + 1), out tmp);
                return tmp;
            }
            set
            {
                if (indicator.ScriptCache.Indicator != null)
                    indicator.ScriptCache.Indicator.LineArrowCode[lineIndex] = value;

                indicator.setValue("Symbol", lineIndex + 1, value.ToString());
            }
        }

        internal IndicatorLine(CSharpIndicator indicator, int index)
        {
            this.indicator = indicator;
            this.lineIndex = index;
            // The marker collection shares this line's index so that markers attach to the same
            // line.
            this.markers = new Markers(lineIndex, this.indicator);
        }
    }
}
