/*
 * Supplies the tree node for a blog's unpublished posts. When asked for its right panel, it points
 * one shared editor control's browser at an html/empty.htm page next to the executable and passes
 * the main form's scripting object to that browser.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace Ixraro
{
    public class BlogNewPostsNode: BaseBlogTreeNode, IBlogTreeNode
    {
        public BlogInfo Blog;
        /// <summary>
        /// This field is static, so every node of this kind returns the same editor instance.
        /// </summary>
        private static MainPanelControl ItemEditor = new MainPanelControl();

        public BlogNewPostsNode(IxraroMainForm parentForm, BlogInfo blog) : 
            base(parentForm, Properties.Resources.msgUnpublishedPosts)
        {
            ImageIndex = 4;
            SelectedImageIndex = 4;
            Blog = blog;            
        }

        public Control CreateRigthPanel()
        {
            string Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            Path = Path.TrimEnd(new char[] { '\\' }) + "\\html\\empty.htm";
            Path = Path.Replace("\\", "/");

            ItemEditor.SplashBrowser.Navigate(Path);

            ItemEditor.SplashBrowser.ObjectForScripting = ParentForm.exObj;

            return ItemEditor;
        }
    }
}
