/*
 * Error codes in which each ErrorN name equals N: Error9 is listed before Error7 and Error8, but
 * their explicit values keep the numbers matching, and Error12 to Error36 count on from Error11.
 */
namespace Charting
{
	public enum ErrorCode
	{
		None = 0,
		Error1,
		Error2,
		Error3,
		Error4,
		Error5,
		Error6,
		Error9 = 9,
		Error7 = 7,
		Error8 = 8,
		Error10 = 10,
		Error11 = 11,
		Error12,
		Error13,
		Error14,
		Error15,
		Error16,
		Error17,
		Error18,
		Error19,
		Error20,
		Error21,
		Error22,
		Error23,
		Error24,
		Error25,
		Error26,
		Error27,
		Error28,
		Error29,
		Error30,
		Error31,
		Error32,
		Error33,
		Error34,
		Error35,
		Error36,
		Error99 = 99,
		Error100 = 100
	}
}
