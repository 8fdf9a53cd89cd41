/*
 * A WinForms WebBrowser that page script can call through COM. After navigation, a handler runs
 * injected JavaScript that restyles page elements. It then registers this object as
 * window.external, so page calls to alertMessage, testrest and testsgin store strings in public
 * fields for the host to read.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IXTATIX.Client.Common;
using System.Windows;
using Org.BouncyCastle.Security;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// ComVisible is required for this instance to be assigned to ObjectForScripting; without it
    /// the assignment throws.
    /// </summary>
    [ComVisible(true) ]
    public class WindowWebBrowser : WebBrowser
    {
        /// <summary>
        /// Holds the sender of the latest navigation event, which need not be this instance.
        /// </summary>
        public WebBrowser webbro;
        public string AlertText;//JS代码调用C#
        public string resultText;//页面返回信息message
        public string signText;//页面解密出来的数据

        /// <summary>
        /// The fields start as empty strings, not null, until page script calls back.
        /// </summary>
        public WindowWebBrowser()
        {
            AlertText = "";
            resultText = "";
            signText = "";
        }
        /// <summary>
        /// 调用JS代码注入js方法
        /// </summary>
        public void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            webbro = (WebBrowser)sender;
            string script = "";

            // The fragments are joined by semicolons and run as one script; the last two use
            // ternaries so that missing elements are skipped.
            script = "document.querySelector('.u-form').setAttribute('style','width:90%')";
            script = script + ";document.querySelector('.div_hbgs')!=null?document.querySelector('.div_hbgs').setAttribute('style','margin-left:160'):''";
            script = script + ";document.querySelector('.divOCX')!=null?document.querySelector('.divOCX').setAttribute('style','margin-left:200'):''";
            mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)webbro.Document.Window.DomWindow;
            win.execScript(script, "JavaScript");
            // Assigned after the script runs, this makes the page's window.external call into this
            // object.
            webbro.ObjectForScripting = this;
        }
        public void webBrowser1_Navigated2(object sender, WebBrowserNavigatedEventArgs e)
        {
            webbro = (WebBrowser)sender;
            string script = "";

            // Same pattern as the first handler, with fixed element ids; each statement sets the
            // inline style of the first child.
            script = "window.document.body.childNodes[0].style='font-size: 12px;width:95%'";
            script=script+";document.querySelector('#id_condition_condition2').firstChild.style='width:240px'";
            script=script+";document.querySelector('#box_4177830771').firstChild.style='padding-left:50px'";
            script=script+";document.querySelector('#box_4177830772').firstChild.style='padding-left:265px'";
            script=script+";document.querySelector('#box_4177831221').firstChild.style='padding-left:460px'";
            script = script + ";document.querySelector('#box_4179028956').firstChild.style='padding-left:50px'";
            script = script + ";document.querySelector('#box_4179028957').firstChild.style='padding-left:265px'";
            script = script + ";document.querySelector('#box_4179028958').firstChild.style='padding-left:460px'";
            mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)webbro.Document.Window.DomWindow;
            win.execScript(script, "JavaScript");
            webbro.ObjectForScripting = this;
        }
        public void alertMessage(string s)
        {
            AlertText = s;
        }
        ///<summary>
        ///页面返回信息
        ///</summary>
        public void testrest(Object res)
        {
            // A null result leaves the previous resultText unchanged.
            if (res != null)
                resultText = res.ToString();
        }
        public void testsgin(Object res)
        {
            signText = res.ToString();
        }
    }
}
