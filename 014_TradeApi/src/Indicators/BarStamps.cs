using System;
using Runtime.Script;

namespace TradeApi.Indicators
{
    /// <summary>
    /// Метки бара индикатора. Позволяет визуально выделять бары на графике.
    /// </summary>
    public sealed class BarStamps
    {
        CSharpIndicator indicator;

        /// <summary>
        /// Устанавливает соответствующий признак на баре.
        /// </summary>
        /// <param name="barStampElement">Тип элемента, его характеристики, смещение бара и т.д.</param>
        public void Set(IBarStampElement barStampElement)
        {
            // A null element is rejected with an exception before any dispatch happens.
            if (barStampElement == null)
                throw new ArgumentException("barStampElement");

            // Dispatch depends on Type, which each stamp class fixes to its own value. This is
            // what makes each cast below match its case.
            switch (barStampElement.Type)
            {
                // A type that matches no case sets nothing and raises no error.
                case BarStampType.BarColor:
                    BarStampColor barColor = barStampElement as BarStampColor;
                    indicator.BarStampSetBarColor(barColor.BarColor, barColor.WicksColor, barColor.BarIndex);
                    break;
                case BarStampType.PrimitiveFigure:
                    BarStampPrimitiveFigure bpf = barStampElement as BarStampPrimitiveFigure;
                    // Note the argument order: the value comes before the bar index in this call,
                    // unlike the stamp's constructor.
                    indicator.BarStampSetPrimitiveFigure((global::Indicators.RuntimeStage)bpf.Figure, bpf.Color, bpf.Value, 
                        bpf.BarIndex);
                    break;
                case BarStampType.GraphicPath:
                    BarStampGraphicPath path = barStampElement as BarStampGraphicPath;
                    indicator.BarStampSetGraphicPath(path.GraphicsPath, path.Color, path.Value, path.BarIndex);
                    break;
                case BarStampType.Image:
                    BarStampImage img = barStampElement as BarStampImage;
                    indicator.BarStampSetImage(img.Image, img.Value, img.BarIndex);
                    break;
                case BarStampType.Text:
                    BarStampText txt = barStampElement as BarStampText;
                    indicator.BarStampSetText(txt.Text, txt.Font, txt.ForeColor, txt.BackColor, txt.Value, txt.BarIndex);
                    break;
                case BarStampType.HorizontalLine:
                    BarStampHorizontalLine line = barStampElement as BarStampHorizontalLine;
                    indicator.BarStampSetHorizontalLine(line.Color, line.Value, line.BarIndex);
                    break;
            }
        }

        /// <summary>
        /// Очищает установленные признаки баров.
        /// </summary>
        /// <param name="barIndex">Смещение начального бара, с которого необходимо начать удаление признаков бара. 0 - текущий бар.</param>
        /// <param name="to">Смещение конечного бара, по который необходимо продолжить удаление признаков бара. 0 - текущий бар.</param>
        public void Remove(int barIndex = 0, int to = 0)
        {
            // With the defaults (0, 0), only the stamps on the current bar are removed.
            indicator.BarStampRemove(barIndex, to);
        }

        /// <summary>
        /// Очищает все признаки бара.
        /// </summary>
        public void Clear()
        {
            // Removes stamps from every bar, not only from a range of bars.
            indicator.BarStampClear();
        }

        internal BarStamps(CSharpIndicator indicator)
        {
            this.indicator = indicator;
        }
    }
}
