namespace AdvancedControls
{

    /// <summary>
    /// Internal; chooses single or multiple selection.
    /// </summary>
    internal enum SelectionMode
    {
        Single,
        
        Multiple,

        // PickerHost's modes: the colour palette and the hue/saturation spectrum.
        cjw,

        cjv
	}
}
