/*
 * Pairs a socket connection with a text label as two public fields.
 */
namespace App.Messaging
{
	internal class LinkedItem
	{
		public ISocketConnection Target;

		public string Label;
	}
}
