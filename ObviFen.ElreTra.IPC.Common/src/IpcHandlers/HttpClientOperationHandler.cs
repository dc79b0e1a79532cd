/*
 * Forwards an HTTP call described by the request and returns the status code and body text.
 * Network failures are thrown and come back to the host as an error response.
 */
using ObviFen.ElreTra.IPC.Common.Payloads;
using System.Net.Http.Headers;

namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

/// <summary>
/// Makes an HTTP call for the host. A non-success status is an answer, not an error.
/// </summary>
public class HttpClientOperationHandler : IIpcHandler
{
	/// <summary>
	/// One shared client serves all requests.
	/// </summary>
	private static readonly HttpClient client = new();

	public IEnumerable<Type> HandledMessageTypes => [typeof(HttpClientRequest)];

	public async Task<object> HandleIpcRequest(object request)
	{
		var httpRequest = (HttpClientRequest)request;
		using var message = new HttpRequestMessage(new HttpMethod(httpRequest.Method ?? "GET"), httpRequest.Url);
		if (httpRequest.Body != null)
		{
			// With no ContentType given, the body is sent as "text/plain; charset=utf-8".
			message.Content = new StringContent(httpRequest.Body, MediaTypeHeaderValue.Parse(httpRequest.ContentType ?? "text/plain; charset=utf-8"));
		}
		foreach (var (name, value) in httpRequest.Headers ?? [])
		{
			if (!message.Headers.TryAddWithoutValidation(name, value))
			{
				// A header that the request headers refuse is tried on the content headers.
				// Without a body there is no content, so such a header is dropped.
				message.Content?.Headers.TryAddWithoutValidation(name, value);
			}
		}

		// SendAsync does not throw on non-success codes, so 404 comes back as StatusCode 404
		// together with its body.
		using var response = await client.SendAsync(message);
		return new HttpClientResponse
		{
			StatusCode = (int)response.StatusCode,
			Body = await response.Content.ReadAsStringAsync(),
		};
	}
}
