using System;
using System.Collections;
using System.Collections.Generic;
using AccountMessages;
using BrokerResponses;

namespace AccountServices
{
    /// <summary>
    /// Stand-in for the broker's password-recovery service (part of the sign-in service, not rebuilt here): no server
    /// takes the request, so every request gets the answer that recovery is not available, for the login it was made
    /// for. The recovery form builds the request from its values ("Connection", and "Params": the login first, then
    /// the e-mail or the key and the new password), takes the parameters to send and shows the answer.
    /// </summary>
    public class RecoveryService
    {
        private const string NotAvailableText = "screen.RecoveryPassForm.Password recovery is not available";

        /// <summary>The answer prepared for the request: not available until a server answers otherwise.</summary>
        public RecoveryResult buildMessage(Hashtable values)
        {
            List<string> parameters = GetParams(values);
            string login = parameters.Count > 0 ? parameters[0] : string.Empty;
            if (parameters.Count > 2)
            {
                return new RecoveryCodeSent(RecoveryResultCode.NotAvailable, NotAvailableText, login, 0);
            }
            return new RecoveryResult(RecoveryResultCode.NotAvailable, NotAvailableText, login);
        }

        /// <summary>The request's parameters as the form gave them, and whether the session id goes with them (no session here).</summary>
        public Tuple<List<string>, bool> getInvokeParams(Hashtable values)
        {
            return Tuple.Create(GetParams(values), false);
        }

        /// <summary>The server's answer to the request: with no server, the prepared answer as it is.</summary>
        public RecoveryResult getOutputMessage(RecoveryResult message, List<string> parameters, bool useSessionId)
        {
            return message;
        }

        private static List<string> GetParams(Hashtable values)
        {
            List<string> parameters = values?["Params"] as List<string>;
            return parameters ?? new List<string>();
        }
    }
}
