/*
 * Pairs one character with a rectangle and stores the callbacks passed in for it.
 */
namespace App.ConnectionSetup
{
	public partial class GlyphCell
	{
		public char Character;

		public System.Drawing.Rectangle Bounds;
		public GlyphCell(char value, System.Drawing.Rectangle clientRectangle, AppPaths.ActionCallback ApplyChanges, AppPaths.ActionCallback fullLookup = null)
		{
			Character = value;
			Bounds = clientRectangle;
			txw = ApplyChanges;
			// txx stays null when the caller omits fullLookup.
			txx = fullLookup;
		}
	}
}
