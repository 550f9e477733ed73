/*
 * Declares contracts for the decoders: a callback that receives a socket connection, a provider of
 * string-keyed tables of integer-to-integer maps, and a converter from one field set to messages.
 */
using System.Collections.Generic;
using Common;
using App.Messaging;
using TalnoNor.Messages;
using CashPricing;
using Reports;
using FieldModel;
using com.TalnoNor.Trading.message;
using Gateway;
using LorbeVik.Cache;
using LorbeVik.Cache.Orders;
using InstrumentModels;
using com.TalnoNor.Trading;
using Messages2;
using System.Security.Cryptography;
using Newtonsoft.Json;
using ReferenceModels;

namespace App.Decoders
{
    internal delegate void SocketCallback(ISocketConnection socket);

    public interface IAdvancedTableProvider
    {
        Dictionary<string, Dictionary<int, int>> GetAvancedTable();
    }

    internal interface IMessageConverter
    {
        /// <summary>
        /// One field set can yield several messages, so the result is an array.
        /// </summary>
        Message[] ConvertFields(FieldSet fieldSet);
    }
}
