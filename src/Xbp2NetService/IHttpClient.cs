namespace Xbp2NetService
{
    public interface IHttpClient
    {
        HttpResponse Post(string url, string authorization, string contentType, string content);
    }
}
