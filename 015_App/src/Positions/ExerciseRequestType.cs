namespace Positions
{
	/// <summary>What an option exercise request asks of the server for a position (the positions menu sends RequestedExercise).</summary>
	public enum ExerciseRequestType
	{
		RequestedExercise
	}
}
