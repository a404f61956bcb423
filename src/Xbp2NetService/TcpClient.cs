using System.Text;

namespace Xbp2NetService
{
    /// <summary>
    /// A TCP connection that sends and receives text. Receive waits at most the given milliseconds
    /// and throws when nothing arrives in that time.
    /// </summary>
    public class TcpClient
    {
        private readonly string hostname;
        private readonly int port;
        private System.Net.Sockets.TcpClient client;

        public TcpClient(string hostname, int port)
        {
            this.hostname = hostname;
            this.port = port;
        }

        public void Connect()
        {
            client = new System.Net.Sockets.TcpClient();
            client.Connect(hostname, port);
        }

        public void Send(string message)
        {
            byte[] bytes = Encoding.Default.GetBytes(message);
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        public string Receive(int timeout)
        {
            client.ReceiveTimeout = timeout;
            byte[] buffer = new byte[client.ReceiveBufferSize];
            int count = client.GetStream().Read(buffer, 0, buffer.Length);
            return Encoding.Default.GetString(buffer, 0, count);
        }

        public void Disconnect()
        {
            client.Close();
        }
    }
}
