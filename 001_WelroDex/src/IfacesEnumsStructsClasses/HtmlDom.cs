namespace IfacesEnumsStructsClasses
{
    /// <summary>An element of the page, as the capture reads it (a managed page model: MSHTML exists only on Windows).</summary>
    internal interface IHTMLElement
    {
        bool contains(IHTMLElement element);
    }

    internal interface IHTMLDocument3
    {
        IHTMLElement getElementById(string id);
    }
}
