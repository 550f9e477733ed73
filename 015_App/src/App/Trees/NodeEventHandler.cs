namespace App.Trees
{
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);
}
