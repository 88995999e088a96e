/*
 * Declares the COM-visible method set, under a fixed interface GUID, that KNmRubro exposes beside
 * IAppServer. Each method takes COM-friendly object and string arguments, which KNmRubro casts to
 * object arrays and forwards to the service channel.
 */
using Midas;
using System;
using System.Runtime.InteropServices;

namespace KNmRubroBD
{
    [ComVisible(true), Guid("9A2A8FB9-280A-4CCE-A510-C422EA524F26")]
    public interface IKNmRubro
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
