// Does the COM client's part: opens a session with the application server, logs in and asks for
// the server's date. Arguments: server, service, user, password.
using System;
using System.Runtime.InteropServices;
using ComServiceProxy;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            var client = new ComServiceClient();
            client.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            int result = client.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + (result == 0 ? string.Join(",", (object[])data) : error));
            try
            {
                Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
            }
            catch (COMException e)
            {
                Console.WriteLine("BuscarFechaServidor: " + e.Message);
            }
            client.Dispose();
        }
    }
}
