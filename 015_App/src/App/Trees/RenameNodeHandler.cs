namespace App.Trees
{
    /// <summary>A node of a tree was renamed by the user (F2) to the text.</summary>
    public delegate void RenameNodeHandler(FunctionNode node, string text);
}
