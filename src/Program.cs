/*
 * Picks a web address and opens it in a browser window. The address is an http argument if one is
 * given, otherwise the local development server if it answers a quick probe, otherwise the
 * production site. It then looks for an installed Edge or Chrome to show the address as an app
 * window, or hands it to the system's default handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace RenlaNia
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Stays the result unless an argument or a successful local probe replaces it.
            string url = "https://webapp.example";
            
            // Se passar um link via CLI
            if (args.Length > 0 && args[0].StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                url = args[0];
            }
            else
            {
                // Tenta o local primeiro para desenvolvimento
                try
                {
                    // GetResponse throws on a timeout, a refused connection or an error status, so
                    // each of those ends in the catch and keeps production.
                    var req = (HttpWebRequest)WebRequest.Create("http://localhost:3000");
                    // Timeout is in milliseconds, so startup waits under a second when nothing
                    // listens locally.
                    req.Timeout = 800;
                    req.Method = "HEAD";
                    using (var res = (HttpWebResponse)req.GetResponse())
                    {
                        // Only an exact 200 switches to local; other success codes keep
                        // production.
                        if (res.StatusCode == HttpStatusCode.OK)
                        {
                            url = "http://localhost:3000";
                        }
                    }
                }
                catch
                {
                    // Fica no link de produção
                    url = "https://webapp.example";
                }
            }

            string progX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string progX64 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string localApp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // Array order sets priority: Edge before Chrome, and machine-wide installs before
            // per-user ones.
            string[] browsers = {
                Path.Combine(progX86, @"Microsoft\Edge\Application\msedge.exe"),
                Path.Combine(progX64, @"Microsoft\Edge\Application\msedge.exe"),
                Path.Combine(progX86, @"Google\Chrome\Application\chrome.exe"),
                Path.Combine(progX64, @"Google\Chrome\Application\chrome.exe"),
                Path.Combine(localApp, @"Microsoft\Edge\Application\msedge.exe"),
                Path.Combine(localApp, @"Google\Chrome\Application\chrome.exe")
            };

            string browserExe = null;
            foreach (var b in browsers)
            {
                if (File.Exists(b))
                {
                    browserExe = b;
                    break;
                }
            }

            if (browserExe != null)
            {
                // Replacing quotes with %22 stops a quote in a command-line address from closing
                // the quoted --app value early.
                var psi = new ProcessStartInfo
                {
                    FileName = browserExe,
                    Arguments = "--app=\"" + url.Replace("\"", "%22") + "\" --name=\"Solrotix\"",
                    UseShellExecute = true
                };
                Process.Start(psi);
            }
            else
            {
                // Fallback: Navegador Padrão
                var psi = new ProcessStartInfo(url)
                {
                    UseShellExecute = true
                };
                // Shell execute on the bare address opens it in the default browser as a normal
                // page, without app mode.
                Process.Start(psi);
            }
        }
    }
}
