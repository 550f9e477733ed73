/*
 * Holds a code-410 request whose request id and type byte are kept in the message fields; it can
 * wrap a new FieldSet or an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Messaging;
using com.TalnoNor.Trading.util;
using FieldModel;

namespace TalnoNor.Messages
{
	// Request margin for multi order
	// message id = 410
	internal partial class MarginRequest : TradeMessageBase
	{
		#region Request fields

		public int GetRequestId()
		{
			// The cast needs the stored value to be a boxed int.
			return (int)GetField(fieldIds.RequestId);
		}

		public void SetRequestId(int reqId)
		{
			SetField(fieldIds.RequestId, reqId);
		}

		/// <summary>
		/// Called with no argument, it writes a type byte of 0.
		/// </summary>
		public void SetRequestType(byte type = 0)
		{
			SetField(fieldIds.Type, type);
		}
		#endregion

		public MarginRequest() : this(new FieldSet())
		{
		}

		public MarginRequest(FieldSet fieldSet) : base(fieldSet)
		{
			Code = 410;
		}

		#region ProcessMessage





		#endregion
	}
}
