/*
 * Starts the stubs/SharePoint/serve script under bash on a free loopback port and polls the page
 * until it answers, so tests get a running server through Url. Both output streams feed one shared
 * buffer, which becomes the error message if startup fails. Dispose sends SIGTERM and waits up to
 * 30 seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ValleTro.SharePoint.Tests
{
    /// <summary>
    /// Runs stubs/SharePoint/serve on a free port for the tests, and stops it after them.
    /// </summary>
    public class ServeFixture : IDisposable
    {
        #region Private Members
        private readonly Process _serve;
        private readonly StringBuilder _output = new StringBuilder();
        private readonly string _url;
        #endregion

        public ServeFixture()
        {
            // Port 0 makes the OS choose a free port; the listener is stopped so the script can
            // bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent directories from the test binaries until one contains the script.
            while (!File.Exists(Path.Combine(root, "stubs", "SharePoint", "serve")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            ProcessStartInfo startInfo = new ProcessStartInfo("bash",
                string.Format("\"{0}\" {1}", Path.Combine(root, "stubs", "SharePoint", "serve"), port));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            _serve = Process.Start(startInfo);
            // The lock is needed because the two handlers run on separate threads; a null Data at
            // end of stream adds an empty line.
            _serve.OutputDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
            _serve.ErrorDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
            _serve.BeginOutputReadLine();
            _serve.BeginErrorReadLine();

            _url = string.Format("http://127.0.0.1:{0}/default.aspx", port);
            // Each failed Open is swallowed and retried every 500 ms until three minutes pass or
            // the process exits.
            for (DateTime end = DateTime.Now.AddMinutes(3); DateTime.Now < end && !_serve.HasExited; Thread.Sleep(500))
            {
                try
                {
                    WebPartPage.Open(_url);
                    return;
                }
                catch (Exception)
                {
                }
            }
            // The caller never receives this object when the constructor throws, so the process is
            // stopped here.
            Dispose();
            throw new InvalidOperationException("serve did not answer:\n" + _output);
        }

        /// <summary>
        /// Address of the web part page.
        /// </summary>
        public string Url
        {
            get { return _url; }
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + _serve.Id).WaitForExit();
            _serve.WaitForExit(30000);
        }
    }
}
