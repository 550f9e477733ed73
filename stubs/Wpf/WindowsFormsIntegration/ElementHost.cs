// Stand-in for WPF's WindowsFormsIntegration, which is not part of Mono: the WinForms control that hosts a
// WPF element (the script editor and its navigation bar, 015 BuilderPanels/EditorPanel.cs). It is a plain
// control holding its child; nothing is drawn.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        public UIElement Child { get; set; }
    }
}
