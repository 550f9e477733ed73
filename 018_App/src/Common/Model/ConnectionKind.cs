/*
 * Kind codes with gaps: no member takes 1, 15, 20 or 21.
 */
namespace Common.Model
{
	public enum ConnectionKind
	{
		None = 0,
		Int16 = 2,
		Int32,
		Single,
		Double,
		Currency,
		Date,
		BStr,
		Dispatch,
		Error,
		Bool,
		Variant,
		Unknown,
		Decimal,
		SByte = 16,
		Byte,
		UInt16,
		UInt32,
		Int = 22,
		UInt
	}
}
