/*
 * Declares managed views of COM HTML document, attribute, child-collection and DOM node interfaces
 * so the program can call into existing COM HTML objects. Every interface is ComImport and
 * IDispatch-based, so each call goes by its DispId through IDispatch.Invoke rather than by vtable
 * slot; member order therefore has no effect, but each DispId must match the object's. A node
 * exposes its parent, children, attributes and siblings, plus methods that insert, remove,
 * replace, clone and swap nodes, and the document exposes its script object.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace IfacesEnumsStructsClasses
{
    [TypeLibType((short)(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    internal interface IHTMLDocument
    {
        /// <summary>
        /// Returned as a raw IDispatch, so callers reach script members only by late binding.
        /// </summary>
        [DispId(1001)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Script { get; }
    }

    [ComImport]
    [Guid("3050F4B0-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComVisible(true)]
    interface IHTMLDOMAttribute
    {
        #region Methods and Properties

        [DispId(1000)]
        string nodeName
        {
            // BStr marshalling turns the returned COM string into a managed string.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Typed as object, so the value crosses as a VARIANT and may hold any COM type.
        /// </summary>
        [DispId(1002)]
        object nodeValue
        {
            get;
            set;
        }

        [DispId(1001)]
        bool specified
        {
            // VariantBool maps the COM VARIANT_BOOL, where true is -1, to a managed bool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        #endregion

    }

    [ComImport]
    [Guid("3050F5AB-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComVisible(true)]
    interface IHTMLDOMChildrenCollection : IEnumerable
    {
        #region Methods and Properties

        /// <summary>
        /// DispId -4 is the standard new-enumerator ID, which lets foreach walk the collection
        /// through this GetEnumerator.
        /// </summary>
        [DispId(-4)]
        new System.Collections.IEnumerator GetEnumerator();

        [DispId(1500)]
        int length
        {
            get;
        }

        /// <summary>
        /// DispId 0 is the default member, so item serves as the collection's indexed accessor.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object item([In]int lIndex);

        #endregion
    }

    [ComImport]
    [Guid("3050f5da-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComVisible(true)]
    interface IHTMLDOMNode
    {
        #region Methods and Properties

        [DispId(-2147417066)]
        int nodeType
        {
            get;
        }

        [DispId(-2147417065)]
        IHTMLDOMNode parentNode
        {
            get;
        }

        [DispId(-2147417064)]
        bool hasChildNodes();

        [DispId(-2147417063)]
        IHTMLDOMChildrenCollection childNodes
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(-2147417062)]
        IHTMLAttributeCollection attributes
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// refchild is typed object and marshalled as IDispatch, unlike newChild, which is
        /// marshalled as the node interface.
        /// </summary>
        [DispId(-2147417061)]
        IHTMLDOMNode insertBefore([In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode newChild, [In, MarshalAs(UnmanagedType.IDispatch)] object refchild);

        [DispId(-2147417060)]
        IHTMLDOMNode removeChild([In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode oldChild);

        [DispId(-2147417059)]
        IHTMLDOMNode replaceChild([In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode newChild, [In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode oldChild);

        [DispId(-2147417051)]
        IHTMLDOMNode cloneNode([In] bool fDeep);

        /// <summary>
        /// removeNode, replaceNode and swapNode carry DispIds out of declaration order; calls go by
        /// ID, so the order here has no effect.
        /// </summary>
        [DispId(-2147417046)]
        IHTMLDOMNode removeNode([In] bool fDeep);

        [DispId(-2147417044)]
        IHTMLDOMNode swapNode([In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode otherNode);

        [DispId(-2147417045)]
        IHTMLDOMNode replaceNode([In] IHTMLDOMNode replacement);

        [DispId(-2147417039)]
        IHTMLDOMNode appendChild([In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode newChild);

        [DispId(-2147417038)]
        string nodeName
        {
            get;
        }

        [DispId(-2147417037)]
        object nodeValue
        {
            get;
            set;
        }

        [DispId(-2147417036)]
        IHTMLDOMNode firstChild
        {
            get;
        }

        [DispId(-2147417035)]
        IHTMLDOMNode lastChild
        {
            get;
        }

        [DispId(-2147417034)]
        IHTMLDOMNode previousSibling
        {
            get;
        }

        [DispId(-2147417033)]
        IHTMLDOMNode nextSibling
        {
            get;
        }

        #endregion
    }
}
