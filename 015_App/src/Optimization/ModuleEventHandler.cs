namespace Optimization
{
    /// <summary>A script module was added to or removed from a run.</summary>
    internal delegate void ModuleEventHandler(object sender, ModuleEventArgs e);
}
