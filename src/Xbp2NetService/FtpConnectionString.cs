using System;

namespace Xbp2NetService
{
    /// <summary>
    /// Reads an FTP address with its user and password, as the host hands them over in blank-padded
    /// buffers. A user and password written into the address win over the separate ones.
    /// </summary>
    public class FtpConnectionString
    {
        public FtpConnectionString(string host, string userName, string password)
        {
            string address = host.Trim();
            UserName = userName.Trim();
            Password = password.Trim();
            int schemeEnd = address.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd < 0)
            {
                address = "ftp://" + address;
                schemeEnd = 3;
            }
            string scheme = address.Substring(0, schemeEnd);
            if (!scheme.Equals(Uri.UriSchemeFtp, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidSchemeException("The scheme '" + scheme + "' is not ftp.");
            }
            int authorityStart = schemeEnd + 3;
            int authorityEnd = address.IndexOf('/', authorityStart);
            if (authorityEnd < 0)
            {
                authorityEnd = address.Length;
            }
            int userInfoEnd = address.LastIndexOf('@', authorityEnd - 1, authorityEnd - authorityStart);
            if (userInfoEnd >= 0)
            {
                string[] userInfo = address.Substring(authorityStart, userInfoEnd - authorityStart).Split(new[] { ':' }, 2);
                UserName = Uri.UnescapeDataString(userInfo[0]);
                if (userInfo.Length > 1)
                {
                    Password = Uri.UnescapeDataString(userInfo[1]);
                }
                address = address.Substring(0, authorityStart) + address.Substring(userInfoEnd + 1);
            }
            if (!Uri.TryCreate(address, UriKind.Absolute, out Uri uri) || uri.Host.Length == 0)
            {
                throw new InvalidAddressException("'" + address + "' is not a valid FTP address.");
            }
            HostWithScheme = address;
        }

        public string HostWithScheme { get; }

        public string UserName { get; }

        public string Password { get; }
    }
}
