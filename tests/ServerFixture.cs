/*
 * Runs CtrlServer.exe from the test assembly's folder as a child process, waits until its port
 * accepts connections, and on Dispose kills it and deletes the geo table.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CyveTra.Core;

namespace CyveTra.Tests
{
    // Starts the control server stand-in on a free loopback port, knowing alice/secret, the test
    // host's own build, and a geo table with key "key" and secret "shh".
    public class ServerFixture : IDisposable
    {
        public readonly int Port;
        readonly string table = Path.GetTempFileName();
        readonly Process server;

        public ServerFixture()
        {
            Port = FreePort();
            File.WriteAllText(table, "1.0.0.0,1.255.255.255,AU,Sydney\n4.2.2.0,4.2.2.255,US,Broomfield\n");
            string exe = Path.Combine(Path.GetDirectoryName(typeof(ServerFixture).Assembly.Location), "CtrlServer.exe");
            ProcessStartInfo psi = new ProcessStartInfo(exe, Port + " " + App.Build + " alice:secret \"" + table + "\" key shh");
            psi.UseShellExecute = false;
            server = Process.Start(psi);
            // Up to 100 tries 100 ms apart, about 10 seconds; the first connection that succeeds
            // ends the wait.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new Exception("control server stand-in did not start");
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, and stopping the listener releases it, so
            // the caller can bind it or, as the tests do, use it as an address where nothing
            // listens.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            server.Kill();
            File.Delete(table);
        }
    }
}
