/*
 * Carries the data for a service callback event: the name of the method that was invoked and the
 * WCF web operation context of that call. Both values are set once by the constructor and are
 * read-only to subscribers afterwards.
 */
using System;
using System.ServiceModel.Web;

namespace IXTATIX.Client.Service
{
    /// <summary>
    /// 服务回调事件参数
    /// </summary>
    public class AcceptInterfaceEventArgs : EventArgs
    {

        /// <summary>
        /// 方法名
        /// </summary>
        public String MethodName
        {
            get;
            private set;
        }

        /// <summary>
        /// WCF Web Response
        /// </summary>
        public WebOperationContext WebOperationContext
        {
            get;
            private set;
        }

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="methodName">方法名</param>
        /// <param name="webOperationContext">WCF Web Response</param>
        public AcceptInterfaceEventArgs(string methodName, WebOperationContext webOperationContext)
        {
            // The context is kept as given and not copied, so handlers work on the live
            // request/response context of that call.
            this.WebOperationContext = webOperationContext;
            this.MethodName = methodName;
        }
    }
}
