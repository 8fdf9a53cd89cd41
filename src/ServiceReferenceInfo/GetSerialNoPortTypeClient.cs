namespace IXTATIX.Client.ServiceReferenceInfo {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetSerialNoPortTypeClient : System.ServiceModel.ClientBase<IXTATIX.Client.ServiceReferenceInfo.GetSerialNoPortType>, IXTATIX.Client.ServiceReferenceInfo.GetSerialNoPortType {
        
        public GetSerialNoPortTypeClient() {
        }
        
        public GetSerialNoPortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public GetSerialNoPortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public GetSerialNoPortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public GetSerialNoPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string validateSerialYXInfoWithSerial(string in0) {
            return base.Channel.validateSerialYXInfoWithSerial(in0);
        }
        
        public string websiteValidateSerialYXInfo(string in0, string in1, string in2, string in3) {
            return base.Channel.websiteValidateSerialYXInfo(in0, in1, in2, in3);
        }
        
        public string validateSerialYXInfo(string in0) {
            return base.Channel.validateSerialYXInfo(in0);
        }
        
        public string getSerialNo(string in0, string in1, string in2, string in3, string in4, string in5, string in6, string in7, string in8, string in9, string in10, string in11, string in12) {
            return base.Channel.getSerialNo(in0, in1, in2, in3, in4, in5, in6, in7, in8, in9, in10, in11, in12);
        }
        
        public string validateSerialYXInfoWithSerialForXtts(string in0) {
            return base.Channel.validateSerialYXInfoWithSerialForXtts(in0);
        }
    }
}
