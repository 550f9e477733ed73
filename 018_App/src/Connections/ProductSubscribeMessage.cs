/*
 * ProductSubscribe message naming one int product id, fixed by the constructor through a private
 * setter.
 */
namespace Connections
{
	public class ProductSubscribeMessage : TerminalMessage
	{
		private int productId;

		public override MessageType2 Code => MessageType2.ProductSubscribe;

		public int ProductId
		{
			get
			{
				return productId;
			}
			private set
			{
				productId = value;
			}
		}

		public ProductSubscribeMessage(int productId)
		{
			ProductId = productId;
		}
	}
}
