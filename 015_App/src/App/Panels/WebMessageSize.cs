namespace App.Panels
{
    /// <summary>The size a page shown in the browser panel reports of itself (a JSON web message).</summary>
    public class WebMessageSize
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }
}
