namespace OrderEntry2
{
	/// <summary>The application font set's font as the property group link reads it (hashed, spelled as called).</summary>
	internal static class FontSetExtensions
	{
		/// <summary>The link's font: the set's default font.</summary>
		public static System.Drawing.Font __na9f17a73ddc332be680f204c(this AppHost.FontSet fonts) => fonts.GetDefaultFont();
	}
}
