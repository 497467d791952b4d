#region Namespaces

using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

#endregion

namespace KSlCipruBD.Tests
{
    // runs the application server stand-in on a free loopback port
    public sealed class AppServerFixture : IDisposable
    {
        private Process server;

        public string Port { get; }

        public AppServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        private void Start()
        {
            server = Process.Start(new ProcessStartInfo("mono", "AppServer.exe 127.0.0.1 " + Port)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // the stand-in prints its first line once it listens
            server.StandardOutput.ReadLine();
        }

        public void Restart()
        {
            Dispose();
            Start();
        }

        // creates KSlCipru as the COM client does, connected and logged in
        public KSlCipru Connect()
        {
            var cipru = new KSlCipru();
            cipru.Set_Appserver("127.0.0.1", Port);
            object dataOut;
            string error;
            Assert.Equal(0, cipru.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            return cipru;
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
