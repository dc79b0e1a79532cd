using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
    [JsonSerializable(typeof(MailIsAuthorizedRequest))]
    [JsonSerializable(typeof(MailIsAuthorizedResponse))]
    public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
