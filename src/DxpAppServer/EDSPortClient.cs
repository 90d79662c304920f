namespace Melnotro.Svn.DxpAppServer {
    #region Service client implementation
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EDSPortClient : System.ServiceModel.ClientBase<EDSPort>, EDSPort {
        public EDSPortClient() {
        }
        
        public EDSPortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public EDSPortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EDSPortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EDSPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PostEventsInternalResponse EDSPort.PostEventsInternal(PostEventsInternalRequest request) {
            return base.Channel.PostEventsInternal(request);
        }
        
        public void PostEventsInternal(string ChannelName, _StringList Events, int DelayTime) {
            PostEventsInternalRequest inValue = new PostEventsInternalRequest();
            inValue.ChannelName = ChannelName;
            inValue.Events = Events;
            inValue.DelayTime = DelayTime;
            PostEventsInternalResponse retVal = ((EDSPort)(this)).PostEventsInternal(inValue);
        }
    }
    #endregion
}
