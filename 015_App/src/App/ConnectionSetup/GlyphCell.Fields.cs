namespace App.ConnectionSetup
{
	public partial class GlyphCell
	{
		// The two callbacks the cell is made with (the apply and the full-lookup action), kept as given.
		public AppPaths.__nfb710eb974600bebb7124f48 txw;

		public AppPaths.__nfb710eb974600bebb7124f48 txx;
	}
}
