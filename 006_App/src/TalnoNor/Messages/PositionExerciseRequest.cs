using FieldModel;

namespace TalnoNor.Messages
{
	/// <summary>
	/// Code 478: the exercise of an option position, or the cancel of its exercise: the account, the position
	/// and the request's status (0 exercise, 1 cancel the exercise).
	/// </summary>
	internal class PositionExerciseRequest : TradeMessageBase
	{
		public PositionExerciseRequest() : base(new FieldSet())
		{
			Code = ExerciseRequestMessage;
		}

		public void SetAccountId(int id)
		{
			SetField(fieldIds.AccountId, id);
		}

		public void SetPositionId(long id)
		{
			SetField(fieldIds.PositionId, id);
		}

		public void SetExerciseStatus(byte status)
		{
			SetField(fieldIds.FieldOptionExerciseStatus, status);
		}
	}
}
