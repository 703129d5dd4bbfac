using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using IfacesEnumsStructsClasses;

namespace PageSnapshots
{
    /// <summary>A page the browser loaded, parsed with HtmlAgilityPack; one element object per node, so elements compare by reference.</summary>
    internal class HtmlPage : IHTMLDocument3
    {
        private readonly Dictionary<HtmlNode, PageElement> elements = new Dictionary<HtmlNode, PageElement>();
        private int generatedIds;

        internal readonly HtmlDocument Document;

        internal HtmlPage(string html)
        {
            Document = new HtmlDocument();
            Document.LoadHtml(html);
        }

        internal string Title
        {
            get
            {
                HtmlNode title = Document.DocumentNode.SelectSingleNode("//title");
                return title == null ? null : HtmlEntity.DeEntitize(title.InnerText).Trim();
            }
        }

        internal PageElement Element(HtmlNode node)
        {
            lock (elements)
            {
                PageElement element;
                if (!elements.TryGetValue(node, out element))
                {
                    element = new PageElement(this, node);
                    elements[node] = element;
                }
                return element;
            }
        }

        /// <summary>An element's id: its own, or one given to it once, as a browser gives every element one.</summary>
        internal string IdOf(HtmlNode node)
        {
            string id = node.GetAttributeValue("id", null);
            if (string.IsNullOrEmpty(id))
            {
                lock (elements)
                {
                    id = "ms__id" + ++generatedIds;
                }
                node.SetAttributeValue("id", id);
            }
            return id;
        }

        public IHTMLElement getElementById(string id)
        {
            HtmlNode node = Document.GetElementbyId(id);
            return node == null ? null : Element(node);
        }
    }

    internal class PageElement : IHTMLElement
    {
        internal readonly HtmlPage Page;
        internal readonly HtmlNode Node;

        internal PageElement(HtmlPage page, HtmlNode node)
        {
            Page = page;
            Node = node;
        }

        public bool contains(IHTMLElement element)
        {
            PageElement other = element as PageElement;
            for (HtmlNode node = other == null ? null : other.Node; node != null; node = node.ParentNode)
            {
                if (node == Node)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A size the page gives the element (its width and height attributes or style), 0 when none.</summary>
        internal int Dimension(string name)
        {
            string value = Node.GetAttributeValue(name, null);
            string style = Node.GetAttributeValue("style", "");
            int at = style.IndexOf(name + ":", StringComparison.OrdinalIgnoreCase);
            if (at >= 0)
            {
                value = style.Substring(at + name.Length + 1).Split(';')[0];
            }
            int size;
            return value != null && int.TryParse(value.Trim().Replace("px", ""), out size) ? size : 0;
        }
    }
}
