/*
 * Declares three public integer constants: an operation ceiling, a reference-depth ceiling and a
 * display-item ceiling.
 */
namespace Bytecode
{
	public class ScriptLimits
	{
		public const int MaxOperations = 100000000;

		public const int MaxReferenceDepth = 4;

		public const int MaxDisplayItems = 50;
	}
}
