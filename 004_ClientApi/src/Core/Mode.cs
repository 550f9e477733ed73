/*
 * Internal enum with three members, implicitly numbered 0, 1 and 2 in declaration order.
 */
using System.Reflection;

namespace Core;

internal enum Mode
{
	[Obfuscation(ApplyToMembers = false, Exclude = false)]
	Default,
	[Obfuscation(ApplyToMembers = false, Exclude = false)]
	Alternate,
	[Obfuscation(ApplyToMembers = false, Exclude = false)]
	Extended
}
