/*
 * Code-436 price request. SendPriceRequest fills the instrument and the optional route, sends the
 * request, and waits on the order cache for a reply matched through the request id. It then passes
 * a PriceLevelMessage's value back to the source message.
 */
using System;

using com.TalnoNor.Trading.util;
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
    class PriceRequest : TradeMessageBase {
		#region Methods
        public PriceRequest() : this(new FieldSet()) {
		}

        public PriceRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 436;
        }

        public void SetId(int id) {
            this.SetField((fieldIds.RequestId), id);
        }

        public void SetInstrumentId(int instrumentId) {
            this.SetField((fieldIds.InstrumentId), instrumentId);
        }

        public void SetRouteId(int routeId) {
            this.SetField((fieldIds.RouteId), routeId);
        }

        public static void SendPriceRequest(MessageProcessor2 processor, Messages3.__n7ca9e9abc4d984138af259d0 message) {
            try {
                var req = new PriceRequest();
                req.SetInstrumentId(message.__nbd747cd3b3b124fd6a333963());

                if(message.__n3c2b5eabf08febbe53cc2f55() != null) {
                    req.SetRouteId(message.__n3c2b5eabf08febbe53cc2f55().Value);
                }

                // The same id goes into the RequestId field and into the matcher's ReferenceId, so
                // the request and the matcher carry the same id.
                var seq = req.ReadRequestId();
                req.SetId((int)seq);
                processor.SendRequest(req);

                var attr = new OrderMatcher();
                attr.ReferenceId = seq;

                // WaitForResponse is called with 10000 and 25 as passed here. If ResultMessage is
                // not a PriceLevelMessage afterwards, the source message is left unchanged.
                processor.OrderCache.WaitForResponse(attr, 10000, 25);

                var resp = attr.ResultMessage as Messages2.PriceLevelMessage;
                if(resp != null) {
                    message.__na91916d9617b133b08511839(resp.__n6e7420b210a74189295cc294);
                }
            } catch(Exception ex) {
                Utils.__n93ab36ab64f21d2f8564a0ae(ex);
            }
        }
		#endregion
	}
}
