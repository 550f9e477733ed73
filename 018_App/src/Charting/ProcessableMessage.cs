namespace Charting
{
	/// <summary>
	/// A command queued on a MessageProcessor and run on its worker thread.
	/// </summary>
	public interface ProcessableMessage
	{
		void Execute();
	}
}
