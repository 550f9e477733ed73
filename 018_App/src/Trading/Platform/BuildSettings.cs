/*
 * Supplies the build environment: path conversion, an output directory per ProjectType, logging,
 * named script folders, a PCM method, the framework version, a default encoding and a settable
 * profile flag.
 */
using ScriptCompilerServices.NET;
using System.Text;
using Runtime.Shared;

namespace Trading.Platform
{
	public interface BuildSettings
	{
		string GetAbstractPath(string path);

		string GetRealPath(string path);

		string GetOutputDirectory(ProjectType ProjectType);

		void Log(string s);

		string PATH_PROGRAM_FOLDER
		{
			get;
		}

		string PATH_APPLICATION_DATA_SCRIPTS
		{
			get;
		}

		string PATH_MY_SCRIPTS
		{
			get;
		}

		string PCMMethod
		{
			get;
		}

		FrameworkVersion FrameworkVersion
		{
			get;
		}

		/// <summary>
		/// GetCSharpClass returns a plain object, whereas GetPlatformClass returns a typed
		/// Scripting2.IScriptHost.
		/// </summary>
		object GetCSharpClass();

		Scripting2.IScriptHost GetPlatformClass();

		EncodingInfo DefaultEncoding
		{
			get;
		}

		bool ProfileEnabled
		{
			set;
			get;
		}

	}
}
