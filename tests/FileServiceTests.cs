using System.Collections.Generic;
using System.IO;
using SkiaSharp;
using Xunit;

public unsafe class FileServiceTests
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;

    private string Write(string name, string content)
    {
        string file = Path.Combine(folder, name);
        File.WriteAllText(file, content);
        return file;
    }

    [Fact]
    public void XmlValidateListsEachErrorThenAnswers2()
    {
        string schema = Write("order.xsd", "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='order'><xs:complexType><xs:sequence>"
            + "<xs:element name='quantity' type='xs:int' maxOccurs='unbounded'/></xs:sequence></xs:complexType></xs:element></xs:schema>");
        bool result = false;
        Assert.Equal(0, Module1.XmlValidate(Host.Text(Write("good.xml", "<order><quantity>3</quantity></order>")), Host.Text(schema), &result));
        Assert.True(result);
        Assert.Equal(2, Module1.GetNextXmlValidationError(Host.Buffer()));

        string bad = Write("bad.xml", "<order>\n<quantity>three</quantity>\n<quantity>x</quantity>\n</order>");
        Assert.Equal(0, Module1.XmlValidate(Host.Text(bad), Host.Text(schema), &result));
        Assert.False(result);
        List<string> errors = new List<string>();
        sbyte* error = Host.Buffer();
        while (Module1.GetNextXmlValidationError(error) == 0)
        {
            errors.Add(Host.Read(error));
            error = Host.Buffer();
        }
        Assert.Equal(2, errors.Count);
        Assert.StartsWith("Line 2, ", errors[0]);
        Assert.StartsWith("Line 3, ", errors[1]);

        Assert.Equal(1, Module1.XmlValidate(Host.Text(Write("broken.xml", "<order>")), Host.Text(schema), &result));
    }

    [Fact]
    public void XslTransformWritesTheStyleSheetsHtml()
    {
        string styleSheet = Write("page.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:output method='html'/>"
            + "<xsl:template match='/'><p><xsl:value-of select='order/quantity'/></p></xsl:template></xsl:stylesheet>");
        string html = Path.Combine(folder, "page.html");
        Assert.Equal(0, Module1.XslTransform(Host.Text(Write("order.xml", "<order><quantity>3</quantity></order>")), Host.Text(styleSheet), Host.Text(html)));
        Assert.Equal("<p>3</p>", File.ReadAllText(html));
    }

    [Fact]
    public void ImageServiceCompressWritesJpegOfThatQualityOrAnswers6()
    {
        long[] sizes = new long[2];
        int[] qualities = { 10, 90 };
        for (int index = 0; index < 2; index++)
        {
            string file = Path.Combine(folder, "image" + index + ".png");
            using (SKBitmap bitmap = new SKBitmap(200, 200))
            {
                for (int x = 0; x < 200; x++)
                {
                    for (int y = 0; y < 200; y++)
                    {
                        bitmap.SetPixel(x, y, new SKColor((byte)(x * y), (byte)(x + y), (byte)(x ^ y)));
                    }
                }
                File.WriteAllBytes(file, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            Assert.Equal(0, Module1.ImageServiceCompress(Host.Text(file), qualities[index]));
            using (SKCodec codec = SKCodec.Create(file))
            {
                Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
            }
            sizes[index] = new FileInfo(file).Length;
        }
        Assert.True(sizes[0] < sizes[1]);

        Assert.Equal(6, Module1.ImageServiceCompress(Host.Text(Write("text.txt", "not an image")), 50));
    }
}
