/*
 * Builds a vendor request from the "Params" list in a Hashtable, reads the server list and SSL
 * flag from the "Connection" entry, and sends the request to those servers one after another.
 * BuildVendorRequest and GetConnectionServers each read one entry of the table, and their results
 * are what SendToServers takes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Connections;
using Requests;
using System.Collections;
using System;

namespace App.Connections
{
    internal class ConnectionRouter
    {
        /// <summary>
        /// Two parameters give a TokenRequest and three give an AuthRequest; a missing list or any
        /// other count returns null. Name and password are URL-encoded, while token and login are
        /// passed as given.
        /// </summary>
        internal RequestBase BuildVendorRequest(Hashtable h)
        {
            RequestBase message = null;
            List<string> input = h["Params"] as List<string>;
            if (input != null)
            {
                if (input.Count == 2)
                {
                    message = new TokenRequest()
                    {
                        Name = HttpUtility.UrlEncode(input[0]),
                        Token = input[1],
                    };
                }

                if (input.Count == 3)
                {
                    message = new AuthRequest()
                    {
                        Name = HttpUtility.UrlEncode(input[0]),
                        Password = HttpUtility.UrlEncode(input[1]),
                        Login = input[2],
                    };
                }
            }

            return message;
        }

        internal (List<string>, bool) GetConnectionServers(Hashtable h)
        {
            List<string> connectServers = new List<string>();
            bool useSsl = false;

            VendorConnection connection = h["Connection"] as VendorConnection;
            if (connection != null)
            {
                // Spaces, semicolons and commas all separate hosts and empty pieces are dropped,
                // so "hostA; hostB,,hostC" yields three entries.
                connectServers = connection.HostName.Split(new[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                useSsl = connection.UseSsl;
            }

            return (connectServers, useSsl);
        }


        internal RequestBase SendToServers(RequestBase message, List<string> connectServers, bool useSsl)
        {
            foreach (var server in connectServers)
            {
                var url = com.TalnoNor.Trading.util.Utils.ConvertServerToHttpInvariant(server);
                com.TalnoNor.Trading.VendorServices.SendSessionLessVendorMessage(message, url, useSsl);
                
                // Payload is read back from the same message object after each send, and the first
                // non-empty value ends the loop. If none is set, or the list is empty, the message
                // is returned as it stands.
                if(!string.IsNullOrEmpty(message.Payload))
                {
                    return message;
                }
            }

            return message;
        } 
    }
}
