/*
 * Holds a line's style, colour and width. Each property setter stores its value and then, if a
 * callback is set and IsChange is true, passes all three current values to OnPropertiesChanging.
 * Owners clear IsChange while filling the object, which keeps that fill from notifying.
 */
namespace Runtime.Script.Charts;

using System;
using System.Reflection;
using System.Drawing;

/// <summary>
/// Характеристики линий передзаданные для графиков
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class LineSettings
{
    /// <summary>
    /// This is set by the owning object. While it is null, changes are only stored.
    /// </summary>
    internal Action<LineStyle, Color, int> OnPropertiesChanging;

    /// <summary>
    /// The fields are internal so assembly code can fill them directly without triggering the
    /// callback.
    /// </summary>
    internal LineStyle style;         
    internal Color     color;         
    internal int       width;         

    internal LineStyle Style
    {
        get { return style; }
        
        set
        {
            style = value;
            
            if(OnPropertiesChanging != null && IsChange)
                OnPropertiesChanging(style, color, width);
        }
    }
    
    /// <summary>
    /// Цвет линии
    /// </summary>
    public Color Color
    {
        get { return color; }

        set
        {
            color = value;
            
            if(OnPropertiesChanging != null && IsChange)
                OnPropertiesChanging(style, color, width);
        }
    }

    /// <summary>
    /// Ширина линии
    /// </summary>
    public int Width
    {
        get { return width; }
        
        set
        {
            width = value;
            
            if(OnPropertiesChanging != null && IsChange)
                OnPropertiesChanging(style, color, width);
        }
    }

    /// <summary>
    /// The default is true, so a fresh object notifies as soon as a callback is attached.
    /// </summary>
    internal bool IsChange = true;

    /// <summary>
    /// Конструктор линии
    /// </summary>
    public LineSettings()
    {}
}
