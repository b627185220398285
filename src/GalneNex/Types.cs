using System.Net;

namespace GalneNex
{
    /// <summary>
    /// Numbers equal those of Rebex.Net.ProxyType; ProxyClient casts between the two.
    /// </summary>
    public enum ProxyType
    {
        None = 0,
        Socks4 = 1,
        Socks4a = 2,
        Socks5 = 3,
        HttpConnect = 4
    }

    /// <summary>
    /// Numbers equal those of Rebex.Net.ProxyAuthentication; ProxyClient casts between the two.
    /// </summary>
    public enum ProxyAuthentication
    {
        Basic = 0,
        Digest = 1,
        Ntlm = 2
    }

    /// <summary>
    /// A file part of a multipart body.
    /// </summary>
    public class FileContent
    {
        public string FileName { get; set; }

        public byte[] Content { get; set; }

        public string ContentType { get; set; }
    }

    public static class Utils
    {
        public static string UrlEncode(string text)
        {
            return WebUtility.UrlEncode(text);
        }
    }
}
