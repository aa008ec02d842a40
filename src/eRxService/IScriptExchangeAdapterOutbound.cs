namespace RenleRio.eRxService
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;
    
    [ServiceContractAttribute(Namespace="http://erx.com.au/integration/v1", ConfigurationName="eRxService.IScriptExchangeAdapterOutbound")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IScriptExchangeAdapterOutbound
    {
        [OperationContractAttribute(Action="urn:Erx:Adapter:Outbound:GenerateSCID:v1:Request", ReplyAction="urn:Erx:Adapter:Outbound:GenerateSCID:v1:Response")]
        [FaultContract(typeof(RenleRio.eRxService.ServiceFault), Action="http://erx.com.au/integration/v1/IScriptExchangeAdapterOutbound/GenerateSCIDServiceFaultFault" +
            "", Name="ServiceFault")]
        string GenerateSCID();
        
        [OperationContractAttribute(Action="urn:Erx:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Request", ReplyAction="urn:Erx:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Response")]
        [FaultContract(typeof(RenleRio.eRxService.ServiceFault), Action="http://erx.com.au/integration/v1/IScriptExchangeAdapterOutbound/GenerateSCIDWithSenderIdSe" +
            "rviceFaultFault", Name="ServiceFault")]
        string GenerateSCIDWithSenderId(string senderid);
        
        [OperationContractAttribute(Action="urn:Erx:Adapter:Outbound:SendErxMessage:v1:Request", ReplyAction="urn:Erx:Adapter:Outbound:SendErxMessage:v1:Response")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ServiceFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ErxAdapterMessage))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.AdapterVersion))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ErxAdapterServiceProvider))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ErxAdapterMessageHeader))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ErxAdapterMesssageStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.PingResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.PingResult[]))]
        [FaultContract(typeof(RenleRio.eRxService.ServiceFault), Action="http://erx.com.au/integration/v1/IScriptExchangeAdapterOutbound/SendErxMessageServiceF" +
            "aultFault", Name="ServiceFault")]
        RenleRio.eRxService.ErxAdapterMessage SendErxMessage(object message, string messagetype, System.Guid conversationid, string destinationid);
        
        [OperationContractAttribute(Action="urn:Erx:Adapter:Outbound:SendErxMessageWithSenderId:v1:Request", ReplyAction="urn:Erx:Adapter:Outbound:SendErxMessageWithSenderId:v1:Response")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ServiceFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ErxAdapterMessage))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.AdapterVersion))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ErxAdapterServiceProvider))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ErxAdapterMessageHeader))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.ErxAdapterMesssageStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.PingResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RenleRio.eRxService.PingResult[]))]
        [FaultContract(typeof(RenleRio.eRxService.ServiceFault), Action="http://erx.com.au/integration/v1/IScriptExchangeAdapterOutbound/SendErxMessageWithSende" +
            "rIdServiceFaultFault", Name="ServiceFault")]
        RenleRio.eRxService.ErxAdapterMessage SendErxMessageWithSenderId(object message, string messagetype, System.Guid conversationid, string senderid, string destinationid);
        
        [OperationContractAttribute(Action="urn:Erx:Adapter:Outbound:Ping:v1:Request", ReplyAction="urn:Erx:Adapter:Outbound:Ping:v1:Response")]
        [FaultContract(typeof(RenleRio.eRxService.ServiceFault), Action="http://erx.com.au/integration/v1/IScriptExchangeAdapterOutbound/PingServiceFaultFault" +
            "", Name="ServiceFault")]
        RenleRio.eRxService.PingResult[] Ping();
        
        [OperationContractAttribute(Action="urn:Erx:Adapter:Outbound:PingWithSenderId:v1:Request", ReplyAction="urn:Erx:Adapter:Outbound:PingWithSenderId:v1:Response")]
        [FaultContract(typeof(RenleRio.eRxService.ServiceFault), Action="http://erx.com.au/integration/v1/IScriptExchangeAdapterOutbound/PingWithSenderIdSer" +
            "viceFaultFault", Name="ServiceFault")]
        RenleRio.eRxService.PingResult[] PingWithSenderId(string senderId);
        
        [OperationContractAttribute(Action="urn:Erx:Adapter:Outbound:GetAdapterVersion:v1:Request", ReplyAction="urn:Erx:Adapter:Outbound:GetAdapterVersion:v1:Response")]
        [FaultContract(typeof(RenleRio.eRxService.ServiceFault), Action="http://erx.com.au/integration/v1/IScriptExchangeAdapterOutbound/GetAdapterVersionSer" +
            "viceFaultFault", Name="ServiceFault")]
        RenleRio.eRxService.AdapterVersion GetAdapterVersion();
    }

}
