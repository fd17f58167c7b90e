/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KBpPmefe implements;
 * parameters are loose Object values so COM clients can pass variants, which the implementation
 * casts to arrays for the service.
 */
using System;
using System.Runtime.InteropServices;


namespace KBpPmefeBD
{
    [ComVisible(true)]
    [Guid("C62DBF00-8A7B-4817-A935-1D612B565F7C")]
    public interface IKBpPmefe
    {
        /// <summary>
        /// Must be called before any other member, since each of them works through the channel
        /// this call creates.
        /// </summary>
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(
            Object p_data_in,
            out object p_data_out,
            out string p_txtError
        );

        int Generic(
            Object pDataIN,
            out object pDataOUT
            );

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(
            object pArrPrograma,
            string pStParams,
            string pStTipUsua,
            string pStCodUsua,
            out object pDataOUT
            );
        int GenerarRMT(
            object pDataIN
        );
        void AsignaEmpresa(
            object pDataIN
        );
        int EjecutarSQL(
            object pDataIN,
            out object pDataOUT,
            out string pStError
        );
    }
}
