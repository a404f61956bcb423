using System;

namespace Xbp2NetService
{
    /// <summary>
    /// Thrown when an FTP connection string is not an absolute address with a host name.
    /// </summary>
    public class InvalidAddressException : Exception
    {
        public InvalidAddressException(string message) : base(message)
        {
        }
    }
}
