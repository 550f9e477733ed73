/*
 * Chart executor targets; AnalyseTools is the only member, value zero.
 */
using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ChartsExecutorTarget {

		AnalyseTools
	}
}
