using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
    [JsonSerializable(typeof(ObviFen.ElreTra.IPC.Common.PdStarServicePayload.MailMessageHttpRequest))]
    [JsonSerializable(typeof(ConnectToMobileScanWebServiceRequest))]
    [JsonSerializable(typeof(ConnectToMobileScanWebServiceResponse))]
    [JsonSerializable(typeof(MobileScanMessageReceivedEvent))]
    public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
