/*
 * Kind codes without a Flags attribute, where each nonzero value is a multiple of 16777216, or 2
 * to the 24th, so its low 24 bits are always zero. For example, Field is 67108864, four times
 * 16777216.
 */
using System;

namespace Common.Model
{
	public enum ProcessFlags : uint
	{
		Module = 0,
		TypeRef = 16777216u,
		TypeDef = 33554432u,
		Field = 67108864u,
		Method = 100663296u,
		Param = 134217728u,
		InterfaceImpl = 150994944u,
		MemberRef = 167772160u,
		CustomAttribute = 201326592u,
		Permission = 234881024u,
		Signature = 285212672u,
		Event = 335544320u,
		Property = 385875968u,
		ModuleRef = 436207616u,
		TypeSpec = 452984832u,
		Assembly = 536870912u,
		AssemblyRef = 587202560u,
		File = 637534208u,
		ExportedType = 654311424u,
		ManifestResource = 671088640u,
		GenericParam = 704643072u,
		MethodSpec = 721420288u,
		String = 1879048192u
	}
}
