/*
 * Dialog that lists a blog's published posts by year and month and returns the address of the
 * one the user picks.
 */
using System;
using System.Windows.Forms;

namespace Ixraro
{
    /// <summary>
    /// Shows a modal tree of the blog's posts built by BlogTreeBuilder, remembers the last selected
    /// node in ChosenNode, and returns that node's Url when the dialog closes with OK. Both the OK
    /// button and a double-click on a node close it with OK.
    /// </summary>
    public class BlogUrlSelector : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TreeView UrlTree;
        private System.Windows.Forms.Panel ButtonPanel;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button CancelChoiceButton;
        private UrlTreeNode ChosenNode = null;

        public BlogUrlSelector()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.UrlTree = new System.Windows.Forms.TreeView();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelChoiceButton = new System.Windows.Forms.Button();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // UrlTree
            // 
            this.UrlTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UrlTree.HideSelection = false;
            this.UrlTree.Name = "UrlTree";
            this.UrlTree.TabIndex = 0;
            this.UrlTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.UrlTree_AfterSelect);
            this.UrlTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.UrlTree_NodeMouseDoubleClick);
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.OkButton);
            this.ButtonPanel.Controls.Add(this.CancelChoiceButton);
            this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(400, 36);
            this.ButtonPanel.TabIndex = 1;
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(232, 6);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 24);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "Wybierz";
            // 
            // CancelChoiceButton
            // 
            this.CancelChoiceButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelChoiceButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelChoiceButton.Location = new System.Drawing.Point(313, 6);
            this.CancelChoiceButton.Name = "CancelChoiceButton";
            this.CancelChoiceButton.Size = new System.Drawing.Size(75, 24);
            this.CancelChoiceButton.TabIndex = 1;
            this.CancelChoiceButton.Text = "Anuluj";
            // 
            // BlogUrlSelector
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelChoiceButton;
            this.ClientSize = new System.Drawing.Size(400, 450);
            this.Controls.Add(this.UrlTree);
            this.Controls.Add(this.ButtonPanel);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Name = "BlogUrlSelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Wybierz wpis";
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Shows the blog's posts and returns the address of the chosen node, or null when the
        /// dialog is cancelled or nothing is chosen.
        /// </summary>
        public string SelectUrl(BlogInfo blog)
        {
            UrlTree.Nodes.Clear();
            new BlogTreeBuilder().BuildTree(UrlTree.Nodes, blog);
            // Indexing Nodes[0] assumes the builder added at least one root node.
            UrlTree.SelectedNode = UrlTree.Nodes[0];

            if (ShowDialog() != DialogResult.OK || ChosenNode == null)
                return null;
            return ChosenNode.Url;
        }

        private void UrlTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selecting a node that is not a UrlTreeNode sets ChosenNode to null, so SelectUrl
            // then returns null.
            ChosenNode = e.Node as UrlTreeNode;
        }

        private void UrlTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Setting DialogResult on a modal form closes it, so a double-click acts like the OK
            // button.
            DialogResult = DialogResult.OK;
        }
    }
}
