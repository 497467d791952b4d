/*
 * Checks the rules that KSlCipru's calls depend on, against the server process its own
 * AppServerFixture runs: a server fault surfaces as a COMException carrying the fault text,
 * clients made before a server restart behave in set ways on their first call, and DBNull or null
 * arguments reach the server as empty strings. The restart test kills the process and starts a new
 * one on the same port, so every session and provider row written before it is gone afterwards.
 */
#region Namespaces

using System;
using System.Runtime.InteropServices;
using Xunit;

#endregion

namespace KSlCipruBD.Tests
{
    // the rules that the jobs rest on: faults, reconnection after a restart, argument handling
    public class RuleTests : IClassFixture<AppServerFixture>
    {
        /// <summary>
        /// Expected tail of the messages for calls that time out after the restart.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        private readonly AppServerFixture server;

        public RuleTests(AppServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void A_server_fault_comes_back_with_its_message()
        {
            var cipru = server.Open();
            object dataOut;
            // Generic before any login makes the server throw a fault, whose text is expected as
            // the COMException message unchanged.
            Assert.Equal("Generic: the session has not logged in",
                Assert.Throws<COMException>(() => cipru.Generic(new object[] { "a" }, out dataOut)).Message);
        }

        // Mono fails the first call over a dropped connection with a TimeoutException, so each
        // client below makes its first call after the restart; the writes report the timeout
        // rather than being sent again, since a timed-out write may have been applied.
        [Fact]
        public void After_a_restart_only_the_retried_calls_log_in_again()
        {
            // Six clients, all logged in before the restart; each one makes a different first call
            // after it.
            var getRecords = server.Connect();
            var ejecutarSQL = server.Connect();
            var applyUpdates = server.Connect();
            var generic = server.Connect();
            var login = server.Connect();
            var refused = server.Connect();
            object dataOut, owner = null, parameters = DBNull.Value;
            string error;
            int errorCount, recsOut;
            // This client's last login has an empty password, and its refusal text is what its
            // read is expected to fail with after the restart.
            refused.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error);
            server.Restart();

            // A read on the provider Vacio, which has no rows, is expected to succeed with an
            // empty result.
            Assert.Empty((object[])getRecords.AS_GetRecords("Vacio", -1, out recsOut, 0, "", ref parameters, ref owner));
            // The messages are compared exactly: this one has two spaces between the exception
            // name and the text, the two below have none.
            Assert.Equal("System.TimeoutException  " + Inactivity,
                Assert.Throws<COMException>(() => ejecutarSQL.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
            Assert.Equal("System.TimeoutException" + Inactivity,
                Assert.Throws<COMException>(() => applyUpdates.AS_ApplyUpdates("Vacio", new object[] { "fila" }, -1, out errorCount, ref owner)).Message);
            Assert.Equal("System.TimeoutException" + Inactivity,
                Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out dataOut)).Message);
            // ProgramLogin is expected to return 0, with a non-empty error and dataOut equal to 0
            // rather than the server's login data.
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.NotEmpty(error);
            Assert.Equal(0, dataOut);
            Assert.Equal("Login refused: the user and the password are required",
                Assert.Throws<COMException>(() => refused.AS_GetRecords("Vacio", -1, out recsOut, 0, "", ref parameters, ref owner)).Message);
        }

        [Fact]
        public void DBNull_and_null_arguments_are_sent_as_empty_strings()
        {
            var cipru = server.Connect();
            object dataOut, owner = null, parameters = DBNull.Value;
            int errorCount, recsOut;
            cipru.AS_ApplyUpdates("Notas", new object[] { "nota" }, -1, out errorCount, ref owner);

            // DBNull arrives as {""}, so the server counts 1 item and gives back {""}.
            Assert.Equal(1, cipru.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(new object[] { "" }, cipru.AS_DataRequest("Notas", DBNull.Value));
            // A null command text arrives as "", which every row contains, so "nota" is returned.
            Assert.Equal(new object[] { "nota" }, cipru.AS_GetRecords("Notas", -1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal("", parameters);
        }
    }
}
