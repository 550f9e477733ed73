/*
 * Packs several choices into one uint: VisibilityMask 7, LayoutMask 24, ClassSemanticMask 32 and
 * StringFormatMask 196608 each select one field, and the other members are single bits. For
 * example, 273 masks to Public (1) and ExplicitLayout (16), with Sealed (256) set.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum RenderFlags : uint
	{
		VisibilityMask = 7u,
		NotPublic = 0u,
		Public = 1u,
		NestedPublic = 2u,
		NestedPrivate = 3u,
		NestedFamily = 4u,
		NestedAssembly = 5u,
		NestedFamilyAndAssembly = 6u,
		NestedFamilyOrAssembly = 7u,
		LayoutMask = 24u,
		AutoLayout = 0u,
		SequentialLayout = 8u,
		ExplicitLayout = 16u,
		ClassSemanticMask = 32u,
		Class = 0u,
		Interface = 32u,
		Abstract = 128u,
		Sealed = 256u,
		SpecialName = 1024u,
		Import = 4096u,
		Serializable = 8192u,
		WindowsRuntime = 16384u,
		StringFormatMask = 196608u,
		AnsiClass = 0u,
		UnicodeClass = 65536u,
		AutoClass = 131072u,
		BeforeFieldInit = 1048576u,
		RTSpecialName = 2048u,
		HasSecurity = 262144u,
		Forwarder = 2097152u
	}
}
