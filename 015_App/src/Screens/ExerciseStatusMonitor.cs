using System;

namespace Screens
{
	/// <summary>
	/// Whether the exercise of one option position may be sent now (the program's exercise check,
	/// TradeAllowance.CheckPositionExercise), asked again on each account change while the exercise
	/// screen is open.
	/// </summary>
	public class ExerciseStatusMonitor : IDisposable
	{
		private OrderTypes.Position2 m_position;

		public ExerciseStatusMonitor(OrderTypes.Position2 position)
		{
			this.m_position = position;
		}

		public TradeHistory.TradeAccessResult Validate()
		{
			return TradeHistory.TradeAllowance.CheckPositionExercise(this.m_position, false);
		}

		public void Dispose()
		{
			this.m_position = null;
		}
	}
}
