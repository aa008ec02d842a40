// Message contracts of ArgusWebServiceAPI that Argus.WebService.cs, ListAndQueueMessages.cs and RetrieveAndUpdateMessages.cs do not hold;
// members and order as ArgusWebServiceAPIClient fills them (generated-proxy pattern, document/literal bare).
namespace RenleRio.ArgusWebService
{
#pragma warning disable 1591

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getAddressRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getAddress", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getAddressRequestBody Body;

        public getAddressRequest() { }

        public getAddressRequest(RenleRio.ArgusWebService.getAddressRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getAddressRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string addressID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string fields;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 3)]
        public string reserved;

        public getAddressRequestBody() { }

        public getAddressRequestBody(string sessionID, string addressID, string fields, string reserved) {
            this.sessionID = sessionID;
            this.addressID = addressID;
            this.fields = fields;
            this.reserved = reserved;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getAddressResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getAddressResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getAddressResponseBody Body;

        public getAddressResponse() { }

        public getAddressResponse(RenleRio.ArgusWebService.getAddressResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class disconnectFromAPIRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "disconnectFromAPI", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.disconnectFromAPIRequestBody Body;

        public disconnectFromAPIRequest() { }

        public disconnectFromAPIRequest(RenleRio.ArgusWebService.disconnectFromAPIRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class disconnectFromAPIRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public disconnectFromAPIRequestBody() { }

        public disconnectFromAPIRequestBody(string sessionID) {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class disconnectFromAPIResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(Order = 0)]
        public bool @return;

        public disconnectFromAPIResponseBody() { }

        public disconnectFromAPIResponseBody(bool @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getErrorDetailRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getErrorDetail", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getErrorDetailRequestBody Body;

        public getErrorDetailRequest() { }

        public getErrorDetailRequest(RenleRio.ArgusWebService.getErrorDetailRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getErrorDetailRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(Order = 0)]
        public int errorCode;

        public getErrorDetailRequestBody() { }

        public getErrorDetailRequestBody(int errorCode) {
            this.errorCode = errorCode;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getErrorDetailResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getErrorDetailResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getErrorDetailResponseBody Body;

        public getErrorDetailResponse() { }

        public getErrorDetailResponse(RenleRio.ArgusWebService.getErrorDetailResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getErrorDetailResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getErrorDetailResponseBody() { }

        public getErrorDetailResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getExternalAddressLookupListRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getExternalAddressLookupList", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getExternalAddressLookupListRequestBody Body;

        public getExternalAddressLookupListRequest() { }

        public getExternalAddressLookupListRequest(RenleRio.ArgusWebService.getExternalAddressLookupListRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getExternalAddressLookupListRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string lookupType;

        public getExternalAddressLookupListRequestBody() { }

        public getExternalAddressLookupListRequestBody(string sessionID, string lookupType) {
            this.sessionID = sessionID;
            this.lookupType = lookupType;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getExternalAddressLookupListResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getExternalAddressLookupListResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getExternalAddressLookupListResponseBody Body;

        public getExternalAddressLookupListResponse() { }

        public getExternalAddressLookupListResponse(RenleRio.ArgusWebService.getExternalAddressLookupListResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getExternalAddressLookupListResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getExternalAddressLookupListResponseBody() { }

        public getExternalAddressLookupListResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getExternalLookupTypesListRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getExternalLookupTypesList", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getExternalLookupTypesListRequestBody Body;

        public getExternalLookupTypesListRequest() { }

        public getExternalLookupTypesListRequest(RenleRio.ArgusWebService.getExternalLookupTypesListRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getExternalLookupTypesListRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public getExternalLookupTypesListRequestBody() { }

        public getExternalLookupTypesListRequestBody(string sessionID) {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getExternalLookupTypesListResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getExternalLookupTypesListResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getExternalLookupTypesListResponseBody Body;

        public getExternalLookupTypesListResponse() { }

        public getExternalLookupTypesListResponse(RenleRio.ArgusWebService.getExternalLookupTypesListResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getExternalLookupTypesListResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getExternalLookupTypesListResponseBody() { }

        public getExternalLookupTypesListResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getExtractDataTypeLookupListRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getExtractDataTypeLookupList", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getExtractDataTypeLookupListRequestBody Body;

        public getExtractDataTypeLookupListRequest() { }

        public getExtractDataTypeLookupListRequest(RenleRio.ArgusWebService.getExtractDataTypeLookupListRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getExtractDataTypeLookupListRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public getExtractDataTypeLookupListRequestBody() { }

        public getExtractDataTypeLookupListRequestBody(string sessionID) {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getExtractDataTypeLookupListResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getExtractDataTypeLookupListResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getExtractDataTypeLookupListResponseBody Body;

        public getExtractDataTypeLookupListResponse() { }

        public getExtractDataTypeLookupListResponse(RenleRio.ArgusWebService.getExtractDataTypeLookupListResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getExtractDataTypeLookupListResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getExtractDataTypeLookupListResponseBody() { }

        public getExtractDataTypeLookupListResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getMessageFieldListRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getMessageFieldList", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getMessageFieldListRequestBody Body;

        public getMessageFieldListRequest() { }

        public getMessageFieldListRequest(RenleRio.ArgusWebService.getMessageFieldListRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getMessageFieldListRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public getMessageFieldListRequestBody() { }

        public getMessageFieldListRequestBody(string sessionID) {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getMessageFieldListResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getMessageFieldListResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getMessageFieldListResponseBody Body;

        public getMessageFieldListResponse() { }

        public getMessageFieldListResponse(RenleRio.ArgusWebService.getMessageFieldListResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getMessageFieldListResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getMessageFieldListResponseBody() { }

        public getMessageFieldListResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getMessagePayloadRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getMessagePayload", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getMessagePayloadRequestBody Body;

        public getMessagePayloadRequest() { }

        public getMessagePayloadRequest(RenleRio.ArgusWebService.getMessagePayloadRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getMessagePayloadRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string messageIDs;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string extractDataType;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 3)]
        public string reserved;

        public getMessagePayloadRequestBody() { }

        public getMessagePayloadRequestBody(string sessionID, string messageIDs, string extractDataType, string reserved) {
            this.sessionID = sessionID;
            this.messageIDs = messageIDs;
            this.extractDataType = extractDataType;
            this.reserved = reserved;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getMessagePayloadResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getMessagePayloadResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getMessagePayloadResponseBody Body;

        public getMessagePayloadResponse() { }

        public getMessagePayloadResponse(RenleRio.ArgusWebService.getMessagePayloadResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getMessagePayloadResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getMessagePayloadResponseBody() { }

        public getMessagePayloadResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getMessageStatusRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getMessageStatus", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getMessageStatusRequestBody Body;

        public getMessageStatusRequest() { }

        public getMessageStatusRequest(RenleRio.ArgusWebService.getMessageStatusRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getMessageStatusRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string messageID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string returnType;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 3)]
        public string reserved;

        public getMessageStatusRequestBody() { }

        public getMessageStatusRequestBody(string sessionID, string messageID, string returnType, string reserved) {
            this.sessionID = sessionID;
            this.messageID = messageID;
            this.returnType = returnType;
            this.reserved = reserved;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getMessageStatusResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getMessageStatusResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getMessageStatusResponseBody Body;

        public getMessageStatusResponse() { }

        public getMessageStatusResponse(RenleRio.ArgusWebService.getMessageStatusResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getMessageStatusResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getMessageStatusResponseBody() { }

        public getMessageStatusResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getStatusListRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getStatusList", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getStatusListRequestBody Body;

        public getStatusListRequest() { }

        public getStatusListRequest(RenleRio.ArgusWebService.getStatusListRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getStatusListRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public getStatusListRequestBody() { }

        public getStatusListRequestBody(string sessionID) {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getStatusListResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getStatusListResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getStatusListResponseBody Body;

        public getStatusListResponse() { }

        public getStatusListResponse(RenleRio.ArgusWebService.getStatusListResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getStatusListResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getStatusListResponseBody() { }

        public getStatusListResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getSearchTypesListRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getSearchTypesList", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getSearchTypesListRequestBody Body;

        public getSearchTypesListRequest() { }

        public getSearchTypesListRequest(RenleRio.ArgusWebService.getSearchTypesListRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getSearchTypesListRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public getSearchTypesListRequestBody() { }

        public getSearchTypesListRequestBody(string sessionID) {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getSearchTypesListResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getSearchTypesListResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getSearchTypesListResponseBody Body;

        public getSearchTypesListResponse() { }

        public getSearchTypesListResponse(RenleRio.ArgusWebService.getSearchTypesListResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class getSearchTypesListResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getSearchTypesListResponseBody() { }

        public getSearchTypesListResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class initialiseRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "initialise", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.initialiseRequestBody Body;

        public initialiseRequest() { }

        public initialiseRequest(RenleRio.ArgusWebService.initialiseRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class initialiseRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string user;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string password;

        public initialiseRequestBody() { }

        public initialiseRequestBody(string user, string password) {
            this.user = user;
            this.password = password;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class initialiseResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "initialiseResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.initialiseResponseBody Body;

        public initialiseResponse() { }

        public initialiseResponse(RenleRio.ArgusWebService.initialiseResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class initialiseResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public initialiseResponseBody() { }

        public initialiseResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class invokeSendReceiveRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "invokeSendReceive", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.invokeSendReceiveRequestBody Body;

        public invokeSendReceiveRequest() { }

        public invokeSendReceiveRequest(RenleRio.ArgusWebService.invokeSendReceiveRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class invokeSendReceiveRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public invokeSendReceiveRequestBody() { }

        public invokeSendReceiveRequestBody(string sessionID) {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class invokeSendReceiveResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "invokeSendReceiveResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.invokeSendReceiveResponseBody Body;

        public invokeSendReceiveResponse() { }

        public invokeSendReceiveResponse(RenleRio.ArgusWebService.invokeSendReceiveResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class invokeSendReceiveResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(Order = 0)]
        public int @return;

        public invokeSendReceiveResponseBody() { }

        public invokeSendReceiveResponseBody(int @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class listAddressesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "listAddresses", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.listAddressesRequestBody Body;

        public listAddressesRequest() { }

        public listAddressesRequest(RenleRio.ArgusWebService.listAddressesRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class listAddressesResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public listAddressesResponseBody() { }

        public listAddressesResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class listFoldersRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public listFoldersRequestBody() { }

        public listFoldersRequestBody(string sessionID) {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class listFoldersResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public listFoldersResponseBody() { }

        public listFoldersResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class listMessagesResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public listMessagesResponseBody() { }

        public listMessagesResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class queueCDAPackageResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public queueCDAPackageResponseBody() { }

        public queueCDAPackageResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class queueHL7DocumentResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "queueHL7DocumentResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.queueHL7DocumentResponseBody Body;

        public queueHL7DocumentResponse() { }

        public queueHL7DocumentResponse(RenleRio.ArgusWebService.queueHL7DocumentResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class queueHL7DocumentResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public queueHL7DocumentResponseBody() { }

        public queueHL7DocumentResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class removeAddressRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "removeAddress", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.removeAddressRequestBody Body;

        public removeAddressRequest() { }

        public removeAddressRequest(RenleRio.ArgusWebService.removeAddressRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class removeAddressRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string addressIdList;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string reserved;

        public removeAddressRequestBody() { }

        public removeAddressRequestBody(string sessionID, string addressIdList, string reserved) {
            this.sessionID = sessionID;
            this.addressIdList = addressIdList;
            this.reserved = reserved;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class removeAddressResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public removeAddressResponseBody() { }

        public removeAddressResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class retrieveMessageRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string messageID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string fields;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 3)]
        public string reserved;

        public retrieveMessageRequestBody() { }

        public retrieveMessageRequestBody(string sessionID, string messageID, string fields, string reserved) {
            this.sessionID = sessionID;
            this.messageID = messageID;
            this.fields = fields;
            this.reserved = reserved;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class retrieveNewMessagesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "retrieveNewMessages", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.retrieveNewMessagesRequestBody Body;

        public retrieveNewMessagesRequest() { }

        public retrieveNewMessagesRequest(RenleRio.ArgusWebService.retrieveNewMessagesRequestBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class setMessageStatusRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string messageIDs;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string status;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 3)]
        public string reserved;

        public setMessageStatusRequestBody() { }

        public setMessageStatusRequestBody(string sessionID, string messageIDs, string status, string reserved) {
            this.sessionID = sessionID;
            this.messageIDs = messageIDs;
            this.status = status;
            this.reserved = reserved;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class setMessageStatusResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "setMessageStatusResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.setMessageStatusResponseBody Body;

        public setMessageStatusResponse() { }

        public setMessageStatusResponse(RenleRio.ArgusWebService.setMessageStatusResponseBody Body) { this.Body = Body; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class setMessageStatusResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public setMessageStatusResponseBody() { }

        public setMessageStatusResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class switchUserRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string userName;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string password;

        public switchUserRequestBody() { }

        public switchUserRequestBody(string sessionID, string userName, string password) {
            this.sessionID = sessionID;
            this.userName = userName;
            this.password = password;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class switchUserResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public switchUserResponseBody() { }

        public switchUserResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public partial class updateAddressBookRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string addressBookID;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string reserved;

        public updateAddressBookRequestBody() { }

        public updateAddressBookRequestBody(string sessionID, string addressBookID, string reserved) {
            this.sessionID = sessionID;
            this.addressBookID = addressBookID;
            this.reserved = reserved;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class updateAddressBookResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "updateAddressBookResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.updateAddressBookResponseBody Body;

        public updateAddressBookResponse() { }

        public updateAddressBookResponse(RenleRio.ArgusWebService.updateAddressBookResponseBody Body) { this.Body = Body; }
    }
#pragma warning restore 1591
}
