namespace OrderEntry2
{
    /// <summary>What the label area of a LabelHostPanel shows: its text or its image.</summary>
    public enum LabelType
    {
        Text,
        Image
    }
}
