/*
 * Declares a System.Text.Json source-generation context. The generator fills in the partial class
 * at compile time with serialization metadata for every type named in the JsonSerializable
 * attributes, so these payloads can be read and written without runtime reflection. The attributes
 * are grouped by the channel that carries them: inter-process messages, Web API requests and
 * responses, and SignalR hub messages. The class must stay partial so that the generated half can
 * be merged into it.
 */
using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads
{
	#region > IPC <

	// A type is only available through this context if it is listed here or reachable from a
	// listed type. Asking the context for an unlisted type yields no metadata, and serialization
	// fails, so each new payload needs its own attribute. Base types such as MailRequestBase are
	// listed separately so they can also be serialized as their declared type.
	[JsonSerializable(typeof(AreaCalculationRequest))]
	[JsonSerializable(typeof(AreaCalculationResponse))]

	[JsonSerializable(typeof(ExecuteFastReportOperationRequest))]

	[JsonSerializable(typeof(HttpClientRequest))]
	[JsonSerializable(typeof(HttpClientResponse))]

	[JsonSerializable(typeof(QrDecodeFromPdfRequest))]
	[JsonSerializable(typeof(QrDecodeFromPdfResponse))]

	[JsonSerializable(typeof(IpcEmptyResponse))]
	[JsonSerializable(typeof(IpcErrorResponse))]

	[JsonSerializable(typeof(AsyncAcceptedResponse))]

	[JsonSerializable(typeof(Sha256Request))]
	[JsonSerializable(typeof(Sha256Response))]

	#endregion

	#region > Web API <

	[JsonSerializable(typeof(GetDocumentRequest))]
	[JsonSerializable(typeof(GetDocumentResponse))]

	[JsonSerializable(typeof(AddOrUpdateDocumentRequest))]
	[JsonSerializable(typeof(AddOrUpdateDocumentResponse))]

	[JsonSerializable(typeof(DeleteDocumentRequest))]
	[JsonSerializable(typeof(DeleteDocumentResponse))]

	[JsonSerializable(typeof(MailMessageRequest))]
	[JsonSerializable(typeof(MailMessageResponse))]

	[JsonSerializable(typeof(MailRequestBase))]
	[JsonSerializable(typeof(Endpoint))]

	[JsonSerializable(typeof(MailWithBodyRequestBase))]

	[JsonSerializable(typeof(MailIsAuthorizedRequest))]
	[JsonSerializable(typeof(MailIsAuthorizedResponse))]

	[JsonSerializable(typeof(MailAuthorizeRequest))]
	[JsonSerializable(typeof(MailAuthorizeResponse))]

	[JsonSerializable(typeof(MailLogoutRequest))]
	[JsonSerializable(typeof(MailLogoutResponse))]

	[JsonSerializable(typeof(MailReAuthorizeRequest))]
	[JsonSerializable(typeof(MailReAuthorizeResponse))]

	[JsonSerializable(typeof(Authentication))]

	[JsonSerializable(typeof(MailSendRequest))]
	[JsonSerializable(typeof(MailSendResponse))]

	[JsonSerializable(typeof(MailComposeRequest))]
	[JsonSerializable(typeof(MailComposeResponse))]

	[JsonSerializable(typeof(PdStarServicePayload.MailMessageHttpRequest))]

	#endregion

	#region > SignalR Hub <

	[JsonSerializable(typeof(ConnectToMobileScanWebServiceRequest))]
	[JsonSerializable(typeof(ConnectToMobileScanWebServiceResponse))]

	[JsonSerializable(typeof(MobileScanMessageReceivedEvent))]

	#endregion
	public partial class JsonPayloadSerializerContext : JsonSerializerContext
	{
	}
}
