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
        ScrollDownButton,

        // The parts QuickTree tells apart: a node's row, its collapse button, its menu button,
        // its title check box and the two scroll bars.
        Item,
        Collapse,
        MenuManagerButton,
        TitleCheckBox,
        VerticalScrollBarArea,
        VerticalScrollBarThumb,
        HorizontalScrollBarArea,
        HorizontalScrollBarThumb
    }
}
