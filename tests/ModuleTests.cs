/*
 * Calls the Module1 entry points through raw sbyte pointers and checks both the integer status
 * each one returns and the text it writes back. On success the status is 0 and the answer is in
 * the output pointer. On failure the status is 1, and Host.LastException holds the caught
 * exception's type in brackets followed by its message. Host.Text supplies the input strings,
 * Host.Buffer the output areas, and Host.Read turns an output back into a string.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

/// <summary>
/// The entry points that need no Xbp2NetService type, and ExportString, which all of them answer through.
/// </summary>
public unsafe class ModuleTests
{
    [Fact]
    public void RegexIsMatchAnswersMatchMissAndInvalidPattern()
    {
        // isMatch is reused across calls, so the second call must overwrite the true left by the
        // first for Assert.False to prove anything.
        bool isMatch = false;
        Assert.Equal(0, Module1.RegexIsMatch(Host.Text("^a.c$"), Host.Text("abc"), &isMatch));
        Assert.True(isMatch);
        Assert.Equal(0, Module1.RegexIsMatch(Host.Text("^a.c$"), Host.Text("abcd"), &isMatch));
        Assert.False(isMatch);

        // An unparsable pattern yields status 1 instead of letting the exception escape, and the
        // message keeps the exception type in brackets.
        Assert.Equal(1, Module1.RegexIsMatch(Host.Text("("), Host.Text("abc"), &isMatch));
        Assert.StartsWith("[RegexParseException]Invalid pattern '('", Host.LastException());
    }

    [Fact]
    public void DateTimeNowGivesIsoTimeStampWithOffset()
    {
        sbyte* result = Host.Buffer();
        Assert.Equal(0, Module1.DateTimeNow(result));
        // ParseExact with zzz requires an offset such as +02:00, so a stamp without an offset or
        // with fractional seconds fails the test.
        DateTimeOffset stamp = DateTimeOffset.ParseExact(Host.Read(result), "yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        // The stamp is truncated to whole seconds, so it can never be later than Now; the
        // one-minute upper bound only allows for a slow run.
        Assert.InRange(DateTimeOffset.Now - stamp, TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void GetLongFileNameResolvesRelativeName()
    {
        sbyte* longFileName = Host.Buffer();
        Assert.Equal(0, Module1.GetLongFileName(Host.Text("x.txt"), longFileName));
        // A bare relative name resolves against the current directory; for example, x.txt in /work
        // becomes /work/x.txt.
        Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "x.txt"), Host.Read(longFileName));
    }

    [Fact]
    public void CertificateGettersReadSavedCertificate()
    {
        string file = Path.GetTempFileName();
        using (RSA key = RSA.Create(2048))
        {
            // The certificate is self-signed, which is why subject and issuer are both expected to
            // equal this one name.
            CertificateRequest request = new CertificateRequest("CN=Test Subject, O=Example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1)))
            {
                // X509ContentType.Cert exports only the DER-encoded certificate, without the
                // private key, so the getters read a plain certificate file.
                File.WriteAllBytes(file, certificate.Export(X509ContentType.Cert));
                sbyte* subject = Host.Buffer();
                sbyte* issuer = Host.Buffer();
                sbyte* serialNumber = Host.Buffer();
                Assert.Equal(0, Module1.GetCertificateSubject(Host.Text(file), subject));
                Assert.Equal(0, Module1.GetCertificateIssuer(Host.Text(file), issuer));
                Assert.Equal(0, Module1.GetCertificateSerialNumber(Host.Text(file), serialNumber));
                Assert.Equal("CN=Test Subject, O=Example", Host.Read(subject));
                Assert.Equal("CN=Test Subject, O=Example", Host.Read(issuer));
                Assert.Equal(certificate.SerialNumber, Host.Read(serialNumber));
            }
        }
    }

    [Fact]
    public void ExportStringRefusesAnswerLongerThanBuffer()
    {
        // Ten units cannot hold a stamp of the form yyyy-MM-ddTHH:mm:sszzz, which is 25
        // characters.
        sbyte* result = Host.Buffer("", 10);
        Assert.Equal(1, Module1.DateTimeNow(result));
        // After the refused copy the first byte is zero, so the caller sees an empty string rather
        // than a truncated stamp.
        Assert.Equal(0, result[0]);
        Assert.StartsWith("[ArgumentException]strcpy_s failed with error 34", Host.LastException());
    }
}
