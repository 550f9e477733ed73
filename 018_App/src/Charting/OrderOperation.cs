/*
 * Forty-seven operations, Operation0 to Operation46, take the implicit values 0 to 46, so each
 * name's number is its value. Inserting a member anywhere but at the end shifts the value of every
 * member after it.
 */
namespace Charting
{
	public enum OrderOperation
	{
		Operation0,
		Operation1,
		Operation2,
		Operation3,
		Operation4,
		Operation5,
		Operation6,
		Operation7,
		Operation8,
		Operation9,
		Operation10,
		Operation11,
		Operation12,
		Operation13,
		Operation14,
		Operation15,
		Operation16,
		Operation17,
		Operation18,
		Operation19,
		Operation20,
		Operation21,
		Operation22,
		Operation23,
		Operation24,
		Operation25,
		Operation26,
		Operation27,
		Operation28,
		Operation29,
		Operation30,
		Operation31,
		Operation32,
		Operation33,
		Operation34,
		Operation35,
		Operation36,
		Operation37,
		Operation38,
		Operation39,
		Operation40,
		Operation41,
		Operation42,
		Operation43,
		Operation44,
		Operation45,
		Operation46
	}
}
