namespace KGnActivBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKGnActivWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
    public interface IKGnActivWCF
    {
        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKGnActivWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/AS_GetRecords", ReplyAction = "http://kactus/IKGnActivWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/AS_DataRequest", ReplyAction = "http://kactus/IKGnActivWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKGnActivWCF/AS_GetProviderNamesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/AS_GetParams", ReplyAction = "http://kactus/IKGnActivWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/AS_RowRequest", ReplyAction = "http://kactus/IKGnActivWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/AS_Execute", ReplyAction = "http://kactus/IKGnActivWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/ProgramLogin", ReplyAction = "http://kactus/IKGnActivWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/Generic", ReplyAction = "http://kactus/IKGnActivWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKGnActivWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKGnActivWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKGnActivWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/GenerarRMT", ReplyAction = "http://kactus/IKGnActivWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKGnActivWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnActivWCF/EjecutarSQL", ReplyAction = "http://kactus/IKGnActivWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
