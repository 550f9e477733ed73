/*
 * Serializable byte flags, one bit each from In 1 to Optional 16.
 */
using System;

namespace ICSharpCode.SharpDevelop.Dom
{
	[Serializable]
	[Flags]
	public enum ParameterModifiers : byte
	{
		None = 0,
		In = 1,
		Out = 2,
		Ref = 4,
		Params = 8,
		Optional = 16
	}
}
