namespace Xbp2NetService
{
    /// <summary>
    /// A server's answer to an HTTP request: its status code and its body as text.
    /// </summary>
    public class HttpResponse
    {
        public HttpResponse(int statusCode, string content)
        {
            StatusCode = statusCode;
            Content = content ?? "";
        }

        public int StatusCode { get; }

        public string Content { get; }
    }
}
