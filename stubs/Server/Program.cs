// Stand-in for the payroll application server: hosts IWcfService at net.tcp://{server}/{service}
// until Enter is pressed.
using System;
using System.ServiceModel;
using ComServiceProxy.ServiceReference;

namespace Server
{
    public static class Program
    {
        public static ServiceHost Start(string server, string service)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IWcfService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + server + "/" + service);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string server = args.Length > 0 ? args[0] : "localhost:8523";
            string service = args.Length > 1 ? args[1] : "AppServer";
            ServiceHost host = Start(server, service);
            Console.WriteLine("Listening at net.tcp://" + server + "/" + service + "; press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }
    }
}
