using System.Runtime.InteropServices;

namespace Xbp2NetService
{
    /// <summary>
    /// Connects to a network share with the current user's credentials.
    /// </summary>
    public static class WindowsNetworking
    {
        private const int RESOURCETYPE_DISK = 1;
        private const int NO_ERROR = 0;

        public static bool ConnectToRemote(string remoteUNC)
        {
            NetResource resource = new NetResource { Type = RESOURCETYPE_DISK, RemoteName = remoteUNC };
            return WNetAddConnection2A(resource, null, null, 0) == NO_ERROR;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern int WNetAddConnection2A(NetResource resource, string password, string userName, int flags);
    }
}
