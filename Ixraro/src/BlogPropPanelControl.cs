/*
 * Right panel of a blog: the functions page in SplashBrowser beside the blog's settings for its
 * RSS feed, table of contents and file upload, which are saved to the local database, and a button
 * that writes and uploads the blog's files.
 */
using System;
using System.Windows.Forms;

namespace Ixraro
{
    /// <summary>
    /// The panel keeps a reference to one BlogInfo and edits it in place. SetFormData loads it into
    /// the controls, and each button first copies the controls back into that same object before
    /// acting on it.
    /// </summary>
    public class BlogPropPanelControl : System.Windows.Forms.UserControl
    {
        public System.Windows.Forms.WebBrowser SplashBrowser;
        private System.Windows.Forms.Panel SettingsPanel;
        private System.Windows.Forms.CheckBox GenerateRSSCheck;
        private System.Windows.Forms.Label RSSCountLabel;
        private System.Windows.Forms.NumericUpDown RSSCountNumber;
        private System.Windows.Forms.Label RSSTitleLabel;
        private System.Windows.Forms.TextBox RSSTitleBox;
        private System.Windows.Forms.Label RSSDescriptionLabel;
        private System.Windows.Forms.TextBox RSSDescriptionBox;
        private System.Windows.Forms.Label RSSCopyrightLabel;
        private System.Windows.Forms.TextBox RSSCopyrightBox;
        private System.Windows.Forms.Label RSSEmailLabel;
        private System.Windows.Forms.TextBox RSSEmailBox;
        private System.Windows.Forms.CheckBox GenerateTocCheck;
        private System.Windows.Forms.CheckBox TocByCategoryCheck;
        private System.Windows.Forms.CheckBox AutoUploadCheck;
        private System.Windows.Forms.CheckBox LinkInstalledCheck;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Button UpdateFilesButton;

        /// <summary>
        /// Both fields stay null until SetFormData runs, and both button handlers use them, so
        /// SetFormData must be called before either button can be clicked.
        /// </summary>
        private BlogInfo Blog = null;
        private IxraroMainForm MainForm = null;

