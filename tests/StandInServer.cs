using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using ComServiceProxy;
using Xunit;

// Mono's configuration reading is not thread-safe, so hosts are not opened from parallel test classes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The stand-in application server, started in-process on a free port.
    /// </summary>
    public class StandInServer : IDisposable
    {
        public readonly string Address;
        ServiceHost host;

        public StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Server.Program.Start(Address, "AppServer");
        }

        /// <summary>
        /// A client with a session opened. Mono's net.tcp listener can lose a connection that
        /// arrives while another session is closing, so each connection waits a moment first.
        /// </summary>
        public ComServiceClient Connect()
        {
            Thread.Sleep(200);
            var client = new ComServiceClient();
            client.Set_Appserver(Address, "AppServer");
            return client;
        }

        /// <summary>
        /// A client with a session opened and logged in as the given user.
        /// </summary>
        public ComServiceClient Login(string user)
        {
            var client = Connect();
            object data;
            string error;
            client.ProgramLogin(new object[] { user, "clave" }, out data, out error);
            return client;
        }

        public void Restart()
        {
            host.Abort();
            host = Server.Program.Start(Address, "AppServer");
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
