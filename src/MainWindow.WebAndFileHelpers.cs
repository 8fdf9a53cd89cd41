/*
 * A collection of one-line static helpers on the main window, each forwarding its arguments
 * straight to one framework or helper call: string, regex and number conversion, the WinForms
 * WebBrowser and its HTML DOM, HTTP posts, JSON, file and dialog handling, and WPF event wiring.
 * None of them keep state of their own, and only DoEvents, the current time zone and the current
 * app domain touch anything global. ModelDataXML is a set of string properties that is filled
 * through the setter helpers and then turned into JSON with SerializeObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Forms;
using IXTATIX.Client.Common;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace IXTATIX.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        internal static Encoding GetUtf8Encoding() { return Encoding.UTF8; }
        internal static string GetResponseString(HttpWebResponse response, Encoding encoding) { return HttpHelpers.GetResponseString(response, encoding); }
        /// <summary>
        /// A null argument throws NullReferenceException here, because nothing guards the call.
        /// </summary>
        internal static void DisposeObject(IDisposable disposable) { disposable.Dispose(); }
        /// <summary>
        /// The format may only use index 0, since only one argument is passed; "{1}" throws
        /// FormatException.
        /// </summary>
        internal static string FormatString(string format, object arg) { return string.Format(format, arg); }
        internal static Match MatchRegex(Regex regex, string input) { return regex.Match(input); }
        internal static GroupCollection GetGroups(Match match) { return match.Groups; }
        /// <summary>
        /// An unknown group name does not throw; it returns a group whose Success is false.
        /// </summary>
        internal static Group GetGroupByName(GroupCollection groups, string name) { return groups[name]; }
        internal static string GetCaptureValue(Capture capture) { return capture.Value; }
        internal static string GetExceptionMessage(Exception exception) { return exception.Message; }
        /// <summary>
        /// The delegate runs synchronously on the caller's thread, and a null delegate throws.
        /// </summary>
        internal static void InvokeReadCard(WBReadCard readCard) { readCard(); }
        internal static string ConcatStrings(string first, string second, string third) { return string.Concat(first, second, third); }
        internal static HtmlDocument GetBrowserDocument(System.Windows.Forms.WebBrowser browser) { return browser.Document; }
        internal static HtmlElementCollection GetElementsByTagName(HtmlDocument document, string tagName) { return document.GetElementsByTagName(tagName); }
        /// <summary>
        /// Callers must call MoveNextEnumerator and get true before reading GetEnumeratorCurrent,
        /// as the IEnumerator contract requires.
        /// </summary>
        internal static IEnumerator GetElementEnumerator(HtmlElementCollection elements) { return elements.GetEnumerator(); }
        internal static object GetEnumeratorCurrent(IEnumerator enumerator) { return enumerator.Current; }
        internal static string GetElementName(HtmlElement element) { return element.Name; }
        /// <summary>
        /// String == compares values ordinally: two nulls are equal, and null never equals a
        /// non-null string.
        /// </summary>
        internal static bool StringEquals(string first, string second) { return first == second; }
        internal static string GetElementAttribute(HtmlElement element, string attributeName) { return element.GetAttribute(attributeName); }
        internal static bool MoveNextEnumerator(IEnumerator enumerator) { return enumerator.MoveNext(); }
        internal static void SetScriptErrorsSuppressed(System.Windows.Forms.WebBrowser browser, bool suppressed) { browser.ScriptErrorsSuppressed = suppressed; }
        /// <summary>
        /// Returns -1 when the value is absent. Passing that straight into SubstringRange throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static int IndexOfString(string text, string value) { return text.IndexOf(value); }
        internal static int IndexOfStringFrom(string text, string value, int startIndex) { return text.IndexOf(value, startIndex); }
        /// <summary>
        /// For example, ("abcdef", 2, 3) yields "cde". It throws if startIndex + length exceeds the
        /// text length.
        /// </summary>
        internal static string SubstringRange(string text, int startIndex, int length) { return text.Substring(startIndex, length); }
        internal static MatchCollection MatchesRegex(Regex regex, string input) { return regex.Matches(input); }
        internal static IEnumerator GetMatchEnumerator(MatchCollection matches) { return matches.GetEnumerator(); }
        /// <summary>
        /// The result lies in [0, 1).
        /// </summary>
        internal static double NextRandomDouble(Random random) { return random.NextDouble(); }
        /// <summary>
        /// The result lies in [0, maxValue). A maxValue of 0 returns 0, and a negative one throws.
        /// </summary>
        internal static int NextRandomInt(Random random, int maxValue) { return random.Next(maxValue); }
        internal static TimeZone GetCurrentTimeZone() { return TimeZone.CurrentTimeZone; }
        /// <summary>
        /// A time whose Kind is Local comes back unchanged; other times are converted from UTC.
        /// </summary>
        internal static DateTime ToLocalTime(TimeZone timeZone, DateTime time) { return timeZone.ToLocalTime(time); }
        internal static AppDomain GetCurrentDomain() { return AppDomain.CurrentDomain; }
        internal static string GetBaseDirectory(AppDomain domain) { return domain.BaseDirectory; }
        /// <summary>
        /// Replaces every occurrence, not only the first. An empty oldValue throws
        /// ArgumentException.
        /// </summary>
        internal static string ReplaceString(string text, string oldValue, string newValue) { return text.Replace(oldValue, newValue); }
        /// <summary>
        /// Each call adds one more handler, so registering the same handler twice makes it run
        /// twice per completed document.
        /// </summary>
        internal static void AddDocumentCompleted(System.Windows.Forms.WebBrowser browser, WebBrowserDocumentCompletedEventHandler handler) { browser.DocumentCompleted += handler; }
        /// <summary>
        /// Navigation is asynchronous. The document is not ready when this returns, which is why
        /// DocumentCompleted, ReadyState and IsBusy exist to observe it.
        /// </summary>
        internal static void NavigateBrowser(System.Windows.Forms.WebBrowser browser, string url) { browser.Navigate(url); }
        /// <summary>
        /// Pumps the WinForms message queue, so a UI-thread loop polling GetReadyState or
        /// IsBrowserBusy lets the browser make progress instead of freezing it.
        /// </summary>
        internal static void DoEvents() { System.Windows.Forms.Application.DoEvents(); }
        internal static WebBrowserReadyState GetReadyState(System.Windows.Forms.WebBrowser browser) { return browser.ReadyState; }
        internal static bool IsBrowserBusy(System.Windows.Forms.WebBrowser browser) { return browser.IsBusy; }
        internal static void ClearDictionary(Dictionary<string, string> dictionary) { dictionary.Clear(); }
        /// <summary>
        /// Calls a script function defined by the loaded page, passing args in order. The page
        /// document must already exist.
        /// </summary>
        internal static object InvokeScriptWithArgs(HtmlDocument document, string scriptName, object[] args) { return document.InvokeScript(scriptName, args); }
        internal static object InvokeScript(HtmlDocument document, string scriptName) { return document.InvokeScript(scriptName); }
        internal static bool StringContains(string text, string value) { return text.Contains(value); }
        internal static int GetListCount(List<Dictionary<string, string>> list) { return list.Count; }
        /// <summary>
        /// The body is read into a string before the using block disposes the response, so callers
        /// never hold an open HttpWebResponse.
        /// </summary>
        internal static string CreatePostResponse(string url, string postData, string cookies, Encoding encoding, int content) { using (HttpWebResponse response = BrowserHelper.BroHelper_XMLHttpRequest(url, postData, cookies, encoding, content)) { return response.GetResponseString(encoding); } }
        /// <summary>
        /// Throws JsonReaderException when the text is not valid JSON whose top level is an object.
        /// </summary>
        internal static JObject ParseJObject(string json) { return JObject.Parse(json); }
        /// <summary>
        /// A missing property yields null rather than throwing.
        /// </summary>
        internal static JToken GetJObjectItem(JObject jObject, string propertyName) { return jObject[propertyName]; }
        internal static void SetPageSize(ModelDataXML model, string value) { model.pageSize = value; }
        internal static void SetCurPage(ModelDataXML model, string value) { model.curPage = value; }
        public partial class ModelDataXML
        {
            /// <summary>
            /// Backing fields for properties whose lower-case names become the JSON keys. With
            /// default settings, pageSize "20" and curPage "1" serialize as
            /// {"pageSize":"20","curPage":"1","entryId":null,...}, with unset values kept as null.
            /// </summary>
            private string _pageSize;
            public string pageSize
            {
                get { return this._pageSize; }
                set { this._pageSize = value; }
            }
            private string _curPage;
            public string curPage
            {
                get { return this._curPage; }
                set { this._curPage = value; }
            }
            private string _entryId;
            public string entryId
            {
                get { return this._entryId; }
                set { this._entryId = value; }
            }
            private string _startDate;
            public string startDate
            {
                get { return this._startDate; }
                set { this._startDate = value; }
            }
            private string _endDate;
            public string endDate
            {
                get { return this._endDate; }
                set { this._endDate = value; }
            }
            private string _decType;
            public string decType
            {
                get { return this._decType; }
                set { this._decType = value; }
            }
            private string _certno;
            public string certno
            {
                get { return this._certno; }
                set { this._certno = value; }
            }
        }
        internal static int GetDictionaryCount(Dictionary<string, string> dictionary) { return dictionary.Count; }
        internal static void SetEntryId(ModelDataXML model, string value) { model.entryId = value; }
        internal static void SetStartDate(ModelDataXML model, string value) { model.startDate = value; }
        internal static void SetEndDate(ModelDataXML model, string value) { model.endDate = value; }
        internal static void SetDecType(ModelDataXML model, string value) { model.decType = value; }
        internal static void SetCertno(ModelDataXML model, string value) { model.certno = value; }
        /// <summary>
        /// Uses Json.NET defaults, so property names are kept as declared and null values are
        /// written out.
        /// </summary>
        internal static string SerializeObject(object value) { return JsonConvert.SerializeObject(value); }
        /// <summary>
        /// The three extra strings pass through unchanged to BrowserHelper. As with
        /// CreatePostResponse, the response is disposed once its body is read.
        /// </summary>
        internal static string CreatePostResponseWithTime(string url, string postData, string cookies, string param4, string param5, string param6, Encoding encoding, int content) { using (HttpWebResponse response = BrowserHelper.BroHelper_XMLHttpRequest(url, postData, cookies, param4, param5, param6, encoding, content)) { return response.GetResponseString(encoding); } }
        /// <summary>
        /// Later items shift down one index. A forward loop that removes by index therefore skips
        /// the item after each removal.
        /// </summary>
        internal static void RemoveListItemAt(List<Dictionary<string, string>> list, int index) { list.RemoveAt(index); }
        internal static string DecryptData(string data, string key) { return BusinessDataBiz.DataDecrypt(data, key); }
        internal static string GetConfigCode(ConfigEntity config) { return config.Code; }
        internal static string ConcatStringArray(string[] values) { return string.Concat(values); }
        internal static int GetConfigTimeIndex(ConfigEntity config) { return config.TimeIndex; }
        internal static int GetConfigDateIndex(ConfigEntity config) { return config.DateIndex; }
        /// <summary>
        /// Both date helpers simply pass the config's indices through to BusinessDataBiz, which
        /// decides what they mean.
        /// </summary>
        internal static bool IsStartDownBgd(DateTime checkDate, int dateIndex) { return BusinessDataBiz.IsStartDownBgd(checkDate, dateIndex); }
        internal static DateTime GetNextAutoDownTime(DateTime checkDate, int dateIndex, int timeIndex) { return BusinessDataBiz.GetNextAutoDownTime(checkDate, dateIndex, timeIndex); }
        /// <summary>
        /// Setting Handled to true stops later handlers on the route unless they were registered to
        /// receive handled events too.
        /// </summary>
        internal static void SetHandled(RoutedEventArgs args, bool handled) { args.Handled = handled; }
        /// <summary>
        /// For example, "C:\a\b.txt" with "\" gives 4, and SubstringFrom(text, 5) then yields
        /// "b.txt". A result of -1 means the value is absent.
        /// </summary>
        internal static int LastIndexOfString(string text, string value) { return text.LastIndexOf(value); }
        internal static string SubstringFrom(string text, int startIndex) { return text.Substring(startIndex); }
        internal static string ReadAllText(string path) { return File.ReadAllText(path); }
        internal static int ToInt(string value) { return BizFunction.ToInt(value); }
        /// <summary>
        /// Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric text.
        /// </summary>
        internal static int ConvertToInt32(string value) { return Convert.ToInt32(value); }
        internal static string[] GbToUnicode(string[] values) { return BizFunction.GBToUnicode(values); }
        /// <summary>
        /// Overwrites any existing file. With GetUtf8Encoding's encoding the file starts with a
        /// UTF-8 byte order mark.
        /// </summary>
        internal static void WriteAllLines(string path, string[] lines, Encoding encoding) { File.WriteAllLines(path, lines, encoding); }
        /// <summary>
        /// The filter takes the form "Text|*.txt|All|*.*". A malformed string throws
        /// ArgumentException.
        /// </summary>
        internal static void SetDialogFilter(FileDialog dialog, string filter) { dialog.Filter = filter; }
        /// <summary>
        /// FileName is only meaningful after this returns DialogResult.OK.
        /// </summary>
        internal static DialogResult ShowCommonDialog(CommonDialog dialog) { return dialog.ShowDialog(); }
        internal static string GetDialogFileName(FileDialog dialog) { return dialog.FileName; }
        internal static string GetDirectoryName(string path) { return Path.GetDirectoryName(path); }
        /// <summary>
        /// The extension includes its dot: "a.txt" gives ".txt".
        /// </summary>
        internal static string GetExtension(string path) { return Path.GetExtension(path); }
        /// <summary>
        /// If the second path is rooted, it is returned as is and the first path is dropped.
        /// </summary>
        internal static string CombinePath(string first, string second) { return Path.Combine(first, second); }
        /// <summary>
        /// When overwrite is false, an existing destination throws IOException.
        /// </summary>
        internal static void CopyFile(string source, string destination, bool overwrite) { File.Copy(source, destination, overwrite); }
        /// <summary>
        /// A file that does not exist is not an error.
        /// </summary>
        internal static void DeleteFile(string path) { File.Delete(path); }
        internal static void StartAppByProcess(System.Windows.StartupEventArgs args) { App.StartAppByProcess(args); }
        internal static void LoadComponent(object component, Uri resourceLocator) { System.Windows.Application.LoadComponent(component, resourceLocator); }
        /// <summary>
        /// Binds an instance method by name. A missing method or a mismatched signature throws
        /// ArgumentException.
        /// </summary>
        internal static Delegate CreateDelegate(System.Type type, object target, string method) { return Delegate.CreateDelegate(type, target, method); }
        internal static void AddStateChanged(Window window, EventHandler handler) { window.StateChanged += handler; }
        internal static void AddLoaded(FrameworkElement element, RoutedEventHandler handler) { element.Loaded += handler; }
        internal static void AddMouseLeftButtonDown(UIElement element, MouseButtonEventHandler handler) { element.MouseLeftButtonDown += handler; }
        internal static void AddButtonClick(System.Windows.Controls.Primitives.ButtonBase button, RoutedEventHandler handler) { button.Click += handler; }
        internal static void AddHyperlinkClick(Hyperlink hyperlink, RoutedEventHandler handler) { hyperlink.Click += handler; }
        internal static System.Windows.Input.Cursor GetArrowCursor() { return System.Windows.Input.Cursors.Arrow; }
        internal static void SetCursor(FrameworkElement element, System.Windows.Input.Cursor cursor) { element.Cursor = cursor; }
        internal static System.Windows.Input.Cursor GetWaitCursor() { return System.Windows.Input.Cursors.Wait; }
        /// <summary>
        /// Reads the WinForms mouse button, which is separate from WPF's MouseButtonEventArgs used
        /// by AddMouseLeftButtonDown.
        /// </summary>
        internal static MouseButtons GetMouseButton(System.Windows.Forms.MouseEventArgs args) { return args.Button; }
        internal static System.Windows.Visibility GetVisibility(UIElement element) { return element.Visibility; }
        internal static void AddNavigated(System.Windows.Forms.WebBrowser browser, WebBrowserNavigatedEventHandler handler) { browser.Navigated += handler; }
        internal static void HideControl(System.Windows.Forms.Control control) { control.Hide(); }
        internal static string GetDocumentText(System.Windows.Forms.WebBrowser browser) { return browser.DocumentText; }
        internal static Dictionary<string, string> GetCookies(string cookieText) { return HttpHelpers.GetCookies(cookieText); }
        /// <summary>
        /// Returns null when no element has that id.
        /// </summary>
        internal static HtmlElement GetElementById(HtmlDocument document, string id) { return document.GetElementById(id); }
        internal static void SetElementAttribute(HtmlElement element, string attributeName, string value) { element.SetAttribute(attributeName, value); }
        /// <summary>
        /// Uses HtmlElement's equality operator, which compares the underlying DOM elements rather
        /// than wrapper references.
        /// </summary>
        internal static bool ElementsDiffer(HtmlElement first, HtmlElement second) { return first != second; }
        internal static object InvokeElementMember(HtmlElement element, string memberName) { return element.InvokeMember(memberName); }
        /// <summary>
        /// The new element stays detached until AppendChildElement inserts it, for example under
        /// GetDocumentBody's result.
        /// </summary>
        internal static HtmlElement CreateElement(HtmlDocument document, string tagName) { return document.CreateElement(tagName); }
        internal static HtmlElement GetDocumentBody(HtmlDocument document) { return document.Body; }
        internal static HtmlElement AppendChildElement(HtmlElement parent, HtmlElement child) { return parent.AppendChild(child); }
        internal static string GetExpandMessage(IXTATIX.Client.Service.Expand expand) { return expand.MSG; }
    }
}
