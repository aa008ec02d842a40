namespace RenleRio.CRSAppServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFullPatientRecord", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetFullPatientRecordRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int SessionID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public int PatientId;
        
        public GetFullPatientRecordRequest() {
        }
        
        public GetFullPatientRecordRequest(int SessionID, int PatientId) {
            this.SessionID = SessionID;
            this.PatientId = PatientId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFullPatientRecordResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetFullPatientRecordResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public GetFullPatientRecordResponse() {
        }
        
        public GetFullPatientRecordResponse(string @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTravelVaccinationsFromRenmera", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class UpdateTravelVaccinationsFromRenmeraRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public object TravelVaccinations;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string PriceHigh;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public string PriceLow;
        
        public UpdateTravelVaccinationsFromRenmeraRequest() {
        }
        
        public UpdateTravelVaccinationsFromRenmeraRequest(object TravelVaccinations, string PriceHigh, string PriceLow) {
            this.TravelVaccinations = TravelVaccinations;
            this.PriceHigh = PriceHigh;
            this.PriceLow = PriceLow;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateTravelVaccinationsFromRenmeraResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class UpdateTravelVaccinationsFromRenmeraResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public bool @return;
        
        public UpdateTravelVaccinationsFromRenmeraResponse() {
        }
        
        public UpdateTravelVaccinationsFromRenmeraResponse(bool @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTravelVaccinationsFile", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetTravelVaccinationsFileRequest {
        
        public GetTravelVaccinationsFileRequest() {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTravelVaccinationsFileResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetTravelVaccinationsFileResponse {
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public byte[] @return;
        
        public GetTravelVaccinationsFileResponse() {
        }
        
        public GetTravelVaccinationsFileResponse(byte[] @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurationInfo", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetConfigurationInfoRequest {
        
        public GetConfigurationInfoRequest() {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurationInfoResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetConfigurationInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public GetConfigurationInfoResponse() {
        }
        
        public GetConfigurationInfoResponse(string @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="MoveFileToDBRootDir", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class MoveFileToDBRootDirRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int FileTypeInt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public bool LeaveIfNoDateChange;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public bool SkipIfNoSourceFile;
        
        public MoveFileToDBRootDirRequest() {
        }
        
        public MoveFileToDBRootDirRequest(int FileTypeInt, bool LeaveIfNoDateChange, bool SkipIfNoSourceFile) {
            this.FileTypeInt = FileTypeInt;
            this.LeaveIfNoDateChange = LeaveIfNoDateChange;
            this.SkipIfNoSourceFile = SkipIfNoSourceFile;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="MoveFileToDBRootDirResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class MoveFileToDBRootDirResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public bool @return;
        
        public MoveFileToDBRootDirResponse() {
        }
        
        public MoveFileToDBRootDirResponse(bool @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadFile", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class DownloadFileRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int FileTypeInt;
        
        public DownloadFileRequest() {
        }
        
        public DownloadFileRequest(int FileTypeInt) {
            this.FileTypeInt = FileTypeInt;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadFileResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class DownloadFileResponse {
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public byte[] @return;
        
        public DownloadFileResponse() {
        }
        
        public DownloadFileResponse(byte[] @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_Execute", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_ExecuteRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ProviderName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string CommandText;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public object Params;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public object OwnerData;
        
        public SAS_ExecuteRequest() {
        }
        
        public SAS_ExecuteRequest(string ProviderName, string CommandText, object Params, object OwnerData) {
            this.ProviderName = ProviderName;
            this.CommandText = CommandText;
            this.Params = Params;
            this.OwnerData = OwnerData;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_ExecuteResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_ExecuteResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public object Params;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object OwnerData;
        
        public SAS_ExecuteResponse() {
        }
        
        public SAS_ExecuteResponse(object Params, object OwnerData) {
            this.Params = Params;
            this.OwnerData = OwnerData;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_RowRequest", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_RowRequestRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ProviderName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object Row;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public int RequestType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public object OwnerData;
        
        public SAS_RowRequestRequest() {
        }
        
        public SAS_RowRequestRequest(string ProviderName, object Row, int RequestType, object OwnerData) {
            this.ProviderName = ProviderName;
            this.Row = Row;
            this.RequestType = RequestType;
            this.OwnerData = OwnerData;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_RowRequestResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_RowRequestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public object OwnerData;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object @return;
        
        public SAS_RowRequestResponse() {
        }
        
        public SAS_RowRequestResponse(object OwnerData, object @return) {
            this.OwnerData = OwnerData;
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_GetParams", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_GetParamsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ProviderName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object OwnerData;
        
        public SAS_GetParamsRequest() {
        }
        
        public SAS_GetParamsRequest(string ProviderName, object OwnerData) {
            this.ProviderName = ProviderName;
            this.OwnerData = OwnerData;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_GetParamsResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_GetParamsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public object OwnerData;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object @return;
        
        public SAS_GetParamsResponse() {
        }
        
        public SAS_GetParamsResponse(object OwnerData, object @return) {
            this.OwnerData = OwnerData;
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_GetProviderNames", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_GetProviderNamesRequest {
        
        public SAS_GetProviderNamesRequest() {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_GetProviderNamesResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_GetProviderNamesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("return")]
        public string[] @return;
        
        public SAS_GetProviderNamesResponse() {
        }
        
        public SAS_GetProviderNamesResponse(string[] @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_DataRequest", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_DataRequestRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ProviderName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object Data;
        
        public SAS_DataRequestRequest() {
        }
        
        public SAS_DataRequestRequest(string ProviderName, object Data) {
            this.ProviderName = ProviderName;
            this.Data = Data;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_DataRequestResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_DataRequestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public object @return;
        
        public SAS_DataRequestResponse() {
        }
        
        public SAS_DataRequestResponse(object @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_GetRecords", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_GetRecordsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ProviderName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public int Count;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public int Options;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public string CommandText;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=4)]
        public object Params;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=5)]
        public object OwnerData;
        
        public SAS_GetRecordsRequest() {
        }
        
        public SAS_GetRecordsRequest(string ProviderName, int Count, int Options, string CommandText, object Params, object OwnerData) {
            this.ProviderName = ProviderName;
            this.Count = Count;
            this.Options = Options;
            this.CommandText = CommandText;
            this.Params = Params;
            this.OwnerData = OwnerData;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_GetRecordsResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_GetRecordsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public object Params;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object OwnerData;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public object @return;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public int RecsOut;
        
        public SAS_GetRecordsResponse() {
        }
        
        public SAS_GetRecordsResponse(object Params, object OwnerData, object @return, int RecsOut) {
            this.Params = Params;
            this.OwnerData = OwnerData;
            this.@return = @return;
            this.RecsOut = RecsOut;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_ApplyUpdates", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_ApplyUpdatesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ProviderName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object Delta;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public int MaxErrors;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public object OwnerData;
        
        public SAS_ApplyUpdatesRequest() {
        }
        
        public SAS_ApplyUpdatesRequest(string ProviderName, object Delta, int MaxErrors, object OwnerData) {
            this.ProviderName = ProviderName;
            this.Delta = Delta;
            this.MaxErrors = MaxErrors;
            this.OwnerData = OwnerData;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SAS_ApplyUpdatesResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SAS_ApplyUpdatesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public object OwnerData;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public object @return;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public int ErrorCount;
        
        public SAS_ApplyUpdatesResponse() {
        }
        
        public SAS_ApplyUpdatesResponse(object OwnerData, object @return, int ErrorCount) {
            this.OwnerData = OwnerData;
            this.@return = @return;
            this.ErrorCount = ErrorCount;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetBlob", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetBlobRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string RequestXML;
        
        public GetBlobRequest() {
        }
        
        public GetBlobRequest(string RequestXML) {
            this.RequestXML = RequestXML;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetBlobResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetBlobResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ResultInfo;
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public byte[] Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public bool @return;
        
        public GetBlobResponse() {
        }
        
        public GetBlobResponse(string ResultInfo, byte[] Data, bool @return) {
            this.ResultInfo = ResultInfo;
            this.Data = Data;
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetBlob", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SetBlobRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string RequestXML;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string ResultInfo;
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public byte[] Data;
        
        public SetBlobRequest() {
        }
        
        public SetBlobRequest(string RequestXML, string ResultInfo, byte[] Data) {
            this.RequestXML = RequestXML;
            this.ResultInfo = ResultInfo;
            this.Data = Data;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetBlobResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class SetBlobResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ResultInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public bool @return;
        
        public SetBlobResponse() {
        }
        
        public SetBlobResponse(string ResultInfo, bool @return) {
            this.ResultInfo = ResultInfo;
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="MoveBlob", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class MoveBlobRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string RequestXML;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string ResultInfo;
        
        public MoveBlobRequest() {
        }
        
        public MoveBlobRequest(string RequestXML, string ResultInfo) {
            this.RequestXML = RequestXML;
            this.ResultInfo = ResultInfo;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="MoveBlobResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class MoveBlobResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string ResultInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public bool @return;
        
        public MoveBlobResponse() {
        }
        
        public MoveBlobResponse(string ResultInfo, bool @return) {
            this.ResultInfo = ResultInfo;
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetBlobInfoForBriefcase", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetBlobInfoForBriefcaseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public System.DateTime _DateFrom;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public System.DateTime _DateTo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public long _TotalFiles;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public long _TotalFilesSize;
        
        public GetBlobInfoForBriefcaseRequest() {
        }
        
        public GetBlobInfoForBriefcaseRequest(System.DateTime _DateFrom, System.DateTime _DateTo, long _TotalFiles, long _TotalFilesSize) {
            this._DateFrom = _DateFrom;
            this._DateTo = _DateTo;
            this._TotalFiles = _TotalFiles;
            this._TotalFilesSize = _TotalFilesSize;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetBlobInfoForBriefcaseResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetBlobInfoForBriefcaseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public long _TotalFiles;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public long _TotalFilesSize;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public bool @return;
        
        public GetBlobInfoForBriefcaseResponse() {
        }
        
        public GetBlobInfoForBriefcaseResponse(long _TotalFiles, long _TotalFilesSize, bool @return) {
            this._TotalFiles = _TotalFiles;
            this._TotalFilesSize = _TotalFilesSize;
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlobUtilChangePatientID", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class BlobUtilChangePatientIDRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int OldPatientID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public int NewPatientID;
        
        public BlobUtilChangePatientIDRequest() {
        }
        
        public BlobUtilChangePatientIDRequest(int OldPatientID, int NewPatientID) {
            this.OldPatientID = OldPatientID;
            this.NewPatientID = NewPatientID;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlobUtilChangePatientIDResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class BlobUtilChangePatientIDResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public bool @return;
        
        public BlobUtilChangePatientIDResponse() {
        }
        
        public BlobUtilChangePatientIDResponse(bool @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlobUtilChangeImageID", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class BlobUtilChangeImageIDRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int PatientId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public int OldImageID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public int NewImageId;
        
        public BlobUtilChangeImageIDRequest() {
        }
        
        public BlobUtilChangeImageIDRequest(int PatientId, int OldImageID, int NewImageId) {
            this.PatientId = PatientId;
            this.OldImageID = OldImageID;
            this.NewImageId = NewImageId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlobUtilChangeImageIDResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class BlobUtilChangeImageIDResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public bool @return;
        
        public BlobUtilChangeImageIDResponse() {
        }
        
        public BlobUtilChangeImageIDResponse(bool @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlobUtilChangeReferralID", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class BlobUtilChangeReferralIDRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int PatientId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public int OldImageID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public int NewImageId;
        
        public BlobUtilChangeReferralIDRequest() {
        }
        
        public BlobUtilChangeReferralIDRequest(int PatientId, int OldImageID, int NewImageId) {
            this.PatientId = PatientId;
            this.OldImageID = OldImageID;
            this.NewImageId = NewImageId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BlobUtilChangeReferralIDResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class BlobUtilChangeReferralIDResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public bool @return;
        
        public BlobUtilChangeReferralIDResponse() {
        }
        
        public BlobUtilChangeReferralIDResponse(bool @return) {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPatientBlobFile", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetPatientBlobFileRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int PatientId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public int NextPatient;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public int LoadPosition;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public int DataSize;
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=4)]
        public byte[] Data;
        
        public GetPatientBlobFileRequest() {
        }
        
        public GetPatientBlobFileRequest(int PatientId, int NextPatient, int LoadPosition, int DataSize, byte[] Data) {
            this.PatientId = PatientId;
            this.NextPatient = NextPatient;
            this.LoadPosition = LoadPosition;
            this.DataSize = DataSize;
            this.Data = Data;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPatientBlobFileResponse", WrapperNamespace="urn:GlobalInterface-IBinaryFile", 
        IsWrapped=true)]
    public partial class GetPatientBlobFileResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public int NextPatient;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public int LoadPosition;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public int DataSize;
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public byte[] Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=4)]
        public bool @return;
        
        public GetPatientBlobFileResponse() {
        }
        
        public GetPatientBlobFileResponse(int NextPatient, int LoadPosition, int DataSize, byte[] Data, bool @return) {
            this.NextPatient = NextPatient;
            this.LoadPosition = LoadPosition;
            this.DataSize = DataSize;
            this.Data = Data;
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class BinaryFileClient : System.ServiceModel.ClientBase<IBinaryFile>, IBinaryFile {
        
        public BinaryFileClient() {
        }
        
        public BinaryFileClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public BinaryFileClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public BinaryFileClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public BinaryFileClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SAS_ApplyUpdatesResponse IBinaryFile.SAS_ApplyUpdates(SAS_ApplyUpdatesRequest request) {
            return base.Channel.SAS_ApplyUpdates(request);
        }
        
        public int SAS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, ref object OwnerData, out object @return) {
            SAS_ApplyUpdatesRequest inValue = new SAS_ApplyUpdatesRequest();
            inValue.ProviderName = ProviderName;
            inValue.Delta = Delta;
            inValue.MaxErrors = MaxErrors;
            inValue.OwnerData = OwnerData;
            SAS_ApplyUpdatesResponse retVal = ((IBinaryFile)(this)).SAS_ApplyUpdates(inValue);
            OwnerData = retVal.OwnerData;
            @return = retVal.@return;
            return retVal.ErrorCount;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SAS_GetRecordsResponse IBinaryFile.SAS_GetRecords(SAS_GetRecordsRequest request) {
            return base.Channel.SAS_GetRecords(request);
        }
        
        public int SAS_GetRecords(string ProviderName, int Count, int Options, string CommandText, ref object Params, ref object OwnerData, out object @return) {
            SAS_GetRecordsRequest inValue = new SAS_GetRecordsRequest();
            inValue.ProviderName = ProviderName;
            inValue.Count = Count;
            inValue.Options = Options;
            inValue.CommandText = CommandText;
            inValue.Params = Params;
            inValue.OwnerData = OwnerData;
            SAS_GetRecordsResponse retVal = ((IBinaryFile)(this)).SAS_GetRecords(inValue);
            Params = retVal.Params;
            OwnerData = retVal.OwnerData;
            @return = retVal.@return;
            return retVal.RecsOut;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SAS_DataRequestResponse IBinaryFile.SAS_DataRequest(SAS_DataRequestRequest request) {
            return base.Channel.SAS_DataRequest(request);
        }
        
        public object SAS_DataRequest(string ProviderName, object Data) {
            SAS_DataRequestRequest inValue = new SAS_DataRequestRequest();
            inValue.ProviderName = ProviderName;
            inValue.Data = Data;
            SAS_DataRequestResponse retVal = ((IBinaryFile)(this)).SAS_DataRequest(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SAS_GetProviderNamesResponse IBinaryFile.SAS_GetProviderNames(SAS_GetProviderNamesRequest request) {
            return base.Channel.SAS_GetProviderNames(request);
        }
        
        public string[] SAS_GetProviderNames() {
            SAS_GetProviderNamesRequest inValue = new SAS_GetProviderNamesRequest();
            SAS_GetProviderNamesResponse retVal = ((IBinaryFile)(this)).SAS_GetProviderNames(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SAS_GetParamsResponse IBinaryFile.SAS_GetParams(SAS_GetParamsRequest request) {
            return base.Channel.SAS_GetParams(request);
        }
        
        public object SAS_GetParams(string ProviderName, ref object OwnerData) {
            SAS_GetParamsRequest inValue = new SAS_GetParamsRequest();
            inValue.ProviderName = ProviderName;
            inValue.OwnerData = OwnerData;
            SAS_GetParamsResponse retVal = ((IBinaryFile)(this)).SAS_GetParams(inValue);
            OwnerData = retVal.OwnerData;
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SAS_RowRequestResponse IBinaryFile.SAS_RowRequest(SAS_RowRequestRequest request) {
            return base.Channel.SAS_RowRequest(request);
        }
        
        public object SAS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            SAS_RowRequestRequest inValue = new SAS_RowRequestRequest();
            inValue.ProviderName = ProviderName;
            inValue.Row = Row;
            inValue.RequestType = RequestType;
            inValue.OwnerData = OwnerData;
            SAS_RowRequestResponse retVal = ((IBinaryFile)(this)).SAS_RowRequest(inValue);
            OwnerData = retVal.OwnerData;
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SAS_ExecuteResponse IBinaryFile.SAS_Execute(SAS_ExecuteRequest request) {
            return base.Channel.SAS_Execute(request);
        }
        
        public void SAS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            SAS_ExecuteRequest inValue = new SAS_ExecuteRequest();
            inValue.ProviderName = ProviderName;
            inValue.CommandText = CommandText;
            inValue.Params = Params;
            inValue.OwnerData = OwnerData;
            SAS_ExecuteResponse retVal = ((IBinaryFile)(this)).SAS_Execute(inValue);
            Params = retVal.Params;
            OwnerData = retVal.OwnerData;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DownloadFileResponse IBinaryFile.DownloadFile(DownloadFileRequest request) {
            return base.Channel.DownloadFile(request);
        }
        
        public byte[] DownloadFile(int FileTypeInt) {
            DownloadFileRequest inValue = new DownloadFileRequest();
            inValue.FileTypeInt = FileTypeInt;
            DownloadFileResponse retVal = ((IBinaryFile)(this)).DownloadFile(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MoveFileToDBRootDirResponse IBinaryFile.MoveFileToDBRootDir(MoveFileToDBRootDirRequest request) {
            return base.Channel.MoveFileToDBRootDir(request);
        }
        
        public bool MoveFileToDBRootDir(int FileTypeInt, bool LeaveIfNoDateChange, bool SkipIfNoSourceFile) {
            MoveFileToDBRootDirRequest inValue = new MoveFileToDBRootDirRequest();
            inValue.FileTypeInt = FileTypeInt;
            inValue.LeaveIfNoDateChange = LeaveIfNoDateChange;
            inValue.SkipIfNoSourceFile = SkipIfNoSourceFile;
            MoveFileToDBRootDirResponse retVal = ((IBinaryFile)(this)).MoveFileToDBRootDir(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetConfigurationInfoResponse IBinaryFile.GetConfigurationInfo(GetConfigurationInfoRequest request) {
            return base.Channel.GetConfigurationInfo(request);
        }
        
        public string GetConfigurationInfo() {
            GetConfigurationInfoRequest inValue = new GetConfigurationInfoRequest();
            GetConfigurationInfoResponse retVal = ((IBinaryFile)(this)).GetConfigurationInfo(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetFullPatientRecordResponse IBinaryFile.GetFullPatientRecord(GetFullPatientRecordRequest request) {
            return base.Channel.GetFullPatientRecord(request);
        }
        
        public string GetFullPatientRecord(int SessionID, int PatientId) {
            GetFullPatientRecordRequest inValue = new GetFullPatientRecordRequest();
            inValue.SessionID = SessionID;
            inValue.PatientId = PatientId;
            GetFullPatientRecordResponse retVal = ((IBinaryFile)(this)).GetFullPatientRecord(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateTravelVaccinationsFromRenmeraResponse IBinaryFile.UpdateTravelVaccinationsFromRenmera(UpdateTravelVaccinationsFromRenmeraRequest request) {
            return base.Channel.UpdateTravelVaccinationsFromRenmera(request);
        }
        
        public bool UpdateTravelVaccinationsFromRenmera(object TravelVaccinations, string PriceHigh, string PriceLow) {
            UpdateTravelVaccinationsFromRenmeraRequest inValue = new UpdateTravelVaccinationsFromRenmeraRequest();
            inValue.TravelVaccinations = TravelVaccinations;
            inValue.PriceHigh = PriceHigh;
            inValue.PriceLow = PriceLow;
            UpdateTravelVaccinationsFromRenmeraResponse retVal = ((IBinaryFile)(this)).UpdateTravelVaccinationsFromRenmera(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTravelVaccinationsFileResponse IBinaryFile.GetTravelVaccinationsFile(GetTravelVaccinationsFileRequest request) {
            return base.Channel.GetTravelVaccinationsFile(request);
        }
        
        public byte[] GetTravelVaccinationsFile() {
            GetTravelVaccinationsFileRequest inValue = new GetTravelVaccinationsFileRequest();
            GetTravelVaccinationsFileResponse retVal = ((IBinaryFile)(this)).GetTravelVaccinationsFile(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetBlobResponse IBinaryFile.GetBlob(GetBlobRequest request) {
            return base.Channel.GetBlob(request);
        }
        
        public bool GetBlob(string RequestXML, out string ResultInfo, out byte[] Data) {
            GetBlobRequest inValue = new GetBlobRequest();
            inValue.RequestXML = RequestXML;
            GetBlobResponse retVal = ((IBinaryFile)(this)).GetBlob(inValue);
            ResultInfo = retVal.ResultInfo;
            Data = retVal.Data;
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetBlobResponse IBinaryFile.SetBlob(SetBlobRequest request) {
            return base.Channel.SetBlob(request);
        }
        
        public bool SetBlob(string RequestXML, ref string ResultInfo, byte[] Data) {
            SetBlobRequest inValue = new SetBlobRequest();
            inValue.RequestXML = RequestXML;
            inValue.ResultInfo = ResultInfo;
            inValue.Data = Data;
            SetBlobResponse retVal = ((IBinaryFile)(this)).SetBlob(inValue);
            ResultInfo = retVal.ResultInfo;
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MoveBlobResponse IBinaryFile.MoveBlob(MoveBlobRequest request) {
            return base.Channel.MoveBlob(request);
        }
        
        public bool MoveBlob(string RequestXML, ref string ResultInfo) {
            MoveBlobRequest inValue = new MoveBlobRequest();
            inValue.RequestXML = RequestXML;
            inValue.ResultInfo = ResultInfo;
            MoveBlobResponse retVal = ((IBinaryFile)(this)).MoveBlob(inValue);
            ResultInfo = retVal.ResultInfo;
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetBlobInfoForBriefcaseResponse IBinaryFile.GetBlobInfoForBriefcase(GetBlobInfoForBriefcaseRequest request) {
            return base.Channel.GetBlobInfoForBriefcase(request);
        }
        
        public bool GetBlobInfoForBriefcase(System.DateTime _DateFrom, System.DateTime _DateTo, ref long _TotalFiles, ref long _TotalFilesSize) {
            GetBlobInfoForBriefcaseRequest inValue = new GetBlobInfoForBriefcaseRequest();
            inValue._DateFrom = _DateFrom;
            inValue._DateTo = _DateTo;
            inValue._TotalFiles = _TotalFiles;
            inValue._TotalFilesSize = _TotalFilesSize;
            GetBlobInfoForBriefcaseResponse retVal = ((IBinaryFile)(this)).GetBlobInfoForBriefcase(inValue);
            _TotalFiles = retVal._TotalFiles;
            _TotalFilesSize = retVal._TotalFilesSize;
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BlobUtilChangePatientIDResponse IBinaryFile.BlobUtilChangePatientID(BlobUtilChangePatientIDRequest request) {
            return base.Channel.BlobUtilChangePatientID(request);
        }
        
        public bool BlobUtilChangePatientID(int OldPatientID, int NewPatientID) {
            BlobUtilChangePatientIDRequest inValue = new BlobUtilChangePatientIDRequest();
            inValue.OldPatientID = OldPatientID;
            inValue.NewPatientID = NewPatientID;
            BlobUtilChangePatientIDResponse retVal = ((IBinaryFile)(this)).BlobUtilChangePatientID(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BlobUtilChangeImageIDResponse IBinaryFile.BlobUtilChangeImageID(BlobUtilChangeImageIDRequest request) {
            return base.Channel.BlobUtilChangeImageID(request);
        }
        
        public bool BlobUtilChangeImageID(int PatientId, int OldImageID, int NewImageId) {
            BlobUtilChangeImageIDRequest inValue = new BlobUtilChangeImageIDRequest();
            inValue.PatientId = PatientId;
            inValue.OldImageID = OldImageID;
            inValue.NewImageId = NewImageId;
            BlobUtilChangeImageIDResponse retVal = ((IBinaryFile)(this)).BlobUtilChangeImageID(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BlobUtilChangeReferralIDResponse IBinaryFile.BlobUtilChangeReferralID(BlobUtilChangeReferralIDRequest request) {
            return base.Channel.BlobUtilChangeReferralID(request);
        }
        
        public bool BlobUtilChangeReferralID(int PatientId, int OldImageID, int NewImageId) {
            BlobUtilChangeReferralIDRequest inValue = new BlobUtilChangeReferralIDRequest();
            inValue.PatientId = PatientId;
            inValue.OldImageID = OldImageID;
            inValue.NewImageId = NewImageId;
            BlobUtilChangeReferralIDResponse retVal = ((IBinaryFile)(this)).BlobUtilChangeReferralID(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetPatientBlobFileResponse IBinaryFile.GetPatientBlobFile(GetPatientBlobFileRequest request) {
            return base.Channel.GetPatientBlobFile(request);
        }
        
        public bool GetPatientBlobFile(int PatientId, ref int NextPatient, ref int LoadPosition, ref int DataSize, ref byte[] Data) {
            GetPatientBlobFileRequest inValue = new GetPatientBlobFileRequest();
            inValue.PatientId = PatientId;
            inValue.NextPatient = NextPatient;
            inValue.LoadPosition = LoadPosition;
            inValue.DataSize = DataSize;
            inValue.Data = Data;
            GetPatientBlobFileResponse retVal = ((IBinaryFile)(this)).GetPatientBlobFile(inValue);
            NextPatient = retVal.NextPatient;
            LoadPosition = retVal.LoadPosition;
            DataSize = retVal.DataSize;
            Data = retVal.Data;
            return retVal.@return;
        }
    }
}
