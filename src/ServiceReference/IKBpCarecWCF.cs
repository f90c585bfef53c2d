namespace KBpCarecBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBpCarecWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKBpCarecWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBpCarecWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/AS_GetRecords", ReplyAction="http://kactus/IKBpCarecWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/AS_DataRequest", ReplyAction="http://kactus/IKBpCarecWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBpCarecWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/AS_GetParams", ReplyAction="http://kactus/IKBpCarecWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/AS_RowRequest", ReplyAction="http://kactus/IKBpCarecWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/AS_Execute", ReplyAction="http://kactus/IKBpCarecWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/ProgramLogin", ReplyAction="http://kactus/IKBpCarecWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/Generic", ReplyAction="http://kactus/IKBpCarecWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBpCarecWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBpCarecWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBpCarecWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/GenerarRMT", ReplyAction="http://kactus/IKBpCarecWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBpCarecWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCarecWCF/EjecutarSQL", ReplyAction="http://kactus/IKBpCarecWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
