/*
 * Tests HttpSessionCache, which records the server folders that a user name and password have
 * pre-authenticated. Reflection reaches the private _cache field, which is keyed in three levels.
 * The first key is host:port:user, the second is a Base64 SHA-1 hash of that key joined to the
 * password, and the third is the folder path. Each folder holds the Environment.TickCount from
 * when it was recorded.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Rebex;
using Rebex.Net;
using Xunit;

namespace Security.Tests
{
    public class HttpSessionCacheTests
    {
        private class LogRecorder : ILogWriter
        {
            public readonly List<string> Entries = new List<string>();

            public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
            {
                Entries.Add(level + " " + area + " " + message);
            }
        }

        [Fact]
        public void PreauthenticateUri_CoversFolderForSameCredentialsAndServerUntilExpired()
        {
            LogRecorder log = new LogRecorder();
            HttpSessionCache cache = new HttpSessionCache(new HttpRequestCreator(log));
            // A file path records its folder, /docs/. That folder and everything below it are then
            // covered, but only for the same user, password, host and port.
            cache.PreauthenticateUri("joe", "pw", "h", 80, "/docs/file.txt");

            Assert.True(cache.IsPreauthenticatedForUri("joe", "pw", "h", 80, "/docs/"));
            Assert.True(cache.IsPreauthenticatedForUri("joe", "pw", "h", 80, "/docs/sub/x.txt"));
            Assert.False(cache.IsPreauthenticatedForUri("joe", "other", "h", 80, "/docs/"));
            Assert.False(cache.IsPreauthenticatedForUri("ann", "pw", "h", 80, "/docs/"));
            Assert.False(cache.IsPreauthenticatedForUri("joe", "pw", "g", 80, "/docs/"));
            Assert.False(cache.IsPreauthenticatedForUri("joe", "pw", "h", 81, "/docs/"));
            Assert.False(cache.IsPreauthenticatedForUri("joe", "pw", "h", 80, "/other/"));
            // Exactly one debug entry is written.
            Assert.Equal("Debug HTTP User 'joe' pre-authenticated for 'h:80/docs/'.", Assert.Single(log.Entries));

            var outer = (NestedExpiringDictionary<string, NestedExpiringDictionary<string, Dictionary<string, int>>>)
                typeof(HttpSessionCache).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cache);
            string hash = Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes("h:80:joe" + "pw")));
            // Backdating the entry by 16 minutes makes it expired, so the same check that passed
            // above now fails.
            outer["h:80:joe"][hash]["/docs/"] = Environment.TickCount - 16 * 60 * 1000;
            Assert.False(cache.IsPreauthenticatedForUri("joe", "pw", "h", 80, "/docs/"));
        }

        [Fact]
        public void DiscardExpired_LogsFailureInsteadOfThrowing()
        {
            LogRecorder log = new LogRecorder();
            HttpSessionCache cache = new HttpSessionCache(new HttpRequestCreator(log));
            // A null _cache makes DiscardExpired fail internally; the failure is logged at Error
            // level instead of escaping.
            typeof(HttpSessionCache).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cache, null);

            cache.DiscardExpired();

            Assert.StartsWith("Error HTTP Exception occurred while discarding", Assert.Single(log.Entries));
        }
    }
}
