using System;
using System.ServiceModel;

namespace KNmIcflaBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://valrevia", ConfigurationName="ServiceReference.IKNmIcflaWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IAppServerWcf {

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/AS_ApplyUpdates", ReplyAction="http://valrevia/IKNmIcflaWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/AS_GetRecords", ReplyAction="http://valrevia/IKNmIcflaWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName,int Count,out int RecsOut,int Options,string CommandText, ref object[] Params,ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/AS_DataRequest", ReplyAction="http://valrevia/IKNmIcflaWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/AS_GetProviderNames", ReplyAction="http://valrevia/IKNmIcflaWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/AS_GetParams", ReplyAction="http://valrevia/IKNmIcflaWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]    
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/AS_RowRequest", ReplyAction="http://valrevia/IKNmIcflaWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/AS_Execute", ReplyAction="http://valrevia/IKNmIcflaWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/ProgramLogin", ReplyAction="http://valrevia/IKNmIcflaWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/Generic", ReplyAction="http://valrevia/IKNmIcflaWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]    
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/BuscarFechaServidor", ReplyAction="http://valrevia/IKNmIcflaWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/ActualizarSalidas", ReplyAction="http://valrevia/IKNmIcflaWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/BuscarPathProgramaArreglo", ReplyAction="http://valrevia/IKNmIcflaWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/GenerarRMT", ReplyAction="http://valrevia/IKNmIcflaWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/AsignaEmpresa", ReplyAction="http://valrevia/IKNmIcflaWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmIcflaWCF/EjecutarSQL", ReplyAction="http://valrevia/IKNmIcflaWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
