/*
 * Runs the HTTP and TCP entry points of Module1 against servers started in the same process on the
 * loopback address. Serve starts an HttpListener on a free port and a background task that answers
 * a fixed number of requests with text built by a callback. Each test sends exactly that many
 * requests to it so the task can finish and close the listener. HttpPost and LoadFromUrl leave a
 * response behind that later getter calls read. The TCP peer echoes one message and then waits, so
 * a second receive has to time out.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public unsafe class NetworkTests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 that answers the given number of requests; a request for
    /// /missing gets 404.
    /// </summary>
    private static string Serve(int requests, Func<HttpListenerRequest, string> answer)
    {
        // HttpListener prefixes must end with a slash, which is why the URL ends in one.
        string url = "http://127.0.0.1:" + Host.FreePort() + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // The loop runs on a pool thread so that Serve returns the URL at once; GetContext blocks
        // until the next request arrives.
        Task.Run(() =>
        {
            for (int index = 0; index < requests; index++)
            {
                HttpListenerContext context = listener.GetContext();
                // Every path other than /missing, including the root, gets 200.
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer(context.Request));
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            listener.Close();
        });
        return url;
    }

    [Fact]
    public void HttpPostGivesStatusLengthAndBody()
    {
        // The answer joins the Authorization header, the content type and the body with |, so the
        // test sees exactly what HttpPost sent.
        string url = Serve(2, request =>
            request.Headers["Authorization"] + "|" + request.ContentType + "|" + new StreamReader(request.InputStream).ReadToEnd());
        Assert.Equal(0, Module1.HttpPost(Host.Text(url), Host.Text("Bearer abc"), Host.Text("application/json"), Host.Text("{\"a\":1}")));
        int statusCode = 0;
        int length = 0;
        sbyte* content = Host.Buffer();
        Assert.Equal(0, Module1.GetHttpResponseStatusCode(&statusCode));
        Assert.Equal(0, Module1.GetHttpResponseContentLength(&length));
        Assert.Equal(0, Module1.GetHttpResponseContent(content));
        Assert.Equal(200, statusCode);
        Assert.Equal("Bearer abc|application/json|{\"a\":1}", Host.Read(content));
        // The reported length equals the string length here only because the body is ASCII, where
        // characters and bytes match one to one.
        Assert.Equal(Host.Read(content).Length, length);

        // A 404 still gives status 0, because an HTTP error status counts as a received response,
        // not a failure.
        Assert.Equal(0, Module1.HttpPost(Host.Text(url + "missing"), Host.Text(""), Host.Text("text/plain"), Host.Text("x")));
        Assert.Equal(0, Module1.GetHttpResponseStatusCode(&statusCode));
        Assert.Equal(404, statusCode);

        // A fresh free port has no listener, so the post fails with 1, and the status getter then
        // answers 2 instead of the earlier 404.
        Assert.Equal(1, Module1.HttpPost(Host.Text("http://127.0.0.1:" + Host.FreePort() + "/"), Host.Text(""), Host.Text("text/plain"), Host.Text("x")));
        Assert.Equal(2, Module1.GetHttpResponseStatusCode(&statusCode));
    }

    [Fact]
    public void LoadFromUrlTextReadInPiecesComesBackWhole()
    {
        string text = "The quick brown fox jumps over the lazy dog.";
        string url = Serve(1, request => text);
        int size = 0;
        Assert.Equal(0, Module1.LoadFromUrl(Host.Text(url), &size));
        Assert.Equal(text.Length, size);
        StringBuilder whole = new StringBuilder();
        // With 44 characters the offsets are 0, 10, 20, 30 and 40; the last piece keeps
        // Math.Min(10, 44 - 40) = 4 characters.
        for (int offset = 0; offset < size; offset += 10)
        {
            sbyte* piece = Host.Buffer();
            Assert.Equal(0, Module1.GetString(offset, 10, piece));
            // new string(piece) reads up to the first zero byte, and Substring then drops anything
            // past the text's end.
            whole.Append(new string(piece).Substring(0, Math.Min(10, size - offset)));
        }
        Assert.Equal(text, whole.ToString());
        sbyte* pastEnd = Host.Buffer("unchanged");
        // An offset equal to the size still answers 0 but writes nothing, so the buffer keeps its
        // earlier text.
        Assert.Equal(0, Module1.GetString(size, 10, pastEnd));
        Assert.Equal("unchanged", Host.Read(pastEnd));
    }

    [Fact]
    public void TcpClientExchangesTextAndTimesOut()
    {
        // Port 0 lets the system choose a port, which is read back from LocalEndpoint when
        // connecting.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            using (Socket peer = listener.AcceptSocket())
            {
                byte[] buffer = new byte[100];
                int count = peer.Receive(buffer);
                peer.Send(buffer, count, SocketFlags.None);
                // The second Receive holds the connection open without sending, so the client's
                // next read finds no data and times out instead of seeing the connection close.
                peer.Receive(buffer);
            }
            listener.Stop();
        });
        Assert.Equal(0, Module1.TcpClientConnect(Host.Text("127.0.0.1"), ((IPEndPoint)listener.LocalEndpoint).Port));
        Assert.Equal(0, Module1.TcpClientSend(Host.Text("ping")));
        sbyte* message = Host.Buffer();
        Assert.Equal(0, Module1.TcpClientReceive(message, 5000));
        Assert.Equal("ping", Host.Read(message));
        Assert.Equal(1, Module1.TcpClientReceive(Host.Buffer(), 200));
        Assert.StartsWith("[IOException]", Host.LastException());
        // Disconnect still succeeds after the timed-out receive.
        Assert.Equal(0, Module1.TcpClientDisconnect());
    }
}
