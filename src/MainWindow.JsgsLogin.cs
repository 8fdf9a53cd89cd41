/*
 * Logs in to the tax site with the card. Login fetches the login page, copies its hidden uuid,
 * accountId and apptoken values into nodeSessionId, jSessionId and loginSig, and then runs
 * ReadCard on the UI thread. ReadCard loads a local page whose scripts read the card; its
 * DocumentCompleted handler either stores the card results and marks the login as done or records
 * the failure through SetKakState. DoLoginPost posts the card and page values back and follows the
 * site's redirect chain to read the company code into CaCpcode.
 */
#pragma warning disable 1591

namespace IXTATIX.Client
{
    using System;
    using System.ComponentModel;
	using System.Windows.Forms;
	using MahApps.Metro.Controls;
	using IXTATIX.Client.Common;
	using IXTATIX.Client.Log;
	using System.Threading;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Collections.Generic;

/// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
	{
		#region 卡认证参数
		public void Login()
		{
			try
			{
                // The 180000 ms timeout allows three minutes per request; a failure here is caught
                // below, logged as ER005 and shown to the user.
                var responseS1 = HttpHelpers.CreateGetHttpResponse("http://tax.jsgs.gov.cn/kjapp/login.do?requestMethod=button&method=myapp", 180000, null, null);
				string Html1;
				using (responseS1)
				{
					Html1 = responseS1.GetResponseString(Encoding.UTF8);
				}
				try
				{
					// Each pattern needs name, type and value in this exact order and a tag ending
					// in " />"; with no match the group value is empty, so the field becomes an
					// empty string, not null.
					string regExpHidden = "name=\"{0}\" type=\"hidden\" value=\"[\\s]*?(?<{0}>\\S*?)[\\s]*?\" />";
					Regex regexuuID = new Regex(string.Format(regExpHidden, "uuid"));
					Match matchuUID = regexuuID.Match(Html1);
					nodeSessionId = matchuUID.Groups["uuid"].ToString();
					Regex regexuAccountID = new Regex(string.Format(regExpHidden, "accountId"));
					Match matchuAccountID = regexuAccountID.Match(Html1);
					jSessionId = matchuAccountID.Groups["accountId"].ToString();
					Regex regexuApptokenValue = new Regex(string.Format(regExpHidden, "apptoken"));
					Match matchuApptokenValue = regexuApptokenValue.Match(Html1);
					loginSig = matchuApptokenValue.Groups["apptoken"].ToString();
				}
				catch (Exception regexEx)
				{
					Logger.Writer.Error(regexEx.Message);
				}
				// ReadCard creates a WebBrowser and pumps messages, so it runs on the window's
				// dispatcher; Invoke waits until it returns, and a regex error above does not stop
				// it.
				Dispatcher.Invoke(new WBReadCard(ReadCard));
			}
			catch (Exception ex)
			{
                Logger.Writer.Error(ErrorCode.ER005.ToString() + " " + ex.Message);
                SetKakState("登录卡认证失败");
                MakeSuggestion.ShowErrorReporter("登录卡认证失败");
            }
		}

		public bool DoLoginPost()
		{
			string posturl = "https://tax.jsgs.gov.cn/kjapp/login.do?requestMethod=button&method=myapp";
			Dictionary<string, string> _dictPostForm = new Dictionary<string, string>();
			_dictPostForm.Add("corpzzjgdmma", tknBzS0fvk);
			_dictPostForm.Add("backurlType", "");
			_dictPostForm.Add("corppwdma", cardUserId);
			_dictPostForm.Add("accountId", jSessionId);
			_dictPostForm.Add("taxctrlCodema", enrK72L5bo);
			_dictPostForm.Add("apptoken", loginSig);
			_dictPostForm.Add("uuid", nodeSessionId);
			_dictPostForm.Add("taxctrlCode", "");
			_dictPostForm.Add("encryptsyjgdm", TOAD_FrameworkInfomation.KakPWD);
			_dictPostForm.Add("loginType", "0");

			string Html2 = "";
            // Errors from this POST are not caught here and reach the caller.
            var response2 = HttpHelpers.CreatePostHttpResponse(posturl, _dictPostForm, 180000, null, null, Encoding.UTF8);
			using (response2)
			{
				Html2 = response2.GetResponseString(Encoding.UTF8);
			}
			WebBrowser wb = new WebBrowser();
			wb.ScriptErrorsSuppressed = true;

			// Three GETs follow the returned pages. Hops 0 and 2 take the first value quoted after
			// =' and resolve it against the kjapp directory. Hop 1 takes the single-quoted value
			// after action= and resolves it against the site root. A missing marker at any hop
			// returns false.
			for (int requestCount = 0; requestCount < 3; requestCount++)
			{
				string nextUrl = "";
				int startIndex = 0;
				if (requestCount == 1)
				{
					int formIndex = Html2.IndexOf("action=");
					if (formIndex < 0)
					{
						return false;
					}
					startIndex = Html2.IndexOf("'", formIndex);
					nextUrl = "http://tax.jsgs.gov.cn";
				}
				else
				{
					// Example: in location='main.do?a=1', IndexOf finds the =, +1 points at the
					// opening quote, and the text up to the next quote (main.do?a=1) is appended
					// to the base; no match gives -1 + 1 = 0, which the check rejects.
					startIndex = Html2.IndexOf("='") + 1;
					if (startIndex < 1)
					{
						return false;
					}
					nextUrl = "http://tax.jsgs.gov.cn/kjapp/";
				}

				if (Html2.Length < startIndex + 1)
				{
					return false;
				}
				int endIndex = Html2.IndexOf("'", startIndex + 1);
				if (endIndex < 0)
				{
					return false;
				}
				nextUrl = nextUrl + Html2.Substring(startIndex + 1, endIndex - startIndex - 1);

				var response = HttpHelpers.CreateGetHttpResponse(nextUrl, 180000, null, null);
				using (response)
				{
					Html2 = response.GetResponseString(Encoding.UTF8);
				}
			}

			Regex regexCpcode = new Regex("name=\"corpzzjgdm\"[^>]*?value=\"(?<corpzzjgdm>[^\"]*)\"");
			// Only the first non-empty corpzzjgdm value is stored; if there is none, CaCpcode
			// keeps its earlier value and true is still returned.
			foreach (Match match in regexCpcode.Matches(Html2))
			{
				if (string.IsNullOrEmpty(match.Groups["corpzzjgdm"].ToString()))
					continue;
				TOAD_FrameworkInfomation.CaCpcode = match.Groups["corpzzjgdm"].ToString();
				break;
			}
			wb.Dispose();
			return true;
		}

		public void ReadCard()
		{
            WebBrowser wbReadCard = new WebBrowser();
            wbReadCard.ScriptErrorsSuppressed = true;
			string pageUrl = (AppDomain.CurrentDomain.BaseDirectory + "Html\\ReadCard.html").Replace("\\", "/");
			wbReadCard.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(OnReadCardDocumentCompleted);
			wbReadCard.Navigate(pageUrl);
			try
			{
				// DoEvents keeps messages flowing, so the page loads and
				// OnReadCardDocumentCompleted runs inside this wait; exceptions from the loop are
				// swallowed.
				while (wbReadCard.ReadyState < WebBrowserReadyState.Complete || wbReadCard.IsBusy)
				{
					Application.DoEvents();
				}
			}
			catch
			{
			}
		}

        private void OnReadCardDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			cardInfo.Clear();
			WebBrowser c = (WebBrowser)sender;
			c.ScriptErrorsSuppressed = true;

			// A usable result contains "uuid"; anything else goes to the error branches below,
			// each of which sleeps one second on the UI thread before returning.
			var UUID = c.Document.InvokeScript("getAQInfo", new string[] { loginSig, nodeSessionId, TOAD_FrameworkInfomation.KakPWD });
			if (UUID == null)
			{
				Logger.Writer.Error(ErrorCode.ER006 + "页面错误");
				Logger.Writer.Error("登录卡认证失败");
				SetKakState("登录卡认证失败");
				MakeSuggestion.ShowErrorReporter("登录卡认证失败");
				Thread.Sleep(1000);
				return;
			}

			if (!UUID.ToString().Contains("uuid"))
			{
				if (!UUID.ToString().StartsWith("error"))
				{
					Logger.Writer.Error(ErrorCode.ER008 + " " + UUID.ToString());
					Logger.Writer.Error("登录卡认证失败");
					SetKakState("登录卡认证失败");
					MakeSuggestion.ShowErrorReporter("登录卡认证失败");
					Thread.Sleep(1000);
					return;
				}

				// This is a prefix test, so codes such as error:105 also take this branch.
				if (UUID.ToString().StartsWith("error:10") || UUID.ToString().StartsWith("error:11"))
				{
					SetKakState("本机未安装木兰盾");
					Thread.Sleep(1000);
					return;
				}

				if (!UUID.ToString().StartsWith("error:"))
				{
					Logger.Writer.Error(ErrorCode.ER007 + " " + UUID.ToString());
					Logger.Writer.Error("登录卡认证失败");
					SetKakState("登录卡认证失败");
					MakeSuggestion.ShowErrorReporter("登录卡认证失败");
					Thread.Sleep(1000);
					return;
				}

				// Example: "error:密码错误" sets the state message to 密码错误.
				string message = UUID.ToString().Replace("error:", "");
				SetKakState(message);
				Thread.Sleep(1000);
				return;
			}

			cardInfo["cUUID"] = UUID.ToString();
			cardInfo["cApptoken"] = c.Document.InvokeScript("getNewestAppToken").ToString();
			cardInfo["cSessionId"] = c.Document.InvokeScript("getNewestSsoSessionId").ToString();
			// The account id also becomes cardUserId, which DoLoginPost sends as corppwdma.
			cardUserId = cardInfo["cAccountId"] = c.Document.InvokeScript("getAccountId").ToString();

			var result = c.Document.InvokeScript("taxctrlCode", new string[] { TOAD_FrameworkInfomation.KakPWD, "" });
			if (result == null)
			{
				Logger.Writer.Error(ErrorCode.ER012 + "js错误");
				Logger.Writer.Error("登录卡认证失败");
				SetKakState("登录卡认证失败");
				MakeSuggestion.ShowErrorReporter("登录卡认证失败");
				Thread.Sleep(1000);
				return;
			}

			if (result.ToString().StartsWith("error"))
			{
				Logger.Writer.Error(ErrorCode.ER013 + " " + string.Format("发送请求:{0}", result.ToString().Replace("error:", "")));
				Logger.Writer.Error("登录卡认证失败");
				SetKakState("登录卡认证失败");
				MakeSuggestion.ShowErrorReporter("登录卡认证失败");
				Thread.Sleep(1000);
				return;
			}

			maxDownloadedBgdNo = result.ToString();
			TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.成功;
			isTaxLoggedIn = true;
			c.Dispose();
		}
		#endregion
	}
}
