namespace App.Trees
{
    /// <summary>The part of a node tree a point is on.</summary>
    public enum HitArea
    {
        None,
        Node,
        Expander,
        CheckBox,
        NodeButton,
        ScrollBar,
        ScrollThumb,
        ScrollUpButton,
        ScrollDownButton
    }
}
