namespace IXTATIX.Client.ServiceReferenceInfo {
    
    
    /// <summary>
    /// 序列号服务的 WCF 契约（许可校验）
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.serial.com", ConfigurationName="IXTATIX.Client.ServiceReferenceInfo.GetSerialNoPortType")]
    public interface GetSerialNoPortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        string validateSerialYXInfoWithSerial(string in0);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        string websiteValidateSerialYXInfo(string in0, string in1, string in2, string in3);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        string validateSerialYXInfo(string in0);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        string getSerialNo(string in0, string in1, string in2, string in3, string in4, string in5, string in6, string in7, string in8, string in9, string in10, string in11, string in12);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        string validateSerialYXInfoWithSerialForXtts(string in0);
    }
}
