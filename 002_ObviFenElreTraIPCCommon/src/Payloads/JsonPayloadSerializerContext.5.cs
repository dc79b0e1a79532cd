using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	[JsonSerializable(typeof(GetDocumentRequest))]
	[JsonSerializable(typeof(GetDocumentResponse))]
	[JsonSerializable(typeof(AddOrUpdateDocumentRequest))]
	[JsonSerializable(typeof(AddOrUpdateDocumentResponse))]
	[JsonSerializable(typeof(DeleteDocumentRequest))]
	[JsonSerializable(typeof(DeleteDocumentResponse))]
	public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
}
