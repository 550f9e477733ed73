/*
 * Callback type taking a double and returning nothing.
 */
namespace Charting
{
	public delegate void ValidationRule(double s);
}
