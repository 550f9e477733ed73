using System.Collections;
using System;
using com.TalnoNor.Trading.controls.element;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of ProbabilityAnalyzer that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class ProbabilityAnalyzer
	{
		private Trading.Orders.IInstrument instrument;
		// The instrument's daily bars the scenarios are drawn from (the price they read: GetData(1)).
		private System.Collections.Generic.List<Charting3.BaseInterval> history;
		private int historyYears;
		private int lastHistoryYears;
		private int days;
		private int simulationExamples;
		private System.Random random;
		private string settingsPrefix;
		private double lowerPrice;
		private double upperPrice;
		private double currentPrice;
		private com.TalnoNor.Trading.util.ProbabilityCalculationType calculationType;
		private ProbabilitySimulationModel simulationModel;
		private ProbabilityScenario scenario;
	}
}
