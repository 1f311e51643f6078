/*
 * Declares the COM-visible interface that KGnFlutl implements alongside IAppServer. It covers
 * setting the server host and port, logging in, and forwarding the other service operations, most
 * of which pass data as object variants. The fixed Guid keeps its COM identity stable.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnFlutlBD
{
    [ComVisible(true)]
    [Guid("32D14E1C-51F4-4A33-9AC7-C1C5F85B5279")]
    public interface IKGnFlutl
    {
       void Set_Appserver(string host, string port);
       int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
       int Generic(object pDataIN, out object pDataOUT);
       DateTime BuscarFechaServidor();
       void ActualizarSalidas(string pStCodProg);
       void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
       int GenerarRMT(object pDataIN);
       void AsignaEmpresa(object pDataIN);
       int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);       
    }
}
