using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	[JsonSerializable(typeof(Authentication))]
	[JsonSerializable(typeof(MailSendRequest))]
	[JsonSerializable(typeof(MailSendResponse))]
	public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
