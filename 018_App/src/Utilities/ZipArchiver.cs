using Ionic.Zip;

namespace Utilities
{
	/// <summary>
	/// Packs a folder into a zip archive and unpacks an archive into a folder
	/// (ScriptUtilities.ZipDirectory / UnzipFile), over DotNetZip.
	/// </summary>
	public class ZipArchiver
	{
		/// <summary>
		/// The files of sourceDir that match filter (e.g. "*.pcm"; null = all), by their path
		/// under sourceDir.
		/// </summary>
		public void Compress(string zipName, string sourceDir, bool recurseSubdirectories, string filter)
		{
			using (ZipFile zip = new ZipFile())
			{
				zip.AddSelectedFiles(string.IsNullOrEmpty(filter) ? "*.*" : filter, sourceDir, "", recurseSubdirectories);
				zip.Save(zipName);
			}
		}

		/// <summary>
		/// Existing files are overwritten; a null password reads an archive without one.
		/// </summary>
		public void Extract(string zipName, string outDir, string password)
		{
			using (ZipFile zip = ZipFile.Read(zipName))
			{
				if (password != null)
				{
					zip.Password = password;
				}
				zip.ExtractAll(outDir, ExtractExistingFileAction.OverwriteSilently);
			}
		}
	}
}
