/*
 * Gets a TextMessage by user id and deletes a message by message id.
 */
namespace NotificationsModule
{
	public interface IMessageStore
	{
		Connections.TextMessage GetMessage(string userID);

		void DeleteMessage(string messageID);
	}
}
