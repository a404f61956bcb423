/*
 * Checks the printing, label-rendering, window and network-share entry points of Module1 by their
 * status codes and by what they leave on disk. Printing is judged by the .prn file named after the
 * printer, and rendering by decoding the written PNG with SkiaSharp.
 */
using System.IO;
using SkiaSharp;
using Xunit;

/// <summary>
/// The jobs that go through Windows DLLs (stand-ins in stubs/ off Windows), and ZPL rendering.
/// </summary>
public unsafe class WindowsTests
{
    [Fact]
    public void ZplPrintAndEscPosPrintPutTheirExactTextIntoThePrinterFile()
    {
        // A fresh directory means the .prn file starts absent, so its content is exactly what the
        // two print calls write.
        string printer = Path.Combine(Directory.CreateTempSubdirectory().FullName, "label");
        Assert.Equal(0, Module1.ZplPrint(Host.Text(printer), Host.Text("^XA^FDHello^FS^XZ")));
        Assert.Equal(0, Module1.EscPosPrint(Host.Text(printer), Host.Text("\x1b@Receipt\n\x1dV\x01")));
        // The two texts follow each other with no separator, so both calls append to the same
        // file, in call order and unchanged.
        Assert.Equal("^XA^FDHello^FS^XZ\x1b@Receipt\n\x1dV\x01", File.ReadAllText(printer + ".prn"));

        // An empty printer name gives status 1 with a fixed message.
        Assert.Equal(1, Module1.EscPosPrint(Host.Text(""), Host.Text("x")));
        Assert.Equal("[Exception]Could not print", Host.LastException());
    }

    [Fact]
    public void ZplRenderWritesPngOfLabelSizeOrAnswers3()
    {
        string png = Path.GetTempFileName() + ".png";
        sbyte* error = Host.Buffer();
        // With arguments 8, 5000 and 2500, the image must come out 400 by 200 pixels.
        Assert.Equal(0, Module1.ZplRender(8, 5000, 2500, Host.Text("^XA^FO20,20^A0N,40,40^FDHello^FS^XZ"), Host.Text(png), error));
        using (SKBitmap bitmap = SKBitmap.Decode(png))
        {
            Assert.Equal(400, bitmap.Width);
            Assert.Equal(200, bitmap.Height);
        }

        // Text that is not a ZPL label gives status 3, and the error buffer quotes the input.
        Assert.Equal(3, Module1.ZplRender(8, 5000, 2500, Host.Text("hello world"), Host.Text(png), error));
        Assert.Contains("hello world", Host.Read(error));
    }

    [Fact]
    public void UseImmersiveDarkModeNeedsAWindowHandle()
    {
        Assert.Equal(0, Module1.UseImmersiveDarkMode(0x1234));
        // A zero handle fails with a COMException, while a nonzero value passes.
        Assert.Equal(1, Module1.UseImmersiveDarkMode(0));
        Assert.StartsWith("[COMException]", Host.LastException());
    }

    [Fact]
    public void ConnectToRemoteNeedsAServerAndShare()
    {
        bool result = false;
        // A UNC path with both server and share yields true, and a bare server name yields false;
        // both calls return status 0.
        Assert.Equal(0, Module1.ConnectToRemote(Host.Text(@"\\server\share"), &result));
        Assert.True(result);
        Assert.Equal(0, Module1.ConnectToRemote(Host.Text("server"), &result));
        Assert.False(result);
    }
}
