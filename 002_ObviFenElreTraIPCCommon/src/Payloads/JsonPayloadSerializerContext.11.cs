using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
    [JsonSerializable(typeof(MailLogoutRequest))]
    [JsonSerializable(typeof(MailLogoutResponse))]

    public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
