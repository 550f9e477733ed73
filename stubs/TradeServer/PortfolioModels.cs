// Stand-in for the broker's trading server: the models of a user's portfolio management system and the
// system's metadata. The terminal creates a model (465: the system's id, a name, a description and the
// instruments' weights, group 74), asks for the system's models (466), each of which comes back as the
// model message (467), and removes a model (468, answered with the same message). It saves the system's
// metadata (482: the account groups, by name, as the terminal serializes them). A logon gets the
// system's models and metadata as they stand. Both are kept while the stand-in runs.
using System;
using System.Collections.Generic;
using FieldModel;

namespace TradeServer
{
    internal class PortfolioModels
    {
        /// <summary>The group of a model's instrument weights (OrderPriceFields).</summary>
        private const int WeightGroup = 74;

        private static readonly Dictionary<int, PortfolioModels> systems = new Dictionary<int, PortfolioModels>();
        private static int nextId;

        private readonly ProtocolFields f = ProtocolFields.Instance;
        private readonly int systemId;
        private readonly Dictionary<int, FieldSet> models = new Dictionary<int, FieldSet>();
        private readonly Dictionary<string, FieldSet> metadata = new Dictionary<string, FieldSet>();

        private PortfolioModels(int systemId)
        {
            this.systemId = systemId;
        }

        public static PortfolioModels Of(int systemId)
        {
            lock (systems)
            {
                if (!systems.TryGetValue(systemId, out PortfolioModels system))
                    systems[systemId] = system = new PortfolioModels(systemId);
                return system;
            }
        }

        /// <summary>A new model from the terminal's request: its model message, answering the request.</summary>
        public FieldSet Create(FieldSet request, int requestId)
        {
            FieldSet model = new FieldSet();
            model.SetString(f.Name, request.GetString(f.Name));
            model.SetString(f.Description, request.HasField(f.Description) ? request.GetString(f.Description) : string.Empty);
            model.SetDateTime(f.CreatedAt, DateTime.UtcNow);
            double weight = 0;
            foreach (FieldSet item in request.GetGroups(WeightGroup))
            {
                model.AddGroup(item);
                weight += item.GetDouble(f.FieldPercent);
            }
            model.SetDouble(f.LiquidationLevel, weight);
            int id;
            lock (models)
            {
                id = System.Threading.Interlocked.Increment(ref nextId);
                models[id] = model;
            }
            return Message(id, model, requestId);
        }

        /// <summary>Removes a model: the cancel message naming it, or null when the system has no such model.</summary>
        public FieldSet Remove(int modelId)
        {
            lock (models)
            {
                if (!models.Remove(modelId))
                    return null;
            }
            FieldSet m = TradingAccount.Message(468, -1);
            m.SetInt(f.FieldPortfolioSystemId, systemId);
            m.SetInt(f.FieldPortfolioModelId, modelId);
            return m;
        }

        /// <summary>Keeps the system's metadata of a name (its owner kind, class and data), replacing what it held.</summary>
        public void Save(FieldSet request)
        {
            FieldSet item = new FieldSet();
            foreach (int field in new[] { f.OwnerType, f.Id, f.Type, f.Key, f.RawBytes })
                if (request.HasField(field))
                    item.SetValue(field, request.GetValue(field));
            item.SetShort(f.MsgType, 482);
            lock (metadata)
                metadata[request.GetString(f.Key)] = item;
        }

        /// <summary>The system's metadata as it stands, for a logon.</summary>
        public List<FieldSet> Metadata()
        {
            lock (metadata)
                return new List<FieldSet>(metadata.Values);
        }

        /// <summary>The system's models as they stand, answering a request (or for a logon, with no request id).</summary>
        public List<FieldSet> Snapshot(int requestId)
        {
            lock (models)
            {
                List<FieldSet> result = new List<FieldSet>();
                foreach (KeyValuePair<int, FieldSet> model in models)
                    result.Add(Message(model.Key, model.Value, requestId));
                return result;
            }
        }

        private FieldSet Message(int id, FieldSet model, int requestId)
        {
            FieldSet m = TradingAccount.Message(467, requestId);
            m.SetInt(f.FieldPortfolioModelId, id);
            m.SetInt(f.FieldPortfolioSystemId, systemId);
            m.SetString(f.Name, model.GetString(f.Name));
            m.SetString(f.Description, model.GetString(f.Description));
            m.SetDouble(f.LiquidationLevel, model.GetDouble(f.LiquidationLevel));
            m.SetDateTime(f.CreatedAt, model.GetDateTime(f.CreatedAt));
            foreach (FieldSet item in model.GetGroups(WeightGroup))
                m.AddGroup(item);
            return m;
        }
    }
}