        public BlogPropPanelControl()
        {
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary>
        /// SplashBrowser is added before SettingsPanel, and WinForms docks from the end of the
        /// Controls collection. So the panel takes its 290 pixels on the right first, and the
        /// browser fills the remaining width of the 700-pixel control.
        /// </summary>
        private void InitializeComponent()
        {
            this.SplashBrowser = new System.Windows.Forms.WebBrowser();
            this.SettingsPanel = new System.Windows.Forms.Panel();
            this.GenerateRSSCheck = new System.Windows.Forms.CheckBox();
            this.RSSCountLabel = new System.Windows.Forms.Label();
            this.RSSCountNumber = new System.Windows.Forms.NumericUpDown();
            this.RSSTitleLabel = new System.Windows.Forms.Label();
            this.RSSTitleBox = new System.Windows.Forms.TextBox();
            this.RSSDescriptionLabel = new System.Windows.Forms.Label();
            this.RSSDescriptionBox = new System.Windows.Forms.TextBox();
            this.RSSCopyrightLabel = new System.Windows.Forms.Label();
            this.RSSCopyrightBox = new System.Windows.Forms.TextBox();
            this.RSSEmailLabel = new System.Windows.Forms.Label();
            this.RSSEmailBox = new System.Windows.Forms.TextBox();
            this.GenerateTocCheck = new System.Windows.Forms.CheckBox();
            this.TocByCategoryCheck = new System.Windows.Forms.CheckBox();
            this.AutoUploadCheck = new System.Windows.Forms.CheckBox();
            this.LinkInstalledCheck = new System.Windows.Forms.CheckBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.UpdateFilesButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.RSSCountNumber)).BeginInit();
            this.SettingsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SplashBrowser
            // 
            this.SplashBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplashBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.SplashBrowser.Name = "SplashBrowser";
            this.SplashBrowser.TabIndex = 1;
            // 
            // SettingsPanel
            // 
            this.SettingsPanel.Controls.Add(this.GenerateRSSCheck);
            this.SettingsPanel.Controls.Add(this.RSSCountLabel);
            this.SettingsPanel.Controls.Add(this.RSSCountNumber);
            this.SettingsPanel.Controls.Add(this.RSSTitleLabel);
            this.SettingsPanel.Controls.Add(this.RSSTitleBox);
            this.SettingsPanel.Controls.Add(this.RSSDescriptionLabel);
            this.SettingsPanel.Controls.Add(this.RSSDescriptionBox);
            this.SettingsPanel.Controls.Add(this.RSSCopyrightLabel);
            this.SettingsPanel.Controls.Add(this.RSSCopyrightBox);
            this.SettingsPanel.Controls.Add(this.RSSEmailLabel);
            this.SettingsPanel.Controls.Add(this.RSSEmailBox);
            this.SettingsPanel.Controls.Add(this.GenerateTocCheck);
            this.SettingsPanel.Controls.Add(this.TocByCategoryCheck);
            this.SettingsPanel.Controls.Add(this.AutoUploadCheck);
            this.SettingsPanel.Controls.Add(this.LinkInstalledCheck);
            this.SettingsPanel.Controls.Add(this.SaveButton);
            this.SettingsPanel.Controls.Add(this.UpdateFilesButton);
            this.SettingsPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.SettingsPanel.Name = "SettingsPanel";
            this.SettingsPanel.Size = new System.Drawing.Size(290, 500);
            this.SettingsPanel.TabIndex = 0;
            // 
            // GenerateRSSCheck
            // 
            this.GenerateRSSCheck.Location = new System.Drawing.Point(8, 8);
            this.GenerateRSSCheck.Name = "GenerateRSSCheck";
            this.GenerateRSSCheck.Size = new System.Drawing.Size(270, 20);
            this.GenerateRSSCheck.TabIndex = 0;
            this.GenerateRSSCheck.Text = "Generuj kanał RSS";
            // 
            // RSSCountLabel
            // 
            this.RSSCountLabel.Location = new System.Drawing.Point(8, 36);
            this.RSSCountLabel.Name = "RSSCountLabel";
            this.RSSCountLabel.Size = new System.Drawing.Size(150, 15);
            this.RSSCountLabel.Text = "Liczba wpisów w RSS:";
            // 
            // RSSCountNumber
            // 
            this.RSSCountNumber.Location = new System.Drawing.Point(160, 33);
            this.RSSCountNumber.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.RSSCountNumber.Name = "RSSCountNumber";
            this.RSSCountNumber.Size = new System.Drawing.Size(60, 20);
            this.RSSCountNumber.TabIndex = 1;
            // 
            // RSSTitleLabel
            // 
            this.RSSTitleLabel.Location = new System.Drawing.Point(8, 62);
            this.RSSTitleLabel.Name = "RSSTitleLabel";
            this.RSSTitleLabel.Size = new System.Drawing.Size(270, 15);
            this.RSSTitleLabel.Text = "Tytuł kanału:";
            // 
            // RSSTitleBox
            // 
            this.RSSTitleBox.Location = new System.Drawing.Point(8, 78);
            this.RSSTitleBox.Name = "RSSTitleBox";
            this.RSSTitleBox.Size = new System.Drawing.Size(270, 20);
            this.RSSTitleBox.TabIndex = 2;
            // 
            // RSSDescriptionLabel
            // 
            this.RSSDescriptionLabel.Location = new System.Drawing.Point(8, 104);
            this.RSSDescriptionLabel.Name = "RSSDescriptionLabel";
            this.RSSDescriptionLabel.Size = new System.Drawing.Size(270, 15);
            this.RSSDescriptionLabel.Text = "Opis kanału:";
            // 
            // RSSDescriptionBox
            // 
            this.RSSDescriptionBox.Location = new System.Drawing.Point(8, 120);
            this.RSSDescriptionBox.Name = "RSSDescriptionBox";
            this.RSSDescriptionBox.Size = new System.Drawing.Size(270, 20);
            this.RSSDescriptionBox.TabIndex = 3;
            // 
            // RSSCopyrightLabel
            // 
            this.RSSCopyrightLabel.Location = new System.Drawing.Point(8, 146);
            this.RSSCopyrightLabel.Name = "RSSCopyrightLabel";
            this.RSSCopyrightLabel.Size = new System.Drawing.Size(270, 15);
            this.RSSCopyrightLabel.Text = "Prawa autorskie:";
            // 
            // RSSCopyrightBox
            // 
            this.RSSCopyrightBox.Location = new System.Drawing.Point(8, 162);
            this.RSSCopyrightBox.Name = "RSSCopyrightBox";
            this.RSSCopyrightBox.Size = new System.Drawing.Size(270, 20);
            this.RSSCopyrightBox.TabIndex = 4;
            // 
            // RSSEmailLabel
            // 
            this.RSSEmailLabel.Location = new System.Drawing.Point(8, 188);
            this.RSSEmailLabel.Name = "RSSEmailLabel";
            this.RSSEmailLabel.Size = new System.Drawing.Size(270, 15);
            this.RSSEmailLabel.Text = "E-mail autora:";
            // 
            // RSSEmailBox
            // 
            this.RSSEmailBox.Location = new System.Drawing.Point(8, 204);
            this.RSSEmailBox.Name = "RSSEmailBox";
            this.RSSEmailBox.Size = new System.Drawing.Size(270, 20);
            this.RSSEmailBox.TabIndex = 5;
            // 
            // GenerateTocCheck
            // 
            this.GenerateTocCheck.Location = new System.Drawing.Point(8, 236);
            this.GenerateTocCheck.Name = "GenerateTocCheck";
            this.GenerateTocCheck.Size = new System.Drawing.Size(270, 20);
            this.GenerateTocCheck.TabIndex = 6;
            this.GenerateTocCheck.Text = "Generuj spis treści";
            // 
            // TocByCategoryCheck
            // 
            this.TocByCategoryCheck.Location = new System.Drawing.Point(8, 260);
            this.TocByCategoryCheck.Name = "TocByCategoryCheck";
            this.TocByCategoryCheck.Size = new System.Drawing.Size(270, 20);
            this.TocByCategoryCheck.TabIndex = 7;
            this.TocByCategoryCheck.Text = "Spis treści według kategorii";
            // 
            // AutoUploadCheck
            // 
            this.AutoUploadCheck.Location = new System.Drawing.Point(8, 284);
            this.AutoUploadCheck.Name = "AutoUploadCheck";
            this.AutoUploadCheck.Size = new System.Drawing.Size(270, 20);
            this.AutoUploadCheck.TabIndex = 8;
            this.AutoUploadCheck.Text = "Wysyłaj pliki bloga po publikacji";
            // 
            // LinkInstalledCheck
            // 
            this.LinkInstalledCheck.Enabled = false;
            this.LinkInstalledCheck.Location = new System.Drawing.Point(8, 308);
            this.LinkInstalledCheck.Name = "LinkInstalledCheck";
            this.LinkInstalledCheck.Size = new System.Drawing.Size(270, 20);
            this.LinkInstalledCheck.TabIndex = 9;
            this.LinkInstalledCheck.Text = "Łącze do Ixraro na stronie bloga";
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(8, 340);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(270, 24);
            this.SaveButton.TabIndex = 10;
            this.SaveButton.Text = "Zachowaj ustawienia";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // UpdateFilesButton
            // 
            this.UpdateFilesButton.Location = new System.Drawing.Point(8, 370);
            this.UpdateFilesButton.Name = "UpdateFilesButton";
            this.UpdateFilesButton.Size = new System.Drawing.Size(270, 24);
            this.UpdateFilesButton.TabIndex = 11;
            this.UpdateFilesButton.Text = "Aktualizuj pliki bloga";
            this.UpdateFilesButton.Click += new System.EventHandler(this.UpdateFilesButton_Click);
            // 
            // BlogPropPanelControl
            // 
            this.Controls.Add(this.SplashBrowser);
            this.Controls.Add(this.SettingsPanel);
            this.Name = "BlogPropPanelControl";
            this.Size = new System.Drawing.Size(700, 500);
            ((System.ComponentModel.ISupportInitialize)(this.RSSCountNumber)).EndInit();
            this.SettingsPanel.ResumeLayout(false);
            this.SettingsPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Shows the settings of the blog, which the panel then edits.
        /// </summary>
        public void SetFormData(BlogInfo blog, IxraroMainForm form)
        {
            Blog = blog;
            MainForm = form;
            GenerateRSSCheck.Checked = blog.GenerateRSS;
            // RSSCountNumber accepts 0 to 1000, and assigning a value outside that range throws,
            // so RSScount must already lie within it.
            RSSCountNumber.Value = blog.RSScount;
            RSSTitleBox.Text = blog.RSSBlogTitle;
            RSSDescriptionBox.Text = blog.RSSBlogDescription;
            RSSCopyrightBox.Text = blog.RSSCopyright;
            RSSEmailBox.Text = blog.RSSEmail;
            GenerateTocCheck.Checked = blog.GenerateToc;
            TocByCategoryCheck.Checked = blog.TocByCategory;
            AutoUploadCheck.Checked = blog.AutoUpload;
            // LinkInstalledCheck is disabled and GetFormData does not copy it back, so this value
            // can be seen here but never changed from the panel.
            LinkInstalledCheck.Checked = blog.LinkInstalled;
        }

