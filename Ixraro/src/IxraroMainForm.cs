/*
 * Ixraro's main window. It logs the user in to the blog service, keeps the login options in
 * IxraroSettings, shows the user's blogs and posts in a tree whose selected node builds the right
 * panel, and follows the connection state that BloxConnection reports.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ixraro
{
    /// <summary>
    /// Everything runs on the UI thread: the constructor restores the options and known users, a
    /// login builds a new Blox service and rebuilds the tree, and selecting a node swaps the
    /// right-hand panel. BlogTree, CurrentPanel and the static IsConnected flag are the state
    /// shared between the handlers.
    /// </summary>
    public class IxraroMainForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel LoginPanel;
        private System.Windows.Forms.Label UserLabel;
        private System.Windows.Forms.ComboBox UserCombo;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.TextBox PasswordBox;
        private System.Windows.Forms.CheckBox RememberCheck;
        private System.Windows.Forms.Button LoginButton;
        private System.Windows.Forms.Label RefreshLabel;
        private System.Windows.Forms.ComboBox RefreshCombo;
        private System.Windows.Forms.CheckBox AutoRefreshCheck;
        private System.Windows.Forms.CheckBox PictureRefreshCheck;
        private System.Windows.Forms.Button PublishAllButton;
        private System.Windows.Forms.SplitContainer MainSplit;
        private System.Windows.Forms.TreeView BlogTree;
        private System.Windows.Forms.ImageList TreeImages;
        private System.Windows.Forms.ImageList MenuImages;
        private System.Windows.Forms.ContextMenuStrip TreeMenu;
        private System.Windows.Forms.StatusStrip MainStatus;
        private System.Windows.Forms.ToolStripStatusLabel StatusLabel;
        private System.Windows.Forms.ToolStripProgressBar StatusProgres;
        private System.Windows.Forms.ToolStripStatusLabel ConnectionLabel;
        private System.Windows.Forms.Timer ConnectionTimer;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The service of the user logged in; null until the first login.
        /// </summary>
        public Blox BloxService = null;
        /// <summary>
        /// Built in the constructor with this form, so the object can call back into the form.
        /// </summary>
        public WindowExternalImplementation exObj = null;
        /// <summary>
        /// Static, so it can be read without a form reference; ConnectionTimer_Tick rewrites it
        /// every second, and PublishAllButton_Click reads it.
        /// </summary>
        public static bool IsConnected = false;

        private IxraroSettings Settings = null;
        private BloxConnection Connection = null;
        /// <summary>
        /// The control docked in MainSplit.Panel2, or null when the right side is empty; only
        /// CleanUpPanel and BlogTree_AfterSelect change it.
        /// </summary>
        private Control CurrentPanel = null;
        /// <summary>
        /// Folder under the local application data that holds IxraroSettings.xml and
        /// IxraroBase.fdb, and that is given to Blox at login.
        /// </summary>
        private string LocalAppPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixraro");

        public IxraroMainForm()
        {
            // Has to run first: every control, image list and timer used below is created here.
            InitializeComponent();

            // Images 0-6 of the tree and 0-2 of the menu are missing art: blank placeholders.
            for (int i = 0; i < 7; i++) TreeImages.Images.Add(new Bitmap(16, 16));
            for (int i = 0; i < 3; i++) MenuImages.Images.Add(new Bitmap(16, 16));

            exObj = new WindowExternalImplementation(this);
            StatusLabel.Text = Properties.Resources.msgIdle;
            ConnectionLabel.Text = Properties.Resources.msgDisconnected;

            // The number is what is stored in Settings.RefreshCount; 1000 is the entry labelled
            // msgAll.
            RefreshCombo.Items.Add(new RefreshListItem(10, "10"));
            RefreshCombo.Items.Add(new RefreshListItem(20, "20"));
            RefreshCombo.Items.Add(new RefreshListItem(50, "50"));
            RefreshCombo.Items.Add(new RefreshListItem(100, "100"));
            RefreshCombo.Items.Add(new RefreshListItem(1000, Properties.Resources.msgAll));

            Settings = new IxraroSettings(Path.Combine(LocalAppPath, "IxraroSettings.xml"));
            // Passed by ref, so Read may put another object in Settings; nothing reads Settings
            // between these two lines.
            IxraroSettings.Read(ref Settings);
            // The defaults hold only until SaveSettings sets FirstStart to false.
            if (Settings.FirstStart)
            {
                Settings.RefreshCount = 20;
                Settings.AutoRefresh = true;
            }
            // Falls back to the last entry (1000) when no item matches the stored count; a stored
            // 30 shows msgAll, and the next SaveSettings writes 1000.
            RefreshCombo.SelectedIndex = RefreshCombo.Items.Count - 1;
            foreach (RefreshListItem item in RefreshCombo.Items)
                if (item.Number == Settings.RefreshCount) RefreshCombo.SelectedItem = item;
            AutoRefreshCheck.Checked = Settings.AutoRefresh;
            PictureRefreshCheck.Checked = Settings.PictureRefresh;
            RememberCheck.Checked = Settings.RememberPassword;

            // Known users come from the local database, when there is one.
            string basePath = Path.Combine(LocalAppPath, "IxraroBase.fdb");
            if (File.Exists(basePath))
            {
                LinkedList<BlogUser> users = new LinkedList<BlogUser>();
                // Users are added only when ReadUsers returns true; the items are BlogUser
                // objects, which UserCombo_SelectedIndexChanged relies on.
                if (new IxraroBase(basePath).ReadUsers(ref users))
                    foreach (BlogUser user in users) UserCombo.Items.Add(user);
            }
            UserCombo.Text = Settings.SavedUsername;
            PasswordBox.Text = Settings.SavedPassword;

            // The timer's Tick reads Connection, but a WinForms timer ticks on the UI message
            // loop, which runs only after this constructor has ended.
            Connection = new BloxConnection();
        }

        /// <summary>
        /// components holds the image lists, TreeMenu and ConnectionTimer; Connection is disposed
        /// in IxraroMainForm_FormClosing instead.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// MainSplit is added before LoginPanel and MainStatus, so those two dock first and the
        /// Fill-docked split takes the space that is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.LoginPanel = new System.Windows.Forms.Panel();
            this.UserLabel = new System.Windows.Forms.Label();
            this.UserCombo = new System.Windows.Forms.ComboBox();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.PasswordBox = new System.Windows.Forms.TextBox();
            this.RememberCheck = new System.Windows.Forms.CheckBox();
            this.LoginButton = new System.Windows.Forms.Button();
            this.RefreshLabel = new System.Windows.Forms.Label();
            this.RefreshCombo = new System.Windows.Forms.ComboBox();
            this.AutoRefreshCheck = new System.Windows.Forms.CheckBox();
            this.PictureRefreshCheck = new System.Windows.Forms.CheckBox();
            this.PublishAllButton = new System.Windows.Forms.Button();
            this.MainSplit = new System.Windows.Forms.SplitContainer();
            this.BlogTree = new System.Windows.Forms.TreeView();
            this.TreeImages = new System.Windows.Forms.ImageList(this.components);
            this.MenuImages = new System.Windows.Forms.ImageList(this.components);
            this.TreeMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MainStatus = new System.Windows.Forms.StatusStrip();
            this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.StatusProgres = new System.Windows.Forms.ToolStripProgressBar();
            this.ConnectionLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ConnectionTimer = new System.Windows.Forms.Timer(this.components);
            this.LoginPanel.SuspendLayout();
            this.MainSplit.Panel1.SuspendLayout();
            this.MainSplit.SuspendLayout();
            this.MainStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // LoginPanel
            // 
            this.LoginPanel.Controls.Add(this.UserLabel);
            this.LoginPanel.Controls.Add(this.UserCombo);
            this.LoginPanel.Controls.Add(this.PasswordLabel);
            this.LoginPanel.Controls.Add(this.PasswordBox);
            this.LoginPanel.Controls.Add(this.RememberCheck);
            this.LoginPanel.Controls.Add(this.LoginButton);
            this.LoginPanel.Controls.Add(this.RefreshLabel);
            this.LoginPanel.Controls.Add(this.RefreshCombo);
            this.LoginPanel.Controls.Add(this.AutoRefreshCheck);
            this.LoginPanel.Controls.Add(this.PictureRefreshCheck);
            this.LoginPanel.Controls.Add(this.PublishAllButton);
            this.LoginPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.LoginPanel.Name = "LoginPanel";
            this.LoginPanel.Size = new System.Drawing.Size(900, 62);
            this.LoginPanel.TabIndex = 0;
            // 
            // UserLabel
            // 
            this.UserLabel.Location = new System.Drawing.Point(6, 9);
            this.UserLabel.Name = "UserLabel";
            this.UserLabel.Size = new System.Drawing.Size(80, 15);
            this.UserLabel.Text = "Użytkownik:";
            // 
            // UserCombo
            // 
            this.UserCombo.Location = new System.Drawing.Point(90, 6);
            this.UserCombo.Name = "UserCombo";
            this.UserCombo.Size = new System.Drawing.Size(150, 21);
            this.UserCombo.TabIndex = 1;
            this.UserCombo.SelectedIndexChanged += new System.EventHandler(this.UserCombo_SelectedIndexChanged);
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.Location = new System.Drawing.Point(250, 9);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(45, 15);
            this.PasswordLabel.Text = "Hasło:";
            // 
            // PasswordBox
            // 
            this.PasswordBox.Location = new System.Drawing.Point(300, 6);
            this.PasswordBox.Name = "PasswordBox";
            this.PasswordBox.PasswordChar = '*';
            this.PasswordBox.Size = new System.Drawing.Size(130, 20);
            this.PasswordBox.TabIndex = 2;
            // 
            // RememberCheck
            // 
            this.RememberCheck.Location = new System.Drawing.Point(440, 6);
            this.RememberCheck.Name = "RememberCheck";
            this.RememberCheck.Size = new System.Drawing.Size(140, 20);
            this.RememberCheck.TabIndex = 3;
            this.RememberCheck.Text = "Zapamiętaj hasło";
            // 
            // LoginButton
            // 
            this.LoginButton.Location = new System.Drawing.Point(590, 4);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new System.Drawing.Size(100, 24);
            this.LoginButton.TabIndex = 4;
            this.LoginButton.Text = "Zaloguj";
            this.LoginButton.Click += new System.EventHandler(this.LoginButton_Click);
            // 
            // RefreshLabel
            // 
            this.RefreshLabel.Location = new System.Drawing.Point(6, 37);
            this.RefreshLabel.Name = "RefreshLabel";
            this.RefreshLabel.Size = new System.Drawing.Size(80, 15);
            this.RefreshLabel.Text = "Ile wpisów:";
            // 
            // RefreshCombo
            // 
            this.RefreshCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RefreshCombo.Location = new System.Drawing.Point(90, 34);
            this.RefreshCombo.Name = "RefreshCombo";
            this.RefreshCombo.Size = new System.Drawing.Size(150, 21);
            this.RefreshCombo.TabIndex = 5;
            // 
            // AutoRefreshCheck
            // 
            this.AutoRefreshCheck.Location = new System.Drawing.Point(250, 34);
            this.AutoRefreshCheck.Name = "AutoRefreshCheck";
            this.AutoRefreshCheck.Size = new System.Drawing.Size(180, 20);
            this.AutoRefreshCheck.TabIndex = 6;
            this.AutoRefreshCheck.Text = "Pobieraj wpisy z bloga";
            // 
            // PictureRefreshCheck
            // 
            this.PictureRefreshCheck.Location = new System.Drawing.Point(440, 34);
            this.PictureRefreshCheck.Name = "PictureRefreshCheck";
            this.PictureRefreshCheck.Size = new System.Drawing.Size(140, 20);
            this.PictureRefreshCheck.TabIndex = 7;
            this.PictureRefreshCheck.Text = "Odświeżaj obrazki";
            // 
            // PublishAllButton
            // 
            this.PublishAllButton.Location = new System.Drawing.Point(590, 32);
            this.PublishAllButton.Name = "PublishAllButton";
            this.PublishAllButton.Size = new System.Drawing.Size(160, 24);
            this.PublishAllButton.TabIndex = 8;
            this.PublishAllButton.Text = "Publikuj wszystkie zmiany";
            this.PublishAllButton.Click += new System.EventHandler(this.PublishAllButton_Click);
            // 
            // MainSplit
            // 
            this.MainSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainSplit.Name = "MainSplit";
            this.MainSplit.Panel1.Controls.Add(this.BlogTree);
            this.MainSplit.Size = new System.Drawing.Size(900, 516);
            this.MainSplit.SplitterDistance = 250;
            this.MainSplit.TabIndex = 1;
            // 
            // BlogTree
            // 
            this.BlogTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BlogTree.HideSelection = false;
            this.BlogTree.ImageList = this.TreeImages;
            this.BlogTree.Name = "BlogTree";
            this.BlogTree.TabIndex = 0;
            this.BlogTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.BlogTree_AfterSelect);
            this.BlogTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.BlogTree_NodeMouseClick);
            // 
            // TreeImages
            // 
            this.TreeImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.TreeImages.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // MenuImages
            // 
            this.MenuImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.MenuImages.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // TreeMenu
            // 
            this.TreeMenu.Name = "TreeMenu";
            // 
            // MainStatus
            // 
            this.MainStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusLabel,
            this.StatusProgres,
            this.ConnectionLabel});
            this.MainStatus.Name = "MainStatus";
            this.MainStatus.Size = new System.Drawing.Size(900, 22);
            this.MainStatus.TabIndex = 2;
            // 
            // StatusLabel
            // 
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Spring = true;
            this.StatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StatusProgres
            // 
            this.StatusProgres.Name = "StatusProgres";
            this.StatusProgres.Size = new System.Drawing.Size(150, 16);
            // 
            // ConnectionLabel
            // 
            this.ConnectionLabel.Name = "ConnectionLabel";
            // 
            // ConnectionTimer
            // 
            this.ConnectionTimer.Enabled = true;
            this.ConnectionTimer.Interval = 1000;
            this.ConnectionTimer.Tick += new System.EventHandler(this.ConnectionTimer_Tick);
            // 
            // IxraroMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.MainSplit);
            this.Controls.Add(this.LoginPanel);
            this.Controls.Add(this.MainStatus);
            this.Name = "IxraroMainForm";
            this.Text = "Ixraro";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IxraroMainForm_FormClosing);
            this.LoginPanel.ResumeLayout(false);
            this.LoginPanel.PerformLayout();
            this.MainSplit.Panel1.ResumeLayout(false);
            this.MainSplit.ResumeLayout(false);
            this.MainStatus.ResumeLayout(false);
            this.MainStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// The text without its HTML tags, e.g. "&lt;b&gt;Wpis&lt;/b&gt;" gives "Wpis".
        /// </summary>
        public static string RemoveHTML(string text)
        {
            // Removes every run from "<" to the next ">"; a "<" with no ">" after it stays, so "a
            // < b" is returned unchanged, and null text throws.
            return Regex.Replace(text, "<[^>]*>", "");
        }

        /// <summary>
        /// The blog node above the node (or the node itself), null when there is none.
        /// </summary>
        public BlogTreeNode GetBlog(TreeNode node)
        {
            // Walks up through Parent; a null node, such as when nothing is selected, gives null.
            while (node != null && !(node is BlogTreeNode))
                node = node.Parent;
            return (BlogTreeNode)node;
        }

        /// <summary>
        /// Returns the first BlogNewPostsNode child of the node's blog, or null when the node is
        /// not under a blog.
        /// </summary>
        public BlogNewPostsNode GetNewRecordsBranch(TreeNode node)
        {
            BlogTreeNode blogNode = GetBlog(node);
            if (blogNode != null)
                foreach (TreeNode child in blogNode.Nodes)
                    if (child is BlogNewPostsNode) return (BlogNewPostsNode)child;
            return null;
        }

        public void SelectNode(TreeNode node)
        {
            BlogTree.SelectedNode = node;
        }

        /// <summary>
        /// Used in pairs with WaitOff around long work, as in LoginButton_Click; only this form's
        /// cursor changes.
        /// </summary>
        public void WaitOn()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void WaitOff()
        {
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Rebuilds the tree: the root, a node per blog with its unpublished posts, and the published
        /// posts under their year and month.
        /// </summary>
        public void LoadTree()
        {
            // The shown panel is cleaned up before its node is thrown away by Nodes.Clear.
            CleanUpPanel();
            BlogTree.BeginUpdate();
            BlogTree.Nodes.Clear();

            MainTreeNode root = new MainTreeNode(this, Properties.Resources.msgBlogs);
            BlogTree.Nodes.Add(root);
            // BloxService must already be set, so this is called only after a login.
            foreach (BlogInfo blog in BloxService.UserBlogs)
            {
                BlogTreeNode blogNode = new BlogTreeNode(this, blog);
                root.Nodes.Add(blogNode);
                BlogNewPostsNode newPostsNode = new BlogNewPostsNode(this, blog);
                blogNode.Nodes.Add(newPostsNode);

                foreach (BlogItem item in blog.BlogItems)
                {
                    BlogItemTreeNode itemNode = new BlogItemTreeNode(this, blog, item);
                    // An empty Id marks a post that is not published yet; it goes under the blog's
                    // new-posts node rather than under a month.
                    if (item.Id == "")
                        newPostsNode.Nodes.Add(itemNode);
                    else
                        GetMonthNode(blogNode, item.DateCreated).Nodes.Add(itemNode);
                }
                blogNode.Expand();
            }
            root.Expand();
            BlogTree.EndUpdate();
            // Selecting the root fires BlogTree_AfterSelect, which builds the root's panel.
            SelectNode(root);
        }

        /// <summary>
        /// Moves a post that was just published from the unpublished branch into its month.
        /// </summary>
        public void MovePublishedNode(BlogItem item, BlogItemTreeNode node)
        {
            // The blog has to be found before Remove, because a removed node has no Parent and
            // GetBlog would return null.
            BlogTreeNode blogNode = GetBlog(node);
            node.Remove();
            // The post goes to the top of its month.
            GetMonthNode(blogNode, item.DateCreated).Nodes.Insert(0, node);
            SelectNode(node);
        }

        /// <summary>
        /// The month node of the date under the blog node, made (with its year) when missing; years
        /// and months keep the newest first.
        /// </summary>
        private BlogMonthNode GetMonthNode(BlogTreeNode blogNode, DateTime date)
        {
            BlogYearNode yearNode = null;
            // Starts at 1 because slot 0 of every blog node holds its BlogNewPostsNode, which
            // LoadTree adds first.
            int index = 1;
            foreach (TreeNode node in blogNode.Nodes)
            {
                BlogYearNode year = node as BlogYearNode;
                if (year != null && year.YearNr == date.Year) yearNode = year;
                // Ends up just after the last year that is newer than the date, which keeps the
                // years in descending order.
                if (year != null && year.YearNr > date.Year) index = node.Index + 1;
            }
            if (yearNode == null)
            {
                yearNode = new BlogYearNode(this, date.Year.ToString(), date.Year);
                blogNode.Nodes.Insert(index, yearNode);
            }

            index = 0;
            // Year nodes must hold only BlogMonthNode children, or the cast in this foreach
            // throws.
            foreach (BlogMonthNode month in yearNode.Nodes)
            {
                if (month.MonthNr == date.Month) return month;
                // Same descending rule: for months 12, 9 and 3 at indexes 0 to 2, month 5 gets
                // index 2 and goes between 9 and 3.
                if (month.MonthNr > date.Month) index = month.Index + 1;
            }
            // "MMMM" is the full month name in the current culture.
            BlogMonthNode monthNode = new BlogMonthNode(this, date.ToString("MMMM"), date.Month);
            yearNode.Nodes.Insert(index, monthNode);
            return monthNode;
        }

        /// <summary>
        /// Lets the panel shown save what it holds, then takes it off the right side.
        /// </summary>
        private void CleanUpPanel()
        {
            // Only an IRightPanel is asked to CleanUp, so it can keep its edits before it is taken
            // away.
            if (CurrentPanel is IRightPanel)
                ((IRightPanel)CurrentPanel).CleanUp();
            MainSplit.Panel2.Controls.Clear();
            CurrentPanel = null;
        }

        private void SaveSettings()
        {
            // Copies the controls into Settings and saves them; the password is stored only while
            // RememberCheck is ticked, and is blank otherwise.
            Settings.SavedUsername = UserCombo.Text.Trim();
            Settings.RememberPassword = RememberCheck.Checked;
            Settings.SavedPassword = RememberCheck.Checked ? PasswordBox.Text : "";
            // The cast relies on RefreshCombo always having a selection; the constructor sets one
            // and the DropDownList style keeps it.
            Settings.RefreshCount = ((RefreshListItem)RefreshCombo.SelectedItem).Number;
            Settings.AutoRefresh = AutoRefreshCheck.Checked;
            Settings.PictureRefresh = PictureRefreshCheck.Checked;
            Settings.FirstStart = false;
            Settings.Save();
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            string username = UserCombo.Text.Trim();
            string password = PasswordBox.Text;
            // The user name is trimmed, but the password is taken as typed.
            if (username == "" || password == "")
            {
                MessageBox.Show(Properties.Resources.msgEnterUsernameAndPassword, Properties.Resources.msgCaution, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Saved first, because the Blox constructor and ReadBlogs below read their options
            // from Settings rather than from the controls.
            SaveSettings();
            WaitOn();
            CleanUpPanel();
            BlogTree.Nodes.Clear();
            // Each login replaces the previous service.
            BloxService = new Blox(username, password, Settings.AutoRefresh, LocalAppPath, StatusLabel, StatusProgres);
            // Refreshing the pictures also fetches the front page and the stylesheet again.
            BloxService.ReadBlogs(Settings.RefreshCount, !Settings.PictureRefresh, Settings.AutoRefresh, Settings.PictureRefresh);
            LoadTree();
            WaitOff();
        }

        private void UserCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing a known user fills in the password stored for that user.
            BlogUser user = UserCombo.SelectedItem as BlogUser;
            if (user != null)
                PasswordBox.Text = user.Password;
        }

        /// <summary>
        /// The old panel is saved and removed before the new node's panel is made; a node that is
        /// not an IBlogTreeNode leaves the right side empty.
        /// </summary>
        private void BlogTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            CleanUpPanel();
            IBlogTreeNode node = e.Node as IBlogTreeNode;
            if (node != null)
            {
                CurrentPanel = node.CreateRigthPanel();
                CurrentPanel.Dock = DockStyle.Fill;
                MainSplit.Panel2.Controls.Add(CurrentPanel);
            }
        }

        /// <summary>
        /// A right click first selects the node, which rebuilds the panel, so the menu acts on the
        /// node that is shown. CreateContextMenu fills TreeMenu, and the menu opens only when it
        /// has items, at e.Location in BlogTree's coordinates.
        /// </summary>
        private void BlogTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            BaseBlogTreeNode node = e.Node as BaseBlogTreeNode;
            if (e.Button == MouseButtons.Right && node != null)
            {
                SelectNode(node);
                node.CreateContextMenu(TreeMenu, MenuImages);
                if (TreeMenu.Items.Count > 0)
                    TreeMenu.Show(BlogTree, e.Location);
            }
        }

        /// <summary>
        /// Checks run in order: a blog must be selected, the connection must be up, and the user
        /// must confirm, with No as the default button.
        /// </summary>
        private void PublishAllButton_Click(object sender, EventArgs e)
        {
            BlogTreeNode blogNode = GetBlog(BlogTree.SelectedNode);
            if (blogNode == null)
                MessageBox.Show(Properties.Resources.msgPleaseSelectBlog, Properties.Resources.msgCaution, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else if (!IsConnected)
                MessageBox.Show(Properties.Resources.msgInternetConnectionNeeded, Properties.Resources.msgCaution, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            else if (MessageBox.Show(Properties.Resources.msgPublishAllCaution, Properties.Resources.msgCaution, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The shown panel saves its edits before PublishChanges reads them.
                CleanUpPanel();
                blogNode.PublishChanges();
            }
        }

        /// <summary>
        /// Runs every 1000 ms and copies Connection's state into the static flag and the status
        /// bar.
        /// </summary>
        private void ConnectionTimer_Tick(object sender, EventArgs e)
        {
            IsConnected = Connection.IsConnected;
            ConnectionLabel.Text = IsConnected ? Properties.Resources.msgConnected : Properties.Resources.msgDisconnected;
        }

        /// <summary>
        /// The panel saves its content first, then the options are written and Connection is
        /// disposed.
        /// </summary>
        private void IxraroMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CleanUpPanel();
            SaveSettings();
            Connection.Dispose();
        }
    }
}
