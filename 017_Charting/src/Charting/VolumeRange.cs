namespace Charting
{
    /// <summary>
    /// The smallest and largest value a volume mode takes over the bars the statistics table
    /// shows; a cell is shaded by where its value lies between them.
    /// </summary>
    public class VolumeRange
    {
        public double Min { get; set; }

        public double Max { get; set; }
    }
}