        private void GetFormData()
        {
            Blog.GenerateRSS = GenerateRSSCheck.Checked;
            Blog.RSScount = (int)RSSCountNumber.Value;
            Blog.RSSBlogTitle = RSSTitleBox.Text;
            Blog.RSSBlogDescription = RSSDescriptionBox.Text;
            Blog.RSSCopyright = RSSCopyrightBox.Text;
            Blog.RSSEmail = RSSEmailBox.Text;
            Blog.GenerateToc = GenerateTocCheck.Checked;
            Blog.TocByCategory = TocByCategoryCheck.Checked;
            Blog.AutoUpload = AutoUploadCheck.Checked;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            GetFormData();
            MainForm.BloxService.InsertUpdateBlog(Blog);
        }

        private void UpdateFilesButton_Click(object sender, EventArgs e)
        {
            // Reading the controls first makes the file refresh use the settings on screen,
            // including ones not yet saved with the other button; this handler does not store them
            // itself.
            GetFormData();
            MainForm.WaitOn();
            bool updated = MainForm.BloxService.RefreshBlogFiles(Blog, true);
            MainForm.WaitOff();
            // Nothing is shown when RefreshBlogFiles returns false.
            if (updated)
                MessageBox.Show(Properties.Resources.msgBlogFilesUpdated, "Ixraro", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
