using System.Drawing;
using Runtime.Script;
using System.Collections.Generic;
using System;
using System.Linq;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Коллекция линий индикатора.
    /// </summary>
    public sealed class Lines
    {
        CSharpIndicator indicator;
        List<IndicatorLine> lines;
        Dictionary<string, IndicatorLine> dLines;

        /// <summary>
        /// Задает соответствующее имя линии индикатора.
        /// </summary>
        /// <param name="name">Имя линии.</param>
        public void Set(string name)
        {
            // New lines start as blue, 1 pixel wide, solid. Change them afterwards through the
            // returned line's properties.
            Color color = Color.Blue; int width = 1; LineStyle style = LineStyle.Solid;
            indicator.SetIndicatorLine(name, color, width, style);
            // The index is the count before the add, so it matches the order in which
            // SetIndicatorLine registered the lines.
            var tmp = new IndicatorLine(indicator, lines.Count);
            lines.Add(tmp);
            // A repeated name replaces the name lookup, but the earlier line keeps its index slot.
            dLines[name] = tmp;
        }

        /// <summary>
        /// Число всех линий.
        /// </summary>
        public int Count { get { return lines.Count; } }

        /// <summary>
        /// Возвращает линию по индексу.
        /// </summary>
        /// <param name="index">Дидекс линии в коллекции.</param>
        /// <returns>Линия.</returns>
        /// <exception cref="IndexOutOfRangeException">Выбрасывается при выходе за границы.</exception>
        public IndicatorLine this[int index]
        {
            get
            {
                // Out-of-range indices throw IndexOutOfRangeException.
                if (index < 0 || index >= Count)
                    throw new IndexOutOfRangeException();
                return lines[index];
            }
        }

        /// <summary>
        /// Возвращает линию по имени.
        /// </summary>
        /// <param name="name">Имя линии, указанное при её добавлении.</param>
        /// <returns>Линия.</returns>
        /// <exception cref="IndexOutOfRangeException">Выбрасывается при выходе за границы.</exception>
        public IndicatorLine this[string name]
        {
            get
            {
                IndicatorLine tmp = null;
                // An unknown name throws IndexOutOfRangeException.
                if (!dLines.TryGetValue(name, out tmp))
                    throw new IndexOutOfRangeException();
                return tmp;
            }
        }

        internal Lines(CSharpIndicator indicator)
        {
            this.indicator = indicator;

            lines = new List<IndicatorLine>();
            dLines = new Dictionary<string, IndicatorLine>();
        }
    }
}
