// Stand-in for the application server behind IAppServerWcfContract, a whole server program that is
// not rebuilt here. It serves the contract over net.tcp with one instance per session, keeps the
// providers' rows in memory, and answers each call from what the call sent.
// Start: mono AppServer.exe HOST PORT (HOST on this machine's loopback, such as 127.0.0.1).

#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KSlCipruBD.ServiceReference;

#endregion

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerSession : IAppServerWcfContract
    {
        #region Members

        // rows of each provider, shared by all sessions
        private static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();

        private string user;
        private string company = "";

        #endregion

        #region Methods

        public static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(AppServerSession));
            var endpoint = host.AddServiceEndpoint(typeof(IAppServerWcfContract), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + args[0] + ":" + args[1] + "/" + nameof(IAppServerWcfContract));
            KnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            Console.WriteLine("AppServer stand-in listening on " + endpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }

        // prints the call, or refuses it when the session has not logged in
        private void Log(string operation, params object[] got)
        {
            if (user == null)
                throw new FaultException(operation + ": the session has not logged in");
            Console.WriteLine(operation + " [" + user + "] " + string.Join(", ", got.Select(Show)));
        }

        private static string Show(object value)
        {
            var items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", items.Select(Show)) + "}";
        }

        private static List<object> Rows(string providerName)
        {
            List<object> rows;
            if (!providers.TryGetValue(providerName, out rows))
                providers[providerName] = rows = new List<object>();
            return rows;
        }

        #endregion

        #region IAppServerWcfContract

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var login = pDataIN.Select(Convert.ToString).ToArray();
            Console.WriteLine("ProgramLogin [" + login[0] + "] " + pDataIN.Length + " items");
            pDataOUT = null;
            if (login[0] == "" || login[1] == "")
            {
                pStError = "Login refused: the user and the password are required";
                return 1;
            }

            user = login[0];
            pDataOUT = new object[] { user, "Welcome " + user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(pStTipUsua + "/" + pStCodUsua + "/" + program + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN);
            var sql = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { company, sql.Split(' ').Length };
            pStError = sql.Trim() == "" ? "No SQL text to run" : "";
            return pStError == "" ? 0 : 1;
        }

        public int EnviarCorreo(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("EnviarCorreo", pDataIn);
            pDataOut = new object[] { user + " -> " + pDataIn[0] };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            var delta = (object[])Delta;
            lock (providers)
                Rows(ProviderName).AddRange(delta.Where(row => row != null));
            ErrorCount = delta.Count(row => row == null);
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, CommandText, Params);
            object[] records;
            lock (providers)
                records = Rows(ProviderName).Where(row => Convert.ToString(row).Contains(CommandText)).ToArray();
            if (Count >= 0)
                records = records.Take(Count).ToArray();
            RecsOut = records.Length;
            Params = new object[] { RecsOut };
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return Data.Reverse().ToArray();
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            // the contract gives this operation no known types, so the names travel as one text
            lock (providers)
                return string.Join(",", providers.Keys.OrderBy(name => name));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            lock (providers)
                return new object[] { ProviderName, Rows(ProviderName).Count };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType);
            lock (providers)
                return Rows(ProviderName).IndexOf(Row);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params);
            Params = ProviderName + ": " + CommandText + " " + Show(Params);
        }

        #endregion
    }
}
