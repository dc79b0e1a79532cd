using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	[JsonSerializable(typeof(MailComposeRequest))]
	[JsonSerializable(typeof(MailComposeResponse))]
	public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
