namespace Runtime.Script.Charts;

using System;
using System.Reflection;
using System.Drawing;

/// <summary>
/// Аргументы события прорисовки диаграммы
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class PaintChartEventArgs : EventArgs
{
    /// <summary>
    /// Ссылка на графику для прорисовки в нее скриптом
    /// </summary>
    public readonly Graphics Graphics;

    /// <summary>
    /// Параметры для скриптинга графики
    /// </summary>
    public readonly Rectangle Rectangle;

    /// <summary>
    /// The only member a paint handler can change after construction; the geometry and the drawing
    /// surface are fixed when the event is raised.
    /// </summary>
    private bool       drawBackground;
    
    /// <summary>
    /// Прорисовывать ли уже готовое изображение диаграммы
    /// </summary>
    public bool DrawBackground
    {
        /// <summary>
        /// Геттер
        /// </summary>
        get    { return drawBackground; }
        
        /// <summary>
        /// Сеттер
        /// </summary>
        set    { drawBackground = value; }
    }

    /// <summary>
    /// Аргументы события прорисовки диаграммы
    /// </summary>
    /// <param name="gr">Графика для прорисовки в нее скриптом</param>
    /// <param name="rectangle">Параметры для скриптинга графики</param>
    /// <param name="drawBackground">Прорисовывать ли уже готовое изображение диаграммы</param>
    public PaintChartEventArgs(Graphics gr, Rectangle rectangle, bool drawBackground)
    {
        // The surface and rectangle are bound here once and cannot be replaced later, because both
        // fields are readonly.
        Graphics              = gr;
        Rectangle             = rectangle;
        // This only sets the starting value; a handler may overwrite it through DrawBackground.
        this.drawBackground   = drawBackground;
    }
}
