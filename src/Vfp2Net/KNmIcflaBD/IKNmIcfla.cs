/*
 * Declares the COM-visible contract, under a fixed GUID, for KNmIcfla's own calls beyond
 * IAppServer. Most payloads are typed object so COM variants pass through, and KNmIcfla casts them
 * to object[] before forwarding.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmIcflaBD
{
    [Guid("b1f91f45-a144-442e-8898-ec9507d7ae8e")]
    [ComVisible(true)]
    public interface IKNmIcfla
    {
        void Set_Appserver(string servidor, string servicio);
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
