namespace DALVINOR.Inbox.Mobile.Infrastructure;

/// <summary>
/// Thrown by the API clients when the server answers with a non-success status; carries that
/// status and the response text.
/// </summary>
public class ApiException : Exception
{
    public int StatusCode { get; }

    public string Response { get; }

    public ApiException(string message, int statusCode, string response)
        : base($"{message}\n\nStatus: {statusCode}\nResponse: \n{response}")
    {
        StatusCode = statusCode;
        Response = response;
    }
}
