/*
 * Puts one blog post into the main form's tree and routes its editing, publishing and deleting.
 * All nodes share one static editor, which CreateRigthPanel rebinds to this node's blog and post,
 * so publishing acts on the post last bound. Publish and delete first check
 * IxraroMainForm.IsConnected and show a stop message when offline.
 */
using System;
using System.Windows.Forms;
using Ixraro;

namespace Ixraro
{
  public class BlogItemTreeNode : BaseBlogTreeNode, IBlogTreeNode, IBlogUpdatingNode
  {
    /// <summary>
    /// Shared by every node; it holds whichever item was last passed to SetItem.
    /// </summary>
    private static BlogItemEditor ItemEditor = new BlogItemEditor();
    public BlogInfo Blog;
    public BlogItem Item;
    public BlogItemTreeNode(IxraroMainForm parentForm, BlogInfo blog, BlogItem item)
      : base(parentForm, item.ToString())
    {
      Item = item;
      Blog = blog;
      // A changed post gets image 6 and an unchanged one image 5, set for both states so selection
      // keeps the same icon.
      if (Item.Changed)
      {
        ImageIndex = 6;
        SelectedImageIndex = 6;
      }
      else
      {
        ImageIndex = 5;
        SelectedImageIndex = 5;
      }
    }

    public Control CreateRigthPanel()
    {
      // Создать панельку с полями нового сообщения
      // Установить свойства свзяанные с данным блогом
      ItemEditor.SetItem(Blog, Item, ParentForm, this, false);
      return ItemEditor;
    }

    public bool PublishNode()
    {
      if (IxraroMainForm.IsConnected)
        ItemEditor.Publish(false);
      else
        MessageBox.Show(Ixraro.Properties.Resources.msgInternetConnectionNeeded, Ixraro.Properties.Resources.msgCaution
          , MessageBoxButtons.OK, MessageBoxIcon.Stop);
      // Returns true whether the post was published or the user was offline.
      return true;
    }

    public bool DeleteNode()
    {
      // res starts true when offline; when online the user's answer replaces it.
      bool res = !IxraroMainForm.IsConnected;
      if (!res)
      {
        res = MessageBox.Show(Ixraro.Properties.Resources.msgDeleteWarning, Ixraro.Properties.Resources.msgCaution, MessageBoxButtons.YesNo,
          MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        if (res)
        {
          // The node leaves the tree before the service is told about the deletion.
          Remove();
          ParentForm.BloxService.DeletePostComplete(Blog, Item);
        }
        // True means online, not deleted: a No answer also returns true.
        return true;
      }
      else
      {
        MessageBox.Show(Ixraro.Properties.Resources.msgInternetConnectionNeeded, Ixraro.Properties.Resources.msgCaution, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        return false;
      }
    }

    public override void CreateContextMenu(ContextMenuStrip contextMenuStrip, ImageList MenuImageList)
    {
      base.CreateContextMenu(contextMenuStrip, MenuImageList);
      // Images 1 and 2 are read, so the list needs at least three images.
      contextMenuStrip.Items.Add(new ToolStripMenuItem(Ixraro.Properties.Resources.msgPublishPost, MenuImageList.Images[1], new EventHandler(PublishHandler)));
      contextMenuStrip.Items.Add(new ToolStripSeparator());
      contextMenuStrip.Items.Add(new ToolStripMenuItem(Ixraro.Properties.Resources.msgDeletePost, MenuImageList.Images[2], new EventHandler(DeleteHandler)));
    }

    public void PublishHandler(object sender, EventArgs e)
    {
      PublishNode();
    }

    public void DeleteHandler(object sender, EventArgs e)
    {
      DeleteNode();
    }
  }
}
