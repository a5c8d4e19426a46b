/*
 * Tests the Globals network helpers against a TestServer on the loopback address: WebRequestGet
 * through the proxy named in the proxy file, the choice of the newest online version and
 * AreWeUpToDate, and the fallback to the built-in server address. xUnit creates a new instance for
 * each test, so the constructor and Dispose open and close the trace around every test. Each test
 * undoes the files and global state it changes in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DorvaVex;
using Downloader;
using Xunit;
using Environment = Downloader.Environment;

namespace Tests
{
    /// <summary>
    /// WebRequestGet writes to the trace, so it is open for each test.
    /// </summary>
    public class GlobalsTests : IDisposable
    {
        public GlobalsTests()
        {
            Downloader.Debug.InitialiseTrace();
        }

        public void Dispose()
        {
            Downloader.Debug.DisposeDebug();
        }

        [Fact]
        public void WebRequestGetGoesThroughTheProxyOfTheProxyFile()
        {
            using (var proxy = new TestServer())
            {
                proxy.Answers["/page"] = Encoding.UTF8.GetBytes("body");
                Directory.CreateDirectory(Globals.AppDataPath);
                // The proxy file is JSON with use_proxy and proxy_address; its address points at
                // the TestServer, which then acts as the proxy.
                File.WriteAllText(Globals.ProxyDetailsFile, "{\"use_proxy\":true,\"proxy_address\":\"" + proxy.Url + "\"}");
                try
                {
                    Globals.LoadProxyObj();

                    Assert.Equal("body", Globals.WebRequestGet("http://updates.example.com/page"));
                    // A request sent through a proxy carries the full address in its request line,
                    // so this line proves the proxy was used; the server still answers by path, so
                    // /page is found.
                    Assert.Equal("GET http://updates.example.com/page HTTP/1.1", proxy.Requests.Single());
                    // The server's 404 for an unknown path must come back as a WebException.
                    Assert.Throws<WebException>(() => Globals.WebRequestGet("http://updates.example.com/missing"));
                }
                finally
                {
                    File.Delete(Globals.ProxyDetailsFile);
                    // Clearing the loaded proxy object keeps later tests from going through this
                    // proxy.
                    Globals.ProxyDetailsObj = null;
                }
            }
        }

        [Fact]
        public void TheNewestOnlineVersionDecidesWhetherWeAreUpToDate()
        {
            using (var server = new TestServer())
            {
                server.Answers["/versions.json"] = Encoding.UTF8.GetBytes("[{\"name\":\"1.9.0.0\",\"url\":\"a\"},{\"name\":\"1.10.0.0\",\"url\":\"b\"},{\"name\":\"1.2.0.0\",\"url\":\"c\"}]");
                // Saving ServerUrl is what sends Globals.URL, and with it the versions.json
                // request, to this server.
                new Settings { ServerUrl = server.Url }.Save();
                try
                {
                    Assert.Equal("1.10.0.0", Environment.Current.NewestOnlineVersion.name);
                    // Saving the settings keeps the program's standard app config as it was.
                    Assert.Contains("<configuration>", File.ReadAllText(typeof(Settings).Assembly.Location + ".config"));

                    DorvaVex.Environment.Current = new EnvironmentMock { InstalledVersions_ = new[] { new Installation(new Version("1.2.0.0")), new Installation(new Version("1.10.0.0")) } };
                    Assert.True(Globals.AreWeUpToDate());

                    DorvaVex.Environment.Current = new EnvironmentMock { InstalledVersions_ = new[] { new Installation(new Version("1.9.9.9")) } };
                    Assert.False(Globals.AreWeUpToDate());
                }
                finally
                {
                    Settings.ConfigFile().Delete();
                    DorvaVex.Environment.Reset();
                }
            }
        }

        [Fact]
        public void WithoutAReadableSettingsFileTheBuiltInAddressIsUsed()
        {
            // With no settings file the built-in address must be used.
            Settings.ConfigFile().Delete();
            Assert.Equal(Environment.Current.ServerUrl, Globals.URL);

            // A config file without the settings must fall back the same way.
            File.WriteAllText(Settings.ConfigFile().FullName, "<configuration />");
            try
            {
                Assert.Equal(Environment.Current.ServerUrl, Globals.URL);
            }
            finally
            {
                Settings.ConfigFile().Delete();
            }
        }
    }
}
