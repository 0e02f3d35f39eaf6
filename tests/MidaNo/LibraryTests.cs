/*
 * Checks library parts that need no server: HostDomain names built from shared settings and URL
 * verification, the protected bearer in the current user's registry, Logger levels and log
 * zipping, and the codes WebRequestError gives network failures. Tests that change shared settings
 * or the stored token put them back in finally blocks.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Ionic.Zip;
using Microsoft.Win32;
using MidaNo;
using MidaNo.Security;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Security.Tests.MidaNo
{
    public class LibraryTests
    {
        [Fact]
        public void HostDomainBuildsNamesFromItsSettings()
        {
            var hostDomain = new HostDomain();
            // Every HostDomain reads the same settings, as the fresh instances below show, so the
            // old values are saved here and restored in finally.
            var (domain, dataCenter, subdomain) = (hostDomain.Domain, hostDomain.DataCenter, hostDomain.Subdomain);
            try
            {
                hostDomain.Domain = "example";
                hostDomain.DataCenter = "eu";
                // Only the first label of a dotted subdomain is kept: "acme.example.com" reads
                // back as "acme".
                hostDomain.Subdomain = "acme.example.com";

                Assert.Equal("acme", new HostDomain().Subdomain);
                // Dsl joins DataCenter and Domain: "eu" and "example" give "dsl-eu.example.com".
                Assert.Equal("dsl-eu.example.com", new HostDomain().Dsl);
                Assert.Equal("acme.example.com", new HostDomain().Host);
                var login = new HostDomainUrl().Login;
                Assert.StartsWith("https://acme.example.com/", login);
                Assert.True(AldaNexUrl.Verify(login, "example"));
                // Verify rejects another top-level domain, a host that merely ends in the domain's
                // text, and plain http.
                Assert.False(AldaNexUrl.Verify("https://acme.example.org/", "example"));
                Assert.False(AldaNexUrl.Verify("https://evilexample.com/", "example"));
                Assert.False(AldaNexUrl.Verify("http://acme.example.com/", "example"));
            }
            finally
            {
                hostDomain.Domain = domain;
                hostDomain.DataCenter = dataCenter;
                hostDomain.Subdomain = subdomain;
            }
        }

        [Fact]
        public void TokenStoreKeepsTheTokenProtected()
        {
            var tokenStore = new TokenStore();
            tokenStore.AssignToken("bearer-123");
            tokenStore.Store();
            try
            {
                // The raw registry value isn't the token, but unprotecting it in the current
                // user's DPAPI scope gives it back.
                var stored = (string)Registry.CurrentUser.OpenSubKey(@"SOFTWARE\AldaNex").GetValue("Bearer");
                Assert.NotEqual("bearer-123", stored);
                Assert.Equal("bearer-123", ProtectedString.Unprotect(stored, null, DataProtectionScope.CurrentUser));
                Assert.Equal("bearer-123", new TokenStore().Retrieve());
                Assert.True(new TokenStore().IsValid());
            }
            finally
            {
                tokenStore.Remove();
            }
            // After Remove a new TokenStore finds no valid token.
            Assert.False(new TokenStore().IsValid());
        }

        [Fact]
        public void LogWritesToItsFileAtTheChosenLevelAndZips()
        {
            Logger.SetLogger("tests.log");
            Logger.SetLoggingLevel(Logger.LogLevel.INFO);
            var marker = Guid.NewGuid().ToString();
            // At INFO level this Debug line is dropped, and after switching to DEBUG the next one
            // is written; the marker stops lines from earlier runs in the shared log from
            // matching.
            Logger.Debug("hidden " + marker);
            Logger.Info("info " + marker);
            Logger.SetLoggingLevel(Logger.LogLevel.DEBUG);
            Logger.Debug("shown " + marker);

            var log = File.ReadAllText(Logger.LogFileName);
            Assert.Contains("info " + marker, log);
            Assert.Contains("shown " + marker, log);
            Assert.DoesNotContain("hidden " + marker, log);

            var zipName = Path.Combine(Path.GetTempPath(), marker + ".zip");
            ZipLogs.CreateZipFile(zipName);
            using (var zip = ZipFile.Read(zipName))
            {
                // The zip holds the log under a Logs folder.
                Assert.Contains(zip.Entries, e => e.FileName.EndsWith("Logs/tests.log"));
            }
            File.Delete(zipName);
        }

        [Fact]
        public void WebRequestErrorCodesARefusedConnection()
        {
            // Nothing is expected to listen on port 1 of the loopback address, so the connection
            // is refused and GetResponse throws.
            var refused = Assert.Throws<WebException>(() => WebRequest.Create("http://127.0.0.1:1/").GetResponse());
            var result = JObject.Parse(WebRequestError.ToResult(refused));
            // A refused or closed connection gives code -1 and a timeout gives -2 with type
            // "Timeout"; every result is marked as an error.
            Assert.Equal(-1, (int)result["Status"]["Code"]);
            Assert.True((bool)result["Status"]["Error"]);

            var closed = JObject.Parse(WebRequestError.ToResult(new WebException("closed", WebExceptionStatus.ConnectionClosed)));
            Assert.Equal(-1, (int)closed["Status"]["Code"]);

            var timeout = JObject.Parse(WebRequestError.ToResult(new WebException("slow", WebExceptionStatus.Timeout)));
            Assert.Equal(-2, (int)timeout["Status"]["Code"]);
            Assert.Equal("Timeout", (string)timeout["Status"]["Type"]);
        }
    }
}
