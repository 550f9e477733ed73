namespace Controls2
{
    /// <summary>
    /// The plain panel the panels lay their parts out with (headers, overlays, groups), under the
    /// hashed name they create it by: the program's panel with a line of the theme along any of its
    /// sides (AdvancedControls.AdvancedPanel; the option chain sets the four side lines' visibility
    /// and colour).
    /// </summary>
    public class __n6837ac807bbada3d996f00c6 : AdvancedControls.AdvancedPanel
    {
    }
}
