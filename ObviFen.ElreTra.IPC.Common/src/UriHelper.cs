namespace ObviFen.ElreTra.IPC.Common;

/// <summary>
/// Both methods throw ArgumentException when the base URL or the path is null or empty.
/// </summary>
public static class UriHelper
{
    /// <summary>
    /// Kombiniert eine Basis-URL mit einem API-Pfad
    /// </summary>
    /// <param name="baseUrl">Die Basis-URL</param>
    /// <param name="apiPath">Der API-Pfad</param>
    /// <returns>Die kombinierte URI</returns>
    public static Uri CombineUriWithPath(string baseUrl, string apiPath)
    {
        if (string.IsNullOrEmpty(baseUrl))
        {
            throw new ArgumentException("Base URL cannot be null or empty", nameof(baseUrl));
        }

        if (string.IsNullOrEmpty(apiPath))
        {
            throw new ArgumentException("API path cannot be null or empty", nameof(apiPath));
        }

        // Sicherstellen, dass die Basis-URL nicht mit / endet und der API-Pfad mit / beginnt
        string normalizedBaseUrl = baseUrl.TrimEnd('/');
        string normalizedApiPath = apiPath.StartsWith('/') ? apiPath : "/" + apiPath;

        // Throws UriFormatException when the joined string cannot be parsed as a URI.
        return new Uri(normalizedBaseUrl + normalizedApiPath);
    }

    /// <summary>
    /// Kombiniert eine Basis-URL mit einem API-Pfad und Query-String
    /// </summary>
    /// <param name="baseUrl">Die Basis-URL</param>
    /// <param name="apiPath">Der API-Pfad</param>
    /// <param name="queryString">Der Query-String-Parameter</param>
    /// <returns>Die kombinierte URI mit Query-String</returns>
    public static Uri CombineUriWithPathAndQuery(string baseUrl, string apiPath, string? queryString)
    {
        // Verwende die vorhandene Methode, um die Basis-URI mit dem Pfad zu erstellen
        Uri baseUri = CombineUriWithPath(baseUrl, apiPath);

        // Wenn kein Query-String vorhanden ist, gib einfach die URI zurück
        if (string.IsNullOrEmpty(queryString))
        {
            return baseUri;
        }
        
        // Füge den Query-String hinzu, um eine vollständige URI zu erstellen
        string queryStringWithQuestionMark = queryString.StartsWith('?') ? queryString : "?" + queryString;
        // "a=1" becomes "?a=1", and a query that already starts with "?" is used unchanged, so the
        // "?" is never doubled.
        return new Uri(baseUri.ToString() + queryStringWithQuestionMark);
    }
}
