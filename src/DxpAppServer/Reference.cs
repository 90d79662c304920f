namespace Melnotro.Svn.DxpAppServer {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="_StringList", Namespace="http://tempuri.org/", ItemName="item")]
    [System.SerializableAttribute()]
    public class _StringList : System.Collections.Generic.List<string> {
    }
}


namespace Melnotro.Svn.DxpAppServer {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="EDSServiceProxy.EDSPort")]
    public interface EDSPort {
        
        [System.ServiceModel.OperationContractAttribute(Action="PostEventsInternal", ReplyAction="*")]
        Melnotro.Svn.DxpAppServer.PostEventsInternalResponse PostEventsInternal(Melnotro.Svn.DxpAppServer.PostEventsInternalRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PostEventsInternal", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class PostEventsInternalRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string ChannelName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public Melnotro.Svn.DxpAppServer._StringList Events;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public int DelayTime;
        
        public PostEventsInternalRequest() {
        }
        
        public PostEventsInternalRequest(string ChannelName, Melnotro.Svn.DxpAppServer._StringList Events, int DelayTime) {
            this.ChannelName = ChannelName;
            this.Events = Events;
            this.DelayTime = DelayTime;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PostEventsInternalResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class PostEventsInternalResponse {
        
        public PostEventsInternalResponse() {
        }
    }
}
