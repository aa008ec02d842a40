using RenleRio.CRSAppServer;

namespace RenleRio.CRSAppServer
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.ServiceContractAttribute(ConfigurationName="CRSAppServer.IBinaryFile")]
	public interface IBinaryFile
	{
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#SAS_ApplyUpdates", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		SAS_ApplyUpdatesResponse SAS_ApplyUpdates(SAS_ApplyUpdatesRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#SAS_GetRecords", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		SAS_GetRecordsResponse SAS_GetRecords(SAS_GetRecordsRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#SAS_DataRequest", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		SAS_DataRequestResponse SAS_DataRequest(SAS_DataRequestRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#SAS_GetProviderNames", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		SAS_GetProviderNamesResponse SAS_GetProviderNames(SAS_GetProviderNamesRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#SAS_GetParams", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		SAS_GetParamsResponse SAS_GetParams(SAS_GetParamsRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#SAS_RowRequest", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		SAS_RowRequestResponse SAS_RowRequest(SAS_RowRequestRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#SAS_Execute", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		SAS_ExecuteResponse SAS_Execute(SAS_ExecuteRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#DownloadFile", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		DownloadFileResponse DownloadFile(DownloadFileRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#MoveFileToDBRootDir", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		MoveFileToDBRootDirResponse MoveFileToDBRootDir(MoveFileToDBRootDirRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#GetConfigurationInfo", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		GetConfigurationInfoResponse GetConfigurationInfo(GetConfigurationInfoRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#GetFullPatientRecord", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		GetFullPatientRecordResponse GetFullPatientRecord(GetFullPatientRecordRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#UpdateTravelVaccinationsFromRenmera", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		UpdateTravelVaccinationsFromRenmeraResponse UpdateTravelVaccinationsFromRenmera(UpdateTravelVaccinationsFromRenmeraRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#GetTravelVaccinationsFile", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		GetTravelVaccinationsFileResponse GetTravelVaccinationsFile(GetTravelVaccinationsFileRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#GetBlob", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		GetBlobResponse GetBlob(GetBlobRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#SetBlob", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		SetBlobResponse SetBlob(SetBlobRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#MoveBlob", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		MoveBlobResponse MoveBlob(MoveBlobRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#GetBlobInfoForBriefcase", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		GetBlobInfoForBriefcaseResponse GetBlobInfoForBriefcase(GetBlobInfoForBriefcaseRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#BlobUtilChangePatientID", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		BlobUtilChangePatientIDResponse BlobUtilChangePatientID(BlobUtilChangePatientIDRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#BlobUtilChangeImageID", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		BlobUtilChangeImageIDResponse BlobUtilChangeImageID(BlobUtilChangeImageIDRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#BlobUtilChangeReferralID", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		BlobUtilChangeReferralIDResponse BlobUtilChangeReferralID(BlobUtilChangeReferralIDRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:GlobalInterface-IBinaryFile#GetPatientBlobFile", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(Style = System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults = true, Use = System.ServiceModel.OperationFormatUse.Encoded)]
		GetPatientBlobFileResponse GetPatientBlobFile(GetPatientBlobFileRequest request);
	}
}
