namespace App.AutoTrading
{
    /// <summary>The information icon of the strategies column: its pictures and the tooltip of the selected strategy.</summary>
    public class InfoIcon
    {
        public InfoIcon(string imageName, string hoverImageName)
        {
            ImageName = imageName;
            HoverImageName = hoverImageName;
        }

        public string ImageName { get; private set; }

        public string HoverImageName { get; private set; }

        public string ToolTipText { get; set; }
    }
}
