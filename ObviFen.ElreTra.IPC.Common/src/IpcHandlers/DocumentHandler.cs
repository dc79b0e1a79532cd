/*
 * Turns three IPC request types into calls against a document-management REST endpoint under the
 * request's base URL, and maps each HTTP outcome back to a response object. HandleIpcRequest picks
 * a handler by the request's runtime type. Each handler creates its own HttpClient, sets a bearer
 * token through AddAuthorization, logs the target URI and returns the HTTP status code. Adding or
 * updating sends a multipart form, while deleting and fetching pass bereich and dokNr as query
 * parameters. A fetched document is written to a fresh temporary folder, and its path is returned.
 */
using ObviFen.ElreTra.IPC.Common.Payloads;
using Serilog;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Web;

namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

public class DocumentHandler : IIpcHandler
{
	private readonly ILogger logger;

	/// <summary>
	/// Lists the same three types that HandleIpcRequest checks; a type added here without a
	/// matching branch there ends in NotSupportedException.
	/// </summary>
	public IEnumerable<Type> HandledMessageTypes
		=> [
			typeof(AddOrUpdateDocumentRequest),
			typeof(GetDocumentRequest),
			typeof(DeleteDocumentRequest),
		];

	public DocumentHandler(ILogger logger)
		=> this.logger = logger;

	public async Task<object> HandleIpcRequest(object request)
	{
		if (request is GetDocumentRequest getDocumentRequest)
		{
			return await HandleGetDocumentRequest(getDocumentRequest);
		}
		if (request is DeleteDocumentRequest deleteDocumentRequest)
		{
			return await HandleDeleteDocumentRequest(deleteDocumentRequest);
		}
		if (request is AddOrUpdateDocumentRequest addDocumentRequest)
		{
			return await HandleAddOrUpdateDocumentRequest(addDocumentRequest);
		}
		throw new NotSupportedException($"Request type {request.GetType()} is not supported.");
	}

	private async Task<object> HandleAddOrUpdateDocumentRequest(AddOrUpdateDocumentRequest addDocumentRequest)
	{
		logger.Information("AddOrUpdateDocument {Bereich} {DokNr}: {FileName}", addDocumentRequest.Bereich, addDocumentRequest.DokNr, addDocumentRequest.FileName);
		// A new client per call means the bearer header set below applies only to this request,
		// and the client is disposed when the method exits.
		using var client = new HttpClient();
		AddAuthorization(client, addDocumentRequest);

		var uri = UriHelper.CombineUriWithPath(addDocumentRequest.BaseUrl!, "/api/DokumentVerwaltung/Document");

		using var form = new MultipartFormDataContent();
		// The file part is optional: with a blank FileName, only the JSON metadata (and DokNr on
		// update) is sent.
		if (!string.IsNullOrWhiteSpace(addDocumentRequest.FileName))
		{
			var content = new ByteArrayContent(await File.ReadAllBytesAsync(addDocumentRequest.FileName));
			form.Add(content, "Dokument", Path.GetFileName(addDocumentRequest.FileName));
		}

		// Zero in FKey2 or DokNr is sent as JSON null, so 0 counts as not set; for example, DokNr
		// 0 yields "DokNr":null.
		var dokData = new DokumentFileData
		{

			Name = Path.GetFileName(addDocumentRequest.FileName),
			Bemerkung = addDocumentRequest.Bemerkung,
			Bereich = addDocumentRequest.Bereich,
			Fkey1 = addDocumentRequest.FKey1,
			Fkey2 = (addDocumentRequest.FKey2 == 0) ? null : addDocumentRequest.FKey2,
			DokNr = (addDocumentRequest.DokNr == 0) ? null : addDocumentRequest.DokNr,
		};

		var dataContent = new StringContent(JsonSerializer.Serialize(dokData));
		form.Add(dataContent, "Data");

		logger.Information("AddOrUpdateDocument URI: {Uri}", uri);
		HttpResponseMessage response;
		// A non-zero DokNr selects update: DokNr 42 is sent by PUT with an extra DokNr form field,
		// while null or 0 goes by POST.
		if (addDocumentRequest.DokNr is not null && addDocumentRequest.DokNr != 0)
		{
			form.Add(new StringContent(addDocumentRequest.DokNr.ToString()!), "DokNr");
			response = await client.PutAsync(uri, form);
		}
		else
		{
			response = await client.PostAsync(uri, form);
		}
		// Disposes the response from either branch when the method exits.
		using var _ = response;

		var result = await response.Content.ReadAsStringAsync();
		// On success the server's JSON body is deserialized and its StatusCode is replaced with
		// the real HTTP code; on failure only the code is returned and the body goes to the log.
		if (response.IsSuccessStatusCode)
		{
			var data = JsonSerializer.Deserialize<AddOrUpdateDocumentResponse>(result)!;
			data.StatusCode = (int)response.StatusCode;
			return data;
		}

		logger.Error("Failed to add or update document. Status code: {StatusCode}. Response: {Response}", response.StatusCode, result);
		return new AddOrUpdateDocumentResponse
		{
			StatusCode = (int)response.StatusCode,
		};
	}

