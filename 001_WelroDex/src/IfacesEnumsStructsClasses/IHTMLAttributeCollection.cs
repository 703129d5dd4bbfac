using System.Runtime.InteropServices;

namespace IfacesEnumsStructsClasses
{
    /// <summary>MSHTML's attribute collection of a node, late-bound; no member of it is called.</summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("3050F4C3-98B5-11CF-BB82-00AA00BDCE0B")]
    internal interface IHTMLAttributeCollection
    {
    }
}
