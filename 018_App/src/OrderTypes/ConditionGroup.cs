/*
 * A list of conditions with an Id drawn from a shared counter.
 */
using System.Collections.Generic;

namespace OrderTypes
{
	public class ConditionGroup
	{
		private static int nextId;

		public int Id = nextId++;

		public List<Condition> Conditions = new List<Condition>();
	}
}
