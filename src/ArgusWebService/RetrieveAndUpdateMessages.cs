namespace RenleRio.ArgusWebService {
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class updateArgusServiceCategoriesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
        
        public updateArgusServiceCategoriesResponseBody() {}

        public updateArgusServiceCategoriesResponseBody(string @return) {
            this.@return = @return;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class retrieveNewMessagesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
        
        public retrieveNewMessagesResponseBody() {}

        public retrieveNewMessagesResponseBody(string @return) {
            this.@return = @return;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class updateAddressBookResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
        
        public updateAddressBookResponseBody() {}

        public updateAddressBookResponseBody(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class retrieveMessageResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="retrieveMessageResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.retrieveMessageResponseBody Body;
        
        public retrieveMessageResponse() {}

        public retrieveMessageResponse(RenleRio.ArgusWebService.retrieveMessageResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class retrieveMessageResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
        
        public retrieveMessageResponseBody() {}

        public retrieveMessageResponseBody(string @return) {
            this.@return = @return;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class updateArgusServiceCategoriesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string serviceCategories;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public bool addServiceCategory;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string reserved;
        
        public updateArgusServiceCategoriesRequestBody() {}

        public updateArgusServiceCategoriesRequestBody(string sessionID, string serviceCategories, bool addServiceCategory, string reserved) {
            this.sessionID = sessionID;
            this.serviceCategories = serviceCategories;
            this.addServiceCategory = addServiceCategory;
            this.reserved = reserved;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class switchUserRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="switchUser", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.switchUserRequestBody Body;
        
        public switchUserRequest() {}

        public switchUserRequest(RenleRio.ArgusWebService.switchUserRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class retrieveNewMessagesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string fields;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string startDate;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string endDate;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int maxResults;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string reserved;
        
        public retrieveNewMessagesRequestBody() {}

        public retrieveNewMessagesRequestBody(string sessionID, string fields, string startDate, string endDate, int maxResults, string reserved) {
            this.sessionID = sessionID;
            this.fields = fields;
            this.startDate = startDate;
            this.endDate = endDate;
            this.maxResults = maxResults;
            this.reserved = reserved;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class switchUserResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="switchUserResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.switchUserResponseBody Body;
        
        public switchUserResponse() {}

        public switchUserResponse(RenleRio.ArgusWebService.switchUserResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class updateArgusServiceCategoriesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="updateArgusServiceCategories", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.updateArgusServiceCategoriesRequestBody Body;
        
        public updateArgusServiceCategoriesRequest() {}

        public updateArgusServiceCategoriesRequest(RenleRio.ArgusWebService.updateArgusServiceCategoriesRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class updateArgusServiceCategoriesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="updateArgusServiceCategoriesResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.updateArgusServiceCategoriesResponseBody Body;
        
        public updateArgusServiceCategoriesResponse() {}

        public updateArgusServiceCategoriesResponse(RenleRio.ArgusWebService.updateArgusServiceCategoriesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class retrieveNewMessagesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="retrieveNewMessagesResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.retrieveNewMessagesResponseBody Body;
        
        public retrieveNewMessagesResponse() {}

        public retrieveNewMessagesResponse(RenleRio.ArgusWebService.retrieveNewMessagesResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class setMessageStatusRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="setMessageStatus", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.setMessageStatusRequestBody Body;
        
        public setMessageStatusRequest() {}

        public setMessageStatusRequest(RenleRio.ArgusWebService.setMessageStatusRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class updateAddressBookRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="updateAddressBook", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.updateAddressBookRequestBody Body;
        
        public updateAddressBookRequest() {}

        public updateAddressBookRequest(RenleRio.ArgusWebService.updateAddressBookRequestBody Body) {
            this.Body = Body;
        }
    }
}
