using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	[JsonSerializable(typeof(MailMessageRequest))]
	[JsonSerializable(typeof(MailMessageResponse))]
	public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
