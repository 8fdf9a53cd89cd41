// Stand-in for Internet Explorer's mshtml interop: the page window interface that the WebBrowser
// control's Document.Window.DomWindow hands out, through which the program runs script.
namespace mshtml
{
    public interface IHTMLWindow2
    {
        object execScript(string code, string language);
    }
}
