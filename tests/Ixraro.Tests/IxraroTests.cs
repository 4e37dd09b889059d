/*
 * Ixraro's jobs, each run as a user runs it: the main window on the blog service stand-in, its
 * buttons, tree and menus, and the message boxes answered as a user would.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;
using R = Ixraro.Properties.Resources;

namespace Ixraro.Tests
{
    /// <summary>
    /// Runs Ixraro's main window end to end, one test per user job, and checks the results where
    /// they land. It reads window controls by field name, calls private methods through reflection,
    /// reads the local database and settings file under the session's data folder, reads offline
    /// cache files, and fetches pages back over HTTP. xUnit makes a new instance for each test, so
    /// each test gets its own IxraroSession, which Dispose disposes. The stored-data helpers open a
    /// new IxraroBase on IxraroBase.fdb at every access. BlogFilesRules checks the
    /// table-of-contents generator directly, without a window.
    /// </summary>
    public class IxraroTests : IDisposable
    {
        IxraroSession S = new IxraroSession();

        public void Dispose()
        {
            S.Dispose();
        }

        string AppDir
        {
            // The application folder inside the session's data folder, holding IxraroBase.fdb and
            // IxraroSettings.xml.
            get { return Path.Combine(S.DataDir, "Ixraro"); }
        }

        BlogInfo Blog(string name)
        {
            return S.Form.BloxService.UserBlogs.First(b => b.Name == name);
        }

        IxraroBase LocalBase
        {
            // A new IxraroBase is made at every access; no instance is kept between reads.
            get { return new IxraroBase(Path.Combine(AppDir, "IxraroBase.fdb")); }
        }

        BlogInfo StoredBlog(string id)
        {
            BlogInfo blog = new BlogInfo();
            blog.Id = id;
            // ReadBlog fills the passed blog by its Id and returns whether it found it, so a
            // missing blog fails the test here.
            Assert.True(LocalBase.ReadBlog(ref blog));
            return blog;
        }

        List<BlogItem> StoredPosts(string blogId)
        {
            BlogInfo blog = new BlogInfo();
            blog.Id = blogId;
            // Reads at most 1000 posts, well above the handful any test here creates.
            LocalBase.ReadItems(blog, 1000);
            return blog.BlogItems.ToList();
        }

        BlogItemTreeNode PostNode(string title)
        {
            // The cast throws InvalidCastException if the title matches a node of another kind,
            // such as a month.
            return (BlogItemTreeNode)S.Node(title);
        }

        /// <summary>Selects the post and returns the editor the right panel shows.</summary>
        BlogItemEditor Edit(TreeNode post)
        {
            S.Select(post);
            return (BlogItemEditor)S.Panel;
        }

        void SetRegions(BlogItemEditor editor, string title, string text, string category)
        {
            Ui.Run(() =>
            {
                editor.TextEditor.SetEditableRegionHTML("IxraroTitleEdit", title);
                // A null text or category leaves that part unchanged; the title is always
                // replaced.
                if (text != null) editor.TextEditor.SetEditableRegionHTML("IxraroTextEdit", text);
                if (category != null) Ui.Field<ComboBox>(editor, "CategoryList").SelectedItem = category;
            });
        }

        /// <summary>Right-clicks the node and clicks the menu entry with the text.</summary>
        void Menu(TreeNode node, string entry)
        {
            Ui.Run(() =>
            {
                // Invokes the form's private tree click handler with one right-button click at (5,
                // 5), the handler a real right-click on that node would raise.
                S.Form.GetType().GetMethod("BlogTree_NodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(S.Form, new object[] { S.Tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 5, 5) });
                ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(S.Form, "TreeMenu");
                // First throws when no entry has exactly this text, so a missing menu entry fails
                // the test.
                menu.Items.Cast<ToolStripItem>().First(i => i.Text == entry).PerformClick();
                menu.Close();
            });
        }

        string ConnectionText
        {
            // Only item 2 of the status strip is read, the one that shows the connection state.
            get { return Ui.Run(() => Ui.Field<StatusStrip>(S.Form, "MainStatus").Items[2].Text); }
        }

        /// <summary>Waits until the window shows the service connected.</summary>
        void Online()
        {
            // Waits for both the static flag and the shown text, so later steps act only once the
            // window shows the connection too.
            Ui.WaitFor(() => IxraroMainForm.IsConnected && ConnectionText == R.msgConnected);
        }

        [Fact]
        public void Start_OpensMainWindowAndKeepsItsBounds()
        {
            Assert.True(Ui.Run(() => S.Form.Visible));
            Assert.Equal("Ixraro", Ui.Run(() => S.Form.Text));
            Ui.Run(() => S.Form.Bounds = new Rectangle(30, 40, 800, 550));
            S.Close();
            S.Start();
            // After closing and starting again, the window comes back with exactly the bounds set
            // before.
            Assert.Equal(new Rectangle(30, 40, 800, 550), Ui.Run(() => S.Form.Bounds));

            // A dialog hidden by its close keeps its place when it is shown and closed again.
            Form dialog = Ui.Run(() => new Form());
            Ui.Run(() => FormManager.FormLocationHandler.HandleFormForApp("IxraroTests", "Dialog", dialog));
            // x is a foreach variable, so each lambda captures its own value: the dialog is closed
            // at x 50, then at x 60.
            foreach (int x in new[] { 50, 60 })
            {
                Ui.OnDialog = f => { f.Location = new Point(x, 70); f.DialogResult = DialogResult.OK; };
                Ui.Run(() => dialog.ShowDialog());
            }
            Ui.Run(() => dialog.Dispose());
            // The location is saved under the app and form names given to HandleFormForApp, and
            // the second close overwrites the first, leaving 60.
            Assert.Equal(60, Registry.CurrentUser.OpenSubKey(@"Software\IxraroTests\Forms\Dialog").GetValue("x"));
        }

        [Fact]
        public void Login_RefusesEmptyField()
        {
            S.Login("jan", "");
            Assert.True(Ui.Shown(R.msgEnterUsernameAndPassword));
            // With the password empty, no service object is created.
            Assert.Null(S.Form.BloxService);
        }

        [Fact]
        public void Login_OpensBlogsFromService()
        {
            S.Login();
            BlogInfo diary = Blog("Pamiętnik Jana");
            Assert.Equal(new[] { "Codzienność", "Podróże" }, diary.Categories.ToArray());
            Assert.True(diary.LinkInstalled);
            Assert.False(Blog("Kuchnia pod lipą").LinkInstalled);
            Assert.Equal(3, diary.BlogItems.Count);

            // The stylesheet is cached with its pictures, and points at the cached copies.
            string offline = S.Form.BloxService.OfflinePath;
            // diary.CSS is a path relative to OfflinePath, so the two are joined by concatenation.
            string css = File.ReadAllText(offline + diary.CSS);
            Assert.Contains(new Uri(offline + "/Pamiętnik Jana/resource/tlo.png").ToString(), css);
            Ui.WaitFor(() => File.Exists(offline + "/Pamiętnik Jana/resource/tlo.png"));

            // Post images are cached offline too.
            BlogItem autumn = diary.BlogItems.First(i => i.Id == "1002");
            // The post body is rewritten to point at the offline copy's file URI.
            Assert.Contains(new Uri(offline + "/Pamiętnik Jana/resource/foto.png").ToString(), autumn.Description);
            Assert.True(File.Exists(offline + "/Pamiętnik Jana/resource/foto.png"));
            // The blog's flag and its three posts are also written to the local database.
            Assert.True(StoredBlog("101").LinkInstalled);
            Assert.Equal(3, StoredPosts("101").Count);

            // Files that wait behind a full queue are all fetched, also after ones fetched twice.
            WebFileDownloader downloader = Ui.Run(() => new WebFileDownloader());
            string dir = Path.Combine(S.DataDir, "pobrane");
            Ui.Run(() =>
            {
                // Range(0, 12) gives 0 to 11 and Range(6, 7) gives 6 to 12. That makes nineteen
                // requests: files 6 to 11 are asked for twice, and 12.png is asked for only once,
                // at the very end.
                foreach (int i in Enumerable.Range(0, 12).Concat(Enumerable.Range(6, 7)))
                    downloader.DownloadFile(S.Url + "/pamietnik/resource/foto.png", Path.Combine(dir, i + ".png"), false);
            });
            Ui.WaitFor(() => downloader.IsReady());
            // 12.png is the last request, so its presence shows that the queue kept going past the
            // repeated files.
            Assert.True(File.Exists(Path.Combine(dir, "12.png")));

            // A blog whose posts can't be fetched, and the retry cancelled, gets none of another blog's posts.
            S.StopService();
            string data = Path.Combine(S.DataDir, "sample.json");
            File.WriteAllText(data, File.ReadAllText(Path.Combine(IxraroSession.Root, "stubs/bloxservice/sample.json"))
                .Replace("Zakwas nastawiamy", "Zakwas\\u000bnastawiamy"));
            S.StartService(data);
            S.Login();
            Assert.True(Ui.Shown(R.msgErrorDownloadingBlog));
            // Blog 102 holds only its own posts, 1004 and 1005; sorting makes the check
            // independent of storage order.
            Assert.Equal(new[] { "1004", "1005" }, StoredPosts("102").Select(p => p.Id).OrderBy(i => i));
        }

        [Fact]
        public void Login_OpensBlogsFromLocalDatabaseAlone()
        {
            S.Login();
            S.Close();
            S.StopService();
            S.Start();
            // The service is stopped and refreshing is off, so no message may appear and the
            // blogs, years and posts must come from the database alone.
            S.Login(autoRefresh: false);
            Assert.Empty(Ui.Messages);
            Assert.Equal(3, Blog("Pamiętnik Jana").BlogItems.Count);
            Assert.NotNull(S.Node("Pamiętnik Jana", "2026"));
            Assert.NotNull(PostNode("Listopadowe porządki"));
            // Starts the service again before the test ends.
            S.StartService();
        }

        [Fact]
        public void Options_KeptAcrossStarts()
        {
            Ui.Run(() =>
            {
                Ui.Field<CheckBox>(S.Form, "RememberCheck").Checked = true;
                Ui.Field<CheckBox>(S.Form, "PictureRefreshCheck").Checked = true;
                ComboBox count = Ui.Field<ComboBox>(S.Form, "RefreshCombo");
                // Picks the RefreshListItem whose Number is 50.
                count.SelectedItem = count.Items.Cast<RefreshListItem>().First(i => i.Number == 50);
            });
            S.Login();
            S.Close();
            S.Start();
            Ui.Run(() =>
            {
                // After the restart, user name, password, picture refresh and post count are all
                // restored.
                Assert.Equal("jan", Ui.Field<ComboBox>(S.Form, "UserCombo").Text);
                Assert.Equal("tajne", Ui.Field<TextBox>(S.Form, "PasswordBox").Text);
                Assert.True(Ui.Field<CheckBox>(S.Form, "PictureRefreshCheck").Checked);
                Assert.Equal(50, ((RefreshListItem)Ui.Field<ComboBox>(S.Form, "RefreshCombo").SelectedItem).Number);
                Assert.Contains("jan", Ui.Field<ComboBox>(S.Form, "UserCombo").Items.Cast<object>().Select(u => u.ToString()));
                Ui.Field<CheckBox>(S.Form, "RememberCheck").Checked = false;
            });
            // Checked right after unchecking Remember, before any close: the password must already
            // be gone from the settings file.
            Assert.DoesNotContain("tajne", File.ReadAllText(Path.Combine(AppDir, "IxraroSettings.xml")));
            S.Close();
            S.Start();
            // At the next start the password box is empty.
            Assert.Equal("", Ui.Run(() => Ui.Field<TextBox>(S.Form, "PasswordBox").Text));
        }

        [Fact]
        public void Tree_ShowsBlogsYearsMonthsPostsAndTheirPanels()
        {
            S.Login();
            TreeNode root = S.Tree.Nodes[0];
            Assert.Equal(R.msgBlogs, Ui.Run(() => root.Text));
            Assert.IsType<MainPanelControl>(S.Panel);

            TreeNode blog = S.Node("Pamiętnik Jana");
            // A blog's first child is its new-posts node, ahead of its year nodes.
            Assert.IsType<BlogNewPostsNode>(Ui.Run(() => blog.Nodes[0]));
            BlogYearNode year = (BlogYearNode)S.Node("Pamiętnik Jana", "2026");
            // Months are listed newest first: 11, 10, 9.
            Assert.Equal(new[] { 11, 10, 9 }, Ui.Run(() => year.Nodes.Cast<BlogMonthNode>().Select(m => m.MonthNr).ToArray()));

            S.Select(blog);
            // Each node kind shows its own panel: a blog its properties, a month the main panel
            // and a post the editor.
            Assert.IsType<BlogPropPanelControl>(S.Panel);
            S.Select(Ui.Run(() => year.Nodes[0]));
            Assert.IsType<MainPanelControl>(S.Panel);
            Assert.IsType<BlogItemEditor>(Edit(PostNode("Listopadowe porządki")));

            Ui.Run(() => S.Form.exObj.ExportXml());
            // Export answers only with the not-implemented message.
            Assert.True(Ui.Shown(R.msgNotImplemented));
        }

        [Fact]
        public void NewPost_EditSaveAndPublish()
        {
            S.Login();
            Menu(S.Node("Pamiętnik Jana", "2026"), R.msgCreateNewPost);
            // The new post appears under the unpublished-posts node with the default title, and it
            // is already selected.
            BlogItemTreeNode node = (BlogItemTreeNode)S.Node(R.msgUnpublishedPosts, R.msgNewPost);
            Assert.Same(node, Ui.Run(() => S.Tree.SelectedNode));
            // It is stored at once, with an empty Id until it is published.
            Assert.Contains(StoredPosts("101"), p => p.Id == "" && p.Title == R.msgNewPost);

            // Publishing without a category is refused.
            BlogItemEditor editor = (BlogItemEditor)S.Panel;
            // Waits for the connection first, so the refusal comes from the missing category and
            // not from being offline.
            Online();
            Ui.Click(editor, "PublishButton");
            Assert.True(Ui.Shown(R.msgChooseCategoryFirst));

            // The save button stores the edits locally and marks the post changed.
            string picture = Path.Combine(S.DataDir, "szczyt.png");
            // A 20 by 10 picture, shown at 10 by 5 by the img attributes below.
            using (Bitmap bitmap = new Bitmap(20, 10)) bitmap.Save(picture);
            SetRegions(editor, "Na szczycie", "<p>Widok <img src=\"" + new Uri(picture) + "\" width=\"10\" height=\"5\"></p>", "Podróże");
            Ui.Run(() => Ui.Field<ToolStripButton>(editor.TextEditor, "SaveButton").PerformClick());
            Assert.Equal("Na szczycie", Ui.Run(() => node.Text));
            // After a local save the node's ImageIndex is 6; publishing turns it to 5.
            Assert.Equal(6, Ui.Run(() => node.ImageIndex));
            BlogItem stored = StoredPosts("101").First(p => p.Title == "Na szczycie");
            Assert.True(stored.Changed);
            Assert.Equal("Podróże", stored.Category);

            // Publishing uploads the resized picture, sends the post and moves it into its month.
            Ui.Click(editor, "PublishButton");
            // Publishing gives the post an Id from the service.
            Assert.NotEqual("", node.Item.Id);
            Assert.Equal(5, Ui.Run(() => node.ImageIndex));
            // The node moves under the month node of the current month.
            Assert.Equal(DateTime.Now.Month, Ui.Run(() => ((BlogMonthNode)node.Parent).MonthNr));
            string page = S.Get("/pamietnik/html/1310721,262146,13.html?" + node.Item.Id);
            Assert.Contains("Na szczycie", page);
            // The picture is uploaded under a name prefixed with its shown size, 10x5_, and the
            // page points at it.
            Assert.Contains(S.Url + "/pamietnik/resource/10x5_szczyt.png", page);
            using (Bitmap uploaded = new Bitmap(new MemoryStream(new WebClient().DownloadData(S.Url + "/pamietnik/resource/10x5_szczyt.png"))))
                Assert.Equal(new Size(10, 5), uploaded.Size);
            // After publishing, the stored copy is no longer marked changed.
            Assert.False(StoredPosts("101").First(p => p.Id == node.Item.Id).Changed);
            Assert.Contains("Na szczycie", S.Get("/pamietnik"));
        }

        [Fact]
        public void PublishAsDraft_SendsPostOffFrontPage()
        {
            S.Login();
            Menu(S.Node("Kuchnia pod lipą"), R.msgCreateNewPost);
            BlogItemEditor editor = (BlogItemEditor)S.Panel;
            SetRegions(editor, "Pierogi ruskie", "<p>Szkic przepisu</p>", "Zupy");
            Online();
            Ui.Click(editor, "DraftPublishButton");
            BlogItemTreeNode node = PostNode("Pierogi ruskie");
            // A draft is still moved into a month node, as a published post is.
            Assert.IsType<BlogMonthNode>(Ui.Run(() => node.Parent));
            Assert.Contains("Szkic przepisu", S.Get("/kuchnia/html/1310721,262146,13.html?" + node.Item.Id));
            // Its page exists, but the blog's front page does not list it.
            Assert.DoesNotContain("Pierogi ruskie", S.Get("/kuchnia"));
        }

        [Fact]
        public void LeavingPost_SavesItAndRevertRestoresServiceCopy()
        {
            S.Login();
            BlogItemTreeNode node = PostNode("Listopadowe porządki");
            BlogItemEditor editor = Edit(node);
            SetRegions(editor, "Grudniowe porządki", null, null);
            // Selecting another node saves the edits without a click on Save, as the node text and
            // the Changed flag show.
            S.Select(S.Node("Pamiętnik Jana"));
            Assert.Equal("Grudniowe porządki", Ui.Run(() => node.Text));
            Assert.True(StoredPosts("101").First(p => p.Id == "1003").Changed);

            Edit(node);
            Online();
            // Every question is answered Yes, so the revert goes ahead.
            Ui.Reply = text => DialogResult.Yes;
            Ui.Click(editor, "RevertButton");
            Assert.True(Ui.Shown(R.msgOverwriteWarning));
            Assert.Equal("Listopadowe porządki", node.Item.Title);
            Assert.Equal(5, Ui.Run(() => node.ImageIndex));
            BlogItem stored = StoredPosts("101").First(p => p.Id == "1003");
            Assert.False(stored.Changed);
            // The service copy's title comes back, ImageIndex returns to 5 and the stored post is
            // no longer changed.
            Assert.Equal("Listopadowe porządki", stored.Title);
        }

        [Fact]
        public void DeletePost_LocallyAndFromBlog()
        {
            S.Login();
            Online();
            // Yes to both questions, so the post leaves the tree, the database and the blog.
            Ui.Reply = text => DialogResult.Yes;
            Menu(PostNode("Pierwszy wpis"), R.msgDeletePost);
            Assert.True(Ui.Shown(R.msgDeleteWarning) && Ui.Shown(R.msgDeleteFromBlogWarning));
            Assert.Null(S.Node("Pierwszy wpis"));
            Assert.DoesNotContain(StoredPosts("101"), p => p.Id == "1001");
            WebException gone = Assert.Throws<WebException>(() => S.Get("/pamietnik/html/1310721,262146,13.html?1001"));
            // The service answers 404 for the deleted post.
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)gone.Response).StatusCode);
        }

        [Fact]
        public void PublishAll_SendsEveryChangedPostOfTheBlog()
        {
            S.Login();
            Ui.Click(S.Form, "PublishAllButton");
            // With no blog selected, the button only asks for one.
            Assert.True(Ui.Shown(R.msgPleaseSelectBlog));

            // A post left unpublished at the last start is sent too, and listed once.
            Menu(S.Node("Pamiętnik Jana"), R.msgCreateNewPost);
            SetRegions((BlogItemEditor)S.Panel, "Szkic sprzed tygodnia", null, "Podróże");
            // The new post is saved with a category, then the app is restarted and logged in, so
            // the post starts this run as left unpublished.
            S.Close();
            S.Start();
            S.Login();
            SetRegions(Edit(PostNode("Pierwszy wpis")), "Pierwszy wpis (poprawiony)", null, null);
            SetRegions(Edit(PostNode("Jesień w Bieszczadach")), "Jesień w Bieszczadach (poprawiona)", null, null);
            S.Select(S.Node("Pamiętnik Jana"));
            Online();
            Ui.Reply = text => DialogResult.Yes;
            Ui.Click(S.Form, "PublishAllButton");
            Assert.True(Ui.Shown(R.msgPublishAllCaution));
            Assert.Contains("Pierwszy wpis (poprawiony)", S.Get("/pamietnik/html/1310721,262146,13.html?1001"));
            Assert.Contains("Jesień w Bieszczadach (poprawiona)", S.Get("/pamietnik/html/1310721,262146,13.html?1002"));
            // After publishing, no post of the blog stays changed.
            Assert.DoesNotContain(StoredPosts("101"), p => p.Changed);
            Assert.NotNull(PostNode("Pierwszy wpis (poprawiony)"));
            // The earlier draft is published and appears exactly once in the tree.
            Assert.Equal(1, S.Count("Szkic sprzed tygodnia"));
            Assert.Contains("Szkic sprzed tygodnia", S.Get("/pamietnik"));
        }

        [Fact]
        public void BlogSettingsAndFiles_SavedWrittenAndUploaded()
        {
            S.Login();
            S.Select(S.Node("Pamiętnik Jana"));
            BlogPropPanelControl panel = (BlogPropPanelControl)S.Panel;
            Assert.True(Ui.Run(() => Ui.Field<CheckBox>(panel, "LinkInstalledCheck").Checked));
            Ui.Run(() =>
            {
                Ui.Field<CheckBox>(panel, "GenerateRSSCheck").Checked = true;
                // A count of 2, which limits the RSS items checked below.
                Ui.Field<NumericUpDown>(panel, "RSSCountNumber").Value = 2;
                Ui.Field<TextBox>(panel, "RSSTitleBox").Text = "Pamiętnik – kanał";
                Ui.Field<CheckBox>(panel, "GenerateTocCheck").Checked = true;
                Ui.Field<CheckBox>(panel, "TocByCategoryCheck").Checked = true;
            });
            Ui.Click(panel, "SaveButton");
            BlogInfo stored = StoredBlog("101");
            Assert.True(stored.GenerateRSS && stored.GenerateToc && stored.TocByCategory);
            Assert.Equal(2, stored.RSScount);
            Assert.Equal("Pamiętnik – kanał", stored.RSSBlogTitle);

            // A later login that fetches the posts keeps the saved settings.
            S.Login();
            S.Select(S.Node("Pamiętnik Jana"));
            panel = (BlogPropPanelControl)S.Panel;
            Assert.True(Ui.Run(() => Ui.Field<CheckBox>(panel, "GenerateRSSCheck").Checked && Ui.Field<CheckBox>(panel, "GenerateTocCheck").Checked
                && Ui.Field<CheckBox>(panel, "LinkInstalledCheck").Checked));
            Assert.Equal("Pamiętnik – kanał", Ui.Run(() => Ui.Field<TextBox>(panel, "RSSTitleBox").Text));
            stored = StoredBlog("101");
            Assert.Equal(2, stored.RSScount);
            Assert.Equal("Pamiętnik – kanał", stored.RSSBlogTitle);

            Ui.Click(panel, "UpdateFilesButton");
            Assert.True(Ui.Shown(R.msgBlogFilesUpdated));
            XmlDocument rss = new XmlDocument();
            rss.Load(Path.Combine(S.Form.BloxService.OfflinePath, "Pamiętnik Jana", "bloxrss.xml"));
            Assert.Equal("Pamiętnik – kanał", rss.SelectSingleNode("/rss/channel/title").InnerText);
            // Exactly two items, matching the count set above.
            Assert.Equal(2, rss.SelectNodes("/rss/channel/item").Count);
            // The table of contents is read as ISO-8859-2 and then HTML-decoded, so Polish letters
            // and entities compare as plain text.
            string toc = WebUtility.HtmlDecode(File.ReadAllText(Path.Combine(S.Form.BloxService.OfflinePath, "Pamiętnik Jana", "toc.html"), System.Text.Encoding.GetEncoding("iso-8859-2")));
            // With TocByCategory set, the category heading comes before the post listed under it.
            Assert.True(toc.IndexOf("Podróże") < toc.IndexOf("Jesień w Bieszczadach"));
            Assert.Contains("Jesień w Bieszczadach", WebUtility.HtmlDecode(S.Get("/pamietnik/resource/toc.html")));
            // Both generated files are also uploaded to the blog's resources.
            Assert.Contains("<rss", S.Get("/pamietnik/resource/bloxrss.xml"));
        }

        [Fact]
        public void PostLink_ShownCopiedOpenedAndChosen()
        {
            S.Login();
            BlogItemEditor editor = Edit(PostNode("Jesień w Bieszczadach"));
            string url = S.Url + "/pamietnik/html/1310721,262146,13.html?1002";
            // The link label shows the address of post 1002.
            Assert.Equal(url, Ui.Run(() => Ui.Field<LinkLabel>(editor, "PostLink").Text));
            Ui.Click(editor, "CopyLinkButton");
            Ui.WaitFor(() => Clipboard.GetText() == url);

            // A click on the address hands it to xdg-open, which gives it to the command BROWSER names.
            string opened = Path.Combine(S.DataDir, "opened.txt"), browser = Path.Combine(S.DataDir, "browser.sh");
            // The script writes its first argument to opened.txt; BROWSER runs it through sh.
            File.WriteAllText(browser, "echo \"$1\" > '" + opened + "'\n");
            Environment.SetEnvironmentVariable("BROWSER", "sh " + browser);
            Ui.Run(() =>
            {
                LinkLabel link = Ui.Field<LinkLabel>(editor, "PostLink");
                // Calls the protected OnLinkClicked through reflection with the label's first
                // link, as a click would.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            });
            Ui.WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Trim() == url);
            // The main window stays visible after the address is opened.
            Assert.True(Ui.Run(() => S.Form.Visible));

            // The link dialog's choose button lists the blog's posts; the chosen one gives its address.
            Ui.OnDialog = dialog =>
            {
                TreeView posts = Ui.Field<TreeView>(dialog, "UrlTree");
                // Takes the root's first child, its first child, that node's last child and its
                // first child; the asserted address shows this is post 1001.
                posts.SelectedNode = posts.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Last().Nodes[0];
                dialog.DialogResult = DialogResult.OK;
            };
            // The editor's handler is read from its event field and called directly, with the
            // dialog answered by the callback above.
            HtmlEddie.ChooseLinkHandler choose = Ui.Field<HtmlEddie.ChooseLinkHandler>(editor.TextEditor, "ChooseLinkClickedEvent");
            string chosen = Ui.Run(() => { string u; choose(editor.TextEditor, out u); return u; });
            Assert.Equal(S.Url + "/pamietnik/html/1310721,262146,13.html?1001", chosen);
        }

        [Fact]
        public void Offline_ShownAndPublishRevertDeleteRefused()
        {
            S.Login();
            Online();
            BlogItemEditor editor = Edit(PostNode("Pierwszy wpis"));
            // A name under the reserved .invalid domain never resolves, so the connection check
            // fails.
            Blox.ServiceUrl = "http://ixraro.invalid";
            Ui.WaitFor(() => !IxraroMainForm.IsConnected);
            // The timer is stopped before the address is restored, so the window stays offline for
            // the refusals below.
            Ui.Run(() => Ui.Field<System.Windows.Forms.Timer>(S.Form, "ConnectionTimer").Stop());
            Blox.ServiceUrl = S.Url;
            Assert.Equal(R.msgDisconnected, ConnectionText);

            Ui.Click(editor, "PublishButton");
            Ui.Click(editor, "RevertButton");
            Menu(PostNode("Pierwszy wpis"), R.msgDeletePost);
            // Three connection-needed messages for the three refused actions: publish, revert and
            // delete.
            Assert.Equal(3, Ui.Messages.Count(m => m.Contains(R.msgInternetConnectionNeeded)));
            // The delete was refused, so the post is still there.
            Assert.NotNull(PostNode("Pierwszy wpis"));
        }
    }

    /// <summary>
    /// Checks the table-of-contents output on a blog built in memory, with no session or window.
    /// </summary>
    public class BlogFilesRules
    {
        [Fact]
        public void TocByTime_GroupsPostsUnderYearAndPolishMonth()
        {
            BlogInfo blog = new BlogInfo { Url = "http://blog.example/b", Name = "b" };
            // Posts are added newest first, and the newer title holds an & to check escaping.
            blog.AddItem(new BlogItem { Id = "2", Title = "Druga & ostatnia", DateCreated = new DateTime(2026, 11, 2) });
            blog.AddItem(new BlogItem { Id = "1", Title = "Pierwsza", DateCreated = new DateTime(2025, 1, 5) });
            string toc = WebUtility.HtmlDecode(new BlogTocGenerator(blog, false).GenerateByTime());
            string[] order = { "2026", "Listopad", "Druga & ostatnia", "2025", "Styczeń", "Pierwsza" };
            // Ordering the expected texts by their position in the output gives back the same list
            // only if all six appear in that order; a missing text gets position -1, sorts first
            // and fails the check.
            Assert.Equal(order.OrderBy(t => toc.IndexOf(t)), order);
            // Each post's link is built from the blog's Url and the post Id.
            Assert.Contains("href=\"http://blog.example/b/html/1310721,262146,13.html?1\"", toc);
            Assert.DoesNotContain("mktree", toc);
        }
    }
}
