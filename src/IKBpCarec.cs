/*
 * Declares the COM-visible interface, under a fixed GUID, for setting the endpoint, logging in and
 * the other service operations that KBpCarec carries out by forwarding them to the WCF service.
 * COM clients bind to the GUID and to the method order, so changing either breaks existing
 * clients.
 */
using System;
namespace KBpCarecBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("E5E0D4DB-6936-4E6F-8B98-FCF1B3E6CF3A")]
    public interface IKBpCarec
    {
        void Set_Appserver(string valueA, string valueB);        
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
