namespace RenleRio.ArgusWebService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ArgusWebServiceAPIClient : System.ServiceModel.ClientBase<ArgusWebServiceAPI>, ArgusWebServiceAPI {
        public ArgusWebServiceAPIClient() {
        }
        
        public ArgusWebServiceAPIClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ArgusWebServiceAPIClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ArgusWebServiceAPIClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ArgusWebServiceAPIClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getAddressResponse ArgusWebService.ArgusWebServiceAPI.getAddress(ArgusWebService.getAddressRequest request) {
            return base.Channel.getAddress(request);
        }
        
        public string getAddress(string sessionID, string addressID, string fields, string reserved) {
            ArgusWebService.getAddressRequest inValue = new ArgusWebService.getAddressRequest();
            inValue.Body = new ArgusWebService.getAddressRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.addressID = addressID;
            inValue.Body.fields = fields;
            inValue.Body.reserved = reserved;
            ArgusWebService.getAddressResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getAddress(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getVersionResponse ArgusWebService.ArgusWebServiceAPI.getVersion(ArgusWebService.getVersionRequest request) {
            return base.Channel.getVersion(request);
        }
        
        public string getVersion(string sessionID) {
            ArgusWebService.getVersionRequest inValue = new ArgusWebService.getVersionRequest();
            inValue.Body = new ArgusWebService.getVersionRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.getVersionResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getVersion(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.disconnectFromAPIResponse ArgusWebService.ArgusWebServiceAPI.disconnectFromAPI(ArgusWebService.disconnectFromAPIRequest request) {
            return base.Channel.disconnectFromAPI(request);
        }
        
        public bool disconnectFromAPI(string sessionID) {
            ArgusWebService.disconnectFromAPIRequest inValue = new ArgusWebService.disconnectFromAPIRequest();
            inValue.Body = new ArgusWebService.disconnectFromAPIRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.disconnectFromAPIResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).disconnectFromAPI(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getAddressFieldListResponse ArgusWebService.ArgusWebServiceAPI.getAddressFieldList(ArgusWebService.getAddressFieldListRequest request) {
            return base.Channel.getAddressFieldList(request);
        }
        
        public string getAddressFieldList(string sessionID) {
            ArgusWebService.getAddressFieldListRequest inValue = new ArgusWebService.getAddressFieldListRequest();
            inValue.Body = new ArgusWebService.getAddressFieldListRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.getAddressFieldListResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getAddressFieldList(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getErrorDetailResponse ArgusWebService.ArgusWebServiceAPI.getErrorDetail(ArgusWebService.getErrorDetailRequest request) {
            return base.Channel.getErrorDetail(request);
        }
        
        public string getErrorDetail(int errorCode) {
            ArgusWebService.getErrorDetailRequest inValue = new ArgusWebService.getErrorDetailRequest();
            inValue.Body = new ArgusWebService.getErrorDetailRequestBody();
            inValue.Body.errorCode = errorCode;
            ArgusWebService.getErrorDetailResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getErrorDetail(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getExternalAddressLookupListResponse ArgusWebService.ArgusWebServiceAPI.getExternalAddressLookupList(ArgusWebService.getExternalAddressLookupListRequest request) {
            return base.Channel.getExternalAddressLookupList(request);
        }
        
        public string getExternalAddressLookupList(string sessionID, string lookupType) {
            ArgusWebService.getExternalAddressLookupListRequest inValue = new ArgusWebService.getExternalAddressLookupListRequest();
            inValue.Body = new ArgusWebService.getExternalAddressLookupListRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.lookupType = lookupType;
            ArgusWebService.getExternalAddressLookupListResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getExternalAddressLookupList(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getExternalLookupTypesListResponse ArgusWebService.ArgusWebServiceAPI.getExternalLookupTypesList(ArgusWebService.getExternalLookupTypesListRequest request) {
            return base.Channel.getExternalLookupTypesList(request);
        }
        
        public string getExternalLookupTypesList(string sessionID) {
            ArgusWebService.getExternalLookupTypesListRequest inValue = new ArgusWebService.getExternalLookupTypesListRequest();
            inValue.Body = new ArgusWebService.getExternalLookupTypesListRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.getExternalLookupTypesListResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getExternalLookupTypesList(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getExtractDataTypeLookupListResponse ArgusWebService.ArgusWebServiceAPI.getExtractDataTypeLookupList(ArgusWebService.getExtractDataTypeLookupListRequest request) {
            return base.Channel.getExtractDataTypeLookupList(request);
        }
        
        public string getExtractDataTypeLookupList(string sessionID) {
            ArgusWebService.getExtractDataTypeLookupListRequest inValue = new ArgusWebService.getExtractDataTypeLookupListRequest();
            inValue.Body = new ArgusWebService.getExtractDataTypeLookupListRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.getExtractDataTypeLookupListResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getExtractDataTypeLookupList(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getMessageFieldListResponse ArgusWebService.ArgusWebServiceAPI.getMessageFieldList(ArgusWebService.getMessageFieldListRequest request) {
            return base.Channel.getMessageFieldList(request);
        }
        
        public string getMessageFieldList(string sessionID) {
            ArgusWebService.getMessageFieldListRequest inValue = new ArgusWebService.getMessageFieldListRequest();
            inValue.Body = new ArgusWebService.getMessageFieldListRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.getMessageFieldListResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getMessageFieldList(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getMessagePayloadResponse ArgusWebService.ArgusWebServiceAPI.getMessagePayload(ArgusWebService.getMessagePayloadRequest request) {
            return base.Channel.getMessagePayload(request);
        }
        
        public string getMessagePayload(string sessionID, string messageIDs, string extractDataType, string reserved) {
            ArgusWebService.getMessagePayloadRequest inValue = new ArgusWebService.getMessagePayloadRequest();
            inValue.Body = new ArgusWebService.getMessagePayloadRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.messageIDs = messageIDs;
            inValue.Body.extractDataType = extractDataType;
            inValue.Body.reserved = reserved;
            ArgusWebService.getMessagePayloadResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getMessagePayload(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getMessageStatusResponse ArgusWebService.ArgusWebServiceAPI.getMessageStatus(ArgusWebService.getMessageStatusRequest request) {
            return base.Channel.getMessageStatus(request);
        }
        
        public string getMessageStatus(string sessionID, string messageID, string returnType, string reserved) {
            ArgusWebService.getMessageStatusRequest inValue = new ArgusWebService.getMessageStatusRequest();
            inValue.Body = new ArgusWebService.getMessageStatusRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.messageID = messageID;
            inValue.Body.returnType = returnType;
            inValue.Body.reserved = reserved;
            ArgusWebService.getMessageStatusResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getMessageStatus(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getStatusListResponse ArgusWebService.ArgusWebServiceAPI.getStatusList(ArgusWebService.getStatusListRequest request) {
            return base.Channel.getStatusList(request);
        }
        
        public string getStatusList(string sessionID) {
            ArgusWebService.getStatusListRequest inValue = new ArgusWebService.getStatusListRequest();
            inValue.Body = new ArgusWebService.getStatusListRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.getStatusListResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getStatusList(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.getSearchTypesListResponse ArgusWebService.ArgusWebServiceAPI.getSearchTypesList(ArgusWebService.getSearchTypesListRequest request) {
            return base.Channel.getSearchTypesList(request);
        }
        
        public string getSearchTypesList(string sessionID) {
            ArgusWebService.getSearchTypesListRequest inValue = new ArgusWebService.getSearchTypesListRequest();
            inValue.Body = new ArgusWebService.getSearchTypesListRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.getSearchTypesListResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).getSearchTypesList(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.initialiseResponse ArgusWebService.ArgusWebServiceAPI.initialise(ArgusWebService.initialiseRequest request) {
            return base.Channel.initialise(request);
        }
        
        public string initialise(string user, string password) {
            ArgusWebService.initialiseRequest inValue = new ArgusWebService.initialiseRequest();
            inValue.Body = new ArgusWebService.initialiseRequestBody();
            inValue.Body.user = user;
            inValue.Body.password = password;
            ArgusWebService.initialiseResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).initialise(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.invokeSendReceiveResponse ArgusWebService.ArgusWebServiceAPI.invokeSendReceive(ArgusWebService.invokeSendReceiveRequest request) {
            return base.Channel.invokeSendReceive(request);
        }
        
        public int invokeSendReceive(string sessionID) {
            ArgusWebService.invokeSendReceiveRequest inValue = new ArgusWebService.invokeSendReceiveRequest();
            inValue.Body = new ArgusWebService.invokeSendReceiveRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.invokeSendReceiveResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).invokeSendReceive(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.listAddressesResponse ArgusWebService.ArgusWebServiceAPI.listAddresses(ArgusWebService.listAddressesRequest request) {
            return base.Channel.listAddresses(request);
        }
        
        public string listAddresses(string sessionID, string searchOrgName, string searchSuburbsAndPostcodes, bool searchSurroundingSuburbs, string searchServiceCategoryName, string searchPracLastName, string searchPracFirstName, string searchPracSpeciality, bool searchSimilarName, string searchHSDID, string searchEIDType, string searchEIDValue, string returnLastUpdatedSince, bool searchOnline, int returnMaxResults, int startPosition, string reserved) {
            ArgusWebService.listAddressesRequest inValue = new ArgusWebService.listAddressesRequest();
            inValue.Body = new ArgusWebService.listAddressesRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.searchOrgName = searchOrgName;
            inValue.Body.searchSuburbsAndPostcodes = searchSuburbsAndPostcodes;
            inValue.Body.searchSurroundingSuburbs = searchSurroundingSuburbs;
            inValue.Body.searchServiceCategoryName = searchServiceCategoryName;
            inValue.Body.searchPracLastName = searchPracLastName;
            inValue.Body.searchPracFirstName = searchPracFirstName;
            inValue.Body.searchPracSpeciality = searchPracSpeciality;
            inValue.Body.searchSimilarName = searchSimilarName;
            inValue.Body.searchHSDID = searchHSDID;
            inValue.Body.searchEIDType = searchEIDType;
            inValue.Body.searchEIDValue = searchEIDValue;
            inValue.Body.returnLastUpdatedSince = returnLastUpdatedSince;
            inValue.Body.searchOnline = searchOnline;
            inValue.Body.returnMaxResults = returnMaxResults;
            inValue.Body.startPosition = startPosition;
            inValue.Body.reserved = reserved;
            ArgusWebService.listAddressesResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).listAddresses(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.listCategoriesResponse ArgusWebService.ArgusWebServiceAPI.listCategories(ArgusWebService.listCategoriesRequest request) {
            return base.Channel.listCategories(request);
        }
        
        public string listCategories(string sessionID, string addressBookID, string reserved) {
            ArgusWebService.listCategoriesRequest inValue = new ArgusWebService.listCategoriesRequest();
            inValue.Body = new ArgusWebService.listCategoriesRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.addressBookID = addressBookID;
            inValue.Body.reserved = reserved;
            ArgusWebService.listCategoriesResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).listCategories(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.listFoldersResponse ArgusWebService.ArgusWebServiceAPI.listFolders(ArgusWebService.listFoldersRequest request) {
            return base.Channel.listFolders(request);
        }
        
        public string listFolders(string sessionID) {
            ArgusWebService.listFoldersRequest inValue = new ArgusWebService.listFoldersRequest();
            inValue.Body = new ArgusWebService.listFoldersRequestBody();
            inValue.Body.sessionID = sessionID;
            ArgusWebService.listFoldersResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).listFolders(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.listMessagesResponse ArgusWebService.ArgusWebServiceAPI.listMessages(ArgusWebService.listMessagesRequest request) {
            return base.Channel.listMessages(request);
        }
        
        public string listMessages(string sessionID, string folder, string searchMessageID, string searchMessageStatus, string searchStartDate, string searchEndDate, string searchPatientGivenName, string searchPatientSurname, string searchSendersName, string searchRecipientName, string searchReportType, bool inclDeleted, bool inclArchived, string returnFields, int returnMaxResults, int returnStartPosition, string reserved) {
            ArgusWebService.listMessagesRequest inValue = new ArgusWebService.listMessagesRequest();
            inValue.Body = new ArgusWebService.listMessagesRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.folder = folder;
            inValue.Body.searchMessageID = searchMessageID;
            inValue.Body.searchMessageStatus = searchMessageStatus;
            inValue.Body.searchStartDate = searchStartDate;
            inValue.Body.searchEndDate = searchEndDate;
            inValue.Body.searchPatientGivenName = searchPatientGivenName;
            inValue.Body.searchPatientSurname = searchPatientSurname;
            inValue.Body.searchSendersName = searchSendersName;
            inValue.Body.searchRecipientName = searchRecipientName;
            inValue.Body.searchReportType = searchReportType;
            inValue.Body.inclDeleted = inclDeleted;
            inValue.Body.inclArchived = inclArchived;
            inValue.Body.returnFields = returnFields;
            inValue.Body.returnMaxResults = returnMaxResults;
            inValue.Body.returnStartPosition = returnStartPosition;
            inValue.Body.reserved = reserved;
            ArgusWebService.listMessagesResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).listMessages(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.queueCDAPackageResponse ArgusWebService.ArgusWebServiceAPI.queueCDAPackage(ArgusWebService.queueCDAPackageRequest request) {
            return base.Channel.queueCDAPackage(request);
        }
        
        public string queueCDAPackage(string sessionID, string patientTitle, string patientFirstName, string patientLastName, string patientDOB, string packageDocumentID, string packageDocumentType, string packageSegmentLabel, string packageReportDate, bool wrapCDAPackageInHL7, byte[] documentCDAPackage, string recipientAddressBookID, string recipientOrganisationName, string recipientName, string recipientServiceCategory, string senderName, string senderAddressBookID, string reserved) {
            ArgusWebService.queueCDAPackageRequest inValue = new ArgusWebService.queueCDAPackageRequest();
            inValue.Body = new ArgusWebService.queueCDAPackageRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.patientTitle = patientTitle;
            inValue.Body.patientFirstName = patientFirstName;
            inValue.Body.patientLastName = patientLastName;
            inValue.Body.patientDOB = patientDOB;
            inValue.Body.packageDocumentID = packageDocumentID;
            inValue.Body.packageDocumentType = packageDocumentType;
            inValue.Body.packageSegmentLabel = packageSegmentLabel;
            inValue.Body.packageReportDate = packageReportDate;
            inValue.Body.wrapCDAPackageInHL7 = wrapCDAPackageInHL7;
            inValue.Body.documentCDAPackage = documentCDAPackage;
            inValue.Body.recipientAddressBookID = recipientAddressBookID;
            inValue.Body.recipientOrganisationName = recipientOrganisationName;
            inValue.Body.recipientName = recipientName;
            inValue.Body.recipientServiceCategory = recipientServiceCategory;
            inValue.Body.senderName = senderName;
            inValue.Body.senderAddressBookID = senderAddressBookID;
            inValue.Body.reserved = reserved;
            ArgusWebService.queueCDAPackageResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).queueCDAPackage(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.queueHL7DocumentResponse ArgusWebService.ArgusWebServiceAPI.queueHL7Document(ArgusWebService.queueHL7DocumentRequest request) {
            return base.Channel.queueHL7Document(request);
        }
        
        public string queueHL7Document(string sessionID, string recipientAddressBookID, string recipientServiceCategory, string senderAddressBookID, byte[] attachment, string reserved) {
            ArgusWebService.queueHL7DocumentRequest inValue = new ArgusWebService.queueHL7DocumentRequest();
            inValue.Body = new ArgusWebService.queueHL7DocumentRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.recipientAddressBookID = recipientAddressBookID;
            inValue.Body.recipientServiceCategory = recipientServiceCategory;
            inValue.Body.senderAddressBookID = senderAddressBookID;
            inValue.Body.attachment = attachment;
            inValue.Body.reserved = reserved;
            ArgusWebService.queueHL7DocumentResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).queueHL7Document(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.removeAddressResponse ArgusWebService.ArgusWebServiceAPI.removeAddress(ArgusWebService.removeAddressRequest request) {
            return base.Channel.removeAddress(request);
        }
        
        public string removeAddress(string sessionID, string addressIdList, string reserved) {
            ArgusWebService.removeAddressRequest inValue = new ArgusWebService.removeAddressRequest();
            inValue.Body = new ArgusWebService.removeAddressRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.addressIdList = addressIdList;
            inValue.Body.reserved = reserved;
            ArgusWebService.removeAddressResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).removeAddress(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.retrieveMessageResponse ArgusWebService.ArgusWebServiceAPI.retrieveMessage(ArgusWebService.retrieveMessageRequest request) {
            return base.Channel.retrieveMessage(request);
        }
        
        public string retrieveMessage(string sessionID, string messageID, string fields, string reserved) {
            ArgusWebService.retrieveMessageRequest inValue = new ArgusWebService.retrieveMessageRequest();
            inValue.Body = new ArgusWebService.retrieveMessageRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.messageID = messageID;
            inValue.Body.fields = fields;
            inValue.Body.reserved = reserved;
            ArgusWebService.retrieveMessageResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).retrieveMessage(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.retrieveNewMessagesResponse ArgusWebService.ArgusWebServiceAPI.retrieveNewMessages(ArgusWebService.retrieveNewMessagesRequest request) {
            return base.Channel.retrieveNewMessages(request);
        }
        
        public string retrieveNewMessages(string sessionID, string fields, string startDate, string endDate, int maxResults, string reserved) {
            ArgusWebService.retrieveNewMessagesRequest inValue = new ArgusWebService.retrieveNewMessagesRequest();
            inValue.Body = new ArgusWebService.retrieveNewMessagesRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.fields = fields;
            inValue.Body.startDate = startDate;
            inValue.Body.endDate = endDate;
            inValue.Body.maxResults = maxResults;
            inValue.Body.reserved = reserved;
            ArgusWebService.retrieveNewMessagesResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).retrieveNewMessages(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.setMessageStatusResponse ArgusWebService.ArgusWebServiceAPI.setMessageStatus(ArgusWebService.setMessageStatusRequest request) {
            return base.Channel.setMessageStatus(request);
        }
        
        public string setMessageStatus(string sessionID, string messageIDs, string status, string reserved) {
            ArgusWebService.setMessageStatusRequest inValue = new ArgusWebService.setMessageStatusRequest();
            inValue.Body = new ArgusWebService.setMessageStatusRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.messageIDs = messageIDs;
            inValue.Body.status = status;
            inValue.Body.reserved = reserved;
            ArgusWebService.setMessageStatusResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).setMessageStatus(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.switchUserResponse ArgusWebService.ArgusWebServiceAPI.switchUser(ArgusWebService.switchUserRequest request) {
            return base.Channel.switchUser(request);
        }
        
        public string switchUser(string sessionID, string userName, string password) {
            ArgusWebService.switchUserRequest inValue = new ArgusWebService.switchUserRequest();
            inValue.Body = new ArgusWebService.switchUserRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.userName = userName;
            inValue.Body.password = password;
            ArgusWebService.switchUserResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).switchUser(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.updateAddressBookResponse ArgusWebService.ArgusWebServiceAPI.updateAddressBook(ArgusWebService.updateAddressBookRequest request) {
            return base.Channel.updateAddressBook(request);
        }
        
        public string updateAddressBook(string sessionID, string addressBookID, string reserved) {
            ArgusWebService.updateAddressBookRequest inValue = new ArgusWebService.updateAddressBookRequest();
            inValue.Body = new ArgusWebService.updateAddressBookRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.addressBookID = addressBookID;
            inValue.Body.reserved = reserved;
            ArgusWebService.updateAddressBookResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).updateAddressBook(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ArgusWebService.updateArgusServiceCategoriesResponse ArgusWebService.ArgusWebServiceAPI.updateArgusServiceCategories(ArgusWebService.updateArgusServiceCategoriesRequest request) {
            return base.Channel.updateArgusServiceCategories(request);
        }
        
        public string updateArgusServiceCategories(string sessionID, string serviceCategories, bool addServiceCategory, string reserved) {
            ArgusWebService.updateArgusServiceCategoriesRequest inValue = new ArgusWebService.updateArgusServiceCategoriesRequest();
            inValue.Body = new ArgusWebService.updateArgusServiceCategoriesRequestBody();
            inValue.Body.sessionID = sessionID;
            inValue.Body.serviceCategories = serviceCategories;
            inValue.Body.addServiceCategory = addServiceCategory;
            inValue.Body.reserved = reserved;
            ArgusWebService.updateArgusServiceCategoriesResponse retVal = ((ArgusWebService.ArgusWebServiceAPI)(this)).updateArgusServiceCategories(inValue);
            return retVal.Body.@return;
        }
    }
}
