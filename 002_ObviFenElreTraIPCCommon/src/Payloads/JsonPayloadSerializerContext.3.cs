using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	[JsonSerializable(typeof(IpcEmptyResponse))]
	[JsonSerializable(typeof(IpcErrorResponse))]
	[JsonSerializable(typeof(AsyncAcceptedResponse))]
	public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
