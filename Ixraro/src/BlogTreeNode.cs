/*
 * Tree node for one blog, whose text is the blog's ToString. Its right panel is a single static
 * properties editor shared by all blog nodes, loaded with this blog and the main form each time
 * the panel is requested. For XML export it only adds an image to the blog through Blox and leaves
 * doc untouched.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace Ixraro
{
    public class BlogTreeNode : BaseBlogTreeNode, IBlogTreeNode, IBlogExportingNode
    {
        private static BlogPropPanelControl ItemEditor = new BlogPropPanelControl();

        public BlogInfo Blog;

        public BlogTreeNode(IxraroMainForm parentForm, BlogInfo blog)
            : base(parentForm, blog.ToString())
        {
            Blog = blog;
            ImageIndex = 1;
            SelectedImageIndex = 1;
        }
        public Control CreateRigthPanel()
        {
            string exeLoc = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            string path = exeLoc.TrimEnd('\\') + "\\html\\functions.htm";
            path = path.Replace("\\", "/");
            ItemEditor.SplashBrowser.Navigate(path);
            ItemEditor.SplashBrowser.ObjectForScripting = ParentForm.exObj;
            // The editor is shared, so it is reloaded here on every request to show this node's
            // blog.
            ItemEditor.SetFormData(Blog,ParentForm);
            return ItemEditor;
        }


        #region IBlogExportingNode Members

        public bool XMLExportNode(ref System.Xml.XmlDocument doc, Blox blox)
        {
            blox.NewImage(Blog, "c:\\79_w800.jpg");

            return true;
        }
        public bool TXTExportNode(ref StringBuilder doc, Blox blox)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
