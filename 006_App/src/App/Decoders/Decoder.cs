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
    using CommissionModels;
    using FieldModel;
    using GainersLosersModels;
    using Gateway;
    using HeatmapModels;
    using HighLowModels;
    using LevelModels;
    using Messages2;
    using PriceLevelModels;
    using ReferenceModels;
    using TalnoNor.Messages;

    /// <summary>
    /// Builds one heatmap message keyed by group name and by real-time or delayed source.
    /// </summary>
    internal class HeatmapDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            HeatmapMessage item = new HeatmapMessage();
            ((IAlgorithmMessage) item).AlgorithmId = fieldSet.GetLong(abstractFields.FieldAlgorithmId);
            ((IAlgorithmMessage) item).AlgorithmName = fieldSet.GetString(abstractFields.FieldAlgorithmName);
            item.InstrumentListId = (long) fieldSet.GetInt(abstractFields.FieldInstrumentListId);
            // Real-time groups (0x74) are read before delayed groups (0x75), and both feed the
            // same map.
            foreach (ControlResponse data in fieldSet.GetGroups<ControlResponse>(0x74))
            {
                (HeatmapKey Key, HeatmapValue Value) tuple = this.parseHeatMapGroup(data, false);
                // TryAdd keeps the first value for a repeated key. The key includes the delayed
                // flag, so a real-time row and a delayed row with the same name both survive.
                item.HeatmapData.TryAdd(tuple.Key, tuple.Value);
            }
            foreach (ControlRequest bulk2 in fieldSet.GetGroups<ControlRequest>(0x75))
            {
                (HeatmapKey Key, HeatmapValue Value) tuple2 = this.parseHeatMapGroup(bulk2, true);
                item.HeatmapData.TryAdd(tuple2.Key, tuple2.Value);
            }
            return new Message[] { item };
        }

        private (HeatmapKey Key, HeatmapValue Value) parseHeatMapGroup(HeatmapGroupRecord heatmapGroup, bool isDelayed)
        {
            HeatmapKey key = new HeatmapKey(heatmapGroup.Name.ToString(), isDelayed);
            return new ValueTuple<HeatmapKey, HeatmapValue>(key, new HeatmapValue { 
                Quantity = heatmapGroup.Quantity,
                Volume = heatmapGroup.Volume,
                Change = heatmapGroup.Change,
                Last = heatmapGroup.Last
            });
        }
    }

    internal class HighLowDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            HighLowMessage item = new HighLowMessage();
            ((IAlgorithmMessage) item).AlgorithmId = fieldSet.GetLong(abstractFields.FieldAlgorithmId);
            ((IAlgorithmMessage) item).AlgorithmName = fieldSet.GetString(abstractFields.FieldAlgorithmName);
            // Real-time rows come first in Items, followed by delayed rows, each kept in arrival
            // order.
            foreach (GroupItemMessage data in fieldSet.GetGroups<GroupItemMessage>(0x45))
            {
                item.Items.Add(parseHighLowRealTimeData(data, false));
            }
            // The delayed list is optional. When it is absent, only real-time entries are
            // produced.
            GroupListMessage delayedBulkField = fieldSet.GetFirstGroup<GroupListMessage>(0x65);
            if (delayedBulkField != null)
            {
                foreach (GroupItemMessage data2 in delayedBulkField.Entries)
                {
                    item.Items.Add(parseHighLowRealTimeData(data2, true));
                }
            }
            return new Message[] { item };
        }

        private HighLowEntry parseHighLowRealTimeData(GroupItemMessage highLowGroup, bool isDelayed) => 
            new HighLowEntry { 
                Id = highLowGroup.Id,
                Sequence = highLowGroup.Sequence,
                SubSequence = highLowGroup.SubSequence,
                Symbol = highLowGroup.Symbol,
                Quantity = highLowGroup.Qty,
                Bid = highLowGroup.Bid,
                Ask = highLowGroup.Ask,
                Last = highLowGroup.Last,
                High = highLowGroup.High,
                Time = highLowGroup.Time,
                Low = highLowGroup.Low,
                Open = highLowGroup.Open,
                HighLowEvent = (HighLowEventType) highLowGroup.Flags,
                Currency = highLowGroup.Currency,
                Exchange = highLowGroup.Exchange,
                Spread = highLowGroup.Spread,
                IsDelayed = isDelayed
            };
    }

    internal class GainersLosersDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            GainersLosersMessage2 response = new GainersLosersMessage2();
            ((IAlgorithmMessage) response).AlgorithmId = fieldSet.GetLong(abstractFields.FieldAlgorithmId);
            ((IRangedMessage) response).Top = fieldSet.GetNullableInt(abstractFields.FieldAlgorithmTop);
            ((IAlgorithmMessage) response).AlgorithmName = fieldSet.GetString(abstractFields.FieldAlgorithmName);
            foreach (ItemListMessage group in fieldSet.GetGroups<ItemListMessage>(0x6b))
            {
                // Every entry in this group gets the range of the group's first range subgroup.
                AlgorithmRangeMessage range = group.GetFirstGroup<AlgorithmRangeMessage>(0x6d);
                foreach (DetailedRecordMessage data in group.GetGroups<DetailedRecordMessage>(0x44))
                {
                    ((IRangedMessage) response).Entries.Add(parseGainersLosersData(data, false, range.RangeType, range.RangeValue));
                }
            }
            // Delayed groups come after the real-time ones in Entries and are flagged IsDelayed.
            foreach (AckMessage delayedGroup in fieldSet.GetGroups<AckMessage>(0x6c))
            {
                AlgorithmRangeMessage delayedRange = delayedGroup.GetFirstGroup<AlgorithmRangeMessage>(0x6d);
                foreach (DetailedRecordMessage data2 in delayedGroup.GetGroups<DetailedRecordMessage>(0x44))
                {
                    ((IRangedMessage) response).Entries.Add(parseGainersLosersData(data2, true, delayedRange.RangeType, delayedRange.RangeValue));
                }
            }
            return new Message[] { response };
        }

        /// <summary>
        /// Several target fields are filled from source fields with different names, such as Code
        /// to Symbol, Comment to Exchange, StopPrice to Last and Description to Currency. Keep this
        /// mapping as it is when editing.
        /// </summary>
        private GainersLosersEntry parseGainersLosersData(DetailedRecordMessage gainersLosersData, bool isDelayed, AlgorithmRangeType rangeType, int rangeValue) => 
            new GainersLosersEntry { 
                Symbol = gainersLosersData.Code,
                Id = gainersLosersData.Id,
                Sequence = gainersLosersData.Level,
                SubSequence = gainersLosersData.Depth,
                Exchange = gainersLosersData.Comment,
                Quantity = gainersLosersData.Quantity,
                Low = gainersLosersData.Price,
                Behavior = (Behavior) gainersLosersData.Rank,
                Last = gainersLosersData.StopPrice,
                IsDelayed = isDelayed,
                Range = new AlgorithmDataRange?(new AlgorithmDataRange(rangeType, rangeValue)),
                Currency = gainersLosersData.Description
            };
    }

    internal class LevelListDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            LevelListMessage response = new LevelListMessage();
            ((IAlgorithmMessage) response).AlgorithmId = fieldSet.GetValueAs<long>(abstractFields.FieldAlgorithmId);
            ((IAlgorithmMessage) response).AlgorithmName = fieldSet.GetValueAs<string>(abstractFields.FieldAlgorithmName);
            foreach (SummaryMessage data in fieldSet.GetGroups<SummaryMessage>(0x67))
            {
                LevelEntry data2 = new LevelEntry(data.Timestamp.ToString(), data.Priority, data.Label, data.Rate, data.IsActive, data.Index);
                // A Weight of 0 puts the level in the primary list. Any other weight, negative
                // ones included, puts it in the secondary list.
                if (data.Weight == 0)
                {
                    response.PrimaryLevels.Add(data2);
                    continue;
                }
                response.SecondaryLevels.Add(data2);
            }
            return new Message[] { response };
        }
    }

    internal class AlgorithmRangesDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            AlgorithmRangesMessage item = new AlgorithmRangesMessage {
                AlgorithmKey = fieldSet.GetLong(abstractFields.FieldAlgorithmId),
                AlgorithmKind = fieldSet.GetInt(abstractFields.FieldAlgorithmType),
                AlgorithmCaption = fieldSet.GetString(abstractFields.FieldAlgorithmName),
                AlgorithmState = fieldSet.GetInt(abstractFields.FieldAlgorithmStatus),
                RouteIdList = new List<int>(fieldSet.GetInts(abstractFields.RouteIds)),
                InstrumentGroupIdList = new List<int>(fieldSet.GetInts(abstractFields.FieldInstrumentGroupIds))
            };
            // Ranges are kept in arrival order, and duplicates are kept.
            foreach (AlgorithmRangeMessage data in fieldSet.GetGroups<AlgorithmRangeMessage>(0x6d))
            {
                item.RangeList.Add(new AlgorithmDataRange(data.RangeType, data.RangeValue));
            }
            return new Message[] { item };
        }
    }

    internal class AlgorithmSubscribeDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields abstractFields = ProtocolFields.Instance;
            AlgorithmSubscribeRequest item = new AlgorithmSubscribeRequest {
                SubscriptionId = fieldSet.GetLong(abstractFields.FieldAlgorithmId),
                SubscribeType = (AlgorithmSubscribeType) fieldSet.GetByte(abstractFields.SubscriptionAction)
            };
            // The array's runtime type is AlgorithmSubscribeRequest[]. Storing any other Message
            // type in it later would throw ArrayTypeMismatchException.
            Message[] messageArray1 = new AlgorithmSubscribeRequest[] { item };
            return messageArray1;
        }
    }

    internal class AlgorithmDataDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            AlgorithmDataMessage message = new AlgorithmDataMessage();
            ProtocolFields fields = ProtocolFields.Instance;
            // The id arrives as a long and is cast to int, so values above int.MaxValue keep only
            // their low 32 bits.
            message.Id = (int) fieldSet.GetLong(fields.Id);
            message.Type = fieldSet.GetByte(fields.Type);
            message.RouteId = fieldSet.GetNullableInt(fields.RouteId);
            message.TradableId = InstrumentParser.ParseTradableId(fieldSet);
            message.CreditForSell = fieldSet.GetNullableDouble(fields.CreditForSell);
            message.LiquidityRate = fieldSet.GetNullableDouble(fields.LiquidityRate);
            message.Name = fieldSet.GetString(fields.Name);
            message.Description = fieldSet.GetString(fields.Description);
            message.MinChange = fieldSet.GetDouble(fields.MinChange);
            return new Message[] { message };
        }
    }

    internal class StringMapDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            StringMapMessage message = new StringMapMessage();
            ProtocolFields fields = ProtocolFields.Instance;
            message.Title = fieldSet.GetString(fields.Name);
            message.Details = fieldSet.GetString(fields.Description);
            message.BrandingId = fieldSet.GetInt(fields.FieldBrandingId);
            // Group 11 holds key/value pairs.
            foreach (FieldSet set in fieldSet.GetGroups(11))
            {
                string key = set.GetString(fields.Key);
                string value = set.GetString(fields.Value);
                // The indexer overwrites on a repeated key, so the last value received wins.
                message.Values[key] = value;
            }
            return new Message[] { message };
        }
    }

    internal class EmptyMessageDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new EmptyMessage() };
    }

    internal class StatusDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new BusinessReject(fieldSet) };
    }

    internal class HeartbeatDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new StatusRequest() };
    }

    internal class PriceLevelsDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            PriceLevelsMessage message = new PriceLevelsMessage();
            // Each timestamp group becomes one price level, in arrival order, and its key/value
            // subgroups (11) become that level's values.
            foreach (TimestampFields group in fieldSet.GetGroups<TimestampFields>(0x42))
            {
                PriceLevel level = new PriceLevel(group.CreatedAt);
                foreach (KeyValueEntry entry in group.GetGroups<KeyValueEntry>(11))
                {
                    level.AddValue(entry.GetKey(), entry.GetValue());
                }
                message.Levels.Add(level);
            }
            return new Message[] { message };
        }
    }

    internal class ProfileDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new PasswordChange(fieldSet) };
    }

    internal class FlagDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new LoginRequest(fieldSet) };
    }

    internal class ReferenceDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields fields = ProtocolFields.Instance;
            ReferenceMessage message = new ReferenceMessage();
            message.Id = fieldSet.GetLong(fields.Id);
            // The description is optional here, while the name is read as a required string.
            message.Description = fieldSet.GetStringOrNull(fields.Description);
            message.Name = fieldSet.GetString(fields.Name);
            return new Message[] { message };
        }
    }

    internal class ListingDecoder : IMessageConverter
    {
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

        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields fields = ProtocolFields.Instance;
            ClosePositionMessage message1 = new ClosePositionMessage();
            // The numeric position id is turned into a string for the message.
            message1.Id = fieldSet.GetLong(fields.PositionId).ToString();
            message1.CloseTime = fieldSet.GetDateTime(fields.Date);
            message1.OrderWasManual = fieldSet.GetBool(fields.OrderIsWasManual);
            // The execution venue is optional.
            message1.ExecutionVenue = fieldSet.GetStringOrNull(fields.FieldExecutionVenue);
            return new Message[] { message1 };
        }
    }

    internal class SnapshotDecoder : IMessageConverter
    {
        public Message[] ConvertFields(FieldSet fieldSet) => 
            new Message[] { new EntitlementStatus(fieldSet) };
    }

    /// <summary>
    /// Builds a commission plan with its fee settings, limits and revenue entries, and orders the
    /// entries so the generic entry comes last.
    /// </summary>
    internal class CommissionDecoder : IMessageConverter
    {
        private IRouteDirectory localParentDecoder;

        internal CommissionDecoder(IRouteDirectory parentDecoder)
        {
            this.localParentDecoder = parentDecoder;
        }

        public Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields instance = ProtocolFields.Instance;
            CommissionMessage message = new CommissionMessage();
            // The plan id field is used when it is present. Otherwise the generic Id is read as a
            // long and cast to int, which keeps only the low 32 bits in an unchecked context.
            message.Id = fieldSet.HasField(instance.CommisionPlanId) ? fieldSet.GetInt(instance.CommisionPlanId) : ((int) fieldSet.GetLong(instance.Id));
            message.Name = fieldSet.GetString(instance.Name);
            message.Description = fieldSet.GetString(instance.Description);
            message.TransferValue = fieldSet.GetDouble(instance.CommissionForTransferValue);
            message.CounterAccountId = fieldSet.GetInt(instance.CounterAccountId);
            message.TransferCommissionType = (CommissionMode) fieldSet.GetByte(instance.CommissionTypeForTransfer);
            message.WithdrawalCommissionType = (CommissionMode) fieldSet.GetByte(instance.CommissionTypeForWithdrawal);
            message.TransferPercentage = fieldSet.GetDouble(instance.TransferCommissionPercentage);
            message.WithdrawalPercentage = fieldSet.GetDouble(instance.WithdrawalCommissionPercentage);
            message.TransferFixedFee = fieldSet.GetDouble(instance.TransferCommissionFixedFee);
            message.WithdrawalFixedFee = fieldSet.GetDouble(instance.WithdrawalCommissionFixedFee);
            message.TransferMinFee = fieldSet.GetDouble(instance.TransferCommissionMinFee);
            message.WithdrawalMinFee = fieldSet.GetDouble(instance.WithdrawalCommissionMinFee);
            message.TransferMaxFee = fieldSet.GetDouble(instance.TransferCommissionMaxFee);
            message.WithdrawalMaxFee = fieldSet.GetDouble(instance.WithdrawalCommissionMaxFee);
            message.TransferCurrencyId = fieldSet.GetInt(instance.TransferCommissionCurrencyId);
            message.WithdrawalCurrencyId = fieldSet.GetInt(instance.WithdrawalCommissionCurrencyId);
            message.TransferCounterAccountId = fieldSet.GetInt(instance.TransferCommCounterAccountId);
            message.WithdrawalCounterAccountId = fieldSet.GetInt(instance.WithdrawalCommCounterAccountId);
            // Limit groups (27) are copied one for one in arrival order.
            foreach (LimitFields limitFields in fieldSet.GetGroups<LimitFields>(27))
            {
                CommissionLimit limit = new CommissionLimit();
                limit.Id = limitFields.GetOrderNumber();
                limit.LotSize = limitFields.GetLotSize();
                limit.LowerLimit = limitFields.GetLowerLimit();
                limit.UpperLimit = limitFields.GetUpperLimit();
                limit.TheoreticalPrice = limitFields.GetTheoreticalPrice();
                limit.Flags = limitFields.GetFlags();
                limit.State = limitFields.GetState();
                int decimalPlaces = limitFields.GetDecimalPlaces();
                // -1 means no value was sent, so InstrumentCode is left unset.
                if (decimalPlaces != -1)
                {
                    limit.InstrumentCode = decimalPlaces.ToString();
                }
                message.Limits.Add(limit);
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
                int fieldValue = entrySet.GetInt(instance.InstrumentId);
                // -1 marks the absence of an instrument. In that case InstrumentId is not
                // assigned, and the ordering below depends on whether it was.
                if (fieldValue != -1)
                {
                    entry.InstrumentId = fieldValue.ToString();
                }
                entry.UseInVAT = entrySet.GetBool(instance.UseInVat);
                foreach (FieldSet set in entrySet.GetGroups(35))
                {
                    // The commission type byte chooses the concrete item type, with entry passed
                    // as its owner. A null result skips this group, including all of its value
                    // rows, and nothing is added to the entry.
                    RevenueCommissionItem PopData = RevenueCommissionItem.GetItemByType((CommissionTypes) (int) set.GetByte(instance.CommissionType), entry);
                    if (PopData != null)
                    {
                        PopData.PaymentType = (CommissionPaymentType) set.GetByte(instance.CommissionPaymentType);
                        PopData.CounterAccountID = set.GetInt(instance.CounterAccountId);
                        PopData.IsSetIB = set.GetBool(instance.CommissionActivateIb);
                        PopData.ApplyOperationType = set.GetString(instance.ApplyOpertionType);
                        foreach (FieldSet set2 in set.GetGroups(36))
                        {
                            RevenueCommissionValueItem item = null;
                            // The value row's shape follows the parent item's type. Capped rows
                            // carry a final value and a minimum traded value. Per-share rows carry
                            // only the minimum traded value. Bps and percentage rows are volume
                            // based. Everything else uses the base type. The type-specific fields
                            // are set only when present, so absent ones keep their defaults.
                            switch (PopData.Type)
                            {
                                case CommissionTypes.capped:
                                {
                                    RevenueCommissionValueItemForFillVolumeWithMinPD item2 = new RevenueCommissionValueItemForFillVolumeWithMinPD();
                                    if (set2.HasField(instance.CommissionFinalValue))
                                    {
                                        item2.FinalValue = set2.GetDouble(instance.CommissionFinalValue);
                                    }
                                    if (set2.HasField(instance.CommissionMinTradedValue))
                                    {
                                        ((RevenueCommissionValueItemForPerFill) item2).MinTradedValue = set2.GetDouble(instance.CommissionMinTradedValue);
                                    }
                                    item = item2;
                                    break;
                                }
                                case CommissionTypes.pershare:
                                {
                                    RevenueCommissionValueItemForPerFill item3 = new RevenueCommissionValueItemForPerFill();
                                    if (set2.HasField(instance.CommissionMinTradedValue))
                                    {
                                        item3.MinTradedValue = set2.GetDouble(instance.CommissionMinTradedValue);
                                    }
                                    item = item3;
                                    break;
                                }
                                case CommissionTypes.bps:
                                case CommissionTypes.percentage:
                                    item = new RevenueCommissionVolumeValueItem();
                                    break;

                                default:
                                    item = new RevenueCommissionValueItem();
                                    break;
                            }
                            // These common tier fields are read for every row type, whether or not
                            // the row was given a specialised type above.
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
                // Entries with an instrument id are inserted at the front, so they come before the
                // others. Each one goes in at index 0, so these entries end up in reverse order of
                // arrival.
                if (!string.IsNullOrEmpty(entry.InstrumentId))
                {
                    message.CommissionEntries.Insert(0, entry);
                }
                else
                {
                    message.CommissionEntries.Add(entry);
                }
            }
            // When the plan has more than one entry and the last one is tied to an instrument or
            // an instrument type, the first fully generic entry (no instrument id and an
            // instrument type id of -1) is moved to the end. Example: [A(instrument 5), B(type 3),
            // C(generic), D(type 7)] becomes [A, B, D, C]. Only the first generic match moves, and
            // nothing changes if there is none.
            if (message.CommissionEntries.Count > 1)
            {
                RevenueCommissionEntryItem item4 = message.CommissionEntries[message.CommissionEntries.Count - 1];
                if ((item4.InstrumentId != null) || (item4.InstrumentTypeId != -1))
                {
                    Predicate<RevenueCommissionEntryItem> predicate = new Predicate<RevenueCommissionEntryItem>(x => x.InstrumentId == null && x.InstrumentTypeId == -1);
                    RevenueCommissionEntryItem item5 = message.CommissionEntries.Find(predicate);
                    if (item5 != null)
                    {
                        message.CommissionEntries.Remove(item5);
                        message.CommissionEntries.Add(item5);
                    }
                }
            }
            // The message type alone sets the plan status. 0x199 maps to Company and 0x19d maps to
            // Investor. Any other value leaves Status at whatever CommissionMessage sets it to by
            // default.
            int num2 = fieldSet.GetShort(instance.MsgType);
            if (num2 == 0x199)
            {
                message.Status = CommissionStatus.Company;
            }
            else if (num2 == 0x19d)
            {
                message.Status = CommissionStatus.Investor;
            }
            return new Message[] { message };
        }
    }
}
