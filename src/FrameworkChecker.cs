using IXTATIX.Client.Common;

namespace IXTATIX.Client
{
    /// <summary>
    /// 口岸卡检测：在 STA 线程上用口岸卡登录电子税务局，记下检测结果后回调窗口
    /// </summary>
    public class FrameworkChecker
    {
        public KakCheckCommond Commond { get; set; }

        public BraviViaMainWindow WinForm { get; set; }

        public void CheckKakCallBack()
        {
            WinForm.cmd_login();
            bool success = TOAD_FrameworkInfomation.KAKState == TOAD_RemoteResult.成功;
            TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = success ? 200.ToString() : ((int)TOAD_FrameworkInfomation.KAKState).ToString();
            TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = success || string.IsNullOrEmpty(TOAD_FrameworkInfomation.CheckErrMsg)
                ? TOAD_FrameworkInfomation.KAKState.ToString() : TOAD_FrameworkInfomation.CheckErrMsg;
            WinForm.KakPWDCheckCallback(Commond);
        }
    }

    /// <summary>
    /// 口岸卡检测结果窗口的参数
    /// </summary>
    public class DelegateInfo
    {
        public KakCheckCommond commond;

        public BraviViaMainWindow checkWindow;
    }
}
