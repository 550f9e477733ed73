/*
 * Flag set with Local 1 and Remote 2; both together give 3, which has no name.
 */
using System;

namespace Charting
{
	[Flags]

	public enum ItemSource
	{
		None = 0,
		Local,
		Remote
	}
}
