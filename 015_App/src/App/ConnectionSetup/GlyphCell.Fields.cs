namespace App.ConnectionSetup
{
	public partial class GlyphCell
	{
		// The two callbacks the cell is made with (the apply and the full-lookup action), kept as given.
		public AppPaths.ActionCallback txw;

		public AppPaths.ActionCallback txx;
	}
}
