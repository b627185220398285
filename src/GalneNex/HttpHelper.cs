/*
 * Helpers for HTTP plumbing: copying a header collection, wrapping an HttpException as a
 * WebException with its status and response, and building a string key that identifies a
 * connection target.
 */
using System;
using System.Net;
using hqclv;

namespace GalneNex
{
    static class HttpHelper
    {
        public static WebHeaderCollection CloneHeaders(WebHeaderCollection source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            WebHeaderCollection webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add(source);
            return webHeaderCollection;
        }

        public static WebException ToWebException(HttpException exception, WebResponse response)
        {
            return new WebException(exception.Message, exception, (WebExceptionStatus)exception.HttpStatus, response);
        }

        public static string GetConnectionKey(Uri uri, NetworkCredential credential)
        {
            string key = "";
            if (credential != null)
            {
                key = key + credential.Domain + "/" + credential.UserName + "@";
            }
            return key + uri.Scheme + "://" + uri.Host + ":" + uri.Port;
        }
    }
}
