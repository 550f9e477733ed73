/*
 * Delegate type for callbacks taking two strings and an account string.
 */
namespace Charting
{
	public delegate void AccountPairHandler(string s, string s2, string acc);
}
