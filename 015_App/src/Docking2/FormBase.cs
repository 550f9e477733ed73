using WeifenLuo.WinFormsUI.Docking;

namespace Docking2
{
    /// <summary>A window of the main window's dock panel: the base of the program's panels.</summary>
    public class FormBase : DockContent
    {
        /// <summary>The window can't be moved, docked elsewhere or closed from its header.</summary>
        public virtual bool Locked { get; set; }
    }
}
