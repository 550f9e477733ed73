/*
 * Turns decoded protocol field sets into application message objects, with one converter class per
 * message kind, each implementing IMessageConverter.ConvertFields and returning a one-element
 * array. Converters that read fields do so through the shared ProtocolFields.Instance tags and
 * walk repeating groups identified by numeric group tags, descending into subgroups where a group
 * nests others. The heatmap, high/low and gainers/losers converters read a real-time group and a
 * delayed group and mark each parsed entry with a delayed flag. Several converters read nothing
 * themselves: they either pass the whole field set to a message constructor or ignore it. The
 * commission converter builds limit rows and a three-level tree of revenue entries, commission
 * items and value items, then reorders the entries.
 */
namespace App.Decoders
{
    using System;
    using System.Collections.Generic;
    using com.TalnoNor.Trading.cache.Comissions;
    using com.TalnoNor.Trading.cache.Comissions.ComissionItems;
    using com.TalnoNor.Trading.commons.cache.Algorithm;
    using com.TalnoNor.Trading.commons.cache.Algorithm.GainersLosers;
    using com.TalnoNor.Trading.commons.cache.Algorithm.HighLow;
    using com.TalnoNor.Trading.message;
    using FieldModel;
    using Gateway;
    using Messages2;
    using ReferenceModels;
    using TalnoNor.Messages;

