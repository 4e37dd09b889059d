/*
 * HtmlEddie's jobs, run on the tests' UI thread: the editor set up as BlogItemEditor sets it up,
 * its editable regions, style list and save event, and its image and link dialogs driven as a user
 * drives them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using HtmlEddie;
using mshtml;
using Xunit;

namespace Ixraro.Tests
{
    /// <summary>
    /// Drives the HTML editor and its image and link dialogs, then checks what they write back.
    /// Editor builds an editor on a temporary stylesheet and a page with two regions. Page builds a
    /// detached MSHTML document whose img or a element a dialog edits in place. Each dialog test
    /// schedules the user's clicks with Later before calling ShowDialog, because ShowDialog blocks
    /// until the form closes; Later's timer then fires inside the dialog's own message loop. A step
    /// that throws is kept in Failure and every open form is closed, so ShowDialog returns and the
    /// test can assert that Failure is null.
    /// </summary>
    public class HtmlEddieTests
    {
        /// <summary>
        /// Temporary folder shared by every test in this class: it holds the stylesheet and the
        /// test picture, and it is the root of the editor's base path.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "HtmlEddieTests");
        /// <summary>
        /// Latest exception thrown by a scheduled step. It is static so the timer callback can set
        /// it and the test body can read it after ShowDialog returns. Nothing here resets it, so a
        /// failure stays visible to later Assert.Null checks.
        /// </summary>
        static Exception Failure;

        // The editor set up as BlogItemEditor.SetItem does, with a stylesheet marking two classes.
        static MainHtmlEddie Editor(string Title, string Body)
        {
            Directory.CreateDirectory(Dir);
            string Css = Path.Combine(Dir, "blog.css");
            // Four rules, three with the Ixraro marker: .Cytat is marked, .Stopka is not, .Kod2 is
            // marked and indented, and #Naglowek is marked but is an id rule. From this the style
            // list test expects exactly Cytat and Kod2.
            File.WriteAllText(Css, ".Cytat { font-style: italic; } /* Ixraro */\n.Stopka { color: gray; }\n"
                + "  .Kod2 { font-family: monospace; } /* Ixraro */\n#Naglowek { color: red; } /* Ixraro */\n");
            MainHtmlEddie E = new MainHtmlEddie();
            E.CSSUrl = new Uri(Css).ToString();
            // Base path is the file URI of a blog/resource subfolder of Dir.
            E.BasePath = new Uri(Dir + "/blog/resource/").ToString();
            E.Scripts = new string[] { "ixraro.js", "bim.js" };
            // The two regions carry the ids the tests use and sit inside a wrapper div whose HTML
            // the first test reads.
            E.DocumentText = "<div id='BlogSzerokaSzpalta'><div class='BlogWpisItemTytul' id='IxraroTitleEdit'>" + Title
                + "</div><div class='BlogWpisTresc' id='IxraroTextEdit'>" + Body + "</div></div>";
            E.EnableEditableRegion("IxraroTitleEdit");
            E.EnableEditableRegion("IxraroTextEdit");
            return E;
        }

        // Runs a user's step from the message loop of the dialog that is open by then.
        static void Later(Action Step)
        {
            // A WinForms timer ticks on the thread that created it, and only while that thread
            // pumps messages, which ShowDialog does.
            Timer T = new Timer { Interval = 200 };
            T.Tick += (s, e) =>
            {
                // Stopped before the step runs, so the step runs once even when it opens a modal
                // dialog that keeps the loop pumping.
                T.Stop();
                // On failure the open forms are copied to a list before closing, because closing a
                // form changes Application.OpenForms.
                try { Step(); }
                catch (Exception Ex) { Failure = Ex; foreach (Form F in Application.OpenForms.Cast<Form>().ToList()) F.Close(); }
            };
            T.Start();
        }

        /// <summary>
        /// Depth first, each control followed by all its descendants, so a search also reaches
        /// controls nested in panels.
        /// </summary>
        static IEnumerable<Control> All(Control C)
        {
            return C.Controls.Cast<Control>().SelectMany(X => new[] { X }.Concat(All(X)));
        }

        static IHTMLDocument3 Page(string Body)
        {
            // close after write ends parsing, so getElementById finds the element straight away.
            HTMLDocumentClass Doc = new HTMLDocumentClass();
            Doc.write("<html><body>" + Body + "</body></html>");
            Doc.close();
            return Doc;
        }

        [Fact]
        public void EditableRegionsGiveAndTakeHtmlAndText()
        {
            Ui.Run(() =>
            {
                MainHtmlEddie E = Editor("Tytuł", "<p>Ala</p>");
                Assert.Equal("Tytuł", E.GetEditableRegionHTML("IxraroTitleEdit"));
                E.DisableEditableRegion("IxraroTitleEdit");
                string Outer = E.GetEditableRegionHTML("BlogSzerokaSzpalta");
                // After the title region is disabled it reports false and the text region still
                // reports true; the pattern also fixes their order.
                Assert.Matches("id='IxraroTitleEdit' contenteditable=\"false\">.*id='IxraroTextEdit' contenteditable=\"true\">", Outer);

                E.SetEditableRegionHTML("IxraroTextEdit", "<p class=\"x\">Ala &amp; <b>kot</b></p>");
                Assert.Equal("<p class=\"x\">Ala &amp; <b>kot</b></p>", E.GetEditableRegionHTML("IxraroTextEdit"));
                // The text form decodes &amp; to & and drops the b tags.
                Assert.Equal("Ala & kot", E.GetEditableRegionText("IxraroTextEdit"));
                RichTextBox Box = new RichTextBox();
                E.GetPrettyEditableRegionHTML(Box, "IxraroTextEdit", 10);
                // The pretty form upper-cases tag names, keeps the attribute and puts each tag and
                // text run on its own line.
                Assert.Equal("<P class=\"x\">\nAla &amp; \n<B>\nkot\n</B>\n</P>\n", Box.Text);
            });
        }

        [Fact]
        public void StyleListHoldsTheStylesheetsIxraroClasses()
        {
            Ui.Run(() =>
            {
                MainHtmlEddie E = Editor("", "");
                ToolStripComboBox List = Ui.Field<ToolStripComboBox>(E, "CSSClassList");
                // Only marked class selectors appear, in stylesheet order.
                Assert.Equal(new[] { "Cytat", "Kod2" }, List.Items.Cast<string>().ToArray());
            });
        }

        [Fact]
        public void SaveButtonRaisesSaveEventWithTheEditor()
        {
            Ui.Run(() =>
            {
                MainHtmlEddie E = Editor("T", "B");
                object Source = null;
                E.SaveClickedEvent += s => Source = s;
                Ui.Field<ToolStripButton>(E, "SaveButton").PerformClick();
                // Same reference: the event passes the editor itself as its argument.
                Assert.Same(E, Source);
            });
        }

        [Fact]
        public void ImageDialogWritesChosenFileSizeAndAlt()
        {
            Ui.Run(() =>
            {
                Directory.CreateDirectory(Dir);
                string Png = Path.Combine(Dir, "kot.png");
                // The picture is 40 by 30 pixels, unlike the img's 10 by 5, so the final check
                // proves the size came from the file.
                using (Bitmap B = new Bitmap(40, 30))
                    B.Save(Png, ImageFormat.Png);
                IHTMLImgElement Img = (IHTMLImgElement)Page("<img id='pic' src='http://blog/stary.png' width='10' height='5' alt='stary'>").getElementById("pic");

                ImageInsertForm Form = new ImageInsertForm { ImageTag = Img };
                Later(() =>
                {
                    // Scheduled before the Browse click because that click blocks while the file
                    // dialog is open; this inner step fires inside that dialog's loop.
                    Later(() =>
                    {
                        // The open file dialog: its file name box and its Open button.
                        Button Open = Application.OpenForms.Cast<Form>().SelectMany(All).OfType<Button>().Last(B => B.Text.Contains("Open"));
                        // The path goes into the first drop-down combo box on the form that holds
                        // that button.
                        All(Open.FindForm()).OfType<ComboBox>().First(C => C.DropDownStyle == ComboBoxStyle.DropDown).Text = Png;
                        Open.PerformClick();
                    });
                    Ui.Field<Button>(Form, "BrowseButton").PerformClick();
                    Ui.Field<TextBox>(Form, "AltTextBox").Text = "Kot";
                    Ui.Field<Button>(Form, "OkButton").PerformClick();
                });
                Assert.Equal(DialogResult.OK, Form.ShowDialog());
                Assert.Null(Failure);
                // src becomes the picture's file URI and width and height its pixel size, 40 and
                // 30, replacing 10, 5 and the old alt text.
                Assert.Equal(new[] { new Uri(Png).ToString(), "40", "30", "Kot" }, new[] { Img.src, Img.width.ToString(), Img.height.ToString(), Img.alt });

                Form = new ImageInsertForm { ImageTag = Img };
                Later(() =>
                {
                    Ui.Field<TextBox>(Form, "AltTextBox").Text = "Pies";
                    Ui.Field<NumericUpDown>(Form, "WidthBox").Value = 99;
                    Ui.Field<Button>(Form, "CancelDialogButton").PerformClick();
                });
                Assert.Equal(DialogResult.Cancel, Form.ShowDialog());
                // None of the cancelled edits reach the element: alt stays Kot and width stays 40,
                // not 99.
                Assert.Equal(new[] { new Uri(Png).ToString(), "40", "Kot" }, new[] { Img.src, Img.width.ToString(), Img.alt });
            });
        }

        [Fact]
        public void LinkDialogWritesTheChosenUrl()
        {
            Ui.Run(() =>
            {
                IHTMLAnchorElement Link = (IHTMLAnchorElement)Page("<a id='lnk' href='http://blog/stary.html'>x</a>").getElementById("lnk");
                // The handler sets the out address directly, so the Choose button fills it without
                // opening another dialog.
                LinkInsert Form = new LinkInsert { LinkTag = Link, ChooseHandler = (object s, out string Url) => Url = "http://blog/wpis.html" };
                Later(() =>
                {
                    Ui.Field<Button>(Form, "ChooseButton").PerformClick();
                    Ui.Field<Button>(Form, "OkButton").PerformClick();
                });
                Assert.Equal(DialogResult.OK, Form.ShowDialog());
                Assert.Equal("http://blog/wpis.html", Link.href);

                Form = new LinkInsert { LinkTag = Link, ChooseHandler = (object s, out string Url) => Url = "http://blog/inny.html" };
                Later(() =>
                {
                    Ui.Field<Button>(Form, "ChooseButton").PerformClick();
                    // Choose fetches the second address into the form, but Cancel must keep it
                    // away from the element.
                    Ui.Field<Button>(Form, "CancelDialogButton").PerformClick();
                });
                Assert.Equal(DialogResult.Cancel, Form.ShowDialog());
                Assert.Null(Failure);
                // href still holds the first chosen address.
                Assert.Equal("http://blog/wpis.html", Link.href);
            });
        }
    }
}
