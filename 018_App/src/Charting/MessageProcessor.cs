/*
 * Runs queued messages on an EventQueue thread that the caller names. It calls each message's
 * Execute and skips null entries.
 */
using Utilities;

namespace Charting {
	public class MessageProcessor : EventQueue<ProcessableMessage> {
		// Constructors
		public MessageProcessor(string threadName, bool enabled = true) : base(threadName, enabled) {
		}

		// Methods
		protected override void OnProcess(ProcessableMessage message) {
			ProcessableMessage processable = message;
			if (processable == null)
				return;
			processable.Execute();
		}
	}
}
