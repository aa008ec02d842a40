namespace RenleRio.ArgusWebService {
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public class listAddressesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string searchOrgName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string searchSuburbsAndPostcodes;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public bool searchSurroundingSuburbs;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string searchServiceCategoryName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string searchPracLastName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string searchPracFirstName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string searchPracSpeciality;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public bool searchSimilarName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string searchHSDID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string searchEIDType;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string searchEIDValue;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string returnLastUpdatedSince;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public bool searchOnline;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public int returnMaxResults;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public int startPosition;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public string reserved;
        
        public listAddressesRequestBody() {
        }
        
        public listAddressesRequestBody(string sessionID, string searchOrgName, string searchSuburbsAndPostcodes, bool searchSurroundingSuburbs, string searchServiceCategoryName, string searchPracLastName, string searchPracFirstName, string searchPracSpeciality, bool searchSimilarName, string searchHSDID, string searchEIDType, string searchEIDValue, string returnLastUpdatedSince, bool searchOnline, int returnMaxResults, int startPosition, string reserved) {
            this.sessionID = sessionID;
            this.searchOrgName = searchOrgName;
            this.searchSuburbsAndPostcodes = searchSuburbsAndPostcodes;
            this.searchSurroundingSuburbs = searchSurroundingSuburbs;
            this.searchServiceCategoryName = searchServiceCategoryName;
            this.searchPracLastName = searchPracLastName;
            this.searchPracFirstName = searchPracFirstName;
            this.searchPracSpeciality = searchPracSpeciality;
            this.searchSimilarName = searchSimilarName;
            this.searchHSDID = searchHSDID;
            this.searchEIDType = searchEIDType;
            this.searchEIDValue = searchEIDValue;
            this.returnLastUpdatedSince = returnLastUpdatedSince;
            this.searchOnline = searchOnline;
            this.returnMaxResults = returnMaxResults;
            this.startPosition = startPosition;
            this.reserved = reserved;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listAddressesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="listAddressesResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.listAddressesResponseBody Body;
        
        public listAddressesResponse() {
        }
        
        public listAddressesResponse(RenleRio.ArgusWebService.listAddressesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listCategoriesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="listCategories", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.listCategoriesRequestBody Body;
        
        public listCategoriesRequest() {
        }
        
        public listCategoriesRequest(RenleRio.ArgusWebService.listCategoriesRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listCategoriesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string addressBookID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string reserved;
        
        public listCategoriesRequestBody() {
        }
        
        public listCategoriesRequestBody(string sessionID, string addressBookID, string reserved) {
            this.sessionID = sessionID;
            this.addressBookID = addressBookID;
            this.reserved = reserved;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listCategoriesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="listCategoriesResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.listCategoriesResponseBody Body;
        
        public listCategoriesResponse() {
        }
        
        public listCategoriesResponse(RenleRio.ArgusWebService.listCategoriesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listCategoriesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
        
        public listCategoriesResponseBody() {
        }
        
        public listCategoriesResponseBody(string @return) {
            this.@return = @return;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listFoldersRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="listFolders", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.listFoldersRequestBody Body;
        
        public listFoldersRequest() {
        }
        
        public listFoldersRequest(RenleRio.ArgusWebService.listFoldersRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listFoldersResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="listFoldersResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.listFoldersResponseBody Body;
        
        public listFoldersResponse() {
        }
        
        public listFoldersResponse(RenleRio.ArgusWebService.listFoldersResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listMessagesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="listMessages", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.listMessagesRequestBody Body;
        
        public listMessagesRequest() {
        }
        
        public listMessagesRequest(RenleRio.ArgusWebService.listMessagesRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listMessagesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string folder;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string searchMessageID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string searchMessageStatus;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string searchStartDate;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string searchEndDate;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string searchPatientGivenName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string searchPatientSurname;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string searchSendersName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string searchRecipientName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string searchReportType;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public bool inclDeleted;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public bool inclArchived;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string returnFields;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public int returnMaxResults;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public int returnStartPosition;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public string reserved;
        
        public listMessagesRequestBody() {
        }
        
        public listMessagesRequestBody(string sessionID, string folder, string searchMessageID, string searchMessageStatus, string searchStartDate, string searchEndDate, string searchPatientGivenName, string searchPatientSurname, string searchSendersName, string searchRecipientName, string searchReportType, bool inclDeleted, bool inclArchived, string returnFields, int returnMaxResults, int returnStartPosition, string reserved) {
            this.sessionID = sessionID;
            this.folder = folder;
            this.searchMessageID = searchMessageID;
            this.searchMessageStatus = searchMessageStatus;
            this.searchStartDate = searchStartDate;
            this.searchEndDate = searchEndDate;
            this.searchPatientGivenName = searchPatientGivenName;
            this.searchPatientSurname = searchPatientSurname;
            this.searchSendersName = searchSendersName;
            this.searchRecipientName = searchRecipientName;
            this.searchReportType = searchReportType;
            this.inclDeleted = inclDeleted;
            this.inclArchived = inclArchived;
            this.returnFields = returnFields;
            this.returnMaxResults = returnMaxResults;
            this.returnStartPosition = returnStartPosition;
            this.reserved = reserved;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class listMessagesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="listMessagesResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.listMessagesResponseBody Body;
        
        public listMessagesResponse() {
        }
        
        public listMessagesResponse(RenleRio.ArgusWebService.listMessagesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class queueCDAPackageRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="queueCDAPackage", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.queueCDAPackageRequestBody Body;
        
        public queueCDAPackageRequest() {
        }
        
        public queueCDAPackageRequest(RenleRio.ArgusWebService.queueCDAPackageRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class queueCDAPackageRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string patientTitle;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string patientFirstName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string patientLastName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string patientDOB;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string packageDocumentID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string packageDocumentType;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string packageSegmentLabel;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string packageReportDate;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public bool wrapCDAPackageInHL7;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public byte[] documentCDAPackage;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string recipientAddressBookID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string recipientOrganisationName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string recipientName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string recipientServiceCategory;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string senderName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public string senderAddressBookID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=17)]
        public string reserved;
        
        public queueCDAPackageRequestBody() {
        }
        
        public queueCDAPackageRequestBody(string sessionID, string patientTitle, string patientFirstName, string patientLastName, string patientDOB, string packageDocumentID, string packageDocumentType, string packageSegmentLabel, string packageReportDate, bool wrapCDAPackageInHL7, byte[] documentCDAPackage, string recipientAddressBookID, string recipientOrganisationName, string recipientName, string recipientServiceCategory, string senderName, string senderAddressBookID, string reserved) {
            this.sessionID = sessionID;
            this.patientTitle = patientTitle;
            this.patientFirstName = patientFirstName;
            this.patientLastName = patientLastName;
            this.patientDOB = patientDOB;
            this.packageDocumentID = packageDocumentID;
            this.packageDocumentType = packageDocumentType;
            this.packageSegmentLabel = packageSegmentLabel;
            this.packageReportDate = packageReportDate;
            this.wrapCDAPackageInHL7 = wrapCDAPackageInHL7;
            this.documentCDAPackage = documentCDAPackage;
            this.recipientAddressBookID = recipientAddressBookID;
            this.recipientOrganisationName = recipientOrganisationName;
            this.recipientName = recipientName;
            this.recipientServiceCategory = recipientServiceCategory;
            this.senderName = senderName;
            this.senderAddressBookID = senderAddressBookID;
            this.reserved = reserved;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class queueCDAPackageResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="queueCDAPackageResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.queueCDAPackageResponseBody Body;
        
        public queueCDAPackageResponse() {
        }
        
        public queueCDAPackageResponse(RenleRio.ArgusWebService.queueCDAPackageResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class queueHL7DocumentRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="queueHL7Document", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.queueHL7DocumentRequestBody Body;
        
        public queueHL7DocumentRequest() {
        }
        
        public queueHL7DocumentRequest(RenleRio.ArgusWebService.queueHL7DocumentRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class queueHL7DocumentRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string recipientAddressBookID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string recipientServiceCategory;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string senderAddressBookID;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public byte[] attachment;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string reserved;
        
        public queueHL7DocumentRequestBody() {
        }
        
        public queueHL7DocumentRequestBody(string sessionID, string recipientAddressBookID, string recipientServiceCategory, string senderAddressBookID, byte[] attachment, string reserved) {
            this.sessionID = sessionID;
            this.recipientAddressBookID = recipientAddressBookID;
            this.recipientServiceCategory = recipientServiceCategory;
            this.senderAddressBookID = senderAddressBookID;
            this.attachment = attachment;
            this.reserved = reserved;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class removeAddressResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="removeAddressResponse", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.removeAddressResponseBody Body;
        
        public removeAddressResponse() {
        }
        
        public removeAddressResponse(RenleRio.ArgusWebService.removeAddressResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class retrieveMessageRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="retrieveMessage", Namespace="http://ArgusWebServiceAPI/", Order=0)]
        public RenleRio.ArgusWebService.retrieveMessageRequestBody Body;
        
        public retrieveMessageRequest() {
        }
        
        public retrieveMessageRequest(RenleRio.ArgusWebService.retrieveMessageRequestBody Body) {
            this.Body = Body;
        }
    }
}
