// Stand-in for the payroll application server: each call is answered from its input and from
// in-memory state, the providers and processes shared by all sessions, the user and company
// kept per session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using ComServiceProxy.ServiceReference;

namespace Server
{
    // Mono passes a FaultException's message on to the client only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IWcfService
    {
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, int> Processes = new Dictionary<string, int>();

        string user;
        string company;

        static string First(object[] data)
        {
            return data != null && data.Length > 0 ? Convert.ToString(data[0]) : "";
        }

        void RequireLogin()
        {
            if (string.IsNullOrEmpty(user))
                throw new FaultException("Sesion sin ingreso");
        }

        List<string> Records(string ProviderName)
        {
            RequireLogin();
            List<string> records;
            if (!Providers.TryGetValue(ProviderName, out records))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            lock (Providers)
            {
                List<string> records;
                if (!Providers.TryGetValue(ProviderName, out records))
                    Providers[ProviderName] = records = new List<string>();
                records.AddRange(Encoding.UTF8.GetString((byte[])Delta).Split('\n').Where(line => line != ""));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string filter = First(Params);
            lock (Providers)
            {
                IEnumerable<string> found = Records(ProviderName).Where(record => record.Contains(filter));
                if (Count >= 0)
                    found = found.Take(Count);
                List<string> records = found.ToList();
                RecsOut = records.Count;
                return Encoding.UTF8.GetBytes(string.Concat(records.Select(record => record + "\n")));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (Providers)
                Records(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            lock (Providers)
                return string.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Providers)
                return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Providers)
                return Records(ProviderName).FirstOrDefault(record => record.Contains(Convert.ToString(Row)));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Providers)
            {
                List<string> records = Records(ProviderName);
                if (string.IsNullOrEmpty(CommandText))
                    throw new FaultException("Comando vacio");
                Params = records.RemoveAll(record => record.Contains(CommandText));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (First(pDataIN) == "")
            {
                pStError = "Usuario requerido";
                return 1;
            }
            user = First(pDataIN);
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("Salida: " + user + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(program => (object)(company + "/" + program + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            Console.WriteLine("RMT: " + string.Join(", ", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = First(pDataIN);
            Console.WriteLine("Empresa: " + company);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            return Answer(pDataIN, "Sentencia vacia", pDataIN.Length - 1, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            RequireLogin();
            int result = Answer(pDataIn, "Proceso requerido", pDataIn.Length - 1, out pDataOut, out pStError);
            if (result == 0)
                lock (Processes)
                    Processes[First(pDataIn)] = pDataIn.Length - 1;
            return result;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            RequireLogin();
            bool known;
            lock (Processes)
                known = Processes.ContainsKey(First(pDataIn));
            return Answer(known ? pDataIn : null, "Proceso desconocido", 100, out pDataOut, out pStError);
        }

        /// <summary>
        /// 1 and the error when the first item is empty, else 0 and [first item, number].
        /// </summary>
        static int Answer(object[] pDataIn, string error, int number, out object[] pDataOut, out string pStError)
        {
            pDataOut = null;
            pStError = "";
            if (First(pDataIn) == "")
            {
                pStError = error;
                return 1;
            }
            pDataOut = new object[] { First(pDataIn), number };
            return 0;
        }
    }
}
