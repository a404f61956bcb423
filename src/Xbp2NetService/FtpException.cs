using System;
using System.Net;

namespace Xbp2NetService
{
    /// <summary>
    /// An FTP server's refusal, with the status code that it answered.
    /// </summary>
    public class FtpException : Exception
    {
        public FtpException(FtpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public FtpStatusCode StatusCode { get; }
    }
}
