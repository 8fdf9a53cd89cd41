namespace IXTATIX.Client
{
    /// <summary>
    /// 系统标志（TOAD_FrameworkInfomation.XTBZ 的取值）
    /// </summary>
    public enum XTBZ
    {
        /// <summary>
        /// 后台运行的系统：错误报告不弹出窗口，关闭时直接上传
        /// </summary>
        HTS
    }
}
