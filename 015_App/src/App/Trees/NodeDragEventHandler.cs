namespace App.Trees
{
    public delegate void NodeDragEventHandler(object sender, NodeDragEventArgs e);
}
