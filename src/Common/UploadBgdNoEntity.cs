using System.Collections.Generic;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 上传报关单号及报关单文件的请求体（protocol / data 字段的内容）
    /// </summary>
    public class UploadBgdNoEntity
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        public string ywlx { get; set; }

        /// <summary>
        /// 方法名
        /// </summary>
        public string method { get; set; }

        /// <summary>
        /// 加密的企业标识
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// 用户电话
        /// </summary>
        public string yhTel { get; set; }

        /// <summary>
        /// 用户GUID
        /// </summary>
        public string yhGuid { get; set; }

        /// <summary>
        /// 报关单号列表
        /// </summary>
        public List<BgdNoEntity> body { get; set; }

        /// <summary>
        /// 报关单文件（名称与 Base64 内容）
        /// </summary>
        public List<BgdFileEntity> body2 { get; set; }

        /// <summary>
        /// 加密的业务参数
        /// </summary>
        public string param { get; set; }
    }
}
