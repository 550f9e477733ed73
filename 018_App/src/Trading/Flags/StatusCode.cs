/*
 * Status0 to Status16 take 0 to 16, followed by explicit blocks at 100 to 103 and 200 to 203, then
 * the single values 210, 241 and 300.
 */
namespace Trading.Flags
{
	public enum StatusCode
	{
		Status0 = 0,
		Status1,
		Status2,
		Status3,
		Status4,
		Status5,
		Status6,
		Status7,
		Status8,
		Status9,
		Status10,
		Status11,
		Status12,
		Status13,
		Status14,
		Status15,
		Status16,
		Status100 = 100,
		Status101,
		Status102,
		Status103,
		Status200 = 200,
		Status201,
		Status202,
		Status203,
		Status210 = 210,
		Status241 = 241,
		Status300 = 300
	}
}
