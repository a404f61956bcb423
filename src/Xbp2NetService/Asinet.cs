using System;

namespace Xbp2NetService
{
    /// <summary>
    /// Loads the text behind a URL and keeps it, so that the host can read it in pieces.
    /// </summary>
    public class Asinet
    {
        private string text = "";

        public string LoadFromUrl(string url)
        {
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            {
                text = client.GetStringAsync(url).GetAwaiter().GetResult();
            }
            return text;
        }

        public string GetString(int offset, int length)
        {
            if (offset >= text.Length)
            {
                return "";
            }
            return text.Substring(offset, Math.Min(length, text.Length - offset));
        }
    }
}
