using System;
using System.Collections.Generic;
using System.Drawing;
using Runtime.Script;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Облака с цветовым градиентом между линиями
    /// </summary>
    public sealed class Clouds
    {
        CSharpIndicator indicator;
        List<Cloud> clouds;
        Dictionary<string, Cloud> dClouds;

        /// <summary>
        /// Создает облако
        /// </summary>
        /// <param name="name">Имя облака.</param>
        /// <param name="gradientMode">Метод градиента цвета: линейный или экпоненциальный</param>
        /// <param name="colorAscending">Цвет градиента облака когда значение 1 облака выше чем значение 2</param>
        /// <param name="colorDescending">Цвет градиента облака когда значение 1 облака ниже чем значение 2</param>
        public void Set(string name, GradientMode gradientMode, Color colorAscending, Color colorDescending)
        {
            // The new cloud's index is the list count before the add. For example, the third cloud
            // gets index 2.
            Cloud tmp = new Cloud(indicator, clouds.Count, gradientMode, colorAscending, colorDescending);
            clouds.Add(tmp);
            // Reusing a name repoints the name lookup to the new cloud, while the old cloud stays
            // in the list under its index.
            dClouds[name] = tmp;
        }

        /// <summary>
        /// Число всех облаков.
        /// </summary>
        public int Count { get { return clouds.Count; } }

        /// <summary>
        /// Возвращает объект Облако по индексу
        /// </summary>
        /// <param name="index">Индекс облака</param>
        /// <returns>Облако</returns>
        /// <exception cref="IndexOutOfRangeException">Выбрасывается при выходе за границы.</exception>
        public Cloud this[int index]
        {
            get
            {
                // Out-of-range indices throw IndexOutOfRangeException, not
                // ArgumentOutOfRangeException.
                if (index < 0 || index >= Count)
                    throw new IndexOutOfRangeException();
                return clouds[index];
            }
        }

        /// <summary>
        /// Возвращает объект Облако по имени
        /// </summary>
        /// <param name="name">Имя облака указанное при его установке.</param>
        /// <returns>Облако.</returns>
        /// <exception cref="IndexOutOfRangeException">Выбрасывается при выходе за границы.</exception>
        public Cloud this[string name]
        {
            get
            {
                Cloud tmp = null;
                // An unknown name also throws IndexOutOfRangeException. A null name fails inside
                // the dictionary lookup.
                if (!dClouds.TryGetValue(name, out tmp))
                    throw new IndexOutOfRangeException();
                return tmp;
            }
        }

        internal Clouds(CSharpIndicator indicator)
        {
            this.indicator = indicator;

            clouds = new List<Cloud>();
            dClouds = new Dictionary<string, Cloud>();
        }
    }
}
