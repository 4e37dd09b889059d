/*
 * Builds the panel shown for this tree entry by pointing one shared panel's browser at
 * html/main.htm beside the executing assembly, and leaves its context menu empty.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace Ixraro
{
    public class MainTreeNode : BaseBlogTreeNode, IBlogTreeNode
    {
        /// <summary>
        /// Static, so every MainTreeNode returns the same panel, and each call re-navigates it.
        /// </summary>
        static MainPanelControl ItemEditor = new MainPanelControl();

        public MainTreeNode(IxraroMainForm parentForm, string name)
            : base(parentForm, name)
        {
        }

        public Control CreateRigthPanel()
        {
            string filePath = System.IO.Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName).TrimEnd(@"\".ToCharArray()) + @"\html\main.htm";

            // For example, C:\App\html\main.htm becomes C:/App/html/main.htm.
            filePath = filePath.Replace(@"\", "/");

            ItemEditor.SplashBrowser.Navigate(filePath);

            return ItemEditor;
        }
        public override void CreateContextMenu(ContextMenuStrip contextMenuStrip, ImageList MenuImageList)
        {
            // Removes any items already in the passed strip, so none show.
            contextMenuStrip.Items.Clear();
        }
    }
}
