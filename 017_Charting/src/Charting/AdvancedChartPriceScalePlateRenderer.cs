using com.TalnoNor.Trading.controls;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Charting
{
    /// <summary>
    /// Информация для отрисовки плашек на ценовой шкале
    /// </summary>
    public class PricePointer
    {
        /// <summary>
        /// Положение плашки по вертикали
        /// </summary>
        public readonly int yLocation;

        /// <summary>
        /// Цена курсора
        /// </summary>
        public readonly double priceValue;
        
        /// <summary>
        /// Цвет плашки цены курсора
        /// </summary>
        public readonly SolidBrush backgroundBrush;

        /// <summary>
        /// Текст для плашки цены курсора
        /// </summary>
        public readonly string formattedText;

        /// <summary>
        /// Шрифт для плашки цены курсора
        /// </summary>
        public readonly Font font;

        /// <summary>
        /// Рамка плашки цены курсора
        /// </summary>
        public readonly Pen borderPen;

        /// <summary>
        /// Формат текста плашки цены курсора
        /// </summary>
        public readonly StringFormat stringFormat;

        /// <summary>
        /// Тип плашки
        /// </summary>
        public readonly TimeFrame pointerType;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="DrawPointerTypeEnum">Тип плашки</param>
        /// <param name="curPriceValue">Цена плашки</param>
        /// <param name="backgroundBrush">Кисть</param>
        /// <param name="formatcurPriceValue">Текст плашки</param>
        /// <param name="f">Шрифт текста</param>
        public PricePointer(TimeFrame DrawPointerTypeEnum, double curPriceValue, SolidBrush backgroundBrush, string formatcurPriceValue, Font f = null, Pen borderPen = null, StringFormat sf = null, int yLocation = -1)
        {
            priceValue = curPriceValue;
            this.backgroundBrush = backgroundBrush;
            formattedText = formatcurPriceValue;

            font = f;
            this.borderPen = borderPen;
            stringFormat = sf;
            pointerType = DrawPointerTypeEnum;
            this.yLocation = yLocation;
        }
    }

    /// <summary>
    /// Компоратор для отрисовки плашек
    /// </summary>
    public class PricePointerComparer : IComparer<PricePointer>
    {
        /// <summary>
        /// Orders first by pointer type in descending order, then by price in ascending order,
        /// which sets the order in which the labels on the price scale are drawn.
        /// </summary>
        public int Compare(PricePointer x, PricePointer y)
        {
            if (x.pointerType != y.pointerType)
                return y.pointerType.CompareTo(x.pointerType);

            return x.priceValue.CompareTo(y.priceValue);
        }
    }
}
