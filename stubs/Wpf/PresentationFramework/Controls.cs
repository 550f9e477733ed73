// Stand-in for WPF's PresentationFramework, which is not part of Mono: only what the script editor's panel
// (015 BuilderPanels/EditorPanel.cs, CodeEditing/CodeEditorBase.cs, EditorNavigation/NavBar.cs on
// stubs/AvalonEdit) reaches, under the declaring types the program is compiled against. A control holds the
// values set on it and draws nothing.
using System.Reflection;
using System.Windows.Media;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public int TabIndex { get; set; }
    }
}

namespace System.Windows.Documents
{
    public enum LogicalDirection
    {
        Backward,
        Forward
    }
}
