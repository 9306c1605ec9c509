/*
 * Declares the COM-visible interface through which COM callers reach the service operations other
 * than the IAppServer ones; ComServiceClient implements it by forwarding each call to its WCF
 * channel.
 */
using System;
using System.Runtime.InteropServices;

namespace ComServiceProxy
{
    /// <summary>
    /// Changing the Guid or the order of members breaks early-bound COM clients built against this
    /// layout.
    /// </summary>
    [ComVisible(true)]
    [Guid("9D782C00-4776-4ED6-9D6F-B275EC7E693D")]
    public interface IComServiceClient
    {
        void Set_Appserver(string server, string service);
        /// <summary>
        /// A return of 1 means login failed, a lost connection or timeout included, with the
        /// message in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
