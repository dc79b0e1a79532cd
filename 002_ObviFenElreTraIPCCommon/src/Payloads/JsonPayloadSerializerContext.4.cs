using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	[JsonSerializable(typeof(Sha256Request))]
	[JsonSerializable(typeof(Sha256Response))]
	public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
