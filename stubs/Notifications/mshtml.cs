// Stands for mshtml, the renderer of the Windows browser control (its COM interop), which exists only on Windows.
namespace mshtml
{
    public interface IHTMLElement
    {
        object getAttribute(string strAttributeName, int lFlags);

        object AppendChild(object newChild);
    }

    public interface HTMLDivElement : IHTMLElement
    {
    }

    public interface IHTMLScriptElement
    {
        string text { get; set; }
    }

    public interface IHTMLElementCollection
    {
        IHTMLElement item(object name);
    }

    public interface HTMLDocument
    {
        IHTMLElement getElementById(string v);

        IHTMLElementCollection getElementsByTagName(string v);

        IHTMLElement createElement(string eTag);
    }
}
