namespace App.Trees
{
    public delegate void QuickTreeNodeEventHandler(object sender, QuickTreeNodeEventArgs e);
}
