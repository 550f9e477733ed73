/*
 * Byte codes numbered 1 to 22 from Void through TypedReference, then explicit values that skip 23,
 * 26 and 29 and end at 65 and 69.
 */
namespace Common.Model
{
	public enum ExchangeCode : byte
	{
		Void = 1,
		Boolean,
		Char,
		SByte,
		Byte,
		Int16,
		UInt16,
		Int32,
		UInt32,
		Int64,
		UInt64,
		Single,
		Double,
		String,
		Pointer,
		ByRef,
		ValueType,
		Class,
		TypeVariable,
		Array,
		GenericInstance,
		TypedReference,
		IntPtr = 24,
		UIntPtr,
		FunctionPointer = 27,
		Object,
		MethodVariable = 30,
		RequiredModifier,
		OptionalModifier,
		Sentinel = 65,
		Pinned = 69
	}
}
