using System.Collections.Generic;
using System.Xml;

namespace WelsaRio.Util
{
    public static class XmlUtils
    {
        /// <summary>The first element of that name in the document, or null when there is none.</summary>
        public static SimpleElement FindFirstElement(string xml, string tagName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
            XmlNodeList found = document.GetElementsByTagName(tagName);
            return found.Count == 0 ? null : new SimpleElement((XmlElement)found[0]);
        }
    }

    public class SimpleElement
    {
        private readonly XmlElement element;

        public SimpleElement(XmlElement element)
        {
            this.element = element;
        }

        public string TagName
        {
            get { return element.Name; }
        }

        public string Text
        {
            get { return element.InnerText; }
        }

        /// <summary>Empty when the element has no such attribute.</summary>
        public string Attribute(string name)
        {
            return element.GetAttribute(name);
        }

        public SimpleElements ChildElements
        {
            get
            {
                SimpleElements children = new SimpleElements();
                foreach (XmlNode node in element.ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        children.Add(new SimpleElement((XmlElement)node));
                    }
                }
                return children;
            }
        }
    }

    public class SimpleElements : List<SimpleElement>
    {
    }
}
