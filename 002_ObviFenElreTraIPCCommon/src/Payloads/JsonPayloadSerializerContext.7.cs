using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
    [JsonSerializable(typeof(MailRequestBase))]
    [JsonSerializable(typeof(Endpoint))]
    public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
