/*
 * Exposes a COM object that forwards service calls from COM clients to a sessionful WCF service
 * over the single channel held in com. Set_Appserver must run first, since the forwarding methods
 * dereference com. ProgramLogin records its input so InicializaServer can rebuild the channel and
 * repeat the login later. Each forwarding method turns COM variants such as DBNull into the
 * object[] shapes the service contract takes, and turns WCF errors into COMException. Some methods
 * reconnect once and repeat the call after a CommunicationException or TimeoutException; an
 * exception from that repeat leaves the method unwrapped.
 */
using System;
using System.Runtime.InteropServices;
using KGnFlutlBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace KGnFlutlBD
{
    /// <summary>
    /// AutoDual gives COM clients a dual class interface covering the public members, including the
    /// IAppServer methods. The ProgId lets late-bound clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("9BD64520-386D-4CDA-AA16-BD64279D1B3B"), ProgId("KGnFlutlBD.KGnFlutl")]
    public class KGnFlutl: IKGnFlutl, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A forwarding call before that throws
        /// NullReferenceException, which each method's final catch turns into a COMException.
        /// </summary>
        private IKGnFlutlWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, replayed by InicializaServer to log in again on a new
        /// session.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Out targets for the replayed login; only g_Txterror is read, as the text of the
        /// COMException raised when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild the channel to the same address.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Fixed Spanish text telling the user the idle time was exceeded and to log in again.
        /// Several methods report it for timeouts and dropped connections instead of the
        /// exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; 
        public KGnFlutl()
        {            
           
        }

        /// <summary>
        /// Set_Appserver must replace com before ProgramLogin runs, because the contract requires a
        /// session and the login has to be repeated on the new channel. A return of 1 is raised
        /// with the server's error text; any other value counts as success.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Keeps both values so a reconnect can rebuild the channel. It releases the previous
        /// channel as Dispose does before it replaces com.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            Dispose();
            // Only the wrapper's Channel is kept; the wrapper object itself is not stored.
            com = new ServiceWrapper<IKGnFlutlWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }




        /// <summary>
        /// A null result is returned as DBNull.Value so the COM client receives a null variant.
        /// FaultException keeps the service's own message. Other unexpected exceptions put their
        /// full type name directly before the message with no separator, e.g.
        /// "System.InvalidOperationException" followed by the text.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object objeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objeto == null)
                    return DBNull.Value;
                return objeto;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the whole call. This runs inside the catch clause, so an
                // exception thrown here is not caught by the clauses below and reaches the COM
                // caller as is.
                InicializaServer();
                object objeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objeto == null)
                    return DBNull.Value;
                return objeto;
            }
            catch (TimeoutException)
            {
                // The timeout path repeats the same reconnect and retry, with the same
                // null-to-DBNull mapping.
                InicializaServer();
                object objeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objeto == null)
                    return DBNull.Value;
                return objeto;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Normalises COM inputs before the call: a null CommandText becomes "", and Params is
        /// always sent as an array. For example, Params = 5 goes out as {5}, DBNull goes out as
        /// {""}, and an existing object[] is passed through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] arreglo;
            if (Params is object[] && !(Params is DBNull))
                arreglo = (object[])Params;
            else
            {
                arreglo = new object[1];
                arreglo[0] = Params;
            }
            try
            {
                object objeto = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arreglo, ref OwnerData);
                // The caller's Params is reset to "" after each successful call, so values the
                // service writes back into arreglo are not returned.
                Params = "";
                return objeto;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object objeto = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arreglo, ref OwnerData);
                Params = "";
                return objeto;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object objeto = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arreglo, ref OwnerData);
                Params = "";
                return objeto;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Data that is not DBNull must already be an object[]. Anything else throws
        /// InvalidCastException before the try, so it reaches the caller without COMException
        /// wrapping. DBNull is sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arreglo;
            if (Data is DBNull == false)
                arreglo = (object[])Data;
            else
            {
                arreglo = new object[1];
                arreglo[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arreglo);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here; a timeout is not.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arreglo);
            }
            catch (TimeoutException ex)
            {
                // The type name and Message are joined with no space, unlike the later methods
                // that insert two spaces.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Uses the same error mapping as AS_DataRequest: one reconnect on a communication failure,
        /// and Message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);                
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
                 return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Row is passed unchanged. Like AS_GetParams, this method retries only after a
        /// communication failure.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other IAppServer methods, a communication failure here is not retried. No
        /// reconnect happens, and the failure is raised with the exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// p_data_in is stored before the cast, so even a call whose input is not an object[]
        /// replaces the login data that InicializaServer replays. Such a call then fails with
        /// InvalidCastException, raised as COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] arreglo_in = (object[])p_data_in;
                object[] arreglo_out;
                int respuesta = com.ProgramLogin(arreglo_in, out arreglo_out, out p_txtError);
                p_data_out = arreglo_out;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection failures and timeouts do not throw. The method returns 0, sets
                // p_data_out to 0 rather than an array, and puts the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// DBNull input is sent as {""}; any other value must be an object[], and that cast happens
        /// before the try. This method never reconnects: both communication failures and timeouts
        /// report Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arreglo_in;
            if (pDataIN is DBNull)
            {
                arreglo_in = new object[1];
                arreglo_in[0] = "";
            }
            else
                arreglo_in = (object[])pDataIN;
            try
            {
                object[] arreglo_out;
                int respuesta = com.Generic(arreglo_in, out arreglo_out);
                pDataOUT = arreglo_out;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's DateTime as is. From here on, error texts separate the type name
        /// and the message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// pStCodProg is forwarded unchanged, and no failure triggers a reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast sits inside the try, so a pArrPrograma that is not an object[] comes back as a
        /// COMException carrying "System.InvalidCastException" and its message. pDataOUT receives
        /// the service's array only on success.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;

                object[] arreglo_out;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arreglo_out);
                pDataOUT = arreglo_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's integer unchanged; input handling and error mapping follow
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arreglo_in = (object[])pDataIN;
                return com.GenerarRMT(arreglo_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast is inside the try and there is no reconnect, as in GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arreglo_in = (object[])pDataIN;
                com.AsignaEmpresa(arreglo_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other IKGnFlutl methods, this one reconnects once and repeats the query on
        /// communication failures and timeouts.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arreglo_in = (object[])pDataIN;
                object[] arreglo_out;
                int respuesta = com.EjecutarSQL(arreglo_in, out arreglo_out, out pStError);
                pDataOUT = arreglo_out;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // pDataIN is cast again because the try block's variables are out of scope in the
                // catch.
                object[] arreglo_in = (object[])pDataIN;
                object[] arreglo_out;
                int respuesta = com.EjecutarSQL(arreglo_in, out arreglo_out, out pStError);
                pDataOUT = arreglo_out;
                return respuesta;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] arreglo_in = (object[])pDataIN;
                object[] arreglo_out;
                int respuesta = com.EjecutarSQL(arreglo_in, out arreglo_out, out pStError);
                pDataOUT = arreglo_out;
                return respuesta;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// A faulted WCF channel throws on Close, so it must be aborted. Earlier channels were
        /// already released by Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            // The casts rely on com also implementing IClientChannel. While com is null nothing is
            // done, so the first Dispose call from Set_Appserver has no effect.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
}