    /// <summary>
    /// Builds one AlgorithmHeatmapMessage whose Heatmap gets one entry per group from two repeating
    /// groups: tag 0x74 read as real-time and tag 0x75 read as delayed.
    /// </summary>
    internal class HeatmapDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            App.Alerts.AlgorithmHeatmapMessage item = new App.Alerts.AlgorithmHeatmapMessage();
            item.RequestId = fieldSet.GetLong(abstractFields.FieldAlgorithmId);
            item.Title = fieldSet.GetString(abstractFields.FieldAlgorithmName);
            // The timestamp is read from an int field and widened to long, so the cast loses
            // nothing.
            item.Timestamp = (long) fieldSet.GetInt(abstractFields.FieldInstrumentListId);
            // Real-time groups are added first, passing false as the delayed flag; the 0x75 loop
            // below passes true.
            foreach (ControlResponse data in fieldSet.GetGroups<ControlResponse>(0x74))
            {
                (HeatmapCaching.TradableKey Key, HeatmapCaching.PriceLevel Value) tuple = this.parseHeatMapGroup(data, false);
                item.Heatmap.TryAdd(tuple.Key, tuple.Value);
            }
            foreach (ControlRequest bulk2 in fieldSet.GetGroups<ControlRequest>(0x75))
            {
                (HeatmapCaching.TradableKey Key, HeatmapCaching.PriceLevel Value) tuple2 = this.parseHeatMapGroup(bulk2, true);
                item.Heatmap.TryAdd(tuple2.Key, tuple2.Value);
            }
            return new Message[] { item };
        }

        /// <summary>
        /// Maps one group record to a key and a price level. The key is the record's TotalValue
        /// rendered as text together with the delayed flag, so a TotalValue of 17 in a delayed
        /// group gives the key ("17", true). Both ControlResponse and ControlRequest groups reach
        /// this method as HeatmapGroupRecord. The four price-level values are copied straight from
        /// the record with no arithmetic.
        /// </summary>
        private (HeatmapCaching.TradableKey Key, HeatmapCaching.PriceLevel Value) parseHeatMapGroup(HeatmapGroupRecord heatmapGroup, bool isDelayed)
        {
            HeatmapCaching.TradableKey key = new HeatmapCaching.TradableKey(heatmapGroup.TotalValue.ToString(), isDelayed);
            return new ValueTuple<HeatmapCaching.TradableKey, HeatmapCaching.PriceLevel>(key, new HeatmapCaching.PriceLevel { 
                Index = heatmapGroup.SampleCount,
                Price = heatmapGroup.MaximumValue,
                Low = heatmapGroup.MinimumValue,
                High = heatmapGroup.AverageValue
            });
        }
    }

    /// <summary>
    /// Builds one AlgorithmHighLowMessage whose Entries list holds real-time events from every 0x45
    /// group, followed by delayed events from the optional 0x65 list group.
    /// </summary>
    internal class HighLowDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            App.Alerts.AlgorithmHighLowMessage item = new App.Alerts.AlgorithmHighLowMessage();
            item.RequestId = fieldSet.GetLong(abstractFields.FieldAlgorithmId);
            item.Title = fieldSet.GetString(abstractFields.FieldAlgorithmName);
            foreach (GroupItemMessage data in fieldSet.GetGroups<GroupItemMessage>(0x45))
            {
                item.Entries.Add(parseHighLowRealTimeData(data, false));
            }
            // Delayed events are not top-level groups: they sit inside the Entries of the first
            // 0x65 group. When GetFirstGroup yields null, the message carries only real-time
            // events.
            GroupListMessage delayedBulkField = fieldSet.GetFirstGroup<GroupListMessage>(0x65);
            if (delayedBulkField != null)
            {
                foreach (GroupItemMessage data2 in delayedBulkField.Entries)
                {
                    item.Entries.Add(parseHighLowRealTimeData(data2, true));
                }
            }
            return new Message[] { item };
        }

        /// <summary>
        /// Copies one group item into a HighLowEvent field by field, storing the delayed flag as
        /// IsConfirmed, so true there marks an event from the 0x65 list. Flags is cast straight to
        /// HighLowEventType; C# enum casts do not check the value, so an undefined flag passes
        /// through as a bare number.
        /// </summary>
        private HighLowEvents.HighLowEvent parseHighLowRealTimeData(GroupItemMessage highLowGroup, bool isDelayed) => 
            new HighLowEvents.HighLowEvent { 
                Id = highLowGroup.Id,
                Period = highLowGroup.Sequence,
                Shift = highLowGroup.SubSequence,
                Symbol = highLowGroup.Symbol,
                Offset = highLowGroup.Qty,
                Price = highLowGroup.Bid,
                Top = highLowGroup.Ask,
                Bottom = highLowGroup.Last,
                Range = highLowGroup.High,
                Time = highLowGroup.Time,
                Previous = highLowGroup.Low,
                Next = highLowGroup.Open,
                EventType = (HighLowEventType) highLowGroup.Flags,
                Label = highLowGroup.Currency,
                Description = highLowGroup.Exchange,
                Score = highLowGroup.Spread,
                IsConfirmed = isDelayed
            };
    }

    /// <summary>
    /// Builds one AlgorithmGainerLoserTopsMessage whose Legs list collects records from the
    /// real-time 0x6b groups and then from the delayed 0x6c groups.
    /// </summary>
    internal class GainersLosersDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            App.Alerts.AlgorithmGainerLoserTopsMessage response = new App.Alerts.AlgorithmGainerLoserTopsMessage();
            response.RequestId = fieldSet.GetLong(abstractFields.FieldAlgorithmId);
            // SortOrder uses the nullable reader, so the top-count field may be absent, unlike the
            // id and the name.
            response.SortOrder = fieldSet.GetNullableInt(abstractFields.FieldAlgorithmTop);
            response.Title = fieldSet.GetString(abstractFields.FieldAlgorithmName);
            // Each 0x6b group carries its own range in its first 0x6d subgroup. That one range
            // type and value is applied to every 0x44 record in the same group, so two groups in
            // one message can carry different ranges.
            foreach (ItemListMessage group in fieldSet.GetGroups<ItemListMessage>(0x6b))
            {
                AlgorithmRangeMessage range = group.GetFirstGroup<AlgorithmRangeMessage>(0x6d);
                foreach (DetailedRecordMessage data in group.GetGroups<DetailedRecordMessage>(0x44))
                {
                    response.Legs.Add(parseGainersLosersData(data, false, range.RangeType, range.RangeValue));
                }
            }
            // Same walk for the delayed groups, passing true so that these records come out with
            // IsEnabled set.
            foreach (AckMessage delayedGroup in fieldSet.GetGroups<AckMessage>(0x6c))
            {
                AlgorithmRangeMessage delayedRange = delayedGroup.GetFirstGroup<AlgorithmRangeMessage>(0x6d);
                foreach (DetailedRecordMessage data2 in delayedGroup.GetGroups<DetailedRecordMessage>(0x44))
                {
                    response.Legs.Add(parseGainersLosersData(data2, true, delayedRange.RangeType, delayedRange.RangeValue));
                }
            }
            return new Message[] { response };
        }

        /// <summary>
        /// Maps one record to GainersLosersParameters. The delayed flag lands in IsEnabled, and
        /// Rank is cast unchecked to Behavior. DataRange is always assigned, never null, from the
        /// range of the enclosing group. For example, a record in a 0x6c group whose range subgroup
        /// holds type T and value 5 yields IsEnabled true and DataRange (T, 5).
        /// </summary>
        private AlgorithmSettings.GainersLosersParameters parseGainersLosersData(DetailedRecordMessage gainersLosersData, bool isDelayed, AlgorithmRangeType rangeType, int rangeValue) => 
            new AlgorithmSettings.GainersLosersParameters { 
                Name = gainersLosersData.Code,
                AlgorithmId = gainersLosersData.Id,
                Interval = gainersLosersData.Level,
                Limit = gainersLosersData.Depth,
                Market = gainersLosersData.Comment,
                Depth = gainersLosersData.Quantity,
                Threshold = gainersLosersData.Price,
                GainersLosersMode = (Behavior) gainersLosersData.Rank,
                MinimumChange = gainersLosersData.StopPrice,
                IsEnabled = isDelayed,
                DataRange = new AlgorithmDataRange?(new AlgorithmDataRange(rangeType, rangeValue)),
                Category = gainersLosersData.Description
            };
    }

    /// <summary>
    /// Builds one AlgorithmMarketConsensusMessage by splitting the 0x67 summary groups into buyers
    /// and sellers.
    /// </summary>
    internal class LevelListDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            App.Alerts.AlgorithmMarketConsensusMessage response = new App.Alerts.AlgorithmMarketConsensusMessage();
            // Scalars here are read through GetValueAs<T> rather than the GetLong and GetString
            // readers used by the other converters.
            response.RequestId = fieldSet.GetValueAs<long>(abstractFields.FieldAlgorithmId);
            response.Title = fieldSet.GetValueAs<string>(abstractFields.FieldAlgorithmName);
            foreach (SummaryMessage data in fieldSet.GetGroups<SummaryMessage>(0x67))
            {
                // The route identifier is the summary's Timestamp rendered as text. The other five
                // values are passed by position, so their order must match the InstrumentRoute
                // constructor.
                Algorithms.InstrumentRoute data2 = new Algorithms.InstrumentRoute(data.Timestamp.ToString(), data.Priority, data.Label, data.Rate, data.IsActive, data.Index);
                // Only a weight of exactly zero marks a buyer; any other weight, negative
                // included, puts the route among the sellers. For example, weights 0, 1 and -1
                // give one buyer and two sellers.
                if (data.Weight == 0)
                {
                    response.Buyers.Add(data2);
                    continue;
                }
                response.Sellers.Add(data2);
            }
            return new Message[] { response };
        }
    }

    /// <summary>
    /// Builds one AlgorithmsAvailableMessage from scalar fields, two integer lists and the 0x6d
    /// range groups.
    /// </summary>
    internal class AlgorithmRangesDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            // The two integer lists are copied into new List<int> instances, so the message holds
            // its own lists rather than the sequences GetInts returned.
            App.Alerts.AlgorithmsAvailableMessage item = new App.Alerts.AlgorithmsAvailableMessage {
                ReportId = fieldSet.GetLong(abstractFields.FieldAlgorithmId),
                TotalCount = fieldSet.GetInt(abstractFields.FieldAlgorithmType),
                Header = fieldSet.GetString(abstractFields.FieldAlgorithmName),
                Status = fieldSet.GetInt(abstractFields.FieldAlgorithmStatus),
                AlgorithmIds = new List<int>(fieldSet.GetInts(abstractFields.RouteIds)),
                AlgorithmPeriods = new List<int>(fieldSet.GetInts(abstractFields.FieldInstrumentGroupIds))
            };
            // Each 0x6d group becomes one AlgorithmDataRange in arrival order; with no such
            // groups, nothing is added to DataRanges.
            foreach (AlgorithmRangeMessage data in fieldSet.GetGroups<AlgorithmRangeMessage>(0x6d))
            {
                item.DataRanges.Add(new AlgorithmDataRange(data.RangeType, data.RangeValue));
            }
            return new Message[] { item };
        }
    }

    /// <summary>
    /// Decodes a subscribe request from the subscription id and an action byte cast to
    /// AlgorithmSubscribeType.
    /// </summary>
    internal class AlgorithmSubscribeDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            AlgorithmSubscribeRequest item = new AlgorithmSubscribeRequest {
                SubscriptionId = fieldSet.GetLong(abstractFields.FieldAlgorithmId),
                SubscribeType = (AlgorithmSubscribeType) fieldSet.GetByte(abstractFields.SubscriptionAction)
            };
            // The array's runtime type is AlgorithmSubscribeRequest[] even though it is returned
            // as Message[]. Under C# array covariance, storing any other Message type into it
            // later would throw ArrayTypeMismatchException.
            Message[] messageArray1 = new AlgorithmSubscribeRequest[] { item };
            return messageArray1;
        }
    }

    /// <summary>
    /// Builds one AssetTypeMessage from scalar fields of the top-level set; no groups are read.
    /// </summary>
    internal class AlgorithmDataDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            App.Alerts.AssetTypeMessage message = new App.Alerts.AssetTypeMessage();
            ProtocolFields fields = ProtocolFields.Instance;
            // The long id is narrowed to int by an unchecked cast in the default context, so an id
            // above int.MaxValue wraps instead of failing.
            message.MinValue = (int) fieldSet.GetLong(fields.Id);
            message.MaxValue = fieldSet.GetByte(fields.Type);
            message.Level = fieldSet.GetNullableInt(fields.RouteId);
            // InstrumentParser parses the tradable id from the whole field set, not from one
            // field.
            message.Marker = InstrumentParser.ParseTradableId(fieldSet);
            // Both bounds use the nullable reader and may be absent, whereas Rate below is read
            // with the non-nullable GetDouble.
            message.LowerBound = fieldSet.GetNullableDouble(fields.CreditForSell);
            message.UpperBound = fieldSet.GetNullableDouble(fields.LiquidityRate);
            message.Name = fieldSet.GetString(fields.Name);
            message.Description = fieldSet.GetString(fields.Description);
            message.Rate = fieldSet.GetDouble(fields.MinChange);
            return new Message[] { message };
        }
    }

    /// <summary>
    /// Builds one KeyValueRequestMessage from three scalars plus key/value pairs taken from the
    /// repeating group 11.
    /// </summary>
    internal class StringMapDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            App.Alerts.KeyValueRequestMessage message = new App.Alerts.KeyValueRequestMessage();
            ProtocolFields fields = ProtocolFields.Instance;
            message.SessionId = fieldSet.GetString(fields.Name);
            message.UserName = fieldSet.GetString(fields.Description);
            message.Mode = fieldSet.GetInt(fields.FieldBrandingId);
            // The untyped GetGroups overload yields plain field sets, and each pair is read from
            // one of them with the shared Key and Value tags.
            foreach (FieldSet set in fieldSet.GetGroups(11))
            {
                string key = set.GetString(fields.Key);
                string value = set.GetString(fields.Value);
                message.Parameters[key] = value;
            }
            return new Message[] { message };
        }
    }

    /// <summary>
    /// Returns a fresh BrokerMessageResponseCaseMessage without reading the field set, so the
    /// incoming content is dropped.
    /// </summary>
    internal class EmptyMessageDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new App.Alerts.BrokerMessageResponseCaseMessage() };
    }

    /// <summary>
    /// Hands the whole field set to the BusinessReject constructor, which does all of the field
    /// reading.
    /// </summary>
    internal class StatusDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new BusinessReject(fieldSet) };
    }

    /// <summary>
    /// Ignores the field set and answers each call with a new StatusRequest.
    /// </summary>
    internal class HeartbeatDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new StatusRequest() };
    }

    /// <summary>
    /// Builds one CbRateInformationResponseMessage with one rate info per 0x42 group, each filled
    /// from that group's nested key/value entries in group 11.
    /// </summary>
    internal class PriceLevelsDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            App.Alerts.CbRateInformationResponseMessage message = new App.Alerts.CbRateInformationResponseMessage();
            foreach (TimestampFields group in fieldSet.GetGroups<TimestampFields>(0x42))
            {
                // The rate info is created from the group's CreatedAt and is added to Rates only
                // after all of its values have been filled in.
                CbRates.CbRateInfo level = new CbRates.CbRateInfo(group.CreatedAt);
                foreach (KeyValueEntry entry in group.GetGroups<KeyValueEntry>(11))
                {
                    level.AddValue(entry.GetKey(), entry.GetValue());
                }
                message.Rates.Add(level);
            }
            return new Message[] { message };
        }
    }

    /// <summary>
    /// Delegates all reading to the PasswordChange constructor, passing it the whole field set.
    /// </summary>
    internal class ProfileDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new PasswordChange(fieldSet) };
    }

    internal class FlagDecoder : IMessageConverter
    {
        /// <summary>
        /// Delegates all reading to the LoginRequest constructor, passing it the whole field set.
        /// </summary>
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new LoginRequest(fieldSet) };
    }

    /// <summary>
    /// Builds one ChargingPlanMessage from id, name and description; the description is read with
    /// GetStringOrNull, unlike the name.
    /// </summary>
    internal class ReferenceDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields fields = ProtocolFields.Instance;
            App.Messages.ChargingPlanMessage message = new App.Messages.ChargingPlanMessage();
            message.PlanId = fieldSet.GetLong(fields.Id);
            message.PlanDescription = fieldSet.GetStringOrNull(fields.Description);
            message.PlanName = fieldSet.GetString(fields.Name);
            return new Message[] { message };
        }
    }

    internal class ListingDecoder : IMessageConverter
    {
        /// <summary>
        /// Delegates all reading to the UserProfile constructor, passing it the whole field set.
        /// </summary>
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new UserProfile(fieldSet) };
    }

    internal class ClosePositionDecoder : IMessageConverter
    {
        private IRouteDirectory localParentDecoder;

        internal ClosePositionDecoder(IRouteDirectory parentDecoder)
        {
            this.localParentDecoder = parentDecoder;
        }

        /// <summary>
        /// Builds one ClosePositionMessage. The position id is read as a long and stored as its
        /// decimal text, so 1234 becomes "1234".
        /// </summary>
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields fields = ProtocolFields.Instance;
            ClosePositionMessage message1 = new ClosePositionMessage();
            message1.Id = fieldSet.GetLong(fields.PositionId).ToString();
            message1.CloseTime = fieldSet.GetDateTime(fields.Date);
            message1.OrderWasManual = fieldSet.GetBool(fields.OrderIsWasManual);
            // The execution venue is read with GetStringOrNull, unlike the other three fields.
            message1.ExecutionVenue = fieldSet.GetStringOrNull(fields.FieldExecutionVenue);
            return new Message[] { message1 };
        }
    }

    internal class SnapshotDecoder : IMessageConverter
    {
        /// <summary>
        /// Delegates all reading to the EntitlementStatus constructor, passing it the whole field
        /// set.
        /// </summary>
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new EntitlementStatus(fieldSet) };
    }

    internal class CommissionDecoder : IMessageConverter
    {
        private IRouteDirectory localParentDecoder;

        internal CommissionDecoder(IRouteDirectory parentDecoder)
        {
            this.localParentDecoder = parentDecoder;
        }

        /// <summary>
        /// Builds one CommissionPlanMessage in stages: flat plan fields, limit rows from group 27,
        /// then revenue entries from group 28 with their nested commission items (group 35) and
        /// value items (group 36). After that it reorders the entries and sets the plan type from
        /// the message type.
        /// </summary>
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields instance = ProtocolFields.Instance;
            App.Alerts.CommissionPlanMessage message = new App.Alerts.CommissionPlanMessage();
            // When CommisionPlanId is present, it is used as the int plan id. Otherwise the
            // generic long Id is narrowed to int, which in the default unchecked context keeps
            // only its low 32 bits.
            message.planId = fieldSet.HasField(instance.CommisionPlanId) ? fieldSet.GetInt(instance.CommisionPlanId) : ((int) fieldSet.GetLong(instance.Id));
            message.planName = fieldSet.GetString(instance.Name);
            message.currency = fieldSet.GetString(instance.Description);
            // Each flat property takes one tag, and the property names do not mirror the tag
            // names, so a change must follow the tag on the right-hand side rather than the
            // property name.
            message.baseFee = fieldSet.GetDouble(instance.CommissionForTransferValue);
            message.tier = fieldSet.GetInt(instance.CounterAccountId);
            message.minimum = (App.Alerts.CommissionLevel) fieldSet.GetByte(instance.CommissionTypeForTransfer);
            message.maximum = (App.Alerts.CommissionLevel) fieldSet.GetByte(instance.CommissionTypeForWithdrawal);
            message.rate = fieldSet.GetDouble(instance.TransferCommissionPercentage);
            message.fixedFee = fieldSet.GetDouble(instance.WithdrawalCommissionPercentage);
            message.minAmount = fieldSet.GetDouble(instance.TransferCommissionFixedFee);
            message.maxAmount = fieldSet.GetDouble(instance.WithdrawalCommissionFixedFee);
            message.discount = fieldSet.GetDouble(instance.TransferCommissionMinFee);
            message.surcharge = fieldSet.GetDouble(instance.WithdrawalCommissionMinFee);
            message.tax = fieldSet.GetDouble(instance.TransferCommissionMaxFee);
            message.threshold = fieldSet.GetDouble(instance.WithdrawalCommissionMaxFee);
            message.priority = fieldSet.GetInt(instance.TransferCommissionCurrencyId);
            message.period = fieldSet.GetInt(instance.WithdrawalCommissionCurrencyId);
            message.version = fieldSet.GetInt(instance.TransferCommCounterAccountId);
            message.status = fieldSet.GetInt(instance.WithdrawalCommCounterAccountId);
            // Each group 27 set becomes one CommissionRow, appended to Steps in arrival order.
            foreach (LimitFields limitFields in fieldSet.GetGroups<LimitFields>(27))
            {
                global::Trading.CommissionSettings.CommissionRow limit = new global::Trading.CommissionSettings.CommissionRow();
                limit.PlanId = limitFields.GetOrderNumber();
                limit.Level = limitFields.GetLotSize();
                limit.Limit = limitFields.GetLowerLimit();
                limit.PointThreshold = limitFields.GetUpperLimit();
                limit.PercentThreshold = limitFields.GetTheoreticalPrice();
                limit.LimitUnit = limitFields.GetFlags();
                limit.BonusMode = limitFields.GetState();
                // A value of -1 leaves Code unassigned; any other value is stored as text, so 2
                // becomes "2".
                int decimalPlaces = limitFields.GetDecimalPlaces();
                if (decimalPlaces != -1)
                {
                    limit.Code = decimalPlaces.ToString();
                }
                message.Steps.Add(limit);
            }
            foreach (FieldSet entrySet in fieldSet.GetGroups(28))
            {
                RevenueCommissionEntryItem entry = new RevenueCommissionEntryItem();
                entry.Type = entrySet.GetByte(instance.Type);
                entry.Name = entrySet.GetString(instance.Name);
                entry.ShortCommissionInfo = entrySet.GetStringOrNull(instance.Description);
                entry.Currency = entrySet.GetString(instance.Currency);
                entry.AssetID = entrySet.GetInt(instance.AssetId);
                entry.InstrumentTypeId = entrySet.GetInt(instance.FieldInstrumentTypeId);
                // As with decimal places, -1 means no instrument: InstrumentId is left unassigned,
                // and any other value is stored as text. The ordering steps after the loop depend
                // on this.
                int fieldValue = entrySet.GetInt(instance.InstrumentId);
                if (fieldValue != -1)
                {
                    entry.InstrumentId = fieldValue.ToString();
                }
                entry.UseInVAT = entrySet.GetBool(instance.UseInVat);
                foreach (FieldSet set in entrySet.GetGroups(35))
                {
                    // The commission type byte selects a RevenueCommissionItem through
                    // GetItemByType, which also receives the entry. When it yields null, the whole
                    // group 35 set is skipped, including its group 36 value sets.
                    RevenueCommissionItem PopData = RevenueCommissionItem.GetItemByType((CommissionTypes) (int) set.GetByte(instance.CommissionType), entry);
                    if (PopData != null)
                    {
                        PopData.PaymentType = (CommissionPaymentType) set.GetByte(instance.CommissionPaymentType);
                        PopData.CounterAccountID = set.GetInt(instance.CounterAccountId);
                        PopData.IsSetIB = set.GetBool(instance.CommissionActivateIb);
                        PopData.ApplyOperationType = set.GetString(instance.ApplyOpertionType);
                        // Each group 36 set becomes one value item, whose concrete class depends
                        // on the commission item's Type.
                        foreach (FieldSet set2 in set.GetGroups(36))
                        {
                            RevenueCommissionValueItem item = null;
                            switch (PopData.Type)
                            {
                                // Fill-volume-with-minimum items set FinalValue and MinTradedValue
                                // only when each field is present; otherwise those properties keep
                                // the values they were constructed with.
                                case CommissionTypes.VolumeWithMinPd:
                                {
                                    RevenueCommissionValueItemForFillVolumeWithMinPD item2 = new RevenueCommissionValueItemForFillVolumeWithMinPD();
                                    if (set2.HasField(instance.CommissionFinalValue))
                                    {
                                        item2.FinalValue = set2.GetDouble(instance.CommissionFinalValue);
                                    }
                                    if (set2.HasField(instance.CommissionMinTradedValue))
                                    {
                                        item2.MinTradedValue = set2.GetDouble(instance.CommissionMinTradedValue);
                                    }
                                    item = item2;
                                    break;
                                }
                                // Per-fill items set only MinTradedValue, again only when that
                                // field is present.
                                case CommissionTypes.PerFill:
                                {
                                    RevenueCommissionValueItemForPerFill item3 = new RevenueCommissionValueItemForPerFill();
                                    if (set2.HasField(instance.CommissionMinTradedValue))
                                    {
                                        item3.MinTradedValue = set2.GetDouble(instance.CommissionMinTradedValue);
                                    }
                                    item = item3;
                                    break;
                                }
                                // Both volume types use the volume value item with no extra
                                // fields, and every other type falls back to the base value item.
                                case CommissionTypes.Volume:
                                case CommissionTypes.OrderVolume:
                                    item = new RevenueCommissionVolumeValueItem();
                                    break;

                                default:
                                    item = new RevenueCommissionValueItem();
                                    break;
                            }
                            // These six fields are read for every value item, whatever its class,
                            // after any type-specific fields.
                            item.OperationType = (CommissionOpearationType) set2.GetByte(instance.OperationType);
                            item.FromAmount = set2.GetInt(instance.FromAmount);
                            item.ToAmount = set2.GetInt(instance.ToAmount);
                            item.MinValue = set2.GetDouble(instance.CommissionMinValue);
                            item.MaxValue = set2.GetDouble(instance.CommissionMaxValue);
                            item.Value = set2.GetDouble(instance.CommissionValue);
                            PopData.CommissionValueItems.Add(item);
                        }
                        entry.CommissionItems.Add(PopData);
                    }
                }
                // Entries with an instrument id are inserted at the front, so among them the last
                // one received comes first. All other entries are appended in arrival order.
                if (!string.IsNullOrEmpty(entry.InstrumentId))
                {
                    message.RevenueEntries.Insert(0, entry);
                }
                else
                {
                    message.RevenueEntries.Add(entry);
                }
            }
            // With two or more entries, if the last one is specific (it has an instrument id or an
            // instrument type other than -1), the first fully generic entry (no instrument id and
            // type -1) is moved to the end. For example, arrivals A (instrument 5), B (generic)
            // and C (type 3) give [A, B, C]; C is specific, so B moves and the list becomes [A, C,
            // B]. A single entry is never moved.
            if (message.RevenueEntries.Count > 1)
            {
                RevenueCommissionEntryItem item4 = message.RevenueEntries[message.RevenueEntries.Count - 1];
                if ((item4.InstrumentId != null) || (item4.InstrumentTypeId != -1))
                {
                    Predicate<RevenueCommissionEntryItem> predicate = new Predicate<RevenueCommissionEntryItem>(x => x.InstrumentId == null && x.InstrumentTypeId == -1);
                    RevenueCommissionEntryItem item5 = message.RevenueEntries.Find(predicate);
                    if (item5 != null)
                    {
                        message.RevenueEntries.Remove(item5);
                        message.RevenueEntries.Add(item5);
                    }
                }
            }
            // The short message type selects the plan type: 0x199 gives Kind0, 0x19d gives Kind1,
            // and any other value leaves planType as it was when the message was created.
            int num2 = fieldSet.GetShort(instance.MsgType);
            if (num2 == 0x199)
            {
                message.planType = App.Alerts.CommissionPlanType.Kind0;
            }
            else if (num2 == 0x19d)
            {
                message.planType = App.Alerts.CommissionPlanType.Kind1;
            }
            return new Message[] { message };
        }
    }
}
