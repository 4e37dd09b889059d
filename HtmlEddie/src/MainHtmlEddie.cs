/*
 * Provides an HTML editing control that hosts a WebBrowser, keeps an MSHTML document in the Doc
 * field, and turns toolbar clicks into MSHTML execCommand calls or direct DOM edits on that
 * document. The DocumentText setter wraps body HTML with a doctype, base tag, scripts and
 * stylesheet, loads it, and then swaps Doc for the browser's new document, so any editing call
 * made before the load acts on the earlier document. A 200 ms timer calls UpdateGui so the
 * toolbar's checked states follow the formatting at the selection. HTML insertion goes through the
 * clipboard: ClipboardHtml builds the Windows HTML clipboard format and the Paste command reads
 * it, and the earlier clipboard data is put back wherever the code saved it. The CSSUrl setter
 * downloads the stylesheet to fill the style combo, and GetPrettyEditableRegionHTML writes an
 * indented tag dump of one region into a RichTextBox.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

using System.Runtime.InteropServices;

using Microsoft.Win32;

using mshtml;

using HtmlEddie;

using System.Text.RegularExpressions;

namespace HtmlEddie
{
    /// <summary>
    /// User control whose toolbars edit the HTML shown in InnerBrowser; every editing path reads or
    /// changes the document held in Doc, and the host sets and reads content through DocumentText
    /// and the editable-region methods.
    /// </summary>
    public class MainHtmlEddie : UserControl
    {
        /// <summary>
        /// Backing field for CSSUrl; the DocumentText setter also puts it into a link tag when it
        /// is not empty.
        /// </summary>
        private string _CSSUrl;
        private string _BasePath;
        private string _ResourcePath;

        /// <summary>
        /// Script file names; the DocumentText setter emits one script tag per entry under the
        /// /resource/ path, in array order, and null means no script tags.
        /// </summary>
        private string [] _Scripts;

        /// <summary>
        /// The MSHTML document that every command runs against. It starts as the browser's blank
        /// page or, when the browser has no document, a standalone HTMLDocumentClass, and it is
        /// replaced after each DocumentText load, so references to it should not be kept across
        /// loads.
        /// </summary>
        IHTMLDocument2 Doc = null;

        /// <summary>
        /// Sets up the controls and loads a blank page so Doc has a document before any content is
        /// set. It then fills the font name combo from the installed font families and the size
        /// combo with the seven MSHTML font sizes.
        /// </summary>
        public MainHtmlEddie()
            : base()
        {
            this.InitializeComponent();
            // Mono's finalizer disposes a ToolStripComboBox's ComboBox after the display is gone and ends the process
            GC.SuppressFinalize(CSSClassList);
            GC.SuppressFinalize(FontCombo);
            GC.SuppressFinalize(FontSizeCombo);
            //initialize the MSHTML control

            this.InnerBrowser.DocumentText = "<html><body></body></html>";
            // When the WebBrowser exposes no document, editing falls back to a standalone
            // HTMLDocumentClass, and the DocumentText setter writes into that same object in this
            // case.
            if (this.InnerBrowser.Document == null)
                this.Doc = new HTMLDocumentClass();
            else
                this.Doc = (IHTMLDocument2)this.InnerBrowser.Document.DomDocument;
            // The charset is set on the document held now; the DocumentText setter replaces Doc
            // with the browser's new document without setting it again.
            this.Doc.defaultCharset = "iso-8859-2";            

            // Each installed font family name becomes an entry; FontChanged passes the chosen
            // string straight to the FontName command.
            foreach (System.Drawing.FontFamily family in System.Drawing.FontFamily.Families)
            {
                FontCombo.Items.Add(family.Name);
            }

            // Number is the MSHTML font size, 1 to 7, that FontSizeChanged sends; the text after
            // it is only the label shown through ToString.
            FontSizeCombo.Items.Add(new FontSizeItem(1, "xx-small (8pt)"));
            FontSizeCombo.Items.Add(new FontSizeItem(2, "x-small (10pt)"));
            FontSizeCombo.Items.Add(new FontSizeItem(3, "small (12pt)"));
            FontSizeCombo.Items.Add(new FontSizeItem(4, "medium (14pt)"));
            FontSizeCombo.Items.Add(new FontSizeItem(5, "large (18pt)"));
            FontSizeCombo.Items.Add(new FontSizeItem(6, "x-large (24pt)"));
            FontSizeCombo.Items.Add(new FontSizeItem(7, "xx-large (36pt)"));
        }

        /// <summary>
        /// Setting the URL runs ParseCSS at once, which downloads the stylesheet synchronously and
        /// refills the style combo; a URL equal to the last one parsed without error is not fetched
        /// again.
        /// </summary>
        [Description("URL to the CSS stylesheet used to display the editor. Can be empty."), Category("Appearance")]
        public string CSSUrl
        {
            get
            {
                return _CSSUrl;
            }
            set
            {
                this._CSSUrl = value;
                ParseCSS();
            }
        }

        /// <summary>
        /// Written into a base element by the DocumentText setter when it is not empty, so relative
        /// links and images in the content resolve against it.
        /// </summary>
        public string BasePath
        {
            get
            {
                return _BasePath;
            }
            set
            {
                this._BasePath = value;
            }
        }

        /// <summary>
        /// Start directory for the image file dialog; InsertImage_Click overwrites it with the
        /// folder of the last file picked, so the next dialog opens there.
        /// </summary>
        public string ResourcePath
        {
            get
            {
                return _ResourcePath;
            }
            set
            {
                this._ResourcePath = value;
            }
        }

        /// <summary>
        /// Read by the DocumentText setter only at load time, so a change takes effect when the
        /// text is next set.
        /// </summary>
        public string [] Scripts
        {
            get
            {
                return _Scripts;
            }
            set
            {
                this._Scripts = value;
            }
        }

        /// <summary>
        /// Raised by SaveButton_Click with this control as the argument; the Save button does no
        /// saving of its own.
        /// </summary>
        [Description("Fires when the Save button is clicked."), Category("Action")]
        public event SaveEventHandler SaveClickedEvent;

        /// <summary>
        /// Assigned to the LinkInsert dialog's ChooseHandler in InsertLink_Click; since delegates
        /// are immutable, handlers attached after the dialog opens are not seen by it.
        /// </summary>
        [Description("Fires when user click the Choose Link button."), Category("Action")]
        public event ChooseLinkHandler ChooseLinkClickedEvent;

        /// <summary>
        /// Refresh in browser the editor's text.
        /// </summary>
        public string DocumentText
        {
            // Returns the browser's DocumentText, not a serialization of Doc.
            get
            {
                return this.InnerBrowser.DocumentText;
            }
            // Wraps the given body HTML into a full page and loads it. Example: BasePath "",
            // Scripts {"a.js"}, CSSUrl "s.css" and value "<p>x</p>" give the doctype line, then
            // <html><script src="/resource/a.js" ...></script><link href='s.css'
            // .../><body><p>x</p></body></html>.
            set
            {
                this.InnerBrowser.Refresh(WebBrowserRefreshOption.Completely);

                string doctype="<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\n";
                string head="<html>";
                string bottom="</body></html>";

                // Only the empty string skips the base tag; a null BasePath is not equal to "" and
                // still emits one.
                if (BasePath != "")
                {
                    head += "<base href=\"" + BasePath + "\">";
                }

                if (Scripts != null)
                {
                    for (int i = 0; i < Scripts.Length; i++)
                    {
                        head += "<script src=\"/resource/" + Scripts[i] + "\" type=\"text/javascript\" language=\"javascript\"></script>";
                    }
                }

                // The body tag is added in both branches, so there is no head element and any
                // base, script and link tags sit directly under html, before body. Only an empty
                // CSSUrl skips the link; a null one still emits it.
                if (CSSUrl != "")
                {
                    head += "<link href='" + CSSUrl + "' type='text/css' rel='stylesheet' /><body>";
                }
                else
                    head+="<body>";

                // The standalone fallback document has no browser load to wait for, so the page is
                // written and closed directly and Doc stays the same object.
                if (this.InnerBrowser.Document == null)
                {
                    this.Doc.write(doctype + head + value + bottom);
                    this.Doc.close();
                    return;
                }
                // The browser holds mouse capture while the new page loads, and capture is
                // released once Doc points at the new document.
                this.InnerBrowser.Capture = true;
                this.InnerBrowser.DocumentText = doctype + head + value + bottom;

                try
                {

                    // Pumps the message loop until the page reports Complete, because the load
                    // runs asynchronously and reading Document.DomDocument earlier could give a
                    // document that is not yet the new one. DoEvents also lets other handlers,
                    // including the 200 ms timer, run inside this loop.
                    while (this.InnerBrowser.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }
                }
                catch (Exception) { }
                // The browser loads the text into a new document object
                this.Doc = (IHTMLDocument2)this.InnerBrowser.Document.DomDocument;
                this.InnerBrowser.Capture = false;
            }
        }

        /// <summary>
        /// Sets each toolbar toggle from the state at the current selection: MSHTML's
        /// queryCommandState for bold, italic, underline and the four alignments, and an ancestor
        /// walk for the two list types. The Ticker calls it every 200 ms.
        /// </summary>
        public void UpdateGui()
        {
            BoldButton.Checked = Doc.queryCommandState("Bold");
            ItalicButton.Checked = Doc.queryCommandState("Italic");
            UnderlineButton.Checked = Doc.queryCommandState("Underline");
            BulletsButton.Checked = IsInBlock("UL");
            NumberingButton.Checked = IsInBlock("OL");

            LeftAlignButton.Checked = Doc.queryCommandState("JustifyLeft");
            AlignCenterButton.Checked = Doc.queryCommandState("JustifyCenter");
            AlignRightButton.Checked = Doc.queryCommandState("JustifyRight");
            AlignJustifyButton.Checked = Doc.queryCommandState("JustifyFull");
        }

        /// <summary>
        /// True when the selection's parent element or any of its ancestors has the given tag,
        /// compared case-insensitively. Any exception is swallowed and gives false, for example the
        /// InvalidCastException raised when the selection is a control range rather than text.
        /// </summary>
        private bool IsInBlock(string BlockTag)
        {
            try
            {
                IHTMLSelectionObject Selection = Doc.selection;
                IHTMLTxtRange Range = (IHTMLTxtRange)Selection.createRange();
                IHTMLElement Elem = Range.parentElement();

                while (Elem != null)
                {
                    if (Elem.tagName.ToLower() == BlockTag.ToLower())
                        return true;

                    Elem = Elem.parentElement;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Takes the list item that holds the selection out of its list. Example: in
        /// &lt;ul&gt;&lt;li&gt;A&lt;/li&gt;&lt;li&gt;B&lt;/li&gt;&lt;li&gt;C&lt;/li&gt;&lt;/ul&gt;
        /// with the caret in B, C moves into a new ul, B's li is replaced by a span with B's
        /// content, and the new ul goes after the original, giving
        /// &lt;ul&gt;&lt;li&gt;A&lt;/li&gt;&lt;span&gt;B&lt;/span&gt;&lt;/ul&gt;&lt;ul&gt;&lt;li&gt;C&lt;/li&gt;&lt;/ul&gt;.
        /// Returns true when an li was found.
        /// </summary>
        private bool RemoveListFormat(string BlockTag)
        {
            IHTMLSelectionObject Selection = Doc.selection;
            IHTMLTxtRange Range = (IHTMLTxtRange)Selection.createRange();
            IHTMLElement Elem = Range.parentElement();
            IHTMLElement ParentElem = null;

            // The first pass finds the nearest ancestor with the list tag; that ancestor's parent
            // is where the split-off list will be inserted.
            while (Elem != null)
            {
                if (Elem.tagName.ToLower() == BlockTag.ToLower())
                {
                    ParentElem = Elem.parentElement;
                    break;
                }
                Elem = Elem.parentElement;
            }
            // Shows a message box and returns false when there is no list ancestor or the list has
            // no parent.
            if (Elem == null || ParentElem == null)
            {
                MessageBox.Show("List element or parent element not found!");
            }
            else
            {
                //Select ul/ol (Elemen) and paste it element after
                IHTMLDOMNode
                    NodeElem = (IHTMLDOMNode)Elem,
                    NodeParentElem = (IHTMLDOMNode)ParentElem;

                // The second pass restarts from the selection to find the nearest li, which may
                // sit below the list found above.
                Elem = Range.parentElement();

                while (Elem != null)
                {
                    if (Elem.tagName.ToLower() == "li")
                    {
                        IHTMLElement NewElemParent =
                            Doc.createElement(BlockTag);
                        IHTMLDOMNode
                            NodeNewElem = (IHTMLDOMNode)NewElemParent,
                            NodeElemParent = (IHTMLDOMNode)Elem.parentElement,
                            NodeElem2 = (IHTMLDOMNode)Elem,
                            NodeElemNext = NodeElem2.nextSibling,
                            NodeTmp;

                        // Each following sibling is detached and appended to the new list in
                        // order. nextSibling is read before removal because the node's sibling
                        // links change once it is moved.
                        while (NodeElemNext != null)
                        {
                            NodeTmp = NodeElemNext.nextSibling;
                            NodeElemParent.removeChild(NodeElemNext);
                            NodeNewElem.appendChild(NodeElemNext);
                            NodeElemNext = NodeTmp;
                        }

                        IHTMLElement Elem2 = Doc.createElement("SPAN");
                        // The li's HTML is captured before replaceChild takes the li out of the
                        // tree, and then it is copied into the span that takes the li's place.
                        string ContainerHtml = Elem.innerHTML;
                        NodeElemParent.replaceChild((IHTMLDOMNode)Elem2, (IHTMLDOMNode)Elem);
                        Elem2.innerHTML = ContainerHtml;

                        // Inserting before the original list's next sibling, or appending when the
                        // list is last, places the new list directly after the original.
                        if (NodeElem.nextSibling != null)
                            NodeParentElem.insertBefore(
                                NodeNewElem, NodeElem.nextSibling);
                        else
                            NodeParentElem.appendChild(NodeNewElem);
                        return true;
                    }
                    Elem = Elem.parentElement;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the nearest ancestor with the given tag by a new P that holds the same inner
        /// HTML; attributes of the old element are not carried over. Returns false when there is no
        /// such ancestor.
        /// </summary>
        private bool RemoveBlockFormat(string BlockTag)
        {
            IHTMLSelectionObject Selection = Doc.selection;
            IHTMLTxtRange Range = (IHTMLTxtRange)Selection.createRange();
            IHTMLElement Elem = Range.parentElement();

            while (Elem != null)
            {
                if (Elem.tagName.ToLower() == BlockTag.ToLower())
                {
                    IHTMLElement NewElem = Doc.createElement("P");
                    NewElem.innerHTML = Elem.innerHTML;
                    IHTMLDOMNode ParentNode = (IHTMLDOMNode)Elem.parentElement;
                    ParentNode.replaceChild((IHTMLDOMNode)NewElem, (IHTMLDOMNode)Elem);
                    return true;
                }
                Elem = Elem.parentElement;
            }

            return false;
        }

        /// <summary>
        /// Design mode makes the whole of Doc editable. Doc is replaced on every DocumentText load
        /// and designMode belongs to a document, so this needs calling again after each load.
        /// </summary>
        public void EditModeOn()
        {
            Doc.designMode = "On";
        }

        public void EditModeOff()
        {
            Doc.designMode = "Off";
        }

        /// <summary>
        /// Marks one element as content-editable; the element is looked up through the all
        /// collection by id or name at index 0. An unknown Id does nothing.
        /// </summary>
        public void EnableEditableRegion(string Id)
        {
            IHTMLElement3 Elem = (IHTMLElement3)Doc.all.item(Id, 0);
            if (Elem != null)
                Elem.contentEditable = "true";
        }

        /// <summary>
        /// Uses the same lookup as EnableEditableRegion and sets contentEditable back to false.
        /// </summary>
        public void DisableEditableRegion(string Id)
        {
            IHTMLElement3 Elem = (IHTMLElement3)Doc.all.item(Id, 0);
            if (Elem != null)
                Elem.contentEditable = "false";
        }

        /// <summary>
        /// Unlike the enable and disable methods, this looks the element up with getElementById; it
        /// returns null when no element has the Id.
        /// </summary>
        public string GetEditableRegionHTML(string Id)
        {
            IHTMLDocument3 doc3 = (IHTMLDocument3)Doc;
            IHTMLElement elem = doc3.getElementById(Id);
            if (elem != null)
            {
                return elem.innerHTML;
            }
            return null;
        }

        /// <summary>
        /// Uses the same lookup; innerText gives the element's text without markup, or null for an
        /// unknown Id.
        /// </summary>
        public string GetEditableRegionText(string Id)
        {
            IHTMLDocument3 doc3 = (IHTMLDocument3)Doc;
            IHTMLElement elem = doc3.getElementById(Id);
            if (elem != null)
            {
                return elem.innerText;
            }
            return null;
        }

        /// <summary>
        /// Replaces the element's content with the given markup; an unknown Id leaves the document
        /// unchanged.
        /// </summary>
        public void SetEditableRegionHTML(string Id, string HtmlStr)
        {
            IHTMLDocument3 doc3 = (IHTMLDocument3)Doc;
            IHTMLElement elem = doc3.getElementById(Id);
            if (elem != null)
            {
                elem.innerHTML = HtmlStr;
            }
        }
        #region GuiRegion
        void EditorKeyPreview(object sender, PreviewKeyDownEventArgs e)
        {
        }
        /// <summary>
        /// Ticker handler. It runs every 200 ms while the control exists, including inside the
        /// DoEvents loop of the DocumentText setter.
        /// </summary>
        private void TickElapsed(object sender, EventArgs e)
        {
            UpdateGui();
        }

        /// <summary>
        /// Each formatting button sends one MSHTML command to the current selection with no UI and
        /// no value. The button's checked state is changed here only indirectly, by the next
        /// UpdateGui tick.
        /// </summary>
        private void BoldButton_Click(object sender, EventArgs e)
        {
            this.Doc.execCommand("Bold", false, null);
        }

        private void ItalicButton_Click(object sender, EventArgs e)
        {
            this.Doc.execCommand("Italic", false, null);
        }

        private void UnderlineButton_Click(object sender, EventArgs e)
        {
            this.Doc.execCommand("Underline", false, null);
        }

        private void LeftAlignButton_Click(object sender, EventArgs e)
        {
            this.Doc.execCommand("JustifyLeft", false, null);
        }

        private void AlignCenterButton_Click(object sender, EventArgs e)
        {
            this.Doc.execCommand("JustifyCenter", false, null);
        }

        private void AlignRightButton_Click(object sender, EventArgs e)
        {
            this.Doc.execCommand("JustifyRight", false, null);
        }

        private void AlignJustifyButton_Click(object sender, EventArgs e)
        {
            this.Doc.execCommand("JustifyFull", false, null);
        }

        /// <summary>
        /// Cuts the selection, reads it back as HTML-format clipboard text, wraps the fragment in
        /// PreTag and PostTag, and pastes the result in its place. If there was any clipboard data
        /// at the start, it is put back at the end.
        /// </summary>
        private void SurroundSelectionWithTag(string PreTag, string PostTag)
        {
            //Special paste operation to correctly SET surroundings of tag
            IDataObject OldClipData = Clipboard.GetDataObject();
            //cut text
            this.Doc.execCommand("Cut", false, null);

            // When the cut produced no HTML-format text, nothing is pasted and the selection stays
            // removed.
            if (Clipboard.ContainsText(TextDataFormat.Html))
            {
                Encoding ansi = Encoding.Default;
                Encoding utf8 = Encoding.UTF8;

                // The text is turned into bytes with the system ANSI code page, and those bytes
                // are then read as UTF-8.
                byte[] original = ansi.GetBytes(Clipboard.GetText(TextDataFormat.Html));
                string OldString = utf8.GetString(original);

                if (OldString != "")
                {
                    int Start = OldString.IndexOf("<!--StartFragment-->");
                    int Stop = OldString.IndexOf("<!--EndFragment-->");

                    if (Start != -1 && Stop != -1)
                    {
                        // Twenty is the length of the <!--StartFragment--> marker, so the
                        // substring starts right after it and ends where <!--EndFragment-->
                        // begins. Example: Start 100 and Stop 130 give the 10 characters from
                        // index 120.
                        string BrowserHtml = OldString.Substring((Start + 20)
                            , (Stop - Start - 20));
                        
                        string NewHtml = 
                            PreTag + 
                            BrowserHtml + 
                            PostTag;

                        Clipboard.SetText(ClipboardHtml(NewHtml), TextDataFormat.Html);
                        this.Doc.execCommand("Paste", false, null);
                    }
                    else
                    {
                        // Without both markers, the cut content is pasted back unchanged and
                        // without the tags.
                        this.Doc.execCommand("Paste", false, null);
                    }
                }
            }

            if (OldClipData != null)
                Clipboard.SetDataObject(OldClipData);
        }

        /// <summary>
        /// Pastes arbitrary markup at the selection: it puts the markup on the clipboard in HTML
        /// format, runs Paste, and then puts back the earlier clipboard data if there was any.
        /// </summary>
        private void InsertHTML(string HTMLText)
        {
            IDataObject OldClipData = Clipboard.GetDataObject();

            Clipboard.SetText(ClipboardHtml(HTMLText), TextDataFormat.Html);
            this.Doc.execCommand("Paste", false, null);

            if (OldClipData != null)
                Clipboard.SetDataObject(OldClipData);
        }

        // The clipboard's HTML format: a header with the byte offsets of the page and of the
        // fragment, which MSHTML's paste reads
        private static string ClipboardHtml(string Fragment)
        {
            string Header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
            string Pre = "<html><body><!--StartFragment-->", Post = "<!--EndFragment--></body></html>";
            // The header length is fixed because every D10 field is padded to ten digits, so
            // formatting it with zeros measures it exactly: 13 + 22 + 20 + 26 + 24 = 105
            // characters.
            int StartHtml = String.Format(Header, 0, 0, 0, 0).Length;
            // The offsets are byte counts. Pre is 32 bytes, so StartFragment is 137.
            int StartFragment = StartHtml + Encoding.UTF8.GetByteCount(Pre);
            int EndFragment = StartFragment + Encoding.UTF8.GetByteCount(Fragment);
            // Example: the fragment <b>x</b> is 8 bytes, so EndFragment is 145, and Post's 32
            // ASCII characters make EndHTML 177. The result is the header filled with 105, 177,
            // 137 and 145, followed by Pre, the fragment and Post.
            return String.Format(Header, StartHtml, EndFragment + Post.Length, StartFragment, EndFragment) + Pre + Fragment + Post;
        }

        //Parse the CSS file, listing all style class named Ixraro*
        private void ParseCSS()
        {
            // A null or empty URL leaves the style list as it is.
            if( CSSUrl == null || CSSUrl == "" )
            {
                //Nothing to parse
                return;
            }

            // LastParsedCSSUrl changes only after a successful parse, so a URL that failed is
            // fetched again the next time it is set.
            if (LastParsedCSSUrl == CSSUrl)
            {
                //already parsed
            }
            else
            {
                try
                {
                    Application.DoEvents();
                    // The list is emptied before the request, so it stays empty if the request
                    // fails.
                    CSSClassList.Items.Clear();

                    WebRequest http = WebRequest.Create(CSSUrl);
                    // The timeout is in milliseconds, here 10 seconds, and the UI thread is
                    // blocked while the request runs.
                    http.Timeout = 10000;
                    WebResponse http_resp = http.GetResponse();

                    StreamReader read = new StreamReader(http_resp.GetResponseStream());

                    string Line;
                    while ((Line = read.ReadLine()) != null)
                    {
                        Line = Line.Trim();

                        // Only lines that start with a dot after trimming are tried, and at most
                        // one class name is kept from each line.
                        if (Line.Length > 0 && Line[0] == '.')
                        {
                            Regex r = new Regex("\\.([0-9a-zA-Z]*).*Ixraro");
                            Match m = r.Match(Line);
                            if (m.Success)
                            {
                                CSSClassList.Items.Add(m.Groups[1].Value);
                            }
                        }
                    }

                    http_resp.Close();
                    read.Close();

                    LastParsedCSSUrl = CSSUrl;
                }
                catch (Exception e)
                {
                    // Any failure in the request or in reading the stream shows one error box with
                    // the exception message and the URL.
                    MessageBox.Show("Błąd przy ładowaniu pliku CSS\n" + e.Message + "\nUrl: " + CSSUrl
                        , "Błąd!", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }

        /// <summary>
        /// URL of the last stylesheet parsed without error. It starts empty, so the first non-empty
        /// CSSUrl is always fetched.
        /// </summary>
        private string LastParsedCSSUrl = "";

        /// <summary>
        /// Returns the image when the selection is a control range whose first item is an img. A
        /// text selection or any other control makes a cast fail, which gives null.
        /// </summary>
        private IHTMLImgElement GetSelectedImage()
        {
            try
            {
                IHTMLSelectionObject Selection = Doc.selection;
                IHTMLControlRange Range = (IHTMLControlRange)Selection.createRange();
                IHTMLElement Element = Range.item(0);
                return (IHTMLImgElement)Element;
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the link at the selection in two tries. For a text selection it takes the nearest
        /// a ancestor of the parent element; otherwise it takes the parent of the selected control,
        /// for example an img inside an a. A failed cast in either try is ignored, so null means
        /// neither try found a link.
        /// </summary>
        private IHTMLAnchorElement GetSelectedLink()
        {
            IHTMLAnchorElement ResultElement = null;
            IHTMLSelectionObject Selection = Doc.selection;

            try
            {
                IHTMLTxtRange Range = (IHTMLTxtRange)Selection.createRange();

                IHTMLElement Element = Range.parentElement();

                while (Element != null)
                {
                    // Tag names are compared against a and A only, which covers both cases of the
                    // single letter.
                    if (Element.tagName == "a" || Element.tagName == "A")
                    {
                        return (IHTMLAnchorElement)Element;
                    }

                    Element = Element.parentElement;
                }
            }
            catch (InvalidCastException e)
            {

            }

            try
            {
                IHTMLControlRange Range = (IHTMLControlRange)Selection.createRange();
                IHTMLElement Element = Range.item(0);

                // If the selected control's parent is not an anchor, this cast throws and the
                // catch leaves ResultElement null.
                if (Element.parentElement != null)
                    ResultElement =
                        (IHTMLAnchorElement)(Element.parentElement);
            }
            catch (InvalidCastException e)
            {

            }
            return ResultElement;
        }

        #endregion  //GuiRegion
        #region GuiEvents
        /// <summary>
        /// Edits the selected image in ImageInsertForm. With no image selected, it first inserts a
        /// new one through MSHTML's InsertImage command without that command's own dialog, then
        /// edits the new one.
        /// </summary>
        private void InsertImage_Click(object sender, EventArgs e)
        {
            IHTMLImgElement ImageElement = GetSelectedImage();

            if (ImageElement == null)
            {
                Doc.execCommand("InsertImage", false, null);
                // GetSelectedImage is asked again to pick up the inserted image; if the image is
                // not selected, the form is not shown.
                ImageElement = GetSelectedImage();
            }

            if (ImageElement != null)
            {
                ImageInsertForm ImageTagForm = new ImageInsertForm();
                ImageTagForm.OpenDial.InitialDirectory = ResourcePath;
                ImageTagForm.OpenDial.FileName = "";
                ImageTagForm.ImageTag = ImageElement;
                // The form gets the live element and edits it directly. On OK, ResourcePath moves
                // to the folder of the picked file.
                DialogResult Result = ImageTagForm.ShowDialog(this);
                if (Result == DialogResult.OK)
                {
                    ImageElement = ImageTagForm.ImageTag;
                    ResourcePath = Path.GetDirectoryName(ImageTagForm.OpenDial.FileName);
                }
            }
        }

        /// <summary>
        /// Reads plain text, such as embed markup, from the clipboard and puts it back in HTML
        /// format, so Paste inserts it as elements rather than as literal text. Afterwards the
        /// clipboard holds the HTML-format data.
        /// </summary>
        private void PasteMovieButton_Click(object sender, EventArgs e)
        {
            string EmbedCode = System.Windows.Forms.Clipboard.GetText();
            System.Windows.Forms.Clipboard.SetText(ClipboardHtml(EmbedCode), TextDataFormat.Html);
            Doc.execCommand("Paste", false, null);
        }

        /// <summary>
        /// Finds or creates the anchor for the selection, then lets LinkInsert edit it. A new link
        /// is made with CreateLink and a marker href, found again by that marker and given an empty
        /// href; if the dialog is cancelled while the href is still empty, Unlink removes the link
        /// again.
        /// </summary>
        private void InsertLink_Click(object sender, EventArgs e)
        {
            IHTMLAnchorElement LinkElement = GetSelectedLink();
            IHTMLSelectionObject Selection = Doc.selection;
            if (LinkElement == null)
            {
                try
                {
                    IHTMLTxtRange Range = (IHTMLTxtRange)Selection.createRange();
                    Doc.execCommand("CreateLink", false, "$$$BLOXIETEMP$$$");

                    // After CreateLink, the range's parent element is the new anchor when the
                    // selection became its whole content.
                    IHTMLElement Element = Range.parentElement();

                    if (Element.tagName == "a" || Element.tagName == "A")
                    {
                        IHTMLAnchorElement LinkElement2 =
                            (IHTMLAnchorElement)(Element);
                        // EndsWith is used rather than equality because the href read back may
                        // carry a prefix before the marker.
                        if (LinkElement2.href.EndsWith("$$$BLOXIETEMP$$$"))
                        {
                            LinkElement2.href = "";
                            LinkElement = LinkElement2;
                        }
                    }

                    if (LinkElement == null)
                    {
                        // Otherwise the anchor is searched for among all descendants of that
                        // parent, and the first a whose href ends with the marker is taken.
                        IHTMLElementCollection Elements =
                            (IHTMLElementCollection)Element.all;

                        if (Range.htmlText != null)
                        {
                            foreach (IHTMLElement Elem in Elements)
                            {
                                if (Elem.tagName == "a" || Elem.tagName == "A")
                                {
                                    IHTMLAnchorElement RealLinkElement =
                                        (IHTMLAnchorElement)(Elem);
                                    if (RealLinkElement.href.EndsWith("$$$BLOXIETEMP$$$"))
                                    {
                                        RealLinkElement.href = "";
                                        LinkElement = RealLinkElement;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (InvalidCastException e2)
                {

                }

                if (LinkElement == null)
                {
                    try
                    {
                        // A control selection, such as an image, gets a link with an empty href,
                        // and the anchor is taken as the control's parent. A parent that is not an
                        // anchor makes the cast throw and leaves LinkElement null.
                        IHTMLControlRange Range =
                            (IHTMLControlRange)Selection.createRange();
                        Doc.execCommand("CreateLink", false, "");
                        IHTMLElement Element = Range.item(0);
                        if (Element.parentElement != null)
                            LinkElement =
                                (IHTMLAnchorElement)(Element.parentElement);
                    }
                    catch (InvalidCastException e2)
                    {

                    }
                }
            }

            if (LinkElement != null)
            {
                LinkInsert LinkForm = new LinkInsert();
                // The handlers attached to ChooseLinkClickedEvent at this moment are passed to the
                // dialog; the value is null when none are attached.
                LinkForm.ChooseHandler = ChooseLinkClickedEvent;
                LinkForm.LinkTag = LinkElement;
                if (LinkForm.ShowDialog(this) == DialogResult.OK)
                {
                    LinkElement = LinkForm.LinkTag;
                }
                else
                {
                    // Cancelling keeps an existing link but removes one whose href is still empty,
                    // which is the case for a link just created here.
                    if (LinkElement.href == "")
                        Doc.execCommand("Unlink", false, null);
                }
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (SaveClickedEvent != null)
                SaveClickedEvent(this);
        }


        private void SaveAsButton_Click(object sender, EventArgs e)
        {
            // Opens MSHTML's own Save As dialog (showUI true) for the current document.
            Doc.execCommand("SaveAs", true, "");
        }

        private void CutButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("Cut", false, null);
        }

        private void CopyButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("Copy", false, null);
        }

        private void PasteButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("Paste", false, null);
        }

        /// <summary>
        /// Sends the chosen color as six hex digits without a leading hash. Example: R 255, G 128,
        /// B 0 give "FF8000".
        /// </summary>
        private void ColorButton_Click(object sender, EventArgs e)
        {
            DialogResult Result = ColorChooser.ShowDialog(this);
            if (Result == DialogResult.OK)
            {
                string Color = String.Format("{0:X2}{1:X2}{2:X2}"
                    , ColorChooser.Color.R, ColorChooser.Color.G
                    , ColorChooser.Color.B);
                Doc.execCommand("ForeColor", false, Color);
            }
        }

        /// <summary>
        /// Works as a toggle. Inside a ul, the item is split out by RemoveListFormat; elsewhere,
        /// MSHTML makes a bulleted list.
        /// </summary>
        private void BulletsButton_Click(object sender, EventArgs e)
        {
            if (IsInBlock("UL"))
                RemoveListFormat("UL");
            else
                Doc.execCommand("InsertUnorderedList", false, null);
        }

        /// <summary>
        /// Same toggle as BulletsButton_Click, for ordered lists.
        /// </summary>
        private void NumberingButton_Click(object sender, EventArgs e)
        {
            if (IsInBlock("OL"))
                RemoveListFormat("OL");
            else
                Doc.execCommand("InsertOrderedList", false, null);
        }

        private void DecreaseIndentButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("Outdent", false, null);
        }

        private void IncreaseIndentButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("Indent", false, null);
        }

        private void UnlinkButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("Unlink", false, null);
        }

        private void PreformattedButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("FormatBlock", false, "Formatted");
        }

        private void UndoButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("Undo", false, null);
        }

        private void RedoButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("Redo", false, null);
        }

        private void DivButton_Click(object sender, EventArgs e)
        {
            // Only an opening div tag is passed to InsertHTML. The inline style gives a 1px solid
            // border, 4px padding, a 200 by 50 pixel box, and scrollbars when the content
            // overflows.
            InsertHTML("<div style=\"border : solid 1px;  padding : 4px; width : 200px; height : 50px; overflow : auto;\">"); 
        }


        /// <summary>
        /// Size combo entry that pairs the MSHTML font size number with the label the combo shows
        /// through ToString.
        /// </summary>
        class FontSizeItem
        {
            public int Number;
            public string Name;
            public FontSizeItem(int number, string name)
            {
                this.Number = number;
                this.Name = name;
            }

            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Ignores the change event fired when no item is selected; otherwise it sends the item's
        /// number, 1 to 7, to the FontSize command.
        /// </summary>
        private void FontSizeChanged(object sender, EventArgs e)
        {
            if (FontSizeCombo.SelectedIndex != -1)
            {
                FontSizeItem item =
                    (FontSizeItem)FontSizeCombo.SelectedItem;
                if (item != null)
                {
                    Doc.execCommand("FontSize", false, item.Number);
                }
            }
        }

        /// <summary>
        /// Sends the chosen family name to the FontName command; an empty name is skipped.
        /// </summary>
        private void FontChanged(object sender, EventArgs e)
        {
            string Font = (string)FontCombo.SelectedItem;

            if (Font != "")
            {
                Doc.execCommand("FontName", false, Font);
            }
        }

        /// <summary>
        /// Wraps a text selection in a span with the chosen class by pasting the selection's HTML
        /// back inside that span, so any nested markup is kept. An empty class string or a
        /// selection that is not text changes nothing.
        /// </summary>
        private void StyleChanged(object sender, EventArgs e)
        {
            string Style = (string)CSSClassList.SelectedItem;

            if (Style != "")
            {
                IHTMLSelectionObject Selection = Doc.selection;
                // MSHTML names the type "None", "Text" or "Control"; only a text range takes a span
                if (Selection.type.ToLower() == "text")
                {
                    IHTMLTxtRange Range = (IHTMLTxtRange)Selection.createRange();
                    IHTMLElement Elem = Range.parentElement();

                    Range.pasteHTML("<SPAN class=\"" + Style + "\">" + Range.htmlText + "</SPAN>");
                }
            }
        }


        /// <summary>
        /// Inserts an empty div with class IxraroCodeSection whose id is a new Guid in its
        /// 36-character hyphenated form. The same value is passed to the SelectDiv call in its
        /// onclick attribute, so each section names itself to that script function.
        /// </summary>
        private void InsertCodeButton_Click(object sender, EventArgs e)
        {
            Guid Id = Guid.NewGuid();
            InsertHTML("<div class=\"IxraroCodeSection\" id=\"" + Id.ToString() 
                + "\" onclick=\"SelectDiv('" + Id.ToString() + "')\"></div>");
        }

        private void RemoveFormatButton_Click(object sender, EventArgs e)
        {
            Doc.execCommand("RemoveFormat", false, null);
        }
        #endregion

        #region GuiHelper
        /// <summary>
        /// Builds the attribute text for a start tag from the attributes MSHTML marks as specified;
        /// each one is preceded by a space, and double quotes in values are written as &amp;quot;.
        /// Example: class a and title say "hi" give: class="a" title="say &amp;quot;hi&amp;quot;".
        /// An element with no specified attributes gives an empty string.
        /// </summary>
        private string FormatAttributes(IHTMLDOMNode Node)
        {
            IHTMLAttributeCollection NodeAttributes =
                (IHTMLAttributeCollection)Node.attributes;
            string Result = "";

            if (NodeAttributes.length > 0)
            {
                foreach (IHTMLDOMAttribute Attr in NodeAttributes)
                {
                    if (Attr.specified == true)
                    {
                        Result += " " + Attr.nodeName + "=\"" + Convert.ToString(Attr.nodeValue).Replace("\"", "&quot;") + "\"";
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Replaces &amp; first, so the ampersands produced by the later &amp;lt; and &amp;gt; are
        /// not escaped again. Example: "a&lt;b &amp; c" becomes "a&amp;lt;b &amp;amp; c"; quotes
        /// are left as they are.
        /// </summary>
        private string EncodeHTMLEntities(string InStr)
        {
            InStr = InStr.Replace("&", "&amp;");
            InStr = InStr.Replace("<", "&lt;");
            InStr = InStr.Replace(">", "&gt;");
            return InStr;
        }

        /// <summary>
        /// Writes one node and its subtree into the RichTextBox, indenting each line by TabLevel
        /// times TabSpace pixels through SelectionIndent. Text goes in by assigning SelectedText,
        /// which inserts at the caret and moves the caret past the insertion, so lines come out in
        /// document order. With NoParent true, the node's own tags are left out and only its
        /// children are written.
        /// </summary>
        private void PrettyFormatChildren(RichTextBox Editor, IHTMLElement ElemParent, int TabSpace, int TabLevel, bool NoParent)
        {
            IHTMLDOMNode ParentNode = (IHTMLDOMNode)ElemParent;

            if (ParentNode.nodeType == 1) //Formatting node type
            {
                IHTMLElementCollection ElemSet =
                    (IHTMLElementCollection)ElemParent.children;

                // Maps each child element's DOM node to its element, so the loop over childNodes,
                // which also holds text nodes, can tell which children to descend into.
                Dictionary<IHTMLDOMNode, IHTMLElement> AssocSet = new Dictionary<IHTMLDOMNode, IHTMLElement>();

                foreach (IHTMLElement E in ElemSet)
                {
                    if (E is IHTMLDOMNode)
                        AssocSet.Add(E as IHTMLDOMNode, E);
                }

                IHTMLDOMChildrenCollection ChildNodeSet = (IHTMLDOMChildrenCollection)ParentNode.childNodes;
                if (ChildNodeSet.length > 0)
                {
                    // Object elements are written whole as their outerHTML, without descending
                    // into them.
                    if (ParentNode.nodeName.ToLower() != "object")
                    {
                        if (NoParent == false)
                        {
                            Editor.SelectionIndent = TabLevel * TabSpace;
                            Editor.SelectedText = "<" + ParentNode.nodeName + FormatAttributes(ParentNode) + ">\n";
                        }

                        foreach (IHTMLDOMNode Node in ChildNodeSet)
                        {
                            if (AssocSet.ContainsKey(Node))
                            {
                                IHTMLElement Elem = null;
                                AssocSet.TryGetValue(Node, out Elem);
                                // Element children go one level deeper, while text and other nodes
                                // are written at the parent's level. Example with TabSpace 20: the
                                // root's child elements start at 20 pixels, their text is at 20,
                                // and their element children are at 40, while text directly under
                                // the root stays at 0.
                                PrettyFormatChildren(Editor, Elem, TabSpace, TabLevel + 1, false);
                            }
                            else
                            {
                                Editor.SelectionIndent = TabLevel * TabSpace;
                                // Text node values are escaped, so tags typed as text appear as
                                // text in the dump.
                                Editor.SelectedText = EncodeHTMLEntities((string)Node.nodeValue) + "\n";
                            }
                        }

                        if (NoParent == false)
                        {
                            Editor.SelectionIndent = TabLevel * TabSpace;
                            Editor.SelectedText = "</" + ParentNode.nodeName + ">\n";
                        }
                    }
                    else
                    {
                        if (NoParent == false)
                        {
                            Editor.SelectionIndent = TabLevel * TabSpace;
                            Editor.SelectedText = ElemParent.outerHTML + "\n";
                        }                        
                    }
                }
                else
                {
                    // An element with no child nodes is written as a single self-closing tag with
                    // its attributes.
                    if (NoParent == false)
                    {
                        Editor.SelectionIndent = TabLevel * TabSpace;
                        Editor.SelectedText = "<" + ParentNode.nodeName + FormatAttributes(ParentNode) + "/>\n";
                    }
                }
            }
            else if (ParentNode.nodeType == 3) //Text node
            {
                if (NoParent == false)
                {
                    Editor.SelectionIndent = TabLevel * TabSpace;
                    Editor.SelectedText = (string)ParentNode.nodeValue + "\n";
                }
            }
        }

        /// <summary>
        /// Clears the editor, then writes the pretty-printed children of the element found by id or
        /// name through the all collection, leaving out that element's own tags. An unknown Id
        /// leaves the editor empty.
        /// </summary>
        public void GetPrettyEditableRegionHTML(RichTextBox Editor, string Id, int TabSpace)
        {
            Editor.Clear();

            IHTMLElement Elem = (IHTMLElement)Doc.all.item(Id, 0);
            if (Elem != null)
            {
                PrettyFormatChildren(Editor, Elem, TabSpace, 0, true);
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the Ticker, which was created with it in InitializeComponent, so
            // disposing components also stops the 200 ms UpdateGui calls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the six toolbars in the top panel of a ToolStripContainer, the hidden status
        /// strip, and the browser filling the content area, and wires each button's Click and each
        /// combo's SelectedIndexChanged to the handlers above. The Ticker is created enabled with a
        /// 200 ms interval, and the size combo is a drop-down list, so only its FontSizeItem
        /// entries can be chosen.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainHtmlEddie));
            this.InnerToolStrip = new System.Windows.Forms.ToolStrip();
            this.SaveButton = new System.Windows.Forms.ToolStripButton();
            this.SaveAsButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.CutButton = new System.Windows.Forms.ToolStripButton();
            this.CopyButton = new System.Windows.Forms.ToolStripButton();
            this.PasteButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.UndoButton = new System.Windows.Forms.ToolStripButton();
            this.RedoButton = new System.Windows.Forms.ToolStripButton();
            this.InnerStatusStrip = new System.Windows.Forms.StatusStrip();
            this.Ticker = new System.Windows.Forms.Timer(this.components);
            this.InnerBrowser = new System.Windows.Forms.WebBrowser();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.LeftAlignButton = new System.Windows.Forms.ToolStripButton();
            this.AlignCenterButton = new System.Windows.Forms.ToolStripButton();
            this.AlignRightButton = new System.Windows.Forms.ToolStripButton();
            this.AlignJustifyButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.BulletsButton = new System.Windows.Forms.ToolStripButton();
            this.NumberingButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.DecreaseIndentButton = new System.Windows.Forms.ToolStripButton();
            this.IncreaseIndentButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.PreformattedButton = new System.Windows.Forms.ToolStripButton();
            this.DivButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.InsertImage = new System.Windows.Forms.ToolStripButton();
            this.PasteMovieButton = new System.Windows.Forms.ToolStripButton();
            this.BloxTools = new System.Windows.Forms.ToolStrip();
            this.InsertCodeButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.CSSClassList = new System.Windows.Forms.ToolStripComboBox();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.InsertLink = new System.Windows.Forms.ToolStripButton();
            this.UnlinkButton = new System.Windows.Forms.ToolStripButton();
            this.InnerToolStrip2 = new System.Windows.Forms.ToolStrip();
            this.BoldButton = new System.Windows.Forms.ToolStripButton();
            this.ItalicButton = new System.Windows.Forms.ToolStripButton();
            this.UnderlineButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ColorButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.RemoveFormatButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.FontCombo = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.FontSizeCombo = new System.Windows.Forms.ToolStripComboBox();
            this.ColorChooser = new System.Windows.Forms.ColorDialog();
            this.InnerToolStrip.SuspendLayout();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.BloxTools.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.InnerToolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // InnerToolStrip
            // 
            this.InnerToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.InnerToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SaveButton,
            this.SaveAsButton,
            this.toolStripSeparator1,
            this.CutButton,
            this.CopyButton,
            this.PasteButton,
            this.toolStripSeparator4,
            this.UndoButton,
            this.RedoButton});
            this.InnerToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.InnerToolStrip.Location = new System.Drawing.Point(3, 0);
            this.InnerToolStrip.Name = "InnerToolStrip";
            this.InnerToolStrip.Size = new System.Drawing.Size(185, 25);
            this.InnerToolStrip.TabIndex = 1;
            this.InnerToolStrip.Text = "toolStrip1";
            // 
            // SaveButton
            // 
            this.SaveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.SaveButton.Image = ((System.Drawing.Image)(resources.GetObject("SaveButton.Image")));
            this.SaveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(23, 22);
            this.SaveButton.Text = "toolStripButton3";
            this.SaveButton.ToolTipText = "Zachowaj";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // SaveAsButton
            // 
            this.SaveAsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.SaveAsButton.Image = ((System.Drawing.Image)(resources.GetObject("SaveAsButton.Image")));
            this.SaveAsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SaveAsButton.Name = "SaveAsButton";
            this.SaveAsButton.Size = new System.Drawing.Size(23, 22);
            this.SaveAsButton.Text = "toolStripButton4";
            this.SaveAsButton.ToolTipText = "Zachowaj jako";
            this.SaveAsButton.Click += new System.EventHandler(this.SaveAsButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // CutButton
            // 
            this.CutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.CutButton.Image = ((System.Drawing.Image)(resources.GetObject("CutButton.Image")));
            this.CutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.CutButton.Name = "CutButton";
            this.CutButton.Size = new System.Drawing.Size(23, 22);
            this.CutButton.Text = "toolStripButton7";
            this.CutButton.ToolTipText = "Wytnij";
            this.CutButton.Click += new System.EventHandler(this.CutButton_Click);
            // 
            // CopyButton
            // 
            this.CopyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.CopyButton.Image = ((System.Drawing.Image)(resources.GetObject("CopyButton.Image")));
            this.CopyButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.CopyButton.Name = "CopyButton";
            this.CopyButton.Size = new System.Drawing.Size(23, 22);
            this.CopyButton.Text = "toolStripButton1";
            this.CopyButton.ToolTipText = "Skopiuj";
            this.CopyButton.Click += new System.EventHandler(this.CopyButton_Click);
            // 
            // PasteButton
            // 
            this.PasteButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PasteButton.Image = ((System.Drawing.Image)(resources.GetObject("PasteButton.Image")));
            this.PasteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PasteButton.Name = "PasteButton";
            this.PasteButton.Size = new System.Drawing.Size(23, 22);
            this.PasteButton.Text = "toolStripButton2";
            this.PasteButton.ToolTipText = "Wklej";
            this.PasteButton.Click += new System.EventHandler(this.PasteButton_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // UndoButton
            // 
            this.UndoButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.UndoButton.Image = ((System.Drawing.Image)(resources.GetObject("UndoButton.Image")));
            this.UndoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.UndoButton.Name = "UndoButton";
            this.UndoButton.Size = new System.Drawing.Size(23, 22);
            this.UndoButton.Text = "toolStripButton1";
            this.UndoButton.ToolTipText = "Cofnij operację";
            this.UndoButton.Click += new System.EventHandler(this.UndoButton_Click);
            // 
            // RedoButton
            // 
            this.RedoButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.RedoButton.Image = ((System.Drawing.Image)(resources.GetObject("RedoButton.Image")));
            this.RedoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.RedoButton.Name = "RedoButton";
            this.RedoButton.Size = new System.Drawing.Size(23, 22);
            this.RedoButton.Text = "toolStripButton2";
            this.RedoButton.ToolTipText = "Wykonaj ponownie";
            this.RedoButton.Click += new System.EventHandler(this.RedoButton_Click);
            // 
            // InnerStatusStrip
            // 
            this.InnerStatusStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.InnerStatusStrip.Location = new System.Drawing.Point(0, 0);
            this.InnerStatusStrip.Name = "InnerStatusStrip";
            this.InnerStatusStrip.Size = new System.Drawing.Size(202, 22);
            this.InnerStatusStrip.SizingGrip = false;
            this.InnerStatusStrip.TabIndex = 2;
            this.InnerStatusStrip.Text = "statusStrip1";
            this.InnerStatusStrip.Visible = false;
            // 
            // Ticker
            // 
            this.Ticker.Enabled = true;
            this.Ticker.Interval = 200;
            this.Ticker.Tick += new System.EventHandler(this.TickElapsed);
            // 
            // InnerBrowser
            // 
            this.InnerBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.InnerBrowser.Location = new System.Drawing.Point(0, 0);
            this.InnerBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.InnerBrowser.Name = "InnerBrowser";
            this.InnerBrowser.Size = new System.Drawing.Size(667, 359);
            this.InnerBrowser.TabIndex = 3;
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.InnerStatusStrip);
            this.toolStripContainer1.ContentPanel.AutoScroll = true;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.InnerBrowser);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(667, 359);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(667, 434);
            this.toolStripContainer1.TabIndex = 4;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip3);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.InnerToolStrip);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip2);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.BloxTools);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.InnerToolStrip2);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.LeftAlignButton,
            this.AlignCenterButton,
            this.AlignRightButton,
            this.AlignJustifyButton,
            this.toolStripSeparator3,
            this.BulletsButton,
            this.NumberingButton,
            this.toolStripSeparator5,
            this.DecreaseIndentButton,
            this.IncreaseIndentButton,
            this.toolStripSeparator7,
            this.PreformattedButton,
            this.DivButton});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip1.Location = new System.Drawing.Point(188, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(260, 25);
            this.toolStrip1.TabIndex = 3;
            // 
            // LeftAlignButton
            // 
            this.LeftAlignButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.LeftAlignButton.Image = ((System.Drawing.Image)(resources.GetObject("LeftAlignButton.Image")));
            this.LeftAlignButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.LeftAlignButton.Name = "LeftAlignButton";
            this.LeftAlignButton.Size = new System.Drawing.Size(23, 22);
            this.LeftAlignButton.Text = "toolStripButton5";
            this.LeftAlignButton.ToolTipText = "do lewej";
            this.LeftAlignButton.Click += new System.EventHandler(this.LeftAlignButton_Click);
            // 
            // AlignCenterButton
            // 
            this.AlignCenterButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.AlignCenterButton.Image = ((System.Drawing.Image)(resources.GetObject("AlignCenterButton.Image")));
            this.AlignCenterButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AlignCenterButton.Name = "AlignCenterButton";
            this.AlignCenterButton.Size = new System.Drawing.Size(23, 22);
            this.AlignCenterButton.Text = "toolStripButton6";
            this.AlignCenterButton.ToolTipText = "na środku";
            this.AlignCenterButton.Click += new System.EventHandler(this.AlignCenterButton_Click);
            // 
            // AlignRightButton
            // 
            this.AlignRightButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.AlignRightButton.Image = ((System.Drawing.Image)(resources.GetObject("AlignRightButton.Image")));
            this.AlignRightButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AlignRightButton.Name = "AlignRightButton";
            this.AlignRightButton.Size = new System.Drawing.Size(23, 22);
            this.AlignRightButton.Text = "toolStripButton7";
            this.AlignRightButton.ToolTipText = "do prawej";
            this.AlignRightButton.Click += new System.EventHandler(this.AlignRightButton_Click);
            // 
            // AlignJustifyButton
            // 
            this.AlignJustifyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.AlignJustifyButton.Image = ((System.Drawing.Image)(resources.GetObject("AlignJustifyButton.Image")));
            this.AlignJustifyButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AlignJustifyButton.Name = "AlignJustifyButton";
            this.AlignJustifyButton.Size = new System.Drawing.Size(23, 22);
            this.AlignJustifyButton.Text = "toolStripButton5";
            this.AlignJustifyButton.ToolTipText = "justyfikacja";
            this.AlignJustifyButton.Click += new System.EventHandler(this.AlignJustifyButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // BulletsButton
            // 
            this.BulletsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BulletsButton.Image = ((System.Drawing.Image)(resources.GetObject("BulletsButton.Image")));
            this.BulletsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BulletsButton.Name = "BulletsButton";
            this.BulletsButton.Size = new System.Drawing.Size(23, 22);
            this.BulletsButton.Text = "toolStripButton5";
            this.BulletsButton.ToolTipText = "Lista";
            this.BulletsButton.Click += new System.EventHandler(this.BulletsButton_Click);
            // 
            // NumberingButton
            // 
            this.NumberingButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.NumberingButton.Image = ((System.Drawing.Image)(resources.GetObject("NumberingButton.Image")));
            this.NumberingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.NumberingButton.Name = "NumberingButton";
            this.NumberingButton.Size = new System.Drawing.Size(23, 22);
            this.NumberingButton.Text = "toolStripButton6";
            this.NumberingButton.ToolTipText = "Lista numerowana";
            this.NumberingButton.Click += new System.EventHandler(this.NumberingButton_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // DecreaseIndentButton
            // 
            this.DecreaseIndentButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.DecreaseIndentButton.Image = ((System.Drawing.Image)(resources.GetObject("DecreaseIndentButton.Image")));
            this.DecreaseIndentButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DecreaseIndentButton.Name = "DecreaseIndentButton";
            this.DecreaseIndentButton.Size = new System.Drawing.Size(23, 22);
            this.DecreaseIndentButton.Text = "toolStripButton1";
            this.DecreaseIndentButton.ToolTipText = "Zmniejsz wcięcie";
            this.DecreaseIndentButton.Click += new System.EventHandler(this.DecreaseIndentButton_Click);
            // 
            // IncreaseIndentButton
            // 
            this.IncreaseIndentButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.IncreaseIndentButton.Image = ((System.Drawing.Image)(resources.GetObject("IncreaseIndentButton.Image")));
            this.IncreaseIndentButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.IncreaseIndentButton.Name = "IncreaseIndentButton";
            this.IncreaseIndentButton.Size = new System.Drawing.Size(23, 22);
            this.IncreaseIndentButton.Text = "toolStripButton2";
            this.IncreaseIndentButton.ToolTipText = "Zwiększ wcięcie";
            this.IncreaseIndentButton.Click += new System.EventHandler(this.IncreaseIndentButton_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // PreformattedButton
            // 
            this.PreformattedButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PreformattedButton.Image = ((System.Drawing.Image)(resources.GetObject("PreformattedButton.Image")));
            this.PreformattedButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PreformattedButton.Name = "PreformattedButton";
            this.PreformattedButton.Size = new System.Drawing.Size(23, 22);
            this.PreformattedButton.Text = "toolStripButton1";
            this.PreformattedButton.ToolTipText = "Tekst kodu programu";
            this.PreformattedButton.Click += new System.EventHandler(this.PreformattedButton_Click);
            // 
            // DivButton
            // 
            this.DivButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.DivButton.Image = ((System.Drawing.Image)(resources.GetObject("DivButton.Image")));
            this.DivButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DivButton.Name = "DivButton";
            this.DivButton.Size = new System.Drawing.Size(23, 22);
            this.DivButton.Text = "toolStripButton1";
            this.DivButton.ToolTipText = "Wstaw przewijalny region";
            this.DivButton.Click += new System.EventHandler(this.DivButton_Click);
            // 
            // toolStrip2
            // 
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.InsertImage,
            this.PasteMovieButton});
            this.toolStrip2.Location = new System.Drawing.Point(448, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(58, 25);
            this.toolStrip2.TabIndex = 4;
            // 
            // InsertImage
            // 
            this.InsertImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.InsertImage.Image = ((System.Drawing.Image)(resources.GetObject("InsertImage.Image")));
            this.InsertImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.InsertImage.Name = "InsertImage";
            this.InsertImage.Size = new System.Drawing.Size(23, 22);
            this.InsertImage.Text = "toolStripButton1";
            this.InsertImage.ToolTipText = "Wstaw obrazek";
            this.InsertImage.Click += new System.EventHandler(this.InsertImage_Click);
            // 
            // PasteMovieButton
            // 
            this.PasteMovieButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PasteMovieButton.Image = ((System.Drawing.Image)(resources.GetObject("PasteMovieButton.Image")));
            this.PasteMovieButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PasteMovieButton.Name = "PasteMovieButton";
            this.PasteMovieButton.Size = new System.Drawing.Size(23, 22);
            this.PasteMovieButton.Text = "toolStripButton1";
            this.PasteMovieButton.ToolTipText = "Wstaw film z YouTube (ze schowka)";
            this.PasteMovieButton.Click += new System.EventHandler(this.PasteMovieButton_Click);
            // 
            // BloxTools
            // 
            this.BloxTools.Dock = System.Windows.Forms.DockStyle.None;
            this.BloxTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.InsertCodeButton,
            this.toolStripSeparator6,
            this.toolStripLabel3,
            this.CSSClassList});
            this.BloxTools.Location = new System.Drawing.Point(3, 25);
            this.BloxTools.Name = "BloxTools";
            this.BloxTools.Size = new System.Drawing.Size(335, 25);
            this.BloxTools.TabIndex = 6;
            // 
            // InsertCodeButton
            // 
            this.InsertCodeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.InsertCodeButton.Image = ((System.Drawing.Image)(resources.GetObject("InsertCodeButton.Image")));
            this.InsertCodeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.InsertCodeButton.Name = "InsertCodeButton";
            this.InsertCodeButton.Size = new System.Drawing.Size(23, 22);
            this.InsertCodeButton.Text = "Wstaw fragment kodu";
            this.InsertCodeButton.Click += new System.EventHandler(this.InsertCodeButton_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(92, 22);
            this.toolStripLabel3.Text = "Styl (klasa CSS): ";
            // 
            // CSSClassList
            // 
            this.CSSClassList.Name = "CSSClassList";
            this.CSSClassList.Size = new System.Drawing.Size(200, 25);
            this.CSSClassList.SelectedIndexChanged += new System.EventHandler(this.StyleChanged);
            // 
            // toolStrip3
            // 
            this.toolStrip3.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.InsertLink,
            this.UnlinkButton});
            this.toolStrip3.Location = new System.Drawing.Point(338, 25);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Size = new System.Drawing.Size(89, 25);
            this.toolStrip3.TabIndex = 5;
            // 
            // InsertLink
            // 
            this.InsertLink.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.InsertLink.Image = ((System.Drawing.Image)(resources.GetObject("InsertLink.Image")));
            this.InsertLink.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.InsertLink.Name = "InsertLink";
            this.InsertLink.Size = new System.Drawing.Size(23, 22);
            this.InsertLink.Text = "toolStripButton1";
            this.InsertLink.ToolTipText = "Wstaw łącze";
            this.InsertLink.Click += new System.EventHandler(this.InsertLink_Click);
            // 
            // UnlinkButton
            // 
            this.UnlinkButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.UnlinkButton.Image = ((System.Drawing.Image)(resources.GetObject("UnlinkButton.Image")));
            this.UnlinkButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.UnlinkButton.Name = "UnlinkButton";
            this.UnlinkButton.Size = new System.Drawing.Size(23, 22);
            this.UnlinkButton.Text = "toolStripButton1";
            this.UnlinkButton.ToolTipText = "Usuń łącze";
            this.UnlinkButton.Click += new System.EventHandler(this.UnlinkButton_Click);
            // 
            // InnerToolStrip2
            // 
            this.InnerToolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.InnerToolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.BoldButton,
            this.ItalicButton,
            this.UnderlineButton,
            this.toolStripSeparator2,
            this.ColorButton,
            this.toolStripSeparator8,
            this.RemoveFormatButton,
            this.toolStripSeparator9,
            this.toolStripLabel2,
            this.FontCombo,
            this.toolStripLabel1,
            this.FontSizeCombo});
            this.InnerToolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.InnerToolStrip2.Location = new System.Drawing.Point(3, 50);
            this.InnerToolStrip2.Name = "InnerToolStrip2";
            this.InnerToolStrip2.Size = new System.Drawing.Size(461, 25);
            this.InnerToolStrip2.TabIndex = 2;
            // 
            // BoldButton
            // 
            this.BoldButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BoldButton.Image = ((System.Drawing.Image)(resources.GetObject("BoldButton.Image")));
            this.BoldButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BoldButton.Name = "BoldButton";
            this.BoldButton.Size = new System.Drawing.Size(23, 22);
            this.BoldButton.Text = "toolStripButton5";
            this.BoldButton.ToolTipText = "Pogrubienie";
            this.BoldButton.Click += new System.EventHandler(this.BoldButton_Click);
            // 
            // ItalicButton
            // 
            this.ItalicButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ItalicButton.Image = ((System.Drawing.Image)(resources.GetObject("ItalicButton.Image")));
            this.ItalicButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ItalicButton.Name = "ItalicButton";
            this.ItalicButton.Size = new System.Drawing.Size(23, 22);
            this.ItalicButton.Text = "toolStripButton6";
            this.ItalicButton.ToolTipText = "Kursywa";
            this.ItalicButton.Click += new System.EventHandler(this.ItalicButton_Click);
            // 
            // UnderlineButton
            // 
            this.UnderlineButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.UnderlineButton.Image = ((System.Drawing.Image)(resources.GetObject("UnderlineButton.Image")));
            this.UnderlineButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.UnderlineButton.Name = "UnderlineButton";
            this.UnderlineButton.Size = new System.Drawing.Size(23, 22);
            this.UnderlineButton.Text = "toolStripButton7";
            this.UnderlineButton.ToolTipText = "Podkreślenie";
            this.UnderlineButton.Click += new System.EventHandler(this.UnderlineButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // ColorButton
            // 
            this.ColorButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ColorButton.Image = ((System.Drawing.Image)(resources.GetObject("ColorButton.Image")));
            this.ColorButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ColorButton.Name = "ColorButton";
            this.ColorButton.Size = new System.Drawing.Size(23, 22);
            this.ColorButton.Text = "toolStripButton1";
            this.ColorButton.ToolTipText = "Kolor czcionki";
            this.ColorButton.Click += new System.EventHandler(this.ColorButton_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
            // 
            // RemoveFormatButton
            // 
            this.RemoveFormatButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.RemoveFormatButton.Image = ((System.Drawing.Image)(resources.GetObject("RemoveFormatButton.Image")));
            this.RemoveFormatButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.RemoveFormatButton.Name = "RemoveFormatButton";
            this.RemoveFormatButton.Size = new System.Drawing.Size(23, 22);
            this.RemoveFormatButton.Text = "Usuń formatowanie";
            this.RemoveFormatButton.Click += new System.EventHandler(this.RemoveFormatButton_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(58, 22);
            this.toolStripLabel2.Text = "Czcionka:";
            // 
            // FontCombo
            // 
            this.FontCombo.Name = "FontCombo";
            this.FontCombo.Size = new System.Drawing.Size(121, 25);
            this.FontCombo.ToolTipText = "Nazwa czcionki";
            this.FontCombo.SelectedIndexChanged += new System.EventHandler(this.FontChanged);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(53, 22);
            this.toolStripLabel1.Text = "Rozmiar:";
            this.toolStripLabel1.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.toolStripLabel1.ToolTipText = "Rozmiar czcionki";
            // 
            // FontSizeCombo
            // 
            this.FontSizeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FontSizeCombo.Name = "FontSizeCombo";
            this.FontSizeCombo.Size = new System.Drawing.Size(80, 25);
            this.FontSizeCombo.ToolTipText = "Rozmiar czcionki";
            this.FontSizeCombo.SelectedIndexChanged += new System.EventHandler(this.FontSizeChanged);
            // 
            // ColorChooser
            // 
            this.ColorChooser.FullOpen = true;
            // 
            // MainHtmlEddie
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MainHtmlEddie";
            this.Size = new System.Drawing.Size(667, 434);
            this.InnerToolStrip.ResumeLayout(false);
            this.InnerToolStrip.PerformLayout();
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.BloxTools.ResumeLayout(false);
            this.BloxTools.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.InnerToolStrip2.ResumeLayout(false);
            this.InnerToolStrip2.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Container that owns the Ticker; it is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip InnerToolStrip;
        private System.Windows.Forms.StatusStrip InnerStatusStrip;
        private System.Windows.Forms.ToolStripButton SaveButton;
        private System.Windows.Forms.ToolStripButton SaveAsButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton CutButton;
        private System.Windows.Forms.ToolStripButton CopyButton;
        private System.Windows.Forms.ToolStripButton PasteButton;
        /// <summary>
        /// Enabled from construction and fires TickElapsed every 200 ms.
        /// </summary>
        private System.Windows.Forms.Timer Ticker;
        /// <summary>
        /// Hosts the page; Doc is its DomDocument except in the standalone fallback.
        /// </summary>
        private System.Windows.Forms.WebBrowser InnerBrowser;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip InnerToolStrip2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        /// <summary>
        /// Filled from the installed font families in the constructor.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox FontCombo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton BoldButton;
        private System.Windows.Forms.ToolStripButton ItalicButton;
        private System.Windows.Forms.ToolStripButton UnderlineButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton ColorButton;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton LeftAlignButton;
        private System.Windows.Forms.ToolStripButton AlignCenterButton;
        private System.Windows.Forms.ToolStripButton AlignRightButton;
        private System.Windows.Forms.ToolStripButton AlignJustifyButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton BulletsButton;
        private System.Windows.Forms.ToolStripButton NumberingButton;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton InsertImage;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripButton InsertLink;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        /// <summary>
        /// Drop-down list that holds the seven FontSizeItem entries.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox FontSizeCombo;
        /// <summary>
        /// Opened fully expanded by ColorButton_Click.
        /// </summary>
        private System.Windows.Forms.ColorDialog ColorChooser;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton DecreaseIndentButton;
        private System.Windows.Forms.ToolStripButton IncreaseIndentButton;
        private System.Windows.Forms.ToolStripButton UnlinkButton;
        private System.Windows.Forms.ToolStripButton PreformattedButton;
        private System.Windows.Forms.ToolStripButton PasteMovieButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton UndoButton;
        private System.Windows.Forms.ToolStripButton RedoButton;
        private System.Windows.Forms.ToolStripButton DivButton;
        private System.Windows.Forms.ToolStrip BloxTools;
        private System.Windows.Forms.ToolStripButton InsertCodeButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        /// <summary>
        /// Filled by ParseCSS; choosing an entry runs StyleChanged.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox CSSClassList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton RemoveFormatButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        #endregion

        
    }
}
