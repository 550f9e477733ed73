namespace App.Trees
{
    public delegate void NodeEventHandler2(object sender, NodeEventArgs2 e);
}
