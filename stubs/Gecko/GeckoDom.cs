// Stand-in for the GeckoFx document model (not served by any registry here): a document of an
// html element with an empty head and body, whose nodes can be created, added and removed. A
// plain stand-in for a renderer: scripts added to it are not run.
using System;
using System.Collections.Generic;

namespace Gecko
{
    public class GeckoNode
    {
        private readonly List<GeckoNode> _lstChildNodes = new List<GeckoNode>();

        public string TextContent { get; set; }

        internal List<GeckoNode> ChildNodes
        {
            get { return _lstChildNodes; }
        }

        public GeckoNode AppendChild(GeckoNode node)
        {
            _lstChildNodes.Add(node);
            return node;
        }

        public GeckoNode RemoveChild(GeckoNode node)
        {
            _lstChildNodes.Remove(node);
            return node;
        }
    }

    public class GeckoElement : GeckoNode
    {
        internal GeckoElement(string tagName)
        {
            TagName = tagName;
        }

        internal string TagName { get; private set; }
    }

    public class GeckoDocument
    {
        private readonly GeckoElement _objDocumentElement = new GeckoElement("html");

        internal GeckoDocument(string readyState)
        {
            ReadyState = readyState;
            _objDocumentElement.AppendChild(new GeckoElement("head"));
            _objDocumentElement.AppendChild(new GeckoElement("body"));
        }

        public string ReadyState { get; private set; }

        public GeckoElement CreateElement(string tagName)
        {
            return new GeckoElement(tagName);
        }

        public IEnumerable<GeckoElement> GetElementsByTagName(string tagName)
        {
            List<GeckoElement> lstElements = new List<GeckoElement>();
            AddElementsByTagName(_objDocumentElement, tagName, lstElements);
            return lstElements;
        }

        private static void AddElementsByTagName(GeckoNode objNode, string tagName, List<GeckoElement> lstElements)
        {
            foreach (GeckoNode objChild in objNode.ChildNodes)
            {
                GeckoElement objElement = objChild as GeckoElement;
                if (objElement != null && string.Equals(objElement.TagName, tagName, StringComparison.OrdinalIgnoreCase))
                {
                    lstElements.Add(objElement);
                }
                AddElementsByTagName(objChild, tagName, lstElements);
            }
        }
    }
}
