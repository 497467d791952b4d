#region Namespaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

#endregion

namespace KSlCipruBD.Tests
{
    // runs the application server stand-in on a free loopback port and keeps what it prints
    public sealed class AppServerFixture : IDisposable
    {
        private Process server;
        private readonly List<string> lines = new List<string>();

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
            var output = server.StandardOutput;
            output.ReadLine();
            new Thread(() =>
            {
                string line;
                while ((line = output.ReadLine()) != null)
                    lock (lines)
                        lines.Add(line);
            }) { IsBackground = true }.Start();
        }

        public void Restart()
        {
            Dispose();
            Start();
        }

        // creates KSlCipru as the COM client does and points it at the stand-in
        public KSlCipru Open()
        {
            var cipru = new KSlCipru();
            cipru.Set_Appserver("127.0.0.1", Port);
            return cipru;
        }

        // the same, logged in
        public KSlCipru Connect()
        {
            var cipru = Open();
            object dataOut;
            string error;
            Assert.Equal(0, cipru.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            return cipru;
        }

        // whether the stand-in printed the line, waiting a few seconds for it
        public bool Printed(string line)
        {
            for (var i = 0; i < 50; i++, Thread.Sleep(100))
                lock (lines)
                    if (lines.Contains(line))
                        return true;
            return false;
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
