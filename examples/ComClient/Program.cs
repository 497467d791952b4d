// Does the COM client's part: creates KSlCipru, connects, logs in and makes a few typical calls.
// Usage: mono ComClient.exe HOST PORT USER PASSWORD SQL

#region Namespaces

using System;
using System.Runtime.InteropServices;
using KSlCipruBD;

#endregion

namespace ComClient
{
    public static class Program
    {
        /// <summary>
        /// Reads five arguments in the order of the usage line; with fewer, indexing throws
        /// IndexOutOfRangeException, which the catch below does not take, though finally still
        /// disposes the server.
        /// </summary>
        public static void Main(string[] args)
        {
            // Created before try so that finally can dispose it whatever the later calls do.
            var server = new KSlCipru();
            try
            {
                server.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                var login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                // A nonzero result ends Main before any other call, and the return still passes
                // through finally.
                if (login != 0)
                {
                    Console.WriteLine("ProgramLogin refused: " + login + " " + error);
                    return;
                }
                Console.WriteLine("ProgramLogin: " + Show(dataOut));

                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                // dataOut and error are reused, so the login values are overwritten here.
                var result = server.EjecutarSQL(new object[] { args[4] }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " " + error);

                int errorCount, recsOut;
                object owner = null, parameters = DBNull.Value;
                // Each delta row is a number, a space and a text, such as "1 ana" for user ana;
                // errorCount is not read afterwards.
                server.AS_ApplyUpdates("Clientes", new object[] { "1 " + args[2], "2 " + args[4] }, -1, out errorCount, ref owner);
                var records = server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref owner);
                Console.WriteLine("AS_GetRecords: " + recsOut + " " + Show(records));
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                server.Dispose();
            }
        }

        /// <summary>
        /// Formats nested object arrays recursively in braces, so {"a", {1, 2}} prints as {a, {1,
        /// 2}}; any other value, null included, goes through Convert.ToString.
        /// </summary>
        private static string Show(object value)
        {
            var items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", Array.ConvertAll(items, Show)) + "}";
        }
    }
}
