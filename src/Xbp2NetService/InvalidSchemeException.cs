using System;

namespace Xbp2NetService
{
    /// <summary>
    /// Thrown when an FTP connection string names a scheme other than ftp.
    /// </summary>
    public class InvalidSchemeException : Exception
    {
        public InvalidSchemeException(string message) : base(message)
        {
        }
    }
}
