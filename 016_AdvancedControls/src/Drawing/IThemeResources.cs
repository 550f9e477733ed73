/*
 * Three theme-related contracts: a theme name, folder, normal and hover images with a custom-image
 * switch; a button's four state images and four texts, all settable; and a ThemeChanged
 * notification.
 */
using System.Drawing;

namespace Drawing
{
    public interface IThemeResources
    {
        bool UseCustomImages { get; set; }

        string ThemeName { get; set; }

        string ThemeFolder { get; set; }

        Image NormalImage { get; set; }

        Image HoverImage { get; set; }

    }

    public interface IButtonResources
    {
        Image PrimaryImage { get; set; }

        Image SecondaryImage { get; set; }

        Image DisabledImage { get; set; }

        Image PressedImage { get; set; }

        string PrimaryText { get; set; }

        string SecondaryText { get; set; }

        string TooltipText { get; set; }

        string LabelText { get; set; }

    }

    /// <summary>
    /// Takes no arguments, so it carries no detail of what changed.
    /// </summary>
    public interface IThemeListener
    {
        void ThemeChanged();
    }
}
