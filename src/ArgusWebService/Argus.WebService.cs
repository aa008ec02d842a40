namespace RenleRio.ArgusWebService
{
#pragma warning disable 1591

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class getAddressResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getAddressResponseBody()
        {
        }

        public getAddressResponseBody(string @return)
        {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getVersionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getVersion", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getVersionRequestBody Body;

        public getVersionRequest()
        {
        }

        public getVersionRequest(RenleRio.ArgusWebService.getVersionRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class getVersionRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public getVersionRequestBody()
        {
        }

        public getVersionRequestBody(string sessionID)
        {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getVersionResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getVersionResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getVersionResponseBody Body;

        public getVersionResponse()
        {
        }

        public getVersionResponse(RenleRio.ArgusWebService.getVersionResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class getVersionResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getVersionResponseBody()
        {
        }

        public getVersionResponseBody(string @return)
        {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class disconnectFromAPIResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "disconnectFromAPIResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.disconnectFromAPIResponseBody Body;

        public disconnectFromAPIResponse()
        {
        }

        public disconnectFromAPIResponse(RenleRio.ArgusWebService.disconnectFromAPIResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getAddressFieldListRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getAddressFieldList", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getAddressFieldListRequestBody Body;

        public getAddressFieldListRequest()
        {
        }

        public getAddressFieldListRequest(RenleRio.ArgusWebService.getAddressFieldListRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class getAddressFieldListRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string sessionID;

        public getAddressFieldListRequestBody()
        {
        }

        public getAddressFieldListRequestBody(string sessionID)
        {
            this.sessionID = sessionID;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public partial class getAddressFieldListResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name = "getAddressFieldListResponse", Namespace = "http://ArgusWebServiceAPI/", Order = 0)]
        public RenleRio.ArgusWebService.getAddressFieldListResponseBody Body;

        public getAddressFieldListResponse()
        {
        }

        public getAddressFieldListResponse(RenleRio.ArgusWebService.getAddressFieldListResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class getAddressFieldListResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string @return;

        public getAddressFieldListResponseBody()
        {
        }

        public getAddressFieldListResponseBody(string @return)
        {
            this.@return = @return;
        }
    }
#pragma warning restore 1591
}
