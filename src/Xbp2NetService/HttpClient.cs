/*
 * Builds one POST request per call on a fresh client and adds the content type and authorization
 * headers only when their strings are not empty. It then sends the request synchronously and reads
 * the whole response stream into an HttpResponse.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Xbp2NetService
{
    /// <summary>
    /// Posts a text and gives back whatever the server answered, error statuses included. Only a
    /// request that gets no answer at all throws.
    /// </summary>
    public class HttpClient : IHttpClient
    {
        public HttpResponse Post(string url, string authorization, string contentType, string content)
        {
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Content = new StringContent(content);
                if (contentType.Length > 0)
                {
                    // This replaces the default text/plain type that StringContent sets, and Parse
                    // throws FormatException on a malformed value.
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                }
                if (authorization.Length > 0)
                {
                    // Without validation, the authorization text goes out exactly as given.
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                }
                using (HttpResponseMessage response = client.Send(request))
                using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    // The cast keeps the numeric code, for example 404.
                    return new HttpResponse((int)response.StatusCode, reader.ReadToEnd());
                }
            }
        }
    }
}
