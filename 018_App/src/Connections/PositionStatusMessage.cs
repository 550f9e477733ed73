/*
 * PositionStatus message whose position id, ExerciseStatus, Account and InstrumentDescription are
 * set once by the constructor through private setters, while the OrderResult Details stays
 * publicly settable and starts null.
 */
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace Connections
{
	public class PositionStatusMessage : TerminalMessage
	{
		private ExerciseStatus status;

		private long positionId;

		private Account account;

		private InstrumentDescription instrument;

		private OrderResult details;

		public override MessageType2 Code => MessageType2.PositionStatus;

		public ExerciseStatus Status
		{
			get
			{
				return status;
			}
			private set
			{
				status = value;
			}
		}

		public long PositionId
		{
			get
			{
				return positionId;
			}
			private set
			{
				positionId = value;
			}
		}

		public Account Account
		{
			get
			{
				return account;
			}
			private set
			{
				account = value;
			}
		}

		public InstrumentDescription Instrument
		{
			get
			{
				return instrument;
			}
			private set
			{
				instrument = value;
			}
		}

		/// <summary>
		/// The only public setter in this class, so Details can be attached after construction.
		/// </summary>
		public OrderResult Details
		{
			get
			{
				return details;
			}
			set
			{
				details = value;
			}
		}

		/// <summary>
		/// Stores each argument as given; null Account or instrument references are not rejected.
		/// </summary>
		public PositionStatusMessage(long positionId, ExerciseStatus status, Account account, InstrumentDescription instrumentDescription)
		{
			PositionId = positionId;
			Status = status;
			Account = account;
			Instrument = instrumentDescription;
		}
	}
}
