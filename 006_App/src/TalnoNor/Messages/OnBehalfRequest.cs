using FieldModel;

namespace TalnoNor.Messages
{
	// message id = 73
	internal class OnBehalfRequest : TradeMessageBase
	{
		/// <summary>
		/// Code 73 request that carries a single on-behalf id field.
		/// </summary>
		public OnBehalfRequest() : this(new FieldSet())
		{
		}

		public OnBehalfRequest(FieldSet fieldSet) : base(fieldSet)
		{
			Code = 73;
		}

		public int GetOnBehalfId()
		{
			return (int)GetField(fieldIds.OnBehalfId);
		}

		public void SetOnBehalfId(int onBehalfId)
		{
			SetField(fieldIds.OnBehalfId, onBehalfId);
		}
	}
}
