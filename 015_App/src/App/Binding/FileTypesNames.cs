using com.TalnoNor.Trading.util;

namespace App.Binding
{
	/// <summary>
	/// The file kinds of a file field under the names the settings form reads: Audio = ftSounds (the ".wav"
	/// sounds), Archive = ftZip (the ".zip" archives).
	/// </summary>
	internal static class FileTypesNames
	{
		extension(FileTypesClassifier)
		{
			public static FileTypesClassifier Audio => FileTypesClassifier.ftSounds;

			public static FileTypesClassifier Archive => FileTypesClassifier.ftZip;
		}
	}
}
