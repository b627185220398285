/*
 * Exercises the static CookieParser in four ways: reading a Set-Cookie string into a Cookie,
 * returning null on malformed text, writing a Cookie header from a collection, and working out a
 * default cookie path from a request URI.
 */
using System;
using System.Net;
using GalneNex;
using Xunit;

namespace Security.Tests
{
    public class CookieParserTests
    {
        [Fact]
        public void ParseSetCookie_ReadsQuotedValueAndAttributes()
        {
            int[] ports;
            Cookie cookie = CookieParser.ParseSetCookie("sid=\"abc def\"; Path=/docs; Domain=example.com; Max-Age=3600; Secure; HttpOnly", out ports);

            Assert.Equal("sid", cookie.Name);
            // The surrounding quotes stay part of the value.
            Assert.Equal("\"abc def\"", cookie.Value);
            Assert.Equal("/docs", cookie.Path);
            Assert.Equal("example.com", cookie.Domain);
            // Max-Age 3600 becomes an absolute Expires about an hour from now; the 3500 to 3700
            // second window allows for time passing during the test.
            Assert.InRange(cookie.Expires, DateTime.Now.AddSeconds(3500), DateTime.Now.AddSeconds(3700));
            Assert.True(cookie.Secure);
            Assert.True(cookie.HttpOnly);
            // No Port attribute was given, so ports stays null.
            Assert.Null(ports);
        }

        [Fact]
        public void ParseSetCookie_TextThatFailsToParseGivesNull()
        {
            int[] ports;
            // Each input is malformed in one way: a non-numeric Max-Age, a stray quote before an
            // attribute, an unclosed quoted value, or a name beginning with $. Each one returns
            // null instead of throwing.
            Assert.Null(CookieParser.ParseSetCookie("a=1; Max-Age=soon", out ports));
            Assert.Null(CookieParser.ParseSetCookie("a=1; \"Path=/", out ports));
            Assert.Null(CookieParser.ParseSetCookie("a=\"x; Path=/", out ports));
            Assert.Null(CookieParser.ParseSetCookie("$a=1", out ports));
        }

        [Fact]
        public void ToCookieHeader_LeavesOutExpiredAndAddsVersionOneAttributes()
        {
            CookieCollection cookies = new CookieCollection();
            cookies.Add(new Cookie("a", "b"));
            cookies.Add(new Cookie("c", "d", "/p", "example.com") { Version = 1 });
            cookies.Add(new Cookie("old", "x") { Expired = true });

            // The expired cookie is left out and cookies are joined by "; ". The version-1 cookie
            // brings a $Version prefix, and its $Path and $Domain attributes are joined by ";"
            // with no space.
            Assert.Equal("a=b; $Version=1;c=d;$Path=/p;$Domain=example.com", CookieParser.ToCookieHeader(cookies));
        }

        [Fact]
        public void GetDefaultPath_DependsOnTrailingSlashAndVersion()
        {
            Uri uri = new Uri("http://host/a/b/c");
            // For /a/b/c with version 1, the last segment is cut and the boolean keeps or drops
            // the trailing slash; version 0 keeps the whole path, and a single-segment path gives
            // /.
            Assert.Equal("/a/b/", CookieParser.GetDefaultPath(uri, true, 1));
            Assert.Equal("/a/b", CookieParser.GetDefaultPath(uri, false, 1));
            Assert.Equal("/a/b/c", CookieParser.GetDefaultPath(uri, false, 0));
            Assert.Equal("/", CookieParser.GetDefaultPath(new Uri("http://host/x"), true, 1));
        }
    }
}
