using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using App.Decoders;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.Util.FullLogs;
using FieldModel;
using Gateway;
using Reports;
using LorbeVik.Cache.Instruments;
using LorbeVik.Connection;
using TalnoNor.Messages;
namespace App.Messaging
{
/// <summary>
/// The session's requests outside the logon: the instrument list of the web client's stream, file
/// downloads and the session-less requests the terminal sends without logging on.
/// </summary>
internal partial class MessageProcessor
{
    /// <summary>
	/// Gets additional messages from server depending on the functional list
	/// </summary>
	/// <param name="logonAnswer">Request message</param>
	partial void RequestInstrumentList(LoginSession logonAnswer)
    {
        if (logonAnswer == null)
        {
            return;
        }

        if (ConnectionMode != ServerConnectionMode.WebFixMessages)
        {
            return;
        }

        bool fixedListFunctionality = logonAnswer.GetKeepAlive().GetValueOrDefault();
        aaz.NotifyListeners(new App.Messages2.PropertyMessage
        {
            name = "FUNCTION_NON_FIXED_LIST",
            value = fixedListFunctionality ? "true" : "false"
        });

        CodeListRequest request = new CodeListRequest();
        request.SetNumber(FieldIds.LastFieldIndex);

        if (fixedListFunctionality)
        {
            string[] ids = GetInstrumentIds();
            if (ids.Length != 0)
            {
                HeartbeatMessage repeatedGroup18 = new HeartbeatMessage();
                request.Fields.AddSecondaryGroup(repeatedGroup18);

                foreach (string str in ids)
                {
                    int instrumnetID;
                    if (Int32.TryParse(str, out instrumnetID))
                    {
                        repeatedGroup18.AddGroup(new InstrumentSubscription(instrumnetID));
                    }
                }

            }
        }

        SendToStream(request);
    }

    /// <summary>
	/// Gets all instaruements IDs from DB
	/// </summary>
	/// <returns>Array of string instruments IDs</returns>
	private static string[] GetInstrumentIds()
    {
        string[] ids = new string[0];
        try
        {
            if (__nace610bb5dc23c8bbc321a66.CacheAccess.OrderCacheProvider() == null || __nace610bb5dc23c8bbc321a66.CacheAccess.OrderCacheProvider().__n01dfe710683c3796b364e396.__n79ab6092f3a87a1b6768cb56() == null)
            {
                return ids;
            }
            ids =
                __nace610bb5dc23c8bbc321a66.CacheAccess.OrderCacheProvider().__n01dfe710683c3796b364e396.__n79ab6092f3a87a1b6768cb56().__n9d375bed2e3adf8b207ad73b().Union(
                    Utils.__nbea1b0398785b46ca60b8362()).Select(
                        x => x.InstrumentId).Distinct().ToArray();
        }
        catch (Exception ex)
        {
            Utils.Log(ex);
        }
        return ids;
    }

    /// <summary>
	/// Sends file upload request to the server
	/// </summary>
	/// <param name="message">File upload request message</param>
	/// <param name="connectTo">Connection server destination</param>
	/// <param name="fileName">File path</param>
	/// <param name="loadingPercent">Loading status</param>
	/// <param name="cea">Stop downloading</param>
	/// <param name="cDescr"></param>
	/// <param name="startByte">Start upload</param>
	/// <param name="loadingHandler"></param>
	/// <returns></returns>
	internal bool StartFileLoad(HeartbeatRequest message, string connectTo, string fileName, AdditionalProperties.__n5e515a16922748cd42947bcc loadingPercent, CancelEventArgs cea, __n166d6e72bb382bae99681b27.__n53420dc3e9d08dc1f673fa92 cDescr, long startByte, Utils.__n51c074ebff16be8a13e047ca loadingHandler)
    {
        return socketConnector.DownloadFile(message, connectTo, fileName, loadingPercent, cea, cDescr, startByte, loadingHandler);
    }

    /// <summary>
	/// Sends 'SessionLess' message to the server
	/// </summary>
	/// <param name="message">Session less message</param>
	internal void ProcessSessionLessMessage(Messages3.__nc0020e8fef8a00faaa91baea message)
    {
        string sessionLessURl = message.__n50c0b9b8b113be2a88d970d7();
        __n166d6e72bb382bae99681b27.__n53420dc3e9d08dc1f673fa92 currentConnectionDescription = message.__n9083920b2e68eb374ea02cdf() ?? VendorServices.connDescr;

        HeartbeatRequest request_msg = new HeartbeatRequest();
        request_msg.SetField(aaz.Session.FieldIds.RequestId, (int)request_msg.ReadRequestId());
        request_msg.SetField(aaz.Session.FieldIds.Name, message.__n3da5ef3373418effbe790af6() ?? "");
        request_msg.SetField(aaz.Session.FieldIds.MaxSelvifenFieldIndex, aaz.Session.FieldIds.LastFieldIndex);

        ((Messages3.BrokerResponseWriter)message).__n4c777afcf0a86ac4fdea8d31(
            aaz.Session.StartFileLoad(request_msg, sessionLessURl, message.__nabbbfa3c50bfc972be6b4d63() ?? "", message.__ncade2299ddc1309248c242f8(), message.__n4bda388739ee6a993839bde2(), currentConnectionDescription, 0, null));
    }

    /// <summary>
	/// Sends session lees messages to the face server
	/// </summary>
	/// <param name="message">Session less message</param>
	public static void ProcessSessionLess(Messages3.__nc0020e8fef8a00faaa91baea message)
    {
        using (var transceiver = new MessageProcessor2("SessionLessProcessor", ServerConnectionMode.Default, null))
        {
            transceiver.Session.ProcessSessionLessMessage(message);
        }
    }

    /// <summary>
	/// Gets the response from the SessionLess service and stores it in the message
	/// </summary>
	/// <param name="message">Quote request message</param>
	public static void ApplyServerCredentials(Messages3.__n027e3fffa6d4457c0190a863 message)
    {
        var message1 = message;

        // Getting from session less stream
        var _request = ((Messages3.BrokerResponseWriter)message1).__ne97527b5847e079cea12ad32();
        if (_request != null)
        {
            BrandingRequest quoteRequest = new BrandingRequest();
            quoteRequest.SetBrandingKey(message1.__n183603aca08cc1811c625e41());
            quoteRequest.SetMode((byte)message1.__n962f0ee808bb005eecf9565e());

            // Sending to our service and waiting response
            var responce = SocketConnector.SendSessionLess(quoteRequest, _request.__nec3ccbf9ef91bf82544b8211(), _request.__n76cd24d620cc2b270b1c4b47()) as Messages2.StringMapMessage;

            // Saving responce
            if (responce != null)
            {
                message1.__nd00221e804cc111637e9eee2(responce.__ne29a5995298c64ad38f331a4());
                message1.__n24400a941401552536c22b3c(responce.__ncbc3c37551c09dc8541a922b());
            }
        }
    }
}
}
