/*
 * Base tree node that lets any node in a blog's subtree add a new post or publish changed posts.
 * It uses the owning main form to find the right branch or blog node, reach the blog service and
 * redraw the tree. Its context menu offers a new post, wired back to NewNode.
 */
using System;
using System.Windows.Forms;

namespace Ixraro
{
    public class BaseBlogTreeNode : TreeNode
    {
        public IxraroMainForm ParentForm;
        public BaseBlogTreeNode(IxraroMainForm parentForm, string name)
            : base(name)
        {
            ParentForm = parentForm;
        }
        /// <summary>
        /// Finds the new-posts branch for this node, saves an empty post through the service, then
        /// adds and selects a tree node for it. It returns true whether or not the branch was
        /// found.
        /// </summary>
        public bool NewNode()
        {
            BlogNewPostsNode newRecordsNode = ParentForm.GetNewRecordsBranch(this);
            if (newRecordsNode != null)
            {
                BlogItem newItem = new BlogItem();
                // The item is passed by ref, so the tree node below is built from whatever the
                // service leaves in newItem.
                ParentForm.BloxService.InsertUpdatePost(newRecordsNode.Blog, ref newItem);
                BlogItemTreeNode node = new BlogItemTreeNode(ParentForm, newRecordsNode.Blog, newItem);
                newRecordsNode.Nodes.Add(node);
                ParentForm.SelectNode(node);
            }
            else
            {
                MessageBox.Show(Ixraro.Properties.Resources.msgCannotFindBlogNewPostNode);
            }
            return true;
        }
        public bool PublishChanges()
        {
            try
            {
                BlogTreeNode node = ParentForm.GetBlog(this);
                if (node != null)
                {
                    ParentForm.WaitOn();

                    BlogInfo blog = node.Blog;
                    bool updatedPostFound = false;
                    // After each publish the scan restarts from the first post, and the loop ends
                    // only once a full pass finds no post with Changed set.
                    while (true)
                    {
                        updatedPostFound = false;
                        foreach (BlogItem post in blog.BlogItems)
                        {
                            if (post.Changed)
                            {
                                BlogItem postValue = post;
                                ParentForm.BloxService.PublishUpdate(blog, ref postValue, true,true);
                                updatedPostFound = true;
                                break;
                            }
                        }
                        if (updatedPostFound == false)
                            break;
                    }

                    ParentForm.BloxService.RefreshBlogFiles(blog, true);
                    ParentForm.LoadTree();
                    ParentForm.WaitOff();
                }
                return true;
            }
            finally
            {
                // Runs even if publishing throws, so the wait state is always cleared; on success
                // WaitOff is therefore called twice.
                ParentForm.WaitOff();
            }
        }
        public virtual void CreateContextMenu(ContextMenuStrip contextMenuStrip, ImageList MenuImageList)
        {
            contextMenuStrip.Items.Clear();
            contextMenuStrip.Items.Add(new ToolStripMenuItem(Ixraro.Properties.Resources.msgCreateNewPost, MenuImageList.Images[0],
                new EventHandler(this.NewHandler)));
        }
        public void NewHandler(object sender, EventArgs e)
        {
            this.NewNode();
        }

    }
}
