/*
 * Exposes to COM clients a class that relays each call to a WCF service channel and turns failures
 * into COMException. Set_Appserver has to run first, since it stores host and port and builds the
 * channel. ProgramLogin stores the login input it receives. On a CommunicationException, the AS_
 * methods other than AS_Execute, and also EjecutarSQL, call InicializaServer. That rebuilds the
 * channel from the stored host and port, replays the stored login, and then the call is repeated
 * once. FaultException messages pass through unchanged; most other exceptions become messages that
 * start with the exception type name.
 */
#region Namespaces

using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KSlCipruBD.ServiceReference;

#endregion

namespace KSlCipruBD
{
    // COM facade that forwards the application server calls to the WCF service
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("EFCE3F4F-4879-4F16-9899-DAE55FAC8637")]
    [ProgId("KSlCipruBD.KSlCipru")]
    public class KSlCipru : IKSlCipru, Midas.IAppServer, IDisposable
    {
        #region Members

        // channel to the remote service
        private IAppServerWcfContract service;

        // last login data, kept to log in again after a reconnection
        private object g_data_in;
        /// <summary>
        /// Used only as out targets when InicializaServer replays the login; g_Txterror then holds
        /// the text that InicializaServer throws when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        // last values used to locate the server
        private string g_host;
        private string g_port;

        /// <summary>
        /// Put right after the exception type name when a timeout or lost connection is reported.
        /// The AS_ methods and Generic add it with no separator; BuscarFechaServidor and the
        /// members after it put two spaces before it.
        /// </summary>
        private string inactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #endregion

        #region Constructors

        /// <summary>
        /// COM needs this public parameterless constructor to create the object. The service field
        /// stays null until Set_Appserver runs, so a call made before that throws
        /// NullReferenceException inside the try and comes back to the caller as a COMException.
        /// </summary>
        public KSlCipru()
        {
        }

        #endregion

        #region IAppServer

        /// <summary>
        /// Retried once after a dropped connection, with a reconnect and new login; an exception on
        /// the retry reaches the COM client without being wrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            }
            catch (FaultException fault)
            {
                // A fault is an error reported by the server itself, so only its message is passed
                // on and no reconnect is tried.
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in again. If that login returns 1, the
                // COMException thrown by InicializaServer ends the call before the retry on the
                // next line runs.
                InicializaServer();
                result = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                // Not retried: the server may still have applied the delta.
                throw new COMException(timeout.GetType().FullName + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

            // A null result from the service goes back to the COM client as DBNull.Value instead
            // of null.
            return result ?? DBNull.Value;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes an empty string, and the line below wraps any non-array value as the
            // only element. For example, DBNull gives {""}, 7 gives {7}, and an object[] is passed
            // as it is.
            if (Params is DBNull)
                Params = "";

            // the service expects an array of parameters
            var paramArray = Params as object[] ?? new object[] { Params };

            object result;
            try
            {
                // paramArray is passed by ref, but whatever the service puts in it is not copied
                // back into Params.
                result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
            }
            catch (TimeoutException)
            {
                // Only this method treats a timeout like a dropped connection: it reconnects, logs
                // in again and retries once. Other methods report a timeout as an inactivity error
                // instead.
                InicializaServer();
                result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

            // After every call that succeeds, the caller gets an empty string back in Params,
            // whatever the service returned in paramArray.
            Params = "";
            return result;
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull is sent as {""}; any other value has to be an object[] already. This cast
            // runs before the try, so an InvalidCastException reaches the caller without being
            // turned into a COMException.
            var dataArray = Data is DBNull ? new object[] { "" } : (object[])Data;

            try
            {
                return service.AS_DataRequest(ProviderName, dataArray);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect and single retry as in AS_ApplyUpdates. An exception thrown by
                // the retried call is not wrapped.
                InicializaServer();
                return service.AS_DataRequest(ProviderName, dataArray);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return service.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_GetProviderNames();
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed as it is, with none of the DBNull mapping used by AS_DataRequest.
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                service.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                // AS_Execute does not reconnect after a dropped connection; it reports the
                // exception's own message, without the type name.
                throw new COMException(communication.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKSlCipru

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, even if the call then fails, so that InicializaServer
                // replays the most recent login input.
                g_data_in = p_data_in;
                object[] dataOut;
                // The cast is inside the try, so a non-array input ends in the last catch and
                // becomes a COMException that carries only the message.
                var result = service.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                // Unlike the other members, connection and timeout failures here do not throw. The
                // method returns 0, puts a boxed 0 in p_data_out and puts the message in
                // p_txtError. Because InicializaServer throws only on a result of 1, an
                // unreachable server during a relogin does not stop the retry that follows it.
                p_data_out = 0;
                p_txtError = communication.Message;
                return 0;
            }
            catch (TimeoutException timeout)
            {
                p_data_out = 0;
                p_txtError = timeout.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Unlike most other members, the exception type name is left out of this message.
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull is mapped to {""} as in AS_DataRequest. Any other value is cast before the
            // try, so a non-array value fails outside the exception mapping.
            var dataIn = pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN;

            try
            {
                object[] dataOut;
                var result = service.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                // No reconnect is tried here; a dropped connection is reported to the caller as
                // the inactivity message.
                throw new COMException(communication.GetType().FullName + inactivityMessage);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return service.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                // From this method on, the type name and the text are separated by two spaces.
                throw new COMException(communication.GetType().FullName + "  " + inactivityMessage);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                service.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + inactivityMessage);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] dataOut;
                // The service's out array is copied to the COM out parameter only when the call
                // succeeds; every failure path throws instead.
                service.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + inactivityMessage);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // A non-array pDataIN makes the cast throw inside the try, and the caller gets
                // "System.InvalidCastException", two spaces and the cast message.
                return service.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + inactivityMessage);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                service.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + inactivityMessage);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Declared outside the try so that both the first call and the retry in the
            // CommunicationException catch can assign them. pDataOUT is then set once, after the
            // try.
            object[] dataOut;
            int result;
            try
            {
                // Retried once after a reconnect on a dropped connection; a failure on the retry
                // escapes unwrapped.
                result = service.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry casts pDataIN again and sends the same input on the rebuilt channel.
                result = service.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
            }
            catch (TimeoutException timeout)
            {
                // Not retried: the server may still have run the statement.
                throw new COMException(timeout.GetType().FullName + "  " + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

            pDataOUT = dataOut;
            return result;
        }

        public int EnviarCorreo(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] dataOut;
                // There is no retry here; the out array is copied to pDataOut only after a
                // successful call.
                var result = service.EnviarCorreo((object[])pDataIn, out dataOut, out pStError);
                pDataOut = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + inactivityMessage);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + inactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            // Aborts the previous channel, which may have faulted, before replacing it; the values
            // are kept so InicializaServer can rebuild it.
            if (service != null)
                ((IClientChannel)service).Abort();
            // Builds a new channel for the given host and port and replaces the field, so every
            // later call, including retries, uses this channel.
            service = new KactusDiscovery.ServiceWrapper<IAppServerWcfContract>(valueA, valueB).Channel;
        }

        #endregion

        #region Methods

        // reconnects to the server and logs in again with the last login data
        private void InicializaServer()
        {
            // Uses the host and port from the last Set_Appserver call and aborts the current
            // channel, whose state is unknown after the communication error.
            Set_Appserver(g_host, g_port);
            // Logs in again with the stored input, and a result of 1 throws with the returned
            // error text. A result of 0 from ProgramLogin's own connection handling does not
            // throw, so the caller's retry still runs, and any failure in that retry reaches the
            // COM client unwrapped.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Dispose()
        {
            // If Set_Appserver never ran, there is no channel to release.
            if (service == null)
                return;

            var channel = (IClientChannel)service;
            // WCF throws when Close is called on a faulted channel, so a faulted channel is
            // aborted instead.
            if (channel.State == CommunicationState.Faulted)
            {
                channel.Abort();
                return;
            }

            // Close ends the session gracefully; the contract declares SessionMode.Required.
            channel.Close();
        }

        #endregion
    }
}
