using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
    [JsonSerializable(typeof(MailWithBodyRequestBase))]
    public partial class JsonPayloadSerializerContext : JsonSerializerContext { }    
}
