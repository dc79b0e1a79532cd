using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
    [JsonSerializable(typeof(AreaCalculationRequest))]
    [JsonSerializable(typeof(AreaCalculationResponse))]
    [JsonSerializable(typeof(ExecuteFastReportOperationRequest))]
    public partial class JsonPayloadSerializerContext : JsonSerializerContext { }

}
