/*
 * Tree node for a month that stores its number and uses image 3. For its right panel it shows
 * html\empty.htm, taken from the directory of the running assembly, in the browser of an editor
 * control.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Ixraro
{
    public class BlogMonthNode : BaseBlogTreeNode, IBlogTreeNode
    {
        public int MonthNr;

        public BlogMonthNode(IxraroMainForm parentForm, string name, int monthNr) : base(parentForm, name)
        {
            this.ImageIndex = 3;
            this.SelectedImageIndex = 3;

            MonthNr = monthNr;
        }

        /// <summary>
        /// Static, so every month node returns the same control, and each call navigates it again.
        /// </summary>
        private static MainPanelControl ItemEditor = new MainPanelControl();

        public Control CreateRigthPanel()
        {
            string path;

            path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName).TrimEnd('\\') + @"\html\empty.htm";
            // Backslashes become forward slashes before the path is passed to Navigate.
            path = path.Replace("\\", "/");

            ItemEditor.SplashBrowser.Navigate(path);
            ItemEditor.SplashBrowser.ObjectForScripting = ParentForm.exObj;
            return ItemEditor;
        }
    }
}
