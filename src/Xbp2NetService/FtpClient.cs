using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Xbp2NetService
{
    /// <summary>
    /// An FTP client for one server and login. It contacts the server only when a call asks it to,
    /// with one request per call, and turns the server's refusals into FtpException.
    /// </summary>
    public class FtpClient
    {
        private readonly FtpConnectionString connectionString;

        public FtpClient(string host, string userName, string password)
        {
            connectionString = new FtpConnectionString(host, userName, password);
        }

        public IList<string> List(string directory)
        {
            List<string> names = new List<string>();
            using (FtpWebResponse response = Send(directory, WebRequestMethods.Ftp.ListDirectory))
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        names.Add(line);
                    }
                }
            }
            return names;
        }

        public void Upload(string remoteFile, string localFile)
        {
            byte[] content = File.ReadAllBytes(localFile);
            Send(remoteFile, WebRequestMethods.Ftp.UploadFile, request =>
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(content, 0, content.Length);
                }
            }).Dispose();
        }

        public void Download(string remoteFile, string localFile)
        {
            using (FtpWebResponse response = Send(remoteFile, WebRequestMethods.Ftp.DownloadFile))
            using (Stream stream = response.GetResponseStream())
            using (FileStream file = File.Create(localFile))
            {
                stream.CopyTo(file);
            }
        }

        public void CreateDirectory(string directory)
        {
            Send(directory, WebRequestMethods.Ftp.MakeDirectory).Dispose();
        }

        public void Rename(string currentFileNameAndPath, string newFileName)
        {
            Send(currentFileNameAndPath, WebRequestMethods.Ftp.Rename, request => request.RenameTo = newFileName).Dispose();
        }

        public void DeleteFile(string file)
        {
            Send(file, WebRequestMethods.Ftp.DeleteFile).Dispose();
        }

        public void RemoveDirectory(string directory)
        {
            Send(directory, WebRequestMethods.Ftp.RemoveDirectory).Dispose();
        }

        private FtpWebResponse Send(string path, string method, Action<FtpWebRequest> prepare = null)
        {
            string address = connectionString.HostWithScheme.TrimEnd('/') + "/" + path.TrimStart('/');
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
            request.Method = method;
            request.Credentials = new NetworkCredential(connectionString.UserName, connectionString.Password);
            try
            {
                prepare?.Invoke(request);
                return (FtpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is FtpWebResponse response)
            {
                throw new FtpException(response.StatusCode, response.StatusDescription.Trim());
            }
        }
    }
}
