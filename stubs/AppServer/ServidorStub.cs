// Stand-in for the application server: a small ServiceHost for the IKGnFlutlWCF contract that computes its answers from what it is sent, so KGnFlutl can be run and tested here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KGnFlutlBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// IncludeExceptionDetailInFaults because Mono sends a FaultException's own message only with it;
    /// no synchronization context, so calls never wait on the thread that opened the host.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true, UseSynchronizationContext = false)]
    public class ServidorStub : IKGnFlutlWCF
    {
        /// <summary>
        /// Records of each provider, shared by all sessions.
        /// </summary>
        private static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        /// <summary>
        /// Last AS_Execute of each provider: { CommandText, Params }.
        /// </summary>
        private static readonly Dictionary<string, object[]> comandos = new Dictionary<string, object[]>();
        private string usuario;
        private string empresa;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorStub));
            ServiceKnownTypesBehavior.Aplicar(host.AddServiceEndpoint(typeof(IKGnFlutlWCF), new NetTcpBinding(), "net.tcp://localhost:" + puerto + "/").Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null)
                return "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
            if (valor is string)
                return "\"" + valor + "\"";
            return valor == null ? "null" : valor.ToString();
        }

        /// <summary>
        /// Writes the call's console line; every operation but ProgramLogin needs a logged-in session.
        /// </summary>
        private void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " usuario=" + usuario + " empresa=" + empresa + " " + Texto(argumentos));
            if (usuario == null && operacion != "ProgramLogin")
                throw new FaultException("Sesion no iniciada, ejecute ProgramLogin");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                    registros[ProviderName] = new List<object>();
                registros[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                List<object> lista = registros[ProviderName];
                object[] resultado = lista.Take(Count == -1 ? lista.Count : Count).ToArray();
                RecsOut = resultado.Length;
                return resultado;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (registros)
                return string.Join(",", registros.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            lock (registros)
                return comandos.ContainsKey(ProviderName) ? comandos[ProviderName][1] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params);
            lock (registros)
                comandos[ProviderName] = new object[] { CommandText, Params };
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty((string)pDataIN[0]))
            {
                pStError = "Usuario vacio, no se puede iniciar sesion";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty((string)pDataIN[0]))
            {
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }
    }
}
