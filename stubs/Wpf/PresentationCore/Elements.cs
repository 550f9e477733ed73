// Stand-in for WPF's PresentationCore, which is not part of Mono: only what the script editor's panel
// (015 BuilderPanels/EditorPanel.cs on stubs/AvalonEdit) reaches, and the theme's WPF colours and font family
// beside it, under the declaring types the program is compiled against. Nothing is drawn and no input arrives:
// an element holds the values set on it, its input events are kept and never raised, so their arguments carry
// nothing. The dispatcher and the dependency objects are Mono's own WindowsBase.
using System;
using System.Reflection;
using System.Windows.Input;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media
{
    /// <summary>A visual of the element tree. As in WPF, it belongs to the dispatcher of the thread that
    /// makes it, which Mono's WindowsBase creates only when asked for the thread's current one.</summary>
    public abstract class Visual : DependencyObject
    {
        protected Visual()
        {
            _ = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }
    }

    /// <summary>An sRGB colour.</summary>
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return FromArgb(255, r, g, b);
        }
    }

    /// <summary>The named colours the editor marks errors and warnings with.</summary>
    public static class Colors
    {
        public static Color Red => Color.FromRgb(255, 0, 0);
        public static Color Green => Color.FromRgb(0, 128, 0);
    }

    /// <summary>A font family by name.</summary>
    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }
    }
}

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }

    public class DragEventArgs : RoutedEventArgs
    {
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    /// <summary>A weight of a font.</summary>
    public struct FontWeight
    {
        internal FontWeight(int weight)
        {
            Weight = weight;
        }

        internal int Weight { get; }
    }

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight(400);
        public static FontWeight Bold => new FontWeight(700);
    }

    /// <summary>The base of the elements: its input events are kept, none is raised here.</summary>
    public class UIElement : Media.Visual
    {
        public bool AllowDrop { get; set; }

        public event DragEventHandler DragEnter;
        public event DragEventHandler Drop;
        public event MouseButtonEventHandler MouseDown;
        public event MouseButtonEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event KeyEventHandler PreviewKeyDown;

        /// <summary>No element takes the keyboard focus here.</summary>
        public bool Focus()
        {
            return false;
        }
    }

    /// <summary>The text clipboard, through the WinForms one.</summary>
    public static class Clipboard
    {
        public static bool ContainsText()
        {
            return System.Windows.Forms.Clipboard.ContainsText();
        }

        public static string GetText()
        {
            return System.Windows.Forms.Clipboard.GetText();
        }

        public static void SetText(string text)
        {
            System.Windows.Forms.Clipboard.SetText(text);
        }
    }
}

namespace System.Windows.Input
{
    public class KeyEventArgs : RoutedEventArgs
    {
    }

    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
