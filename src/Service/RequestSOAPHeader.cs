using System.Web;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace IXTATIX.Client.Service
{
    /// <summary>
    /// 《编写企业接入企业端用户身份验证SOAP请求头 》功能函数 
    /// </summary>       
    public class RequestSOAPHeader : SoapHeader
    {
        /// <summary>
        /// 构造函数
        /// </summary> 
        public RequestSOAPHeader()
        {
            // Namespaces starts empty, so no extra prefixes are declared unless a caller adds some
            // before serialization.
            Namespaces = new XmlSerializerNamespaces();
        }

        string yHM;
        /// <summary>
        /// 用户名密文
        /// </summary>
        [XmlElement(Namespace = "http://authentication")] //命名空间
        public string YHM
        {
            get { return yHM; }
            set { yHM = value; }
        }

        string mM;
        /// <summary>
        /// 密文密文
        /// </summary>
        [XmlElement(Namespace = "http://authentication")] //命名空间
        public string MM
        {
            get { return mM; }
            set { mM = value; }
        }

        #region 为了骗过WSDL生成代码
        private XmlSerializerNamespaces namespaces;
        /// <summary>
        /// XmlNamespaceDeclarations makes XmlSerializer write the prefixes held here as
        /// declarations on the header element, not as child content.
        /// </summary>
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces Namespaces
        {
            get { return this.namespaces; }
            set { this.namespaces = value; }

        }
        #endregion       
    }
}
