/*
 * Wraps helper services for FTP, HTTP, TCP, printing, image compression, regex, XML, certificates
 * and network shares as unmanaged-callable entry points. They take C strings and pointers from a
 * native caller and write results back into buffers the caller supplies. Each wrapper clears
 * Globals.lastException, runs its work inside a try, and returns an integer status instead of
 * throwing; it stores any caught exception for GetLastException to format later. Multi-step
 * features keep their state in Globals: an FTP client and listing, the last HTTP response, the
 * loaded URL text, a TCP client and the XML validation errors. The setup call for a feature must
 * therefore run before the calls that read its state. Outgoing text goes through ExportString,
 * which copies into memory the caller owns and takes its size from the buffer's current contents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

/// <summary>
/// Status codes shared by the wrappers: 0 success, 1 failure with the exception stored, 2 missing
/// state or an exhausted list, 3 a rejected FTP scheme or address or a failed ZPL render, 4 FTP not
/// logged in, 5 FTP file unavailable, 6 out of memory while compressing. Codes 4, 5 and 6, the
/// missing-state 2 returns and the render 3 leave lastException null, so GetLastException then
/// exports nothing.
/// </summary>
internal class Module1
{
    /// <summary>
    /// Bounds-checked C runtime string copy used by both ExportString overloads. It returns 0 on
    /// success, and ExportString treats any other value as a failure. SuppressUnmanagedCodeSecurity
    /// skips the unmanaged-code permission stack walk on each call.
    /// </summary>
    [DllImport("msvcr110.dll", EntryPoint = "strcpy_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int strcpy_s(sbyte* destination, uint destinationSize, sbyte* source);

    /// <summary>
    /// Returns 0 once the Dwm helper accepts the handle, and 1 with the exception stored if it
    /// throws.
    /// </summary>
    internal static int UseImmersiveDarkMode(int hwnd)
    {
        Globals.lastException = null;
        try
        {
            // The native caller passes the window handle as an int, so it is widened to IntPtr
            // before the helper sees it.
            IntPtr handle = (IntPtr)hwnd;
            Xbp2NetService.Dwm.UseImmersiveDarkMode(handle, true);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Sends raw text to the named printer through the same ZplPrinter path as ZplPrint. A false
    /// result from SendStringToPrinter becomes an exception, so lastException holds "Could not
    /// print" and the call returns 1.
    /// </summary>
    internal static unsafe int EscPosPrint(sbyte* printerName, sbyte* content)
    {
        Globals.lastException = null;
        try
        {
            string printer = new string(printerName);
            string text = new string(content);
            Xbp2NetService.ZplPrinter zplPrinter = new Xbp2NetService.ZplPrinter(printer);
            if (zplPrinter.SendStringToPrinter(text))
            {
                return 0;
            }
            throw new Exception("Could not print");
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Creates the shared FTP client; until this succeeds, the other FtpClient wrappers return 2.
    /// Either rejection exception maps to 3 and anything else to 1. If the constructor throws, the
    /// assignment never runs, so any earlier client stays in Globals.
    /// </summary>
    internal static unsafe int FtpClientInitialize(sbyte* host, sbyte* userName, sbyte* password)
    {
        Globals.lastException = null;
        try
        {
            string hostText = new string(host);
            string userText = new string(userName);
            string passwordText = new string(password);
            Globals.ftpClient = new Xbp2NetService.FtpClient(hostText, userText, passwordText);
            return 0;
        }
        catch (Xbp2NetService.InvalidSchemeException ex)
        {
            Globals.lastException = ex;
            return 3;
        }
        catch (Xbp2NetService.InvalidAddressException ex)
        {
            Globals.lastException = ex;
            return 3;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Validates and normalizes the three connection parts without connecting, then writes the
    /// results back over the input buffers in place. All three inputs are read into strings before
    /// the first write, so overwriting one buffer cannot affect how the others are parsed.
    /// </summary>
    internal static unsafe int FtpClientConnectionStringParse(sbyte* host, sbyte* userName, sbyte* password)
    {
        Globals.lastException = null;
        try
        {
            string hostText = new string(host);
            string userText = new string(userName);
            string passwordText = new string(password);
            Xbp2NetService.FtpConnectionString connectionString = new Xbp2NetService.FtpConnectionString(hostText, userText, passwordText);
            // ExportString takes each buffer's size from its current non-NUL bytes, which here are
            // the text the caller passed in. A buffer that held 11 characters of host text can
            // take back at most 10 characters, so a longer normalized value makes strcpy_s fail
            // and the call returns 1.
            ExportString(connectionString.UserName, userName);
            ExportString(connectionString.Password, password);
            ExportString(connectionString.HostWithScheme, host);
            return 0;
        }
        catch (Xbp2NetService.InvalidSchemeException ex)
        {
            Globals.lastException = ex;
            return 3;
        }
        catch (Xbp2NetService.InvalidAddressException ex)
        {
            Globals.lastException = ex;
            return 3;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Fetches the listing and copies it into Globals.ftpClientList, resetting the read position so
    /// that GetNextFtpClientListItem starts at the first entry. If List throws, the previous copy
    /// and its position are kept.
    /// </summary>
    internal static unsafe int FtpClientList(sbyte* directory)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.ftpClient == null)
            {
                return 2;
            }
            string directoryText = new string(directory);
            IList<string> items = Globals.ftpClient.List(directoryText);
            Globals.ftpClientList = new string[items.Count];
            Globals.ftpClientListEnumerator = 0;
            for (int index = 0; index < items.Count; index++)
            {
                Globals.ftpClientList[index] = items[index];
            }
            return 0;
        }
        catch (Xbp2NetService.FtpException ex)
        {
            // NotLoggedIn maps to 4 and ActionNotTakenFileUnavailable to 5, and neither stores the
            // exception. Any other FTP status falls back to 1 with the exception stored. The
            // download, upload, delete, remove, rename and create wrappers repeat the same
            // mapping.
            FtpStatusCode statusCode = ex.StatusCode;
            if (statusCode == FtpStatusCode.NotLoggedIn)
            {
                return 4;
            }
            if (statusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return 5;
            }
            Globals.lastException = ex;
            return 1;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Hands out the copied listing one entry per call, returning 0 and advancing while entries
    /// remain, then 2. With three entries the calls return 0, 0, 0, 2, and later calls keep
    /// returning 2 until FtpClientList runs again.
    /// </summary>
    internal static unsafe int GetNextFtpClientListItem(sbyte* listItem)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.ftpClientList == null)
            {
                return 2;
            }
            if (Globals.ftpClientList.Length <= Globals.ftpClientListEnumerator)
            {
                return 2;
            }
            ExportString(Globals.ftpClientList[Globals.ftpClientListEnumerator], listItem);
            // The index advances only after a successful export. An entry too large for the buffer
            // therefore returns 1 and is offered again on the next call.
            Globals.ftpClientListEnumerator++;
            return 0;
        }
        catch (Xbp2NetService.FtpException ex)
        {
            Globals.lastException = ex;
            return 1;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int FtpClientDownload(sbyte* remoteFile, sbyte* localFile)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.ftpClient == null)
            {
                return 2;
            }
            string remote = new string(remoteFile);
            string local = new string(localFile);
            Globals.ftpClient.Download(remote, local);
            return 0;
        }
        catch (Xbp2NetService.FtpException ex)
        {
            FtpStatusCode statusCode = ex.StatusCode;
            if (statusCode == FtpStatusCode.NotLoggedIn)
            {
                return 4;
            }
            if (statusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return 5;
            }
            Globals.lastException = ex;
            return 1;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int FtpClientUpload(sbyte* remoteFile, sbyte* localFile)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.ftpClient == null)
            {
                return 2;
            }
            string remote = new string(remoteFile);
            string local = new string(localFile);
            Globals.ftpClient.Upload(remote, local);
            return 0;
        }
        catch (Xbp2NetService.FtpException ex)
        {
            FtpStatusCode statusCode = ex.StatusCode;
            if (statusCode == FtpStatusCode.NotLoggedIn)
            {
                return 4;
            }
            if (statusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return 5;
            }
            Globals.lastException = ex;
            return 1;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int FtpClientDeleteFile(sbyte* file)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.ftpClient == null)
            {
                return 2;
            }
            string fileText = new string(file);
            Globals.ftpClient.DeleteFile(fileText);
            return 0;
        }
        catch (Xbp2NetService.FtpException ex)
        {
            FtpStatusCode statusCode = ex.StatusCode;
            if (statusCode == FtpStatusCode.NotLoggedIn)
            {
                return 4;
            }
            if (statusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return 5;
            }
            Globals.lastException = ex;
            return 1;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int FtpClientRemoveDirectory(sbyte* directory)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.ftpClient == null)
            {
                return 2;
            }
            string directoryText = new string(directory);
            Globals.ftpClient.RemoveDirectory(directoryText);
            return 0;
        }
        catch (Xbp2NetService.FtpException ex)
        {
            FtpStatusCode statusCode = ex.StatusCode;
            if (statusCode == FtpStatusCode.NotLoggedIn)
            {
                return 4;
            }
            if (statusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return 5;
            }
            Globals.lastException = ex;
            return 1;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int FtpClientRename(sbyte* currentFileNameAndPath, sbyte* newFileName)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.ftpClient == null)
            {
                return 2;
            }
            string currentName = new string(currentFileNameAndPath);
            string newName = new string(newFileName);
            Globals.ftpClient.Rename(currentName, newName);
            return 0;
        }
        catch (Xbp2NetService.FtpException ex)
        {
            FtpStatusCode statusCode = ex.StatusCode;
            if (statusCode == FtpStatusCode.NotLoggedIn)
            {
                return 4;
            }
            if (statusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return 5;
            }
            Globals.lastException = ex;
            return 1;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int FtpClientCreateDirectory(sbyte* newDirectory)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.ftpClient == null)
            {
                return 2;
            }
            string directoryText = new string(newDirectory);
            Globals.ftpClient.CreateDirectory(directoryText);
            return 0;
        }
        catch (Xbp2NetService.FtpException ex)
        {
            FtpStatusCode statusCode = ex.StatusCode;
            if (statusCode == FtpStatusCode.NotLoggedIn)
            {
                return 4;
            }
            if (statusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return 5;
            }
            Globals.lastException = ex;
            return 1;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Sets TLS 1.2 on ServicePointManager before anything else and outside the try; the setting is
    /// process-wide, so it also applies to other connections in the process that use it.
    /// </summary>
    internal static unsafe int HttpPost(sbyte* url, sbyte* authorization, sbyte* contentType, sbyte* content)
    {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        Globals.lastException = null;
        try
        {
            // Clearing the response first means a failed post leaves none behind, so the getters
            // return 2 instead of reporting the previous request.
            Globals.httpResponse = null;
            string urlText = new string(url);
            string authorizationText = new string(authorization);
            string contentTypeText = new string(contentType);
            string contentText = new string(content);
            Xbp2NetService.IHttpClient httpClient = new Xbp2NetService.HttpClient();
            Globals.httpResponse = httpClient.Post(urlText, authorizationText, contentTypeText, contentText);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Reads from the response stored by the most recent HttpPost; 2 means that post did not
    /// succeed or none has run.
    /// </summary>
    internal static unsafe int GetHttpResponseStatusCode(int* statusCode)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.httpResponse == null)
            {
                return 2;
            }
            *statusCode = Globals.httpResponse.StatusCode;
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Reports Content.Length as a count of UTF-16 characters, which the caller uses to size the
    /// buffer for GetHttpResponseContent. ExportString needs room for the terminator, so that
    /// buffer must hold at least length + 1 non-NUL bytes. This holds when the ANSI code page uses
    /// one byte per character.
    /// </summary>
    internal static unsafe int GetHttpResponseContentLength(int* length)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.httpResponse == null)
            {
                return 2;
            }
            *length = Globals.httpResponse.Content.Length;
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// An empty body writes nothing and still returns 0, leaving the buffer's earlier contents in
    /// place.
    /// </summary>
    internal static unsafe int GetHttpResponseContent(sbyte* content)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.httpResponse == null)
            {
                return 2;
            }
            ExportString(Globals.httpResponse.Content, content);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Passes quality through unchecked. OutOfMemoryException is caught before the general handler
    /// and returns 6 without being stored.
    /// </summary>
    internal static unsafe int ImageServiceCompress(sbyte* fileName, int quality)
    {
        Globals.lastException = null;
        try
        {
            string file = new string(fileName);
            Xbp2NetService.ImageService.Compress(file, quality);
            return 0;
        }
        catch (OutOfMemoryException)
        {
            return 6;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Compiles the pattern on every call with default options, so matching is case-sensitive and
    /// can succeed anywhere in the input. An invalid pattern throws in the constructor, returns 1
    /// and leaves isMatch unwritten.
    /// </summary>
    internal static unsafe int RegexIsMatch(sbyte* pattern, sbyte* input, bool* isMatch)
    {
        Globals.lastException = null;
        try
        {
            string patternText = new string(pattern);
            string inputText = new string(input);
            Regex regex = new Regex(patternText);
            *isMatch = regex.IsMatch(inputText);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Creates the shared Asinet helper on first use and reuses it on later calls. It then reports
    /// the length of the loaded text so the caller can fetch it with GetString; a null result
    /// reports 0.
    /// </summary>
    internal static unsafe int LoadFromUrl(sbyte* url, int* size)
    {
        Globals.lastException = null;
        try
        {
            string urlText = new string(url);
            if (Globals.asinet == null)
            {
                Globals.asinet = new Xbp2NetService.Asinet();
            }
            string loaded = Globals.asinet.LoadFromUrl(urlText);
            if (loaded != null)
            {
                ExportInt(loaded.Length, size);
            }
            else
            {
                ExportInt(0, size);
            }
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Reads from the shared Asinet helper, so LoadFromUrl must run first. Otherwise Globals.asinet
    /// is null, and the call returns 1 with a NullReferenceException stored. Offset and length are
    /// passed through unchecked.
    /// </summary>
    internal static unsafe int GetString(int offset, int length, sbyte* content)
    {
        Globals.lastException = null;
        try
        {
            string part = Globals.asinet.GetString(offset, length);
            ExportString(part, content);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int TcpClientConnect(sbyte* hostname, int port)
    {
        Globals.lastException = null;
        try
        {
            string host = new string(hostname);
            // Each connect closes and replaces the stored client. Send, Receive and Disconnect
            // always use the latest one.
            Globals.tcpClient?.Disconnect();
            Globals.tcpClient = new Xbp2NetService.TcpClient(host, port);
            // The new client is stored before Connect runs. If Connect throws, Globals.tcpClient
            // keeps that unconnected client. If the constructor throws, it still holds the
            // previous, already disconnected client.
            Globals.tcpClient.Connect();
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Disconnects but keeps the object in Globals.tcpClient. Later Send and Receive calls
    /// therefore reach the closed client instead of returning 2.
    /// </summary>
    internal static int TcpClientDisconnect()
    {
        Globals.lastException = null;
        try
        {
            if (Globals.tcpClient == null)
            {
                return 2;
            }
            Globals.tcpClient.Disconnect();
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int TcpClientSend(sbyte* message)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.tcpClient == null)
            {
                return 2;
            }
            string messageText = new string(message);
            Globals.tcpClient.Send(messageText);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// An empty received string leaves the caller's buffer untouched but still returns 0. The
    /// caller must refill the buffer beforehand to tell this apart from a real reply.
    /// </summary>
    internal static unsafe int TcpClientReceive(sbyte* outMessage, int timeout)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.tcpClient == null)
            {
                return 2;
            }
            string received = Globals.tcpClient.Receive(timeout);
            ExportString(received, outMessage);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// The status only reports whether the helper threw. A false connection result still returns 0,
    /// so the caller must check both values.
    /// </summary>
    internal static unsafe int ConnectToRemote(sbyte* remoteUNC, bool* result)
    {
        Globals.lastException = null;
        try
        {
            string remote = new string(remoteUNC);
            *result = Xbp2NetService.WindowsNetworking.ConnectToRemote(remote);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Formats the stored exception as its type name in brackets followed directly by its message,
    /// for example "[FileNotFoundException]" and then the message text. It does not clear
    /// lastException, and with nothing stored it returns 0 without writing. If the text does not
    /// fit, the ExportString exception replaces the stored one, and the call returns 1.
    /// </summary>
    internal static unsafe int GetLastException(sbyte* message)
    {
        try
        {
            if (Globals.lastException == null)
            {
                return 0;
            }
            ExportString("[" + Globals.lastException.GetType().Name + "]" + Globals.lastException.Message, message);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Copies value as ANSI text into caller memory, taking the size from the buffer's current
    /// contents. The caller must fill the buffer with non-NUL bytes and end it with a NUL. Ten
    /// spaces and a NUL give destinationLength 10, which fits up to 9 characters plus the
    /// terminator. Null or empty values return before the buffer is touched.
    /// </summary>
    internal static unsafe void ExportString(string value, sbyte* stringDestination)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        // The unmanaged copy is freed in finally, including when strcpy_s fails and the exception
        // propagates.
        IntPtr ansiString = Marshal.StringToHGlobalAnsi(value);
        try
        {
            sbyte* end = stringDestination;
            while (*end != 0)
            {
                end++;
            }
            int destinationLength = (int)(end - stringDestination);
            // A buffer whose first byte is already NUL scans to length 0, and that size cannot
            // hold even the terminator.
            int error = strcpy_s(stringDestination, (uint)destinationLength, (sbyte*)ansiString.ToPointer());
            if (error != 0)
            {
                throw new ArgumentException("strcpy_s failed with error " + error + ": the value does not fit the buffer of "
                    + destinationLength + " bytes.");
            }
        }
        finally
        {
            Marshal.FreeHGlobal(ansiString);
        }
    }

    /// <summary>
    /// Same copy, but first trims value to maxLength - 1 characters to leave room for the
    /// terminator. With maxLength 1024, a 1500-character value becomes its first 1023. The trimmed
    /// text must still fit the scanned buffer, and maxLength must be at least 1 for Substring to
    /// accept the length.
    /// </summary>
    internal static unsafe void ExportString(string value, sbyte* stringDestination, int maxLength)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        if (value.Length >= maxLength)
        {
            value = value.Substring(0, maxLength - 1);
        }
        IntPtr ansiString = Marshal.StringToHGlobalAnsi(value);
        try
        {
            sbyte* end = stringDestination;
            while (*end != 0)
            {
                end++;
            }
            int destinationLength = (int)(end - stringDestination);
            int error = strcpy_s(stringDestination, (uint)destinationLength, (sbyte*)ansiString.ToPointer());
            if (error != 0)
            {
                throw new ArgumentException("strcpy_s failed with error " + error + ": the value does not fit the buffer of "
                    + destinationLength + " bytes.");
            }
        }
        finally
        {
            Marshal.FreeHGlobal(ansiString);
        }
    }

    internal static unsafe void ExportLong(int value, int* valueDestination)
    {
        *valueDestination = value;
    }

    /// <summary>
    /// MarshalAs U1 describes a one-byte boolean, matching the one-byte store through bool*.
    /// </summary>
    internal static unsafe void ExportBool([MarshalAs(UnmanagedType.U1)] bool value, bool* valueDestination)
    {
        *valueDestination = value;
    }

    internal static unsafe void ExportInt(int value, int* valueDestination)
    {
        *valueDestination = value;
    }

    /// <summary>
    /// Converts to hundredths by scaling in double, adding 0.5 and truncating toward zero. 12.345
    /// becomes 1235, but -1.25 gives -124.5, which truncates to -124.
    /// </summary>
    internal static unsafe void ExportAmount(float value, int* valueDestination)
    {
        *valueDestination = (int)(value * 100d + 0.5);
    }

    /// <summary>
    /// Writes the local time with seconds and the K specifier's offset, such as +01:00. The
    /// invariant culture keeps the separators independent of regional settings. This wrapper does
    /// not clear lastException first, so an earlier error stays readable after a success.
    /// </summary>
    internal static unsafe int DateTimeNow(sbyte* result)
    {
        DateTime now = DateTime.Now;
        try
        {
            ExportString(now.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture), result);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Stores the validation verdict, then copies the validator's error messages for
    /// GetNextXmlValidationError, which reads them like the FTP listing. If Validate throws, the
    /// previous error list and position are kept.
    /// </summary>
    internal static unsafe int XmlValidate(sbyte* xmlFile, sbyte* schemaFile, bool* result)
    {
        Globals.lastException = null;
        try
        {
            string xmlPath = new string(xmlFile);
            string schemaPath = new string(schemaFile);
            Xbp2NetService.XmlValidator validator = new Xbp2NetService.XmlValidator();
            *result = validator.Validate(xmlPath, schemaPath);
            Globals.XmlValidationErrors = new string[validator.Errors.Count];
            Globals.XmlValidationErrorsEnumerator = 0;
            for (int index = 0; index < validator.Errors.Count; index++)
            {
                Globals.XmlValidationErrors[index] = validator.Errors[index];
            }
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Returns 2 before any validation and after the last error is read. A document with no errors
    /// gives an empty array, so the first call already returns 2.
    /// </summary>
    internal static unsafe int GetNextXmlValidationError(sbyte* error)
    {
        Globals.lastException = null;
        try
        {
            if (Globals.XmlValidationErrors == null)
            {
                return 2;
            }
            if (Globals.XmlValidationErrors.Length <= Globals.XmlValidationErrorsEnumerator)
            {
                return 2;
            }
            ExportString(Globals.XmlValidationErrors[Globals.XmlValidationErrorsEnumerator], error);
            Globals.XmlValidationErrorsEnumerator++;
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int XslTransform(sbyte* xmlFile, sbyte* styleSheet, sbyte* htmlFile)
    {
        Globals.lastException = null;
        try
        {
            string xmlPath = new string(xmlFile);
            string styleSheetPath = new string(styleSheet);
            string htmlPath = new string(htmlFile);
            Xbp2NetService.XslTransformator transformator = new Xbp2NetService.XslTransformator();
            transformator.Transform(xmlPath, styleSheetPath, htmlPath);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Turns a possibly relative path into the absolute path that FileInfo resolves against the
    /// current directory.
    /// </summary>
    internal static unsafe int GetLongFileName(sbyte* fileName, sbyte* longFileName)
    {
        Globals.lastException = null;
        try
        {
            string file = new string(fileName);
            FileInfo fileInfo = new FileInfo(file);
            ExportString(fileInfo.FullName, longFileName);
            return 0;
        }
        catch (FileNotFoundException ex)
        {
            Globals.lastException = ex;
            return 2;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// Loads the certificate from the file and exports its subject name, capped at 1023 characters.
    /// The issuer and serial-number wrappers differ only in the property they export.
    /// </summary>
    internal static unsafe int GetCertificateSubject(sbyte* fileName, sbyte* subject)
    {
        Globals.lastException = null;
        try
        {
            string file = new string(fileName);
            X509Certificate2 certificate = new X509Certificate2(file);
            ExportString(certificate.Subject, subject, 1024);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int GetCertificateIssuer(sbyte* fileName, sbyte* issuer)
    {
        Globals.lastException = null;
        try
        {
            string file = new string(fileName);
            X509Certificate2 certificate = new X509Certificate2(file);
            ExportString(certificate.Issuer, issuer, 1024);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int GetCertificateSerialNumber(sbyte* fileName, sbyte* serialNumber)
    {
        Globals.lastException = null;
        try
        {
            string file = new string(fileName);
            X509Certificate2 certificate = new X509Certificate2(file);
            // The serial number is exported as the hexadecimal string the certificate class
            // returns.
            ExportString(certificate.GetSerialNumberString(), serialNumber, 1024);
            return 0;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    internal static unsafe int ZplPrint(sbyte* printerName, sbyte* content)
    {
        Globals.lastException = null;
        try
        {
            string printer = new string(printerName);
            string text = new string(content);
            Xbp2NetService.ZplPrinter zplPrinter = new Xbp2NetService.ZplPrinter(printer);
            if (zplPrinter.SendStringToPrinter(text))
            {
                return 0;
            }
            throw new Exception("Could not print");
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }

    /// <summary>
    /// A false return from Render exports the renderer's message and returns 3 without storing an
    /// exception. An empty message leaves the error buffer untouched.
    /// </summary>
    internal static unsafe int ZplRender(int dpmm, int width, int height, sbyte* content, sbyte* output, sbyte* error)
    {
        Globals.lastException = null;
        try
        {
            string contentText = new string(content);
            string outputFile = new string(output);
            string errorMessage = "";
            // Width and height arrive in hundredths: 400 and 600 become 4.00 and 6.00 before being
            // passed to Render with dpmm.
            decimal widthValue = width / 100m;
            decimal heightValue = height / 100m;
            if (Xbp2NetService.ZplPrinter.Render(dpmm, widthValue, heightValue, contentText, outputFile, ref errorMessage))
            {
                return 0;
            }
            ExportString(errorMessage, error);
            return 3;
        }
        catch (Exception ex)
        {
            Globals.lastException = ex;
            return 1;
        }
    }
}
