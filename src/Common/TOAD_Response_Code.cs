namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 远端接口的返回码
    /// </summary>
    public static class TOAD_Response_Code
    {
        /// <summary>
        /// 返回成功码
        /// </summary>
        public const int 返回成功码 = 200;
    }
}
