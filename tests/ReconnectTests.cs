/*
 * Checks ComServiceClient after the server restarts, which drops every session and its login. Each
 * test builds its own StandInServer on a new port and aborts it afterwards, so a restart here does
 * not disturb the fixture of the other class. Providers live in a static dictionary and survive
 * the restart. A record read is expected to reconnect and log in again, while the other calls are
 * expected to report the lost connection.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace Tests
{
    public class ReconnectTests : IDisposable
    {
        readonly StandInServer server = new StandInServer();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void AfterARestart_GetRecordsReconnectsAndReplaysTheLogin()
        {
            var client = server.Login("rosa");
            object owner = null;
            int errors;
            client.AS_ApplyUpdates("reconexion", Encoding.UTF8.GetBytes("uno\n"), 0, out errors, ref owner);

            server.Restart();

            object param = DBNull.Value;
            int count;
            // The new session starts without a user, so getting "uno" back shows that the client
            // logged in again as rosa. The record written before the restart remains because the
            // server keeps providers in static state.
            object records = client.AS_GetRecords("reconexion", -1, out count, 0, null, ref param, ref owner);
            Assert.Equal("uno\n", Encoding.UTF8.GetString((byte[])records));
        }

        [Fact]
        public void AfterARestart_CallsThatDoNotRetryReportTheLostConnection()
        {
            // One client per call, since a failing call is expected to renew its own client's
            // session. Sharing a client would hide the loss from the calls that follow.
            var dateClient = server.Login("rosa");
            var loginClient = server.Login("rosa");
            var processClient = server.Login("rosa");
            var applyClient = server.Login("rosa");
            var sqlClient = server.Login("rosa");

            server.Restart();

            const string lost = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
            Assert.EndsWith(lost, Assert.Throws<COMException>(() => dateClient.BuscarFechaServidor()).Message);
            object data;
            string error;
            // ProgramLogin and Procesar report the loss through result 1 and their error text
            // rather than by throwing.
            Assert.Equal(1, loginClient.ProgramLogin(new object[] { "rosa", "clave" }, out data, out error));
            Assert.NotEmpty(error);
            Assert.Equal(1, processClient.Procesar(new object[] { "nomina" }, out data, out error));
            Assert.NotEmpty(error);

            // Updates and statements are not sent again; the renewed session takes the next call.
            object owner = null;
            int errors;
            Assert.EndsWith(lost, Assert.Throws<COMException>(
                () => applyClient.AS_ApplyUpdates("reenvio", Encoding.UTF8.GetBytes("uno\n"), 0, out errors, ref owner)).Message);
            Assert.EndsWith(lost, Assert.Throws<COMException>(
                () => sqlClient.EjecutarSQL(new object[] { "UPDATE T SET A = 1" }, out data, out error)).Message);
            // Records checks the login before the provider. A fault about the unknown provider
            // therefore shows that the renewed session is logged in, and that the update was not
            // replayed.
            Assert.Equal("Proveedor desconocido: reenvio",
                Assert.Throws<COMException>(() => applyClient.AS_GetParams("reenvio", ref owner)).Message);
        }
    }
}
