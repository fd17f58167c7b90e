using System;
using System.ServiceModel;

namespace KBpPmefeBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus",
                    ConfigurationName = "ServiceReference.IKBpPmefeWCF",
                    SessionMode = SessionMode.Required
    )]
    public interface IKBpPmefeWCF
    {
        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/AS_ApplyUpdates",
            ReplyAction = "http://kactus/IKBpPmefeWCF/AS_ApplyUpdatesResponse"),
        ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContract(
        Action = "http://kactus/IKBpPmefeWCF/AS_GetRecords",
        ReplyAction = "http://kactus/IKBpPmefeWCF/AS_GetRecordsResponse"),
        ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(
            string ProviderName,
            int Count,
            out int RecsOut,
            int Options,
            string CommandText,
            ref object[] Params,
            ref object OwnerData
        );
        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/AS_DataRequest",
            ReplyAction = "http://kactus/IKBpPmefeWCF/AS_DataRequestResponse"),
        ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/AS_GetProviderNames",
            ReplyAction = "http://kactus/IKBpPmefeWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/AS_GetParams",
            ReplyAction = "http://kactus/IKBpPmefeWCF/AS_GetParamsResponse"),
        ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/AS_RowRequest",
            ReplyAction = "http://kactus/IKBpPmefeWCF/AS_RowRequestResponse"),
        ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/AS_Execute",
            ReplyAction = "http://kactus/IKBpPmefeWCF/AS_ExecuteResponse"),
        ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/ProgramLogin",
            ReplyAction = "http://kactus/IKBpPmefeWCF/ProgramLoginResponse"),
        ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN,
            out object[] pDataOUT,
            out string pStError);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/Generic",
            ReplyAction = "http://kactus/IKBpPmefeWCF/GenericResponse"),
        ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN,
                out object[] pDataOUT);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/BuscarFechaServidor",
            ReplyAction = "http://kactus/IKBpPmefeWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();
        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/ActualizarSalidas",
            ReplyAction = "http://kactus/IKBpPmefeWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/GenerarRMT",
            ReplyAction = "http://kactus/IKBpPmefeWCF/GenerarRMTResponse"),
        ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/AsignaEmpresa",
            ReplyAction = "http://kactus/IKBpPmefeWCF/AsignaEmpresaResponse"),
        ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/BuscarPathProgramaArreglo",
            ReplyAction = "http://kactus/IKBpPmefeWCF/BuscarPathProgramaArregloResponse"),
        ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(
            object[] pArrPrograma,
            string pStParams,
            string pStTipUsua,
            string pStCodUsua,
            out object[] pDataOUT
        );

        [OperationContract(
            Action = "http://kactus/IKBpPmefeWCF/EjecutarSQL",
            ReplyAction = "http://kactus/IKBpPmefeWCF/EjecutarSQLResponse"),
        ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(
            object[] pDataIN,
            out object[] pDataOUT,
            out string pStError
        );
    }
}
