/*
 * Flag set in which Both is 3, the same as Primary (1) ORed with Secondary (2); no member is 0.
 */
using System;

namespace Charting
{
	[Flags]
	public enum ChartFlags
	{
		Primary = 1,
		Secondary,
		Both
	}
}
