using System.Drawing;
using Runtime.Script;
using LevelLine = Runtime.Script.CSharpIndicator.LevelLine;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Пороговые линии индкатора.
    /// </summary>
	public sealed class Threshold
    {
        CSharpIndicator indicator;
        /// <summary>
        /// The level line is looked up on every access, so each property reads the indicator's
        /// current entry.
        /// </summary>
        LevelLine LevelLine { get { return indicator.LevelLines[thresholdIndex]; } }
        int thresholdIndex;

        /// <summary>
        /// Имя линии задет в редакторе (пользовательский интерфейс).
        /// </summary>
        public string Name
        {
            get { return LevelLine.Name; }
            set { LevelLine.Name = value; }
        }

        /// <summary>
        /// Цвет линии.
        /// </summary>
        public Color Color
        {
            // The colour is kept as an ARGB integer in the level line and converted on every get
            // and set.
            get { return Color.FromArgb(LevelLine.ColorArgb); }
            set { LevelLine.ColorArgb = value.ToArgb(); }
        }

        /// <summary>
        /// Задает уровень цены пороговой линии.
        /// </summary>
        public double Level
        {
            // Level is in price units.
            get { return LevelLine.LevelValue; }
            set { LevelLine.LevelValue = value; }
        }


        /// <summary>
        /// Возвращает или задает ширину линии индикатора.
        /// </summary>
        public int Width
        {
            get { return LevelLine.Width; }
            set { LevelLine.Width = value; }
        }

        /// <summary>
        /// Возвращает или задает стиль линии индикатора.
        /// </summary>
        public LineStyle Style
        {
            get { return LevelLine.Style; }
            set { LevelLine.Style = value; }
        }

        /// <summary>
        /// Видимость пороговой линии.
        /// </summary>
        public bool Visible
        {
            get { return LevelLine.Visible; }
            set { LevelLine.Visible = value; }
        }

        internal Threshold(CSharpIndicator indicator, int index)
        {
            this.indicator = indicator;
            this.thresholdIndex = index;
        }
    }
}
