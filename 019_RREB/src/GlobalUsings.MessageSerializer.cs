// The JSON serializer of the messages and settings (Serialize(object), Deserialize<T>(text[, settings]))
// under the name several 018 files give it: it is Core.Json.JsonHelper.
global using MessageSerializer = Core.Json.JsonHelper;
