using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	[JsonSerializable(typeof(HttpClientRequest))]
	[JsonSerializable(typeof(HttpClientResponse))]
	[JsonSerializable(typeof(QrDecodeFromPdfRequest))]
	[JsonSerializable(typeof(QrDecodeFromPdfResponse))]
	public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
