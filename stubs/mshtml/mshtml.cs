/*
 * Stand-in for the MSHTML interop assembly (Microsoft.mshtml), which is not served on NuGet;
 * MSHTML itself is a renderer and is not rebuilt. It holds only the interfaces and members that
 * HtmlEddie calls, and HTMLDocumentClass, a plain document on HtmlAgilityPack's DOM: a page
 * written into it can be searched and edited, but nothing is rendered, there is no selection
 * and editing commands change nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLElementCollection all { get; }
        IHTMLSelectionObject selection { get; }
        string designMode { get; set; }
        string defaultCharset { get; set; }
        void write(params object[] psarray);
        void close();
        IHTMLElement createElement(string eTag);
        bool execCommand(string cmdID, bool showUI = false, object value = null);
        bool queryCommandState(string cmdID);
    }

    public interface IHTMLDocument3
    {
        IHTMLElement getElementById(string v);
    }

    public interface IHTMLElement
    {
        string innerHTML { get; set; }
        string innerText { get; }
        string outerHTML { get; }
        string tagName { get; }
        IHTMLElement parentElement { get; }
        object children { get; }
        object all { get; }
    }

    public interface IHTMLElement3
    {
        string contentEditable { get; set; }
    }

    public interface IHTMLDOMNode
    {
        int nodeType { get; }
        string nodeName { get; }
        object nodeValue { get; }
        IHTMLDOMNode nextSibling { get; }
        object childNodes { get; }
        object attributes { get; }
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
        IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
        IHTMLDOMNode replaceChild(IHTMLDOMNode newChild, IHTMLDOMNode oldChild);
        IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild);
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
        object item(object name = null, object index = null);
    }

    public interface IHTMLDOMChildrenCollection : IEnumerable
    {
        int length { get; }
        object item(int index);
    }

    public interface IHTMLAttributeCollection : IEnumerable
    {
        int length { get; }
    }

    public interface IHTMLDOMAttribute
    {
        bool specified { get; }
        string nodeName { get; }
        object nodeValue { get; }
    }

    public interface IHTMLImgElement
    {
        string src { get; set; }
        int width { get; set; }
        int height { get; set; }
        string alt { get; set; }
    }

    public interface IHTMLAnchorElement
    {
        string href { get; set; }
    }

    public interface IHTMLSelectionObject
    {
        string type { get; }
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        string htmlText { get; }
        IHTMLElement parentElement();
        void pasteHTML(string html);
    }

    public interface IHTMLControlRange
    {
        IHTMLElement item(int index);
    }

    public class HTMLDocumentClass : IHTMLDocument2, IHTMLDocument3
    {
        private HtmlDocument Html = new HtmlDocument();
        private Dictionary<HtmlNode, HTMLDOMNode> Wrappers = new Dictionary<HtmlNode, HTMLDOMNode>();
        private string Written = null;

        /// <summary>
        /// designMode starts as "Off" here, while MSHTML reports "Inherit" until it is set; setting
        /// "On" only stores the string and makes nothing editable.
        /// </summary>
        public string designMode { get; set; } = "Off";
        public string defaultCharset { get; set; }

        // MSHTML opens a new page when write follows close; close parses what was written.
        public void write(params object[] psarray)
        {
            Written = (Written ?? "") + string.Concat(psarray);
        }

        public void close()
        {
            Html = new HtmlDocument();
            Html.LoadHtml(Written ?? "");
            Wrappers.Clear();
            Written = null;
        }

        public IHTMLElementCollection all
        {
            get { return new HTMLElementCollection(this, Html.DocumentNode.Descendants()); }
        }

        public IHTMLElement getElementById(string v)
        {
            return (IHTMLElement)Wrap(Html.DocumentNode.Descendants().FirstOrDefault(n => n.Id == v));
        }

        public IHTMLElement createElement(string eTag)
        {
            return (IHTMLElement)Wrap(Html.CreateElement(eTag.ToLowerInvariant()));
        }

        public bool execCommand(string cmdID, bool showUI = false, object value = null) { return false; }
        /// <summary>
        /// This always gives false here, so no command ever reads as active; MSHTML reports the
        /// command's state at the current selection.
        /// </summary>
        public bool queryCommandState(string cmdID) { return false; }

        public IHTMLSelectionObject selection { get { return new EmptySelection { Doc = this }; } }

        internal IHTMLElement body
        {
            get { return (IHTMLElement)Wrap(Html.DocumentNode.Descendants("body").FirstOrDefault()); }
        }

        internal object Wrap(HtmlNode n)
        {
            if (n == null || n.NodeType == HtmlNodeType.Document)
                return null;
            HTMLDOMNode w;
            if (!Wrappers.TryGetValue(n, out w))
            {
                if (n.NodeType != HtmlNodeType.Element) w = new HTMLDOMNode();
                else if (n.Name == "img") w = new HTMLImgElement();
                else if (n.Name == "a") w = new HTMLAnchorElement();
                else w = new HTMLElement();
                w.Node = n;
                w.Doc = this;
                Wrappers[n] = w;
            }
            return w;
        }
    }

    // No selection: an empty text range (not a control range) at the caret, whose parent is the body.
    internal class EmptySelection : IHTMLSelectionObject, IHTMLTxtRange
    {
        internal HTMLDocumentClass Doc;

        public string type { get { return "None"; } }
        public object createRange() { return this; }
        public string htmlText { get { return ""; } }
        public IHTMLElement parentElement() { return Doc.body; }
        /// <summary>
        /// This drops the markup; MSHTML would insert it in place of the range.
        /// </summary>
        public void pasteHTML(string html) { }
    }

    internal class HTMLDOMNode : IHTMLDOMNode
    {
        internal HtmlNode Node;
        internal HTMLDocumentClass Doc;

        public int nodeType
        {
            get { return Node.NodeType == HtmlNodeType.Element ? 1 : Node.NodeType == HtmlNodeType.Text ? 3 : 8; }
        }

        public string nodeName
        {
            get { return nodeType == 1 ? Node.Name.ToUpperInvariant() : Node.Name; }
        }

        public object nodeValue
        {
            get { return nodeType == 1 ? null : HtmlEntity.DeEntitize(Node.InnerText); }
        }

        public IHTMLDOMNode nextSibling { get { return (IHTMLDOMNode)Doc.Wrap(Node.NextSibling); } }
        public object childNodes { get { return new HTMLDOMChildrenCollection(Node.ChildNodes.Select(Doc.Wrap).ToList()); } }
        public object attributes { get { return new HTMLAttributeCollection(Node.Attributes); } }

        private static HtmlNode Detach(IHTMLDOMNode node)
        {
            HtmlNode n = ((HTMLDOMNode)node).Node;
            if (n.ParentNode != null)
                n.ParentNode.RemoveChild(n);
            return n;
        }

        public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
        {
            Node.AppendChild(Detach(newChild));
            return newChild;
        }

        public IHTMLDOMNode removeChild(IHTMLDOMNode oldChild)
        {
            Node.RemoveChild(((HTMLDOMNode)oldChild).Node);
            return oldChild;
        }

        public IHTMLDOMNode replaceChild(IHTMLDOMNode newChild, IHTMLDOMNode oldChild)
        {
            Node.ReplaceChild(Detach(newChild), ((HTMLDOMNode)oldChild).Node);
            return oldChild;
        }

        public IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild)
        {
            if (refChild == null)
                return appendChild(newChild);
            Node.InsertBefore(Detach(newChild), ((HTMLDOMNode)refChild).Node);
            return newChild;
        }
    }

    internal class HTMLElement : HTMLDOMNode, IHTMLElement, IHTMLElement3
    {
        public string innerHTML
        {
            get { return Node.InnerHtml; }
            set { Node.InnerHtml = value; }
        }

        public string innerText { get { return HtmlEntity.DeEntitize(Node.InnerText); } }
        public string outerHTML { get { return Node.OuterHtml; } }
        public string tagName { get { return Node.Name.ToUpperInvariant(); } }
        public IHTMLElement parentElement { get { return (IHTMLElement)Doc.Wrap(Node.ParentNode); } }
        public object children { get { return new HTMLElementCollection(Doc, Node.ChildNodes); } }
        public object all { get { return new HTMLElementCollection(Doc, Node.Descendants()); } }

        public string contentEditable
        {
            get { return Node.GetAttributeValue("contenteditable", "inherit"); }
            set { Node.SetAttributeValue("contenteditable", value); }
        }

        protected string Attr(string name) { return Node.GetAttributeValue(name, ""); }
        protected void Attr(string name, object value) { Node.SetAttributeValue(name, value.ToString()); }
    }

    internal class HTMLImgElement : HTMLElement, IHTMLImgElement
    {
        public string src { get { return Attr("src"); } set { Attr("src", value); } }
        /// <summary>
        /// With no width or height attribute these give 0, since nothing is laid out; MSHTML
        /// returns the rendered size.
        /// </summary>
        public int width { get { return Node.GetAttributeValue("width", 0); } set { Attr("width", value); } }
        public int height { get { return Node.GetAttributeValue("height", 0); } set { Attr("height", value); } }
        public string alt { get { return Attr("alt"); } set { Attr("alt", value); } }
    }

    internal class HTMLAnchorElement : HTMLElement, IHTMLAnchorElement
    {
        public string href { get { return Attr("href"); } set { Attr("href", value); } }
    }

    internal class HTMLElementCollection : IHTMLElementCollection
    {
        private List<object> Items;

        public HTMLElementCollection(HTMLDocumentClass doc, IEnumerable<HtmlNode> nodes)
        {
            Items = nodes.Where(n => n.NodeType == HtmlNodeType.Element).Select(doc.Wrap).ToList();
        }

        public int length { get { return Items.Count; } }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        // item(name, index): the index-th element whose id or name is name; item(index) by position.
        public object item(object name = null, object index = null)
        {
            if (name is int)
                return (int)name < Items.Count ? Items[(int)name] : null;
            // With a string name and no index, MSHTML returns a collection when several elements
            // match; this stub returns only the first match.
            List<object> named = Items.Where(e => ((HTMLDOMNode)e).Node.Id == (string)name
                || ((HTMLDOMNode)e).Node.GetAttributeValue("name", null) == (string)name).ToList();
            int i = index is int ? (int)index : 0;
            return i < named.Count ? named[i] : null;
        }
    }

    internal class HTMLDOMChildrenCollection : IHTMLDOMChildrenCollection
    {
        private List<object> Items;

        public HTMLDOMChildrenCollection(List<object> items) { Items = items; }
        public int length { get { return Items.Count; } }
        public object item(int index) { return Items[index]; }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    internal class HTMLAttributeCollection : IHTMLAttributeCollection
    {
        private List<HTMLDOMAttribute> Items;

        public HTMLAttributeCollection(HtmlAttributeCollection attributes)
        {
            Items = attributes.Select(a => new HTMLDOMAttribute { nodeName = a.Name, nodeValue = a.DeEntitizeValue }).ToList();
        }

        public int length { get { return Items.Count; } }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    internal class HTMLDOMAttribute : IHTMLDOMAttribute
    {
        /// <summary>
        /// This is always true, and only attributes present in the markup are listed; in older
        /// document modes, MSHTML's attribute collection also holds unset attributes with specified
        /// false.
        /// </summary>
        public bool specified { get { return true; } }
        public string nodeName { get; set; }
        public object nodeValue { get; set; }
    }
}
