namespace com.TalnoNor.Trading
{
	/// <summary>
	/// The script agent's settings: the speed its back tests replay at (the back tester's speed scale, 10 the fastest).
	/// </summary>
	public class EvoCodeScriptAgentSettings
	{
		public int BacktesterSpeed;
	}
}
