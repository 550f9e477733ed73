/*
 * Supplies a single read-only double ratio; implementers decide how it is computed.
 */
namespace ColorIntervals
{
	internal interface IRatioProvider
	{
		double Ratio { get; }
	}
}
