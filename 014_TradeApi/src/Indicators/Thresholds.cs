using System;
using System.Collections.Generic;
using System.Drawing;
using Runtime.Script;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Пороговые линии индкатора.
    /// </summary>
	public sealed class Thresholds
    {
        CSharpIndicator indicator;
        List<Threshold> thresholds;
        Dictionary<string, Threshold> dthresholds;

        /// <summary>
        /// Задает параметры пороговой линии с соответствующим именем.
        /// </summary>
        /// <param name="name">Имя линии</param>
        public void Set(string name)
        {
            // New thresholds start at level 0, blue, 1 pixel wide, solid.
            Color color = Color.Blue; double level = 0; int width = 1; LineStyle style = LineStyle.Solid;
            indicator.SetLevelLine(name, level, color, width, style);

            // The index is the local count before the add, and it is used to find the matching
            // entry in indicator.LevelLines.
            var tmp = new Threshold(indicator, thresholds.Count);
            thresholds.Add(tmp);

            // A repeated name replaces the name lookup, while the earlier threshold keeps its
            // slot.
            dthresholds[name] = tmp;
        }

        /// <summary>
        /// Число всех линий.
        /// </summary>
        public int Count { get { return indicator.LevelLines.Count; } }

        /// <summary>
        /// Возвращает линию по индексу.
        /// </summary>
        /// <param name="index">Дидекс линии в коллекции.</param>
        /// <returns>Линия.</returns>
        /// <exception cref="IndexOutOfRangeException">Выбрасывается при выходе за границы.</exception>
        public Threshold this[int index]
        {
            get
            {
                // The bounds check uses the Count property, and an out-of-range index throws
                // IndexOutOfRangeException.
                if (index < 0 || index >= Count)
                    throw new IndexOutOfRangeException();
                return thresholds[index];
            }
        }

        /// <summary>
        /// Возвращает линию по имени.
        /// </summary>
        /// <param name="name">Имя линии, указанное при её добавлении.</param>
        /// <returns></returns>
        public Threshold this[string name]
        {
            get
            {
                Threshold tmp = null;
                // An unknown name throws IndexOutOfRangeException.
                if (!dthresholds.TryGetValue(name, out tmp))
                    throw new IndexOutOfRangeException();
                return tmp;
            }
        }

        internal Thresholds(CSharpIndicator indicator)
        {
            this.indicator = indicator;
            this.thresholds = new List<Threshold>();
            this.dthresholds = new Dictionary<string, Threshold>();
        }
    }
}
