/*
 * Choices for the probability tools: which scenario to test, which price model to simulate with,
 * and a volatility model that has one value.
 */
using System.Windows.Forms;
using System.Reflection;
using LorbeVik.Cache.Instruments;

namespace com.TalnoNor.Trading.controls.element
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ProbabilityScenario
	{
		OneTouch,
		OutOfRange
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ProbabilitySimulationModel
	{
		AbsolutePrices,
		RelativePrices,
		LogarithmicPrices
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum VolatilityModels
	{
		VannaVolga
	}
}
