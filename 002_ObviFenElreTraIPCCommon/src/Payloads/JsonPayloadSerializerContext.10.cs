using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
    [JsonSerializable(typeof(MailAuthorizeRequest))]
    [JsonSerializable(typeof(MailAuthorizeResponse))]
    public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