	private async Task<object> HandleDeleteDocumentRequest(DeleteDocumentRequest deleteDocumentRequest)
	{
		logger.Information("DeleteDocument {Bereich}: {DokNr}", deleteDocumentRequest.Bereich, deleteDocumentRequest.DokNr);
		using var client = new HttpClient();
		AddAuthorization(client, deleteDocumentRequest);

		// An empty parsed collection renders its entries URL-encoded, so Bereich "A B" and DokNr 7
		// give bereich=A+B&dokNr=7.
		var queryParams = HttpUtility.ParseQueryString(string.Empty);
		queryParams["bereich"] = deleteDocumentRequest.Bereich;
		queryParams["dokNr"] = deleteDocumentRequest.DokNr.ToString();
		var url = UriHelper.CombineUriWithPathAndQuery(deleteDocumentRequest.BaseUrl!, "/api/DokumentVerwaltung/Document", queryParams.ToString()!);

		logger.Information("DeleteDocument URI: {Uri}", url);
		using var response = await client.DeleteAsync(url);
		var content = await response.Content.ReadAsStringAsync();

		if (!response.IsSuccessStatusCode)
		{
			logger.Error("Failed to delete document. Status code: {StatusCode}. Response: {Response}", response.StatusCode, content);
		}

		// Successful needs both a 2xx status and a body that bool.TryParse reads as true; a body
		// of "true" counts, but "1" or {"ok":true} does not.
		return new DeleteDocumentResponse
		{
			StatusCode = (int)response.StatusCode,
			Successful = response.IsSuccessStatusCode && bool.TryParse(content, out var successful) && successful,
		};
	}

	private async Task<object> HandleGetDocumentRequest(GetDocumentRequest getDocumentRequest)
	{
		logger.Information("GetDocument {Bereich}: {DokNr}", getDocumentRequest.Bereich, getDocumentRequest.DokNr);
		using var client = new HttpClient();
		AddAuthorization(client, getDocumentRequest);

		var queryParams = HttpUtility.ParseQueryString(string.Empty);
		queryParams["bereich"] = getDocumentRequest.Bereich;
		queryParams["dokNr"] = getDocumentRequest.DokNr.ToString();
		var url = UriHelper.CombineUriWithPathAndQuery(getDocumentRequest.BaseUrl!, "/api/DokumentVerwaltung/Document", queryParams.ToString()!);

		logger.Information("GetDocument URI: {Uri}", url);
		using var response = await client.GetAsync(url);
		if (response.IsSuccessStatusCode)
		{
			// Create temporary directory for each document
			var uniqueDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			await CreateDirectory(uniqueDir);

			// Create temporary file within unique directory
			var uniqueFilePath = Path.Combine(uniqueDir, $"document_{getDocumentRequest.DokNr}.tmp");
			// FileShare.None keeps other handles off the file until the body is fully copied; the
			// file stays on disk for whoever receives Filename.
			using (var fileStream = new FileStream(uniqueFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
			using (var stream = await response.Content.ReadAsStreamAsync())
			{
				await stream.CopyToAsync(fileStream);
			}

			return new GetDocumentResponse
			{
				StatusCode = (int)response.StatusCode,
				Filename = uniqueFilePath,
			};
		}

		var showContent = await response.Content.ReadAsStringAsync();
		logger.Error("Failed to get document. Status code: {StatusCode}. Response: {Response}", response.StatusCode, showContent);
		return new GetDocumentResponse
		{
			StatusCode = (int)response.StatusCode,
		};
	}

	/// <summary>
	/// Creates the folder, then checks for it up to 10 times at 100 ms intervals, about one second
	/// at most, and returns without error either way.
	/// </summary>
	private static async Task CreateDirectory(string uniqueDir)
	{
		Directory.CreateDirectory(uniqueDir);

		for (var i = 0; i < 10; i++)
		{
			if (Directory.Exists(uniqueDir))
			{
				break;
			}
			await Task.Delay(100);
		}
	}

	/// <summary>
	/// Throws before any HTTP call when the token is null or empty, so a tokenless request never
	/// reaches the server.
	/// </summary>
	private void AddAuthorization(HttpClient client, IPdStarServiceRequest request)
	{
		if (string.IsNullOrEmpty(request.AuthToken))
		{
			throw new ArgumentNullException("Authentifzierungstoken fehlt");
		}

		client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", request.AuthToken);
	}

	/// <summary>
	/// Metadata serialized into the multipart field Data with default System.Text.Json options, so
	/// property names go out exactly as written here.
	/// </summary>
	private class DokumentFileData
	{
		public string Bereich { get; set; }
		public int Fkey1 { get; set; }
		public int? Fkey2 { get; set; }
		public string Name { get; set; }
		public string Bemerkung { get; set; }
		public int? DokNr { get; set; }
	}
}
