/*
 * Declares the COM-visible contract, under a fixed interface GUID, through which COM callers point
 * the client at an app server, log in, and send generic, SQL, server-date, company and
 * program-path requests as loosely typed objects.
 */
using System;

namespace KNmMDANEBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("4701C0F9-386F-4F6C-B587-189DE0972EA4")]
    public interface IKNmMDANE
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
