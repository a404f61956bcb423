using System;

/// <summary>
/// The state that Module1's entry points keep between the host's calls, for the whole process.
/// </summary>
internal static class Globals
{
    internal static Exception lastException;
    internal static Xbp2NetService.FtpClient ftpClient;
    internal static string[] ftpClientList;
    internal static int ftpClientListEnumerator;
    internal static Xbp2NetService.HttpResponse httpResponse;
    internal static Xbp2NetService.Asinet asinet;
    internal static Xbp2NetService.TcpClient tcpClient;
    internal static string[] XmlValidationErrors;
    internal static int XmlValidationErrorsEnumerator;
}
