/*
 * Holds what a card-check callback needs: CheckKakCallBack passes Commond to
 * WinForm.cmd_selKakState, so both properties must be set before it is called.
 */
using IXTATIX.Client.Common;

namespace IXTATIX.Client
{
    /// <summary>
    /// 口岸卡检测：由窗口的 cmd_selKakState 用口岸卡登录电子税务局，记下检测结果后回调窗口
    /// </summary>
    public class FrameworkChecker
    {
        public KakCheckCommond Commond { get; set; }

        public BraviViaMainWindow WinForm { get; set; }

        public void CheckKakCallBack()
        {
            WinForm.cmd_selKakState(Commond);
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
