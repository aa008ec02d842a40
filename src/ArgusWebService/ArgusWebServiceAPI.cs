using RenleRio.ArgusWebService;

namespace RenleRio.ArgusWebService
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.ServiceContractAttribute(Namespace="http://ArgusWebServiceAPI/", ConfigurationName="ArgusWebService.ArgusWebServiceAPI")]
	public interface ArgusWebServiceAPI
	{
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getAddressRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getAddressResponse")]
		getAddressResponse getAddress(getAddressRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getVersionRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getVersionResponse")]
		getVersionResponse getVersion(getVersionRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/disconnectFromAPIRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/disconnectFromAPIResponse")]
		disconnectFromAPIResponse disconnectFromAPI(disconnectFromAPIRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getAddressFieldListRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getAddressFieldListResponse")]
		getAddressFieldListResponse getAddressFieldList(getAddressFieldListRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getErrorDetailRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getErrorDetailResponse")]
		getErrorDetailResponse getErrorDetail(getErrorDetailRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getExternalAddressLookupListRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getExternalAddressLookupListResponse")]
		getExternalAddressLookupListResponse getExternalAddressLookupList(getExternalAddressLookupListRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getExternalLookupTypesListRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getExternalLookupTypesListResponse")]
		getExternalLookupTypesListResponse getExternalLookupTypesList(getExternalLookupTypesListRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getExtractDataTypeLookupListRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getExtractDataTypeLookupListResponse")]
		getExtractDataTypeLookupListResponse getExtractDataTypeLookupList(getExtractDataTypeLookupListRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getMessageFieldListRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getMessageFieldListResponse")]
		getMessageFieldListResponse getMessageFieldList(getMessageFieldListRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getMessagePayloadRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getMessagePayloadResponse")]
		getMessagePayloadResponse getMessagePayload(getMessagePayloadRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getMessageStatusRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getMessageStatusResponse")]
		getMessageStatusResponse getMessageStatus(getMessageStatusRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getStatusListRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getStatusListResponse")]
		getStatusListResponse getStatusList(getStatusListRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getSearchTypesListRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/getSearchTypesListResponse")]
		getSearchTypesListResponse getSearchTypesList(getSearchTypesListRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/initialiseRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/initialiseResponse")]
		initialiseResponse initialise(initialiseRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/invokeSendReceiveRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/invokeSendReceiveResponse")]
		invokeSendReceiveResponse invokeSendReceive(invokeSendReceiveRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/listAddressesRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/listAddressesResponse")]
		listAddressesResponse listAddresses(listAddressesRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/listCategoriesRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/listCategoriesResponse")]
		listCategoriesResponse listCategories(listCategoriesRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/listFoldersRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/listFoldersResponse")]
		listFoldersResponse listFolders(listFoldersRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/listMessagesRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/listMessagesResponse")]
		listMessagesResponse listMessages(listMessagesRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/queueCDAPackageRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/queueCDAPackageResponse")]
		queueCDAPackageResponse queueCDAPackage(queueCDAPackageRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/queueHL7DocumentRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/queueHL7DocumentResponse")]
		queueHL7DocumentResponse queueHL7Document(queueHL7DocumentRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/removeAddressRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/removeAddressResponse")]
		removeAddressResponse removeAddress(removeAddressRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/retrieveMessageRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/retrieveMessageResponse")]
		retrieveMessageResponse retrieveMessage(retrieveMessageRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/retrieveNewMessagesRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/retrieveNewMessagesResponse")]
		retrieveNewMessagesResponse retrieveNewMessages(retrieveNewMessagesRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/setMessageStatusRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/setMessageStatusResponse")]
		setMessageStatusResponse setMessageStatus(setMessageStatusRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/switchUserRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/switchUserResponse")]
		switchUserResponse switchUser(switchUserRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/updateAddressBookRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/updateAddressBookResponse")]
		updateAddressBookResponse updateAddressBook(updateAddressBookRequest request);
		
		// CODEGEN: Generating message contract since the operation has multiple return values.
		[System.ServiceModel.OperationContractAttribute(Action="http://ArgusWebServiceAPI/ArgusWebServiceAPI/updateArgusServiceCategoriesRequest", ReplyAction="http://ArgusWebServiceAPI/ArgusWebServiceAPI/updateArgusServiceCategoriesResponse")]
		updateArgusServiceCategoriesResponse updateArgusServiceCategories(updateArgusServiceCategoriesRequest request);
	}
}
