/*
 * Code-52 message over a new or received field set; NewsSearchRequest reads its headline groups.
 */
using FieldModel;

namespace TalnoNor.Messages
{
	// message id = 52
	internal class NewsListResponse : TradeMessageBase
	{
		public NewsListResponse() : this(new FieldSet())
		{
		}

		public NewsListResponse(FieldSet fieldSet) : base(fieldSet)
		{
			Code = 52;
		}
	}
}
