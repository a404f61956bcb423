using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// Globals is one state for the whole process, as in the host, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Hands texts and buffers to Module1 as the native host does. The memory lives until the test
/// process ends.
/// </summary>
internal static unsafe class Host
{
    /// <summary>A zero-terminated string.</summary>
    internal static sbyte* Text(string text)
    {
        return Buffer(text, 0);
    }

    /// <summary>The text padded with blanks to the given length and ended with a zero.</summary>
    internal static sbyte* Buffer(string text = "", int length = 255)
    {
        byte[] bytes = Encoding.Default.GetBytes(text.PadRight(length) + "\0");
        IntPtr memory = Marshal.AllocHGlobal(bytes.Length);
        Marshal.Copy(bytes, 0, memory, bytes.Length);
        return (sbyte*)memory;
    }

    /// <summary>A buffer's text up to its zero, trailing blanks trimmed.</summary>
    internal static string Read(sbyte* buffer)
    {
        return new string(buffer).TrimEnd(' ');
    }

    internal static string LastException()
    {
        sbyte* message = Buffer();
        Assert.Equal(0, Module1.GetLastException(message));
        return Read(message);
    }

    internal static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
