using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using ComServiceProxy;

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
        /// A client with a session opened.
        /// </summary>
        public ComServiceClient Connect()
        {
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
