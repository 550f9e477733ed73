namespace Charting
{
    /// <summary>
    /// One entry of a drawing-toolbar drop-down (line width, line type, font size): the key of the
    /// image that shows it and the value it selects, which the drop-down hands back to CallBack.
    /// </summary>
    public class KeyedImage
    {
        public KeyedImage(string iconFileName, object itemValue)
        {
            IconFileName = iconFileName;
            ItemValue = itemValue;
        }

        /// <summary>The image key, e.g. "drawbar.line_size.line_size_2".</summary>
        public string IconFileName { get; }

        /// <summary>The value the entry stands for (the boxed width, line type or font size).</summary>
        public object ItemValue { get; }
    }
}
