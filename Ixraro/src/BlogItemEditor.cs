/*
 * Edits one blog item in an HTML editor whose page wraps the title and body in two editable
 * regions, with a second tab that shows the body as raw HTML text. SetItem builds that page, fills
 * the category list and post link, and first saves the previously loaded item unless told not to.
 * SaveItem compares each region with how the editor renders the stored value, then writes any
 * change to the local store through the parent's service and marks the tree node. Publishing and
 * reverting talk to the server, then reload the page with saving skipped.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ixraro
{
	public class BlogItemEditor : System.Windows.Forms.UserControl, IRightPanel
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button DraftPublishButton;
		private System.Windows.Forms.Button PublishButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox CategoryList;
		public HtmlEddie.MainHtmlEddie TextEditor;
		private System.Windows.Forms.Button RevertButton;
		private System.Windows.Forms.LinkLabel PostLink;
		private System.Windows.Forms.Button CopyLinkButton;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TabControl ViewTab;
		private System.Windows.Forms.TabPage PreviewTab;
		private System.Windows.Forms.TabPage HTMLTab;
		private System.Windows.Forms.RichTextBox HTMLCodeEditor;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set together by SetItem; a null Item means nothing is loaded, and SaveItem then does
		/// nothing.
		/// </summary>
		private BlogInfo Blog = null;
		private BlogItem Item = null;
		private IxraroMainForm MainForm = null;
		private BlogItemTreeNode ItemTreeNode = null;

		public BlogItemEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// dodatkowy kod konstruktora
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlogItemEditor));
            this.panel1 = new System.Windows.Forms.Panel();
            this.RevertButton = new System.Windows.Forms.Button();
            this.CategoryList = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.DraftPublishButton = new System.Windows.Forms.Button();
            this.PublishButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.CopyLinkButton = new System.Windows.Forms.Button();
            this.PostLink = new System.Windows.Forms.LinkLabel();
            this.ViewTab = new System.Windows.Forms.TabControl();
            this.PreviewTab = new System.Windows.Forms.TabPage();
            this.TextEditor = new HtmlEddie.MainHtmlEddie();
            this.HTMLTab = new System.Windows.Forms.TabPage();
            this.HTMLCodeEditor = new System.Windows.Forms.RichTextBox();
            this.panel1.SuspendLayout();
            this.ViewTab.SuspendLayout();
            this.PreviewTab.SuspendLayout();
            this.HTMLTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Info;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.RevertButton);
            this.panel1.Controls.Add(this.CategoryList);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.DraftPublishButton);
            this.panel1.Controls.Add(this.PublishButton);
            this.panel1.Name = "panel1";
            // 
            // RevertButton
            // 
            this.RevertButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.RevertButton, "RevertButton");
            this.RevertButton.Name = "RevertButton";
            this.RevertButton.UseVisualStyleBackColor = false;
            this.RevertButton.Click += new System.EventHandler(this.RevertButton_Click);
            // 
            // CategoryList
            // 
            this.CategoryList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CategoryList.FormattingEnabled = true;
            resources.ApplyResources(this.CategoryList, "CategoryList");
            this.CategoryList.Name = "CategoryList";
            this.CategoryList.Sorted = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // DraftPublishButton
            // 
            this.DraftPublishButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.DraftPublishButton, "DraftPublishButton");
            this.DraftPublishButton.Name = "DraftPublishButton";
            this.DraftPublishButton.UseVisualStyleBackColor = false;
            this.DraftPublishButton.Click += new System.EventHandler(this.DraftPublishButton_Click);
            // 
            // PublishButton
            // 
            this.PublishButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.PublishButton, "PublishButton");
            this.PublishButton.Name = "PublishButton";
            this.PublishButton.UseVisualStyleBackColor = false;
            this.PublishButton.Click += new System.EventHandler(this.PublishButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // CopyLinkButton
            // 
            resources.ApplyResources(this.CopyLinkButton, "CopyLinkButton");
            this.CopyLinkButton.FlatAppearance.BorderSize = 0;
            this.CopyLinkButton.Name = "CopyLinkButton";
            this.CopyLinkButton.UseVisualStyleBackColor = true;
            this.CopyLinkButton.Click += new System.EventHandler(this.CopyLinkClicked);
            // 
            // PostLink
            // 
            resources.ApplyResources(this.PostLink, "PostLink");
            this.PostLink.Name = "PostLink";
            this.PostLink.TabStop = true;
            this.PostLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PostLinkClicked);
            // 
            // ViewTab
            // 
            resources.ApplyResources(this.ViewTab, "ViewTab");
            this.ViewTab.Controls.Add(this.PreviewTab);
            this.ViewTab.Controls.Add(this.HTMLTab);
            this.ViewTab.Name = "ViewTab";
            this.ViewTab.SelectedIndex = 0;
            this.ViewTab.SelectedIndexChanged += new System.EventHandler(this.TabChanged);
            // 
            // PreviewTab
            // 
            this.PreviewTab.BackColor = System.Drawing.Color.Transparent;
            this.PreviewTab.Controls.Add(this.TextEditor);
            resources.ApplyResources(this.PreviewTab, "PreviewTab");
            this.PreviewTab.Name = "PreviewTab";
            this.PreviewTab.UseVisualStyleBackColor = true;
            // 
            // TextEditor
            // 
            this.TextEditor.BasePath = null;
            this.TextEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextEditor.CSSUrl = null;
            resources.ApplyResources(this.TextEditor, "TextEditor");
            this.TextEditor.DocumentText = "<HTML></HTML>\0";
            this.TextEditor.Name = "TextEditor";
            this.TextEditor.Scripts = null;
            this.TextEditor.SaveClickedEvent += new HtmlEddie.SaveEventHandler(this.SaveClicked);
            this.TextEditor.ChooseLinkClickedEvent += new HtmlEddie.ChooseLinkHandler(this.ChooseLinkClicked);
            // 
            // HTMLTab
            // 
            this.HTMLTab.Controls.Add(this.HTMLCodeEditor);
            resources.ApplyResources(this.HTMLTab, "HTMLTab");
            this.HTMLTab.Name = "HTMLTab";
            this.HTMLTab.UseVisualStyleBackColor = true;
            // 
            // HTMLCodeEditor
            // 
            this.HTMLCodeEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.HTMLCodeEditor, "HTMLCodeEditor");
            this.HTMLCodeEditor.Name = "HTMLCodeEditor";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ViewTab);
            this.Controls.Add(this.PostLink);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.CopyLinkButton);
            this.Controls.Add(this.label2);
            this.Name = "BlogItemEditor";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ViewTab.ResumeLayout(false);
            this.PreviewTab.ResumeLayout(false);
            this.HTMLTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Saving runs before the fields are overwritten, so pending edits go to the previous item
		/// and node. Callers pass NoSave true after they have just replaced Item, so stale editor
		/// content is not saved over it.
		/// </summary>
		public void SetItem(BlogInfo CurrentBlog, BlogItem CurrentItem, IxraroMainForm parent, BlogItemTreeNode treeNode, bool NoSave)
		{
			if (!NoSave) SaveItem();

			Blog = CurrentBlog;
			Item = CurrentItem;
			MainForm = parent;
			ItemTreeNode = treeNode;
			
			CategoryList.Items.Clear();
			foreach (string cat in CurrentBlog.Categories) CategoryList.Items.Add(cat);
			// A category missing from the blog's list leaves no selection; Publish then refuses,
			// and SaveItem stores msgAllCategory.
			CategoryList.SelectedItem = CurrentItem.Category;

			// The ids IxraroTitleEdit and IxraroTextEdit are the region ids that SaveItem and
			// TabChanged read back, so they must stay in step.
			string DocumentStart = "<div id='BlogGlownyBox'><div id='BlogBodyBox'><div id='BlogSzerokaSzpalta'><div class='BlogWpisBox' style='margin-top:20px'><div class='BlogWpisItemTytul' id='IxraroTitleEdit'>";
			string DocumentMiddle = "</div><div class='BlogWpisTresc' id='IxraroTextEdit'>";
			string DocumentEnd = "</div></div></div></div></div>";

			System.Uri CSSPath = new Uri(MainForm.BloxService.OfflinePath + Blog.CSS);
			TextEditor.CSSUrl = CSSPath.ToString();

			System.Uri BaseBlogPath = new Uri(MainForm.BloxService.OfflinePath + "/" + CurrentBlog.Name + "/resource/");			
			TextEditor.BasePath = BaseBlogPath.ToString();

			TextEditor.Scripts = new string[] {"ixraro.js", "bim.js"};

			// An empty Id marks a post that has never been published, so it has no web address to
			// show.
			if (Item.Id != "")
			{
				PostLink.Text = Blox.GetPostUrl(Blog, Item);
				PostLink.Enabled = true;
			}
			else
			{
				PostLink.Text = "";
				PostLink.Enabled = false;
			}

			// Title and Description are inserted as HTML without escaping, so markup in them is
			// rendered.
			TextEditor.DocumentText = DocumentStart + Item.Title + DocumentMiddle + Item.Description + DocumentEnd;
			TextEditor.EnableEditableRegion("IxraroTitleEdit");
			TextEditor.EnableEditableRegion("IxraroTextEdit");
		}

		public void Publish(bool AsDraft)
		{
			if (CategoryList.SelectedIndex == -1)
			{
				MessageBox.Show(Ixraro.Properties.Resources.msgChooseCategoryFirst, Ixraro.Properties.Resources.msgCaution, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Saving first makes Item.Changed reflect the current edits; with no change, nothing
			// is sent.
			SaveItem();
			if (Item.Changed)
			{
				MainForm.WaitOn();
				// Captured before PublishUpdate, which can fill in the Id through the ref
				// parameter.
				bool FirstPublish = Item.Id == "";

				// Publish and update with id and link
				if (MainForm.BloxService.PublishUpdate(Blog, ref Item, !AsDraft, false))
				{
					// Reloads with saving skipped so the published values and new link are shown;
					// only a first publish moves the tree node.
					SetItem(Blog, Item, MainForm, ItemTreeNode, true);
					SetItemUnchanged();
					if (FirstPublish) MainForm.MovePublishedNode(Item, ItemTreeNode);
				}
				MainForm.WaitOff();			
			}
		}

		private void PublishButton_Click(object sender, System.EventArgs e)
		{
            if (IxraroMainForm.IsConnected) Publish(false);
			else MessageBox.Show(Ixraro.Properties.Resources.msgInternetConnectionNeeded, Ixraro.Properties.Resources.msgCaution, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void DraftPublishButton_Click(object sender, System.EventArgs e)
		{
            if (IxraroMainForm.IsConnected) Publish(true); 
			else MessageBox.Show(Ixraro.Properties.Resources.msgInternetConnectionNeeded, Ixraro.Properties.Resources.msgCaution, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Reads the edited HTML, then writes the stored value into the region and reads it back,
		/// so both strings pass through the editor's own rendering before comparison. For example,
		/// if the stored value reads back as "a%20b" while the region holds "a b", the replace
		/// makes them equal and no change is reported.
		/// </summary>
		private bool HasRegionChanged(string RegionId, string OldValue, out string NewValue)
		{
			// Get edited region HTML
			string RegionHTML = TextEditor.GetEditableRegionHTML(RegionId);

			TextEditor.SetEditableRegionHTML(RegionId, OldValue);
			string EditorDBInterpretation = TextEditor.GetEditableRegionHTML(RegionId);

			if (RegionHTML != null && EditorDBInterpretation != null)
			{
				EditorDBInterpretation = EditorDBInterpretation.Replace("%20", " ");
				if (RegionHTML != EditorDBInterpretation)
				{
					NewValue = RegionHTML;
					TextEditor.SetEditableRegionHTML(RegionId, NewValue);
					return true;
				}
			}
			else
			{
				// When either read returns null, a change is reported only if the two differ, and
				// a null edit becomes an empty string, written back into the region as above.
				bool SaveNeeded = false;
				if (RegionHTML != EditorDBInterpretation) SaveNeeded = true;
				if (RegionHTML == null) NewValue = ""; else NewValue = RegionHTML;
				TextEditor.SetEditableRegionHTML(RegionId, NewValue);
				return SaveNeeded;
			}

			NewValue = RegionHTML;
			TextEditor.SetEditableRegionHTML(RegionId, NewValue);
			return false;
		}

		private void SaveItem()
		{
			if (Item != null)
			{
				// If the raw HTML tab is showing, this fires TabChanged, which copies its text
				// into the body region before the comparison.
				ViewTab.SelectedIndex = 0;

				// Copy new values
				string NewCategory = (string)CategoryList.SelectedItem;
				string NewTitle = null;
				string NewBody = null;
				if (NewCategory == null) NewCategory = Ixraro.Properties.Resources.msgAllCategory;
				
				// Check for category, title and body changes
				bool TitleChanged = HasRegionChanged("IxraroTitleEdit", Item.Title, out NewTitle);
				bool BodyChanged = HasRegionChanged("IxraroTextEdit", Item.Description, out NewBody);
				// All three fields are overwritten together even when only one of them differs.
				if (TitleChanged || BodyChanged || NewCategory != Item.Category)
				{
					Item.Category = NewCategory;
					Item.Title = NewTitle;
					Item.Description = NewBody;
					Item.Changed = true;	
					MainForm.BloxService.InsertUpdatePost(Blog, ref Item); // Save to local DB
					SetItemChanged();
				}

				// Update item name
				if (TitleChanged)
				{
					// The node text follows the title only when the title changed.
					ItemTreeNode.Text = Item.ToString();
				}
			}
		}

		private void RevertButton_Click(object sender, System.EventArgs e)
		{
			if (IxraroMainForm.IsConnected)
			{
				DialogResult DR = MessageBox.Show(Ixraro.Properties.Resources.msgOverwriteWarning, Ixraro.Properties.Resources.msgCaution, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
				if (DR == DialogResult.Yes) 
				{
					MainForm.WaitOn();
					ViewTab.SelectedIndex = 0;
					// The downloaded post replaces Item, discarding local edits, and is stored
					// locally. The reload skips saving so the old editor content is not saved back
					// over it.
					MainForm.BloxService.GetPost(Blog, ref Item); // Download from the web
                    MainForm.BloxService.InsertUpdatePost(Blog, ref Item); // Save to local DB
					SetItem(Blog, Item, MainForm, ItemTreeNode, true);
					SetItemUnchanged();
					MainForm.WaitOff();
				}
			} 
			else MessageBox.Show(Ixraro.Properties.Resources.msgInternetConnectionNeeded, Ixraro.Properties.Resources.msgCaution, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// The changed and unchanged states differ only in the node's image index.
		/// </summary>
		private void SetItemChanged()
		{
			ItemTreeNode.Name = Item.ToString();
			ItemTreeNode.ImageIndex = 6;
			ItemTreeNode.SelectedImageIndex = 6;
		}

		private void SetItemUnchanged()
		{
			ItemTreeNode.Name = Item.ToString();
			ItemTreeNode.ImageIndex = 5;
			ItemTreeNode.SelectedImageIndex = 5;
		}

		/// <summary>
		/// Saves pending edits, then clears Item so later saves do nothing.
		/// </summary>
		public void CleanUp()
		{
			SaveItem();
			Item = null;
		}

		private void PostLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The address is rebuilt from Blog and Item rather than taken from the label text.
			if (Blog != null && Item != null) 
			{
				string address = Blox.GetPostUrl(Blog, Item);
				// Mono on Unix hands no web address to the desktop's opener, so xdg-open is started.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
					System.Diagnostics.Process.Start("xdg-open", address);
				else
					System.Diagnostics.Process.Start(address);
			}
		}

		private void CopyLinkClicked(object sender, System.EventArgs e)
		{
			if (Blog != null && Item != null) 
			Clipboard.SetText(Blox.GetPostUrl(Blog, Item));
		}

		/// <summary>
		/// Raised by the editor's own save command.
		/// </summary>
		private void SaveClicked(object source)
		{
			SaveItem();
		}

		private void TabChanged(object sender, System.EventArgs e)
		{
			// The raw view covers only the body region; the title is edited only in the first tab.
			switch (ViewTab.SelectedIndex)
			{
				case 0:
					TextEditor.SetEditableRegionHTML("IxraroTextEdit", HTMLCodeEditor.Text);
					break;
				case 1:
					HTMLCodeEditor.Clear();
					// Clear followed by SelectedText inserts the body HTML into the emptied box.
					HTMLCodeEditor.SelectedText = TextEditor.GetEditableRegionHTML("IxraroTextEdit");
					break;
			}
		}

		private void ChooseLinkClicked(object source, out string ChosenUrl)
		{
			// Stays null when no blog is loaded.
			ChosenUrl = null;
			if (Blog != null)
			{
				BlogUrlSelector BUS = new BlogUrlSelector();
				ChosenUrl = BUS.SelectUrl(Blog);
			}
		}
	}
}
