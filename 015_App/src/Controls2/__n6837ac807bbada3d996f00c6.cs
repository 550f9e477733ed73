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
        // The four side lines under the hashed names the option chain's overlay and the product catalogue's
        // header reach them by (the catalogue colours the header's bottom line; the overlay sets all four alike).
        public BorderSide __nf78f89b6e3e1d3fc84699423 => TopBorder;
        public BorderSide __ne04d7dbf055c54bfc94f7b29 => LeftBorder;
        public BorderSide __n2013f7e71ba1c2b931b3e64f => RightBorder;
        public BorderSide __n8dd2cb621a06dbc3dee22405 => BottomBorder;

        /// <summary>SetBorderColors (the outer and inner line colours) under the hashed name the model cards' add button calls.</summary>
        public void __n5223a1c315a81375840a0ae5(System.Drawing.Color outer, System.Drawing.Color inner)
        {
            SetBorderColors(outer, inner);
        }
    }
}
