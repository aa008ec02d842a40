// Client proxy and data contracts of the eRx Script Exchange adapter that Reference.cs and
// IScriptExchangeAdapterOutbound.cs lack (generated-proxy pattern).
namespace RenleRio.eRxService {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ScriptExchangeAdapterOutboundClient : System.ServiceModel.ClientBase<RenleRio.eRxService.IScriptExchangeAdapterOutbound>, RenleRio.eRxService.IScriptExchangeAdapterOutbound {
        
        public ScriptExchangeAdapterOutboundClient() {
        }
        
        public ScriptExchangeAdapterOutboundClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ScriptExchangeAdapterOutboundClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScriptExchangeAdapterOutboundClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScriptExchangeAdapterOutboundClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GenerateSCID() {
            return base.Channel.GenerateSCID();
        }
        
        public string GenerateSCIDWithSenderId(string senderid) {
            return base.Channel.GenerateSCIDWithSenderId(senderid);
        }
        
        public RenleRio.eRxService.ErxAdapterMessage SendErxMessage(object message, string messagetype, System.Guid conversationid, string destinationid) {
            return base.Channel.SendErxMessage(message, messagetype, conversationid, destinationid);
        }
        
        public RenleRio.eRxService.ErxAdapterMessage SendErxMessageWithSenderId(object message, string messagetype, System.Guid conversationid, string senderid, string destinationid) {
            return base.Channel.SendErxMessageWithSenderId(message, messagetype, conversationid, senderid, destinationid);
        }
        
        public RenleRio.eRxService.PingResult[] Ping() {
            return base.Channel.Ping();
        }
        
        public RenleRio.eRxService.PingResult[] PingWithSenderId(string senderId) {
            return base.Channel.PingWithSenderId(senderId);
        }
        
        public RenleRio.eRxService.AdapterVersion GetAdapterVersion() {
            return base.Channel.GetAdapterVersion();
        }
    }
    
    // The project reads no member of the data contracts below (it uses only ErxAdapterMessage.Payload
    // and the SCID string); whatever an adapter sends in them is kept in ExtensionData.
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErxAdapterMessageHeader", Namespace="http://erx.com.au/integration/v1")]
    [System.SerializableAttribute()]
    public partial class ErxAdapterMessageHeader : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AdapterVersion", Namespace="http://erx.com.au/integration/v1")]
    [System.SerializableAttribute()]
    public partial class AdapterVersion : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErxAdapterServiceProvider", Namespace="http://erx.com.au/integration/v1")]
    [System.SerializableAttribute()]
    public partial class ErxAdapterServiceProvider : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErxAdapterMesssageStatus", Namespace="http://erx.com.au/integration/v1")]
    [System.SerializableAttribute()]
    public partial class ErxAdapterMesssageStatus : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PingResult", Namespace="http://erx.com.au/integration/v1")]
    [System.SerializableAttribute()]
    public partial class PingResult : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }
    }
}
