/*
 * Tests each KSlCipru operation against the server process that AppServerFixture runs, checking
 * the answers that server computes from the arguments sent. Apart from the login test, each test
 * logs in as ana through Connect, makes one kind of call and compares the out values, the result
 * or the server's printed line. xUnit gives all tests of this class one fixture, so they share one
 * server process and the provider rows that process keeps in memory.
 */
#region Namespaces

using System;
using System.Runtime.InteropServices;
using Xunit;

#endregion

namespace KSlCipruBD.Tests
{
    // one test for each job of KSlCipruBD, against the application server stand-in
    public class JobTests : IClassFixture<AppServerFixture>
    {
        /// <summary>
        /// One instance for the whole class, given by xUnit through IClassFixture.
        /// </summary>
        private readonly AppServerFixture server;

        public JobTests(AppServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLogin_gives_the_login_data_or_the_refusal()
        {
            var cipru = server.Open();
            object dataOut;
            string error;

            // An empty password is refused with 1 and the server's text, before the session
            // records any user.
            Assert.Equal(1, cipru.ProgramLogin(new object[] { "luis", "" }, out dataOut, out error));
            Assert.Equal("Login refused: the user and the password are required", error);

            Assert.Equal(0, cipru.ProgramLogin(new object[] { "luis", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis", "Welcome luis" }, dataOut);
        }

        [Fact]
        public void Generic_gives_the_server_answer()
        {
            object dataOut;
            // The server gives back the item count and the items reversed: {"a", 7} yields 2 and
            // {7, "a"}.
            Assert.Equal(2, server.Connect().Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { 7, "a" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_gives_the_server_clock()
        {
            // Server and test share one machine, so a one-minute window on either side covers call
            // latency.
            Assert.InRange(server.Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_server()
        {
            server.Connect().ActualizarSalidas("NOM001");
            // The call returns nothing, so the test looks for the server's printed line "operation
            // [user] arguments"; Printed polls 50 times at 100 ms, about five seconds.
            Assert.True(server.Printed("ActualizarSalidas [ana] NOM001"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_gives_a_path_for_each_program()
        {
            object dataOut;
            server.Connect().BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "?a=1", "ADM", "ana", out dataOut);
            // Each path is user type, user code and program joined by slashes, followed by the
            // params text.
            Assert.Equal(new object[] { "ADM/ana/NOM001?a=1", "ADM/ana/NOM002?a=1" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_gives_the_server_answer()
        {
            Assert.Equal(3, server.Connect().GenerarRMT(new object[] { "RMT", 2026, 12 }));
        }

        [Fact]
        public void EjecutarSQL_runs_for_the_company_that_AsignaEmpresa_set()
        {
            var cipru = server.Connect();
            cipru.AsignaEmpresa(new object[] { "ACME" });
            object dataOut;
            string error;
            // The company comes from AsignaEmpresa on the same session; "SELECT * FROM empleados"
            // splits on spaces into 4 words, hence {"ACME", 4}.
            Assert.Equal(0, cipru.EjecutarSQL(new object[] { "SELECT * FROM empleados" }, out dataOut, out error));
            Assert.Equal(new object[] { "ACME", 4 }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void EnviarCorreo_gives_the_server_answer()
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.Connect().EnviarCorreo(new object[] { "luis@acme.test" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana -> luis@acme.test" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void A_provider_reads_back_what_was_written_through_it()
        {
            var cipru = server.Connect();
            int errorCount, recsOut;
            object owner = null, parameters = new object[] { 1 };

            // The null row is not stored and counts as the one error; the server's null result
            // arrives as DBNull.Value.
            Assert.Equal(DBNull.Value, cipru.AS_ApplyUpdates("Clientes", new object[] { "1 ana", null, "2 luis" }, -1, out errorCount, ref owner));
            Assert.Equal(1, errorCount);
            cipru.AS_Execute("Clientes", "UPDATE", ref parameters, ref owner);
            // The server replaces parameters with provider, command and the old value formatted in
            // braces.
            Assert.Equal("Clientes: UPDATE {1}", parameters);

            // Provider names come back as one comma-joined string.
            Assert.Contains("Clientes", ((string)cipru.AS_GetProviderNames()).Split(','));
            // Only the two non-null rows were stored, so the count is 2.
            Assert.Equal(new object[] { "Clientes", 2 }, cipru.AS_GetParams("Clientes", ref owner));
            // The command text filters rows by substring: "luis" matches only "2 luis".
            Assert.Equal(new object[] { "2 luis" }, cipru.AS_GetRecords("Clientes", -1, out recsOut, 0, "luis", ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            // "2 luis" sits at index 1 in the stored rows {"1 ana", "2 luis"}.
            Assert.Equal(1, cipru.AS_RowRequest("Clientes", "2 luis", 1, ref owner));
            Assert.Equal(new object[] { "b", "a" }, cipru.AS_DataRequest("Clientes", new object[] { "a", "b" }));
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            var cipru = server.Connect();
            cipru.Dispose();
            // After Dispose a call fails with a COMException whose message begins with the type
            // name of ObjectDisposedException.
            Assert.StartsWith("System.ObjectDisposedException", Assert.Throws<COMException>(() => cipru.BuscarFechaServidor()).Message);
        }
    }
}
