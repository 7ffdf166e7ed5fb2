/*
 * Tests BraraVior's version check and download against a separate UpdateServer.dll process that
 * serves a given folder and version on a chosen port. Requests reach that server through
 * WebRequest.DefaultWebProxy, which StartServer sets. The constructor runs Init on the
 * configuration singleton with a config.xml path inside a new empty temporary folder before each
 * test. Each server is started on a port no other call uses and is killed once the test has its
 * result.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Selnodex;
using SpordiaConfiguration;
using Xunit;

namespace Spordia.Tests
{
    // BraraVior asks the update server through the proxy that WebRequest's default points at the
    // stand-in in stubs/UpdateServer; its Temp folder lies beside the configuration.
    [Collection("SpordiaConfigurationManager")]
    public class UpdateClientTests
    {
        public UpdateClientTests()
        {
            // The folder is new and empty, so no config.xml exists at this path.
            SpordiaConfigurationManager.Instance.Init(Path.Combine(Directory.CreateTempSubdirectory().FullName, "config.xml"));
        }

        /// <summary>
        /// Passes the served folder, the version and the port as arguments, in that order.
        /// </summary>
        static Process StartServer(string folder_in, string version_in, int port_in)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet");
            info.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "UpdateServer.dll"));
            info.ArgumentList.Add(folder_in);
            info.ArgumentList.Add(version_in);
            info.ArgumentList.Add(port_in.ToString());
            info.RedirectStandardOutput = true;
            Process server = Process.Start(info);
            // Blocks until the server writes its first line, so no request is sent before then.
            server.StandardOutput.ReadLine();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port_in);
            return server;
        }

        [Fact]
        public void VersionCheckAgainstNewerOlderAndNoServer()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            int main, sub;
            using (Process server = StartServer(folder, "1.05", 18231))
            {
                // Version "1.05" comes back as main 1 and sub 5.
                Assert.True(BraraVior.GetLatestVersion(out main, out sub));
                server.Kill();
            }
            Assert.Equal(1, main);
            Assert.Equal(5, sub);
            BraraVior updater = new BraraVior();
            Assert.True(updater.IsThisNewer(main, sub));

            using (Process server = StartServer(folder, "1.00", 18232))
            {
                Assert.True(BraraVior.GetLatestVersion(out main, out sub));
                server.Kill();
            }
            Assert.False(updater.IsThisNewer(main, sub));

            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:18233");
            // No server listens on this port, so the check fails and main is -1.
            Assert.False(BraraVior.GetLatestVersion(out main, out sub));
            Assert.Equal(-1, main);
        }

        [Fact]
        public void DownloadFetchesEveryListedFileIntoTemp()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(folder, "Resources"));
            File.WriteAllText(Path.Combine(folder, "eSporDia.exe"), "program");
            File.WriteAllText(Path.Combine(folder, "Resources", "splash.png"), "splash");
            using (Process server = StartServer(folder, "1.05", 18234))
            {
                BraraVior updater = new BraraVior();
                ManualResetEventSlim finished = new ManualResetEventSlim();
                updater.DownloadFinished += (sender_in, e_in) => finished.Set();
                Assert.True(updater.StartAsynchronousDownload());
                // Waits up to 30 seconds for DownloadFinished.
                Assert.True(finished.Wait(30000));
                server.Kill();
                Assert.False(updater.Error);
                Assert.Equal("program", File.ReadAllText(Path.Combine(updater.DownloadTempDirectory, "eSporDia.exe")));
                Assert.Equal("splash", File.ReadAllText(Path.Combine(updater.DownloadTempDirectory, "Resources", "splash.png")));
            }
        }
    }
}
