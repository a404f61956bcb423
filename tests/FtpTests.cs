using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// Debian's pyftpdlib on a free port of 127.0.0.1, serving a temporary folder to user "user" with
/// password "secret".
/// </summary>
public sealed class FtpServer : IDisposable
{
    internal readonly string Folder = Directory.CreateTempSubdirectory().FullName;
    internal readonly int Port;
    private readonly Process process;

    public FtpServer()
    {
        Port = Host.FreePort();
        ProcessStartInfo start = new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {Port} -d {Folder} -u user -P secret -w")
        {
            RedirectStandardError = true,
        };
        process = Process.Start(start);
        process.ErrorDataReceived += (sender, e) => { };
        process.BeginErrorReadLine();
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                using (new System.Net.Sockets.TcpClient("127.0.0.1", Port))
                {
                    return;
                }
            }
            catch (SocketException) when (attempt < 100 && !process.HasExited)
            {
                Thread.Sleep(100);
            }
        }
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        Directory.Delete(Folder, true);
    }
}

public unsafe class FtpTests : IClassFixture<FtpServer>
{
    private readonly FtpServer server;

    public FtpTests(FtpServer server)
    {
        this.server = server;
    }

    [Fact]
    public void ConnectionStringParseWritesPartsBackIntoPaddedBuffers()
    {
        sbyte* host = Host.Buffer("ftp://user:secret@server:2121/dir");
        sbyte* userName = Host.Buffer("ignored");
        sbyte* password = Host.Buffer("ignored");
        Assert.Equal(0, Module1.FtpClientConnectionStringParse(host, userName, password));
        Assert.Equal("ftp://server:2121/dir", Host.Read(host));
        Assert.Equal("user", Host.Read(userName));
        Assert.Equal("secret", Host.Read(password));

        host = Host.Buffer("server");
        userName = Host.Buffer("anna");
        Assert.Equal(0, Module1.FtpClientConnectionStringParse(host, userName, Host.Buffer("pw")));
        Assert.Equal("ftp://server", Host.Read(host));
        Assert.Equal("anna", Host.Read(userName));

        Assert.Equal(3, Module1.FtpClientConnectionStringParse(Host.Buffer("http://server"), Host.Buffer(), Host.Buffer()));
        Assert.StartsWith("[InvalidSchemeException]", Host.LastException());
        Assert.Equal(3, Module1.FtpClientInitialize(Host.Text("ftp://"), Host.Text("user"), Host.Text("secret")));
        Assert.StartsWith("[InvalidAddressException]", Host.LastException());
    }

    [Fact]
    public void SessionListsTransfersRenamesAndDeletes()
    {
        Globals.ftpClient = null;
        Assert.Equal(2, Module1.FtpClientList(Host.Text("/")));
        Assert.Equal(0, Module1.FtpClientInitialize(Host.Text("127.0.0.1:" + server.Port), Host.Text("user"), Host.Text("secret")));
        Assert.Equal(0, Module1.FtpClientCreateDirectory(Host.Text("inbox")));
        string local = Path.GetTempFileName();
        byte[] content = { 0, 1, 2, 200, 255, 10, 13 };
        File.WriteAllBytes(local, content);
        Assert.Equal(0, Module1.FtpClientUpload(Host.Text("inbox/a.bin"), Host.Text(local)));
        Assert.Equal(0, Module1.FtpClientUpload(Host.Text("inbox/c.bin"), Host.Text(local)));

        Assert.Equal(0, Module1.FtpClientList(Host.Text("inbox")));
        List<string> names = new List<string>();
        sbyte* item = Host.Buffer();
        while (Module1.GetNextFtpClientListItem(item) == 0)
        {
            names.Add(Host.Read(item));
            item = Host.Buffer();
        }
        names.Sort();
        Assert.Equal(new[] { "a.bin", "c.bin" }, names);

        Assert.Equal(0, Module1.FtpClientRename(Host.Text("inbox/a.bin"), Host.Text("b.bin")));
        Assert.Equal(0, Module1.FtpClientDownload(Host.Text("inbox/b.bin"), Host.Text(local + ".back")));
        Assert.Equal(content, File.ReadAllBytes(local + ".back"));
        Assert.Equal(0, Module1.FtpClientDeleteFile(Host.Text("inbox/b.bin")));
        Assert.Equal(0, Module1.FtpClientDeleteFile(Host.Text("inbox/c.bin")));
        Assert.Equal(0, Module1.FtpClientRemoveDirectory(Host.Text("inbox")));
        Assert.Empty(Directory.GetFileSystemEntries(server.Folder));
    }

    [Fact]
    public void RefusedLoginAnswers4AndMissingFileAnswers5()
    {
        Assert.Equal(0, Module1.FtpClientInitialize(Host.Text("127.0.0.1:" + server.Port), Host.Text("user"), Host.Text("wrong")));
        Assert.Equal(4, Module1.FtpClientList(Host.Text("/")));
        Assert.Equal(0, Module1.FtpClientInitialize(Host.Text("127.0.0.1:" + server.Port), Host.Text("user"), Host.Text("secret")));
        Assert.Equal(5, Module1.FtpClientDownload(Host.Text("missing.txt"), Host.Text(Path.GetTempFileName())));
    }
}
