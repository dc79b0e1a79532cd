using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	[JsonSerializable(typeof(MailReAuthorizeRequest))]
	[JsonSerializable(typeof(MailReAuthorizeResponse))]
	public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
