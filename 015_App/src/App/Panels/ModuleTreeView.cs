namespace App.Panels
{
    /// <summary>
    /// The script explorer's module tree as drag data: the script editor takes a drop of it as a copy. Nothing in
    /// the program drags one yet (the explorer's tree is a QuickTree2 that starts no drag).
    /// </summary>
    public class ModuleTreeView
    {
    }
}
