/*
 * Base for objects owned by a Solution: it keeps the parent it is given, and Dispose clears that
 * reference, so Solution is null afterward.
 */
using System;

namespace App.Scripting
{
	public class SolutionComponent : IDisposable
	{
		protected Solution solution;
		internal Solution Solution => solution;
		protected string label = string.Empty;

		public SolutionComponent(Solution parent)
		{
			solution = parent;
		}

		public virtual void Dispose()
		{
			solution = null;
		}

	}

}
