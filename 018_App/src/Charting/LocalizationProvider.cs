/*
 * Exposes Localization2.Translate as a lazily created ResourceProvider instance; GetString and
 * Localize both return the current-locale translation of a key.
 */
namespace Charting
{
	public class LocalizationProvider : ResourceProvider
	{
		private static ResourceProvider instance;

		public static ResourceProvider Instance
		{
			get
			{
				return LocalizationProvider.instance ?? (LocalizationProvider.instance = new LocalizationProvider());
			}
		}

		public string GetString(string name) => Localize(name);

		public string Localize(string name)
		{
			return Localization2.Translate(name);
		}
	}
}
