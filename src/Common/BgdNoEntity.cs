/*
 * Holds bgdNo and ljDate as plain strings, with no parsing or validation.
 */
namespace IXTATIX.Client.Common
{
    public class BgdNoEntity
    {
        /// <summary>
        /// 上下限变更单号，在点上下限变更维护按钮时生成，后续流程使用
        /// </summary>
        public string bgdNo { get; set; }

        public string ljDate { get; set; }

    }
}
