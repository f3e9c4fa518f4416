using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace RenlaNia.Tests
{
    // One class, so that its tests, which share port 3000, do not run in parallel.
    public class LauncherTests
    {
        // Starts the built program as a user does, with recording browsers at the given places under
        // a fresh folder ("work/" is the working folder, in front of PATH; "data/" is XDG_DATA_HOME),
        // and returns what the started one recorded: its place, then its arguments.
        // Awaited, not blocking, so that the listener in the test keeps its pool threads within the
        // program's 800 ms.
        static async Task<string[]> Run(string arg, params string[] browsers)
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            string work = Path.Combine(root, "work"), data = Path.Combine(root, "data"), rec = Path.Combine(root, "rec");
            Directory.CreateDirectory(work);
            Directory.CreateDirectory(data);
            foreach (var b in browsers)
            {
                string path = Path.Combine(root, b);
                File.WriteAllText(path,
                    "#!/bin/sh\nprintf '%s\\n' \"$0\" \"$@\" > " + rec + ".tmp; mv " + rec + ".tmp " + rec + "\n");
                File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            }

            var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = work };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "RenlaNia.dll"));
            if (arg != null)
            {
                psi.ArgumentList.Add(arg);
            }
            psi.Environment["XDG_DATA_HOME"] = data;
            psi.Environment["PATH"] = work + ":" + psi.Environment["PATH"];
            using (var p = Process.Start(psi))
            {
                await p.WaitForExitAsync();
            }

            // The program does not wait for the browser.
            for (int i = 0; i < 100 && !File.Exists(rec); i++)
            {
                await Task.Delay(100);
            }
            var lines = File.ReadAllLines(rec);
            lines[0] = Path.GetRelativePath(root, lines[0]);
            return lines;
        }

        [Fact]
        public async Task OpensGivenLinkInAppWindow()
        {
            Assert.Equal(new[] { @"data/Google\Chrome\Application\chrome.exe", "--app=http://x.test/a%22b", "--name=Solrotix" },
                await Run("http://x.test/a\"b", @"data/Google\Chrome\Application\chrome.exe"));
        }

        [Fact]
        public async Task OpensDefaultBrowserWithoutEdgeOrChrome()
        {
            Assert.Equal(new[] { "work/xdg-open", "https://webapp.example" }, await Run("ftp://x.test", "work/xdg-open"));
        }

        [Theory]
        [InlineData(200, "http://localhost:3000")]
        [InlineData(404, "https://webapp.example")]
        public async Task PicksLocalServerOnlyWhenItAnswers200(int status, string expected)
        {
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://localhost:3000/");
                server.Start();
                server.GetContextAsync().ContinueWith(t =>
                {
                    t.Result.Response.StatusCode = status;
                    t.Result.Response.Close();
                });
                Assert.Equal(new[] { "work/xdg-open", expected }, await Run(null, "work/xdg-open"));
            }
        }

        [Theory]
        [InlineData(@"data/Microsoft\Edge\Application\msedge.exe", @"data/Google\Chrome\Application\chrome.exe")]
        [InlineData(@"work/Google\Chrome\Application\chrome.exe", @"data/Microsoft\Edge\Application\msedge.exe")]
        public async Task PrefersEdgeThenMachineWideInstalls(string expected, string other)
        {
            Assert.Equal(expected, (await Run("http://x.test", expected, other))[0]);
        }
    }
}
