using System;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace EditorNavigation
{
    /// <summary>
    /// The navigation bar above a script editor: it follows the editor's document and caret and sends the editor to
    /// a chosen place through GoToEditorPoint (line, column). Nothing is drawn here (a WPF control, hosted by the
    /// editor panel's tool bar).
    /// </summary>
    public class NavBar : Control
    {
        public NavBar(TextArea textArea)
        {
            TextArea = textArea;
        }

        public TextArea TextArea { get; }

        /// <summary>Sends the editor to a line and column.</summary>
        public Action<int, int> GoToEditorPoint { get; set; }

        /// <summary>The caret place the bar shows as current.</summary>
        public TextLocation RememberedLocation { get; private set; }

        /// <summary>The name of the theme the bar is drawn in.</summary>
        public string ThemeName { get; private set; }

        /// <summary>The document the bar last read.</summary>
        internal TextDocument Document { get; set; }

        public void SetRememberedLocation(TextLocation location)
        {
            RememberedLocation = location;
        }

        public void ApplyTheme(string themeName)
        {
            ThemeName = themeName;
        }
    }
}
