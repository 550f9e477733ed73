namespace AdvancedControls
{

    /// <summary>
    /// Internal; chooses single or multiple selection.
    /// </summary>
    internal enum SelectionMode
    {
        Single,
        
        Multiple
	}
}
