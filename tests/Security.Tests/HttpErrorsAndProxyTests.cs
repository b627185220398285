/*
 * Tests four areas. ProxyClient parses a colon-separated host:port:user:password string and maps
 * it onto Rebex.Net proxy settings. HttpException maps pgeuy values onto network statuses.
 * HttpHelper converts errors to WebException, clones headers and builds connection keys.
 * ErrorCatalog supplies the Http entry.
 */
using System;
using System.Net;
using GalneNex;
using hqclv;
using Rebex.Errors;
using Rebex.Net;
using Xunit;

namespace Security.Tests
{
    public class HttpErrorsAndProxyTests
    {
        [Fact]
        public void ProxyClient_ParsesHostPortAndCredentials()
        {
            ProxyClient proxy = ProxyClient.Parse(GalneNex.ProxyType.Socks5, "proxy.local:1080:user:secret");
            // Setting the GalneNex authentication shows it carried over to the Rebex.Net value
            // read through Proxy below.
            proxy.Authentication = GalneNex.ProxyAuthentication.Ntlm;

            Assert.Equal("proxy.local", proxy.Host);
            Assert.Equal(1080, proxy.Port);
            Assert.Equal("user", proxy.UserName);
            Assert.Equal("secret", proxy.Password);
            Assert.Equal(Rebex.Net.ProxyType.Socks5, ((Proxy)proxy).ProxyType);
            Assert.Equal(Rebex.Net.ProxyAuthentication.Ntlm, ((Proxy)proxy).AuthenticationMethod);
            Assert.Equal(GalneNex.ProxyType.Socks5, proxy.Type);
            // ToString gives back the same four colon-separated fields that Parse read.
            Assert.Equal("proxy.local:1080:user:secret", proxy.ToString());
            Assert.Equal("h:8080:u:p", new ProxyClient(GalneNex.ProxyType.HttpConnect, "h", 8080, "u", "p").ToString());
        }

        [Fact]
        public void ProxyClient_RefusesMissingOrNonNumericPort()
        {
            // Without a port, reading the missing field throws IndexOutOfRangeException; a port
            // that is not a number fails with FormatException.
            Assert.Throws<IndexOutOfRangeException>(() => new ProxyClient(GalneNex.ProxyType.Socks5, "proxy.local"));
            Assert.Throws<FormatException>(() => new ProxyClient(GalneNex.ProxyType.Socks5, "proxy.local:port"));
        }

        [Fact]
        public void HttpException_MapsEachStatusToNetworkStatus()
        {
            Assert.Equal(NetworkSessionExceptionStatus.SocketError, new HttpException("m", pgeuy.oezsy).Status);
            // oezsy and pvmpt both map to SocketError here, yet ToWebException below turns oezsy
            // into NameResolutionFailure.
            Assert.Equal(NetworkSessionExceptionStatus.SocketError, new HttpException("m", pgeuy.pvmpt).Status);
            Assert.Equal(NetworkSessionExceptionStatus.OperationAborted, new HttpException("m", pgeuy.moxdg).Status);
            Assert.Equal(NetworkSessionExceptionStatus.ProtocolError, new HttpException("m", pgeuy.quvvs).Status);
            Assert.Equal(NetworkSessionExceptionStatus.ConnectionClosed, new HttpException("m", pgeuy.wfwhx).Status);
            Assert.Equal(NetworkSessionExceptionStatus.ServerProtocolViolation, new HttpException("m", pgeuy.skwjh).Status);
            Assert.Equal(NetworkSessionExceptionStatus.Timeout, new HttpException("m", pgeuy.ungvh).Status);
            Assert.Equal(NetworkSessionExceptionStatus.UnclassifiableError, new HttpException("m", pgeuy.dpcba).Status);
            // The raw value 3 maps to UnclassifiableError, as dpcba does; HttpStatus returns the
            // value passed in.
            Assert.Equal(NetworkSessionExceptionStatus.UnclassifiableError, new HttpException("m", (pgeuy)3).Status);
            Assert.Equal(pgeuy.quvvs, new HttpException("m", pgeuy.quvvs).HttpStatus);
        }

        [Fact]
        public void ToWebException_KeepsMessageInnerAndStatus()
        {
            HttpException error = new HttpException("timed out", pgeuy.ungvh);

            // The null second argument is accepted; the message and inner exception carry over,
            // and ungvh becomes Timeout.
            WebException web = HttpHelper.ToWebException(error, null);

            Assert.Equal("timed out", web.Message);
            Assert.Same(error, web.InnerException);
            Assert.Equal(WebExceptionStatus.Timeout, web.Status);
            Assert.Equal(WebExceptionStatus.NameResolutionFailure, HttpHelper.ToWebException(new HttpException("m", pgeuy.oezsy), null).Status);
        }

        [Fact]
        public void HttpHelper_ClonesHeadersAndBuildsConnectionKeys()
        {
            WebHeaderCollection headers = new WebHeaderCollection();
            headers.Add("X-A", "1");
            // CloneHeaders makes a copy, so X-B, added afterwards, is absent from the clone.
            WebHeaderCollection clone = HttpHelper.CloneHeaders(headers);
            headers.Add("X-B", "2");

            Assert.Equal("1", clone["X-A"]);
            Assert.Null(clone["X-B"]);
            Assert.Equal("http://host:80", HttpHelper.GetConnectionKey(new Uri("http://host/p"), null));
            Assert.Equal("dom/user@https://host:443", HttpHelper.GetConnectionKey(new Uri("https://host/p"), new NetworkCredential("user", "pw", "dom")));
        }

        [Fact]
        public void ErrorCatalog_GivesNewHttpDataEachCall()
        {
            ProtocolData first = ErrorCatalog.GetHttp();

            // Each call returns a new ProtocolData object, so changes to one do not reach the
            // next.
            Assert.NotSame(first, ErrorCatalog.GetHttp());
            Assert.Equal(ProtocolID.Http, first.Id);
            Assert.Equal("Http", first.Name);
            Assert.Equal(7579, first.Build);
            Assert.Equal("2020 R4", first.Version);
            Assert.Equal(".NET 4.0-4.8", first.Platform);
            Assert.Equal(ProtocolKind.Http, first.Kind);
        }
    }
}
