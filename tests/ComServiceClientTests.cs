using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ComServiceProxy;
using Xunit;

namespace Tests
{
    public class ComServiceClientTests : IClassFixture<StandInServer>, IDisposable
    {
        readonly StandInServer server;
        readonly ComServiceClient client;
        object owner;

        public ComServiceClientTests(StandInServer server)
        {
            this.server = server;
            client = server.Login("ana");
        }

        public void Dispose()
        {
            client.Dispose();
        }

        /// <summary>
        /// Writes three records, two of which contain "ana". The server splits on '\n' and drops
        /// the empty text after the last newline, so exactly three records are added. Because
        /// AS_ApplyUpdates appends, seeding one provider twice in the shared server would double
        /// its records.
        /// </summary>
        void Seed(string provider)
        {
            int errors;
            client.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes("ana;1\nbeto;2\nana;3\n"), 0, out errors, ref owner);
        }

        [Fact]
        public void ACallBeforeSetAppserver_IsACOMException()
        {
            // Without Set_Appserver the call has no server to reach. The test expects this to
            // surface as COMException, the same type used for server faults.
            Assert.Throws<COMException>(() => new ComServiceClient().BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersDataOrItsMessage()
        {
            // A separate session that never logs in, so its failed login cannot affect the
            // fixture's ana client. The server answers 1 with "Usuario requerido" when the first
            // item is empty, and otherwise echoes the user as the only item of pDataOUT.
            using (var other = server.Connect())
            {
                object data;
                string error;
                Assert.Equal(1, other.ProgramLogin(new object[] { "", "clave" }, out data, out error));
                Assert.Equal("Usuario requerido", error);
                Assert.Equal(0, other.ProgramLogin(new object[] { "eva", "clave" }, out data, out error));
                Assert.Equal(new object[] { "eva" }, data);
            }
        }

        [Fact]
        public void GetRecords_SendsDBNullParamsAsAllAndAValueAsAFilter()
        {
            // Getting all three records back depends on the server matching every record when
            // First yields "". That happens only if DBNull Params arrives as null or as an array
            // whose first item is empty. A Count of -1 skips Take.
            Seed("registros");
            object param = DBNull.Value;
            int count;
            object records = client.AS_GetRecords("registros", -1, out count, 0, null, ref param, ref owner);
            Assert.Equal("ana;1\nbeto;2\nana;3\n", Encoding.UTF8.GetString((byte[])records));
            Assert.Equal(3, count);
            Assert.Equal("", param);

            // With "ana" as the filter, Contains keeps "ana;1" and "ana;3", so count is 2.
            param = "ana";
            records = client.AS_GetRecords("registros", -1, out count, 0, null, ref param, ref owner);
            Assert.Equal("ana;1\nana;3\n", Encoding.UTF8.GetString((byte[])records));
            Assert.Equal(2, count);
            Assert.Equal("", param);
        }

        [Fact]
        public void ApplyUpdates_ReturnsDBNull_AndGetParamsCountsTheRecords()
        {
            int errors;
            object result = client.AS_ApplyUpdates("cambios", Encoding.UTF8.GetBytes("uno\ndos\n"), 0, out errors, ref owner);
            Assert.Equal(DBNull.Value, result);
            Assert.Equal(0, errors);
            Assert.Equal(2, client.AS_GetParams("cambios", ref owner));
        }

        [Fact]
        public void GetProviderNames_ListsTheProviders()
        {
            Seed("nombres");
            // Other tests add providers to the same static dictionary, so this checks membership
            // only, not the whole list.
            Assert.Contains("nombres", ((string)client.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void RowRequest_ReturnsTheFirstMatchingRecord()
        {
            Seed("filas");
            // ";3" matches only "ana;3" among the seeded records. FirstOrDefault takes the first
            // match in insertion order.
            Assert.Equal("ana;3", client.AS_RowRequest("filas", ";3", 0, ref owner));
        }

        [Fact]
        public void DataRequest_SendsDBNullAsAnEmptyItem_AndRejectsAValueThatIsNotAnArray()
        {
            Seed("datos");
            // The server joins the items with commas, so "a,b".
            Assert.Equal("a,b", client.AS_DataRequest("datos", new object[] { "a", "b" }));
            // A null array would make the server's string.Join throw. An empty result therefore
            // means DBNull was sent as an array with no items or a single empty item.
            Assert.Equal("", client.AS_DataRequest("datos", DBNull.Value));
            // A value that is not an array is expected to fail with InvalidCastException, not
            // COMException.
            Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("datos", "a"));
        }

        [Fact]
        public void Execute_ReturnsTheServersParams()
        {
            object param = null;
            Seed("comandos");
            // The server removes every record that contains "ana" and returns how many it removed
            // through Params. That is 2 of the three seeded records.
            client.AS_Execute("comandos", "ana", ref param, ref owner);
            Assert.Equal(2, param);
        }

        [Fact]
        public void Generic_ReturnsTheServersResultAndData()
        {
            object data;
            // The server returns the item count and the items in reverse order: 2 and [b, a].
            Assert.Equal(2, client.Generic(new object[] { "a", "b" }, out data));
            Assert.Equal(new object[] { "b", "a" }, data);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            // The arguments are evaluated left to right, so the server's DateTime.Now is read
            // before the upper bound. Server and test share one clock in this process.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServerWithTheProgramCode()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // The server runs in this process and writes "Salida: ana NOM001" to the shared
            // Console. Redirecting Console.Out captures that line, and the finally restores the
            // console even if the call throws.
            Console.SetOut(output);
            try
            {
                client.ActualizarSalidas("NOM001");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ana NOM001", output.ToString());
        }

        [Fact]
        public void AsignaEmpresa_SetsTheCompanyOfTheProgramPaths()
        {
            // The server stores the company per session, so it applies only to this client.
            // BuscarPathProgramaArreglo then builds company/program.exe for each program.
            client.AsignaEmpresa(new object[] { "empresa1" });
            object paths;
            client.BuscarPathProgramaArreglo(new object[] { "nomina", "rmt" }, "", "", "", out paths);
            Assert.Equal(new object[] { "empresa1/nomina.exe", "empresa1/rmt.exe" }, paths);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersResult()
        {
            // GenerarRMT returns the number of items, 3 here.
            Assert.Equal(3, client.GenerarRMT(new object[] { "2026", "12", "1" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersResultAndData()
        {
            object data;
            string error;
            // Answer returns the first item and Length - 1, so two items give 1. An empty first
            // item gives result 1 and "Sesion vacia" is not used here; the error is "Sentencia
            // vacia".
            Assert.Equal(0, client.EjecutarSQL(new object[] { "UPDATE T SET A = ?", 5 }, out data, out error));
            Assert.Equal(new object[] { "UPDATE T SET A = ?", 1 }, data);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out data, out error));
            Assert.Equal("Sentencia vacia", error);
        }

        [Fact]
        public void Procesar_StartsAProcessThatProgresoFollows()
        {
            object data;
            string error;
            // Procesar stores "liquidacion" in the static Processes dictionary with 2, the count
            // of items after the first. Progreso then finds it and always answers 100.
            Assert.Equal(0, client.Procesar(new object[] { "liquidacion", "a", "b" }, out data, out error));
            Assert.Equal(new object[] { "liquidacion", 2 }, data);
            Assert.Equal(0, client.Progreso(new object[] { "liquidacion" }, out data, out error));
            Assert.Equal(new object[] { "liquidacion", 100 }, data);
        }

        [Fact]
        public void ServerFaults_ReachTheCallerAsCOMExceptionWithTheirMessage()
        {
            // A new session has no user, so RequireLogin faults with "Sesion sin ingreso". The
            // test expects that text as the COMException's Message.
            using (var other = server.Connect())
                Assert.Equal("Sesion sin ingreso", Assert.Throws<COMException>(() => other.BuscarFechaServidor()).Message);
            object param = DBNull.Value;
            int count;
            // Records faults on a provider name that was never written, here "nadie".
            Assert.Equal("Proveedor desconocido: nadie", Assert.Throws<COMException>(
                () => client.AS_GetRecords("nadie", -1, out count, 0, null, ref param, ref owner)).Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            // The class's Dispose disposes this same client a second time after the test, so that
            // second call must not throw either.
            client.Dispose();
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }
    }
}
