/*
 * Five framework version names, numbered 0 to 4 in order, so later members compare greater.
 */
namespace ScriptCompilerServices.NET
{
	using System.Reflection;

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum FrameworkVersion
	{
		v11,
		v20,
		v30,
		v35,
		v40
	}
}
