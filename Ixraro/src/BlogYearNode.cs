/*
 * Year node in the blog tree whose right panel is one shared static editor showing a local blank
 * HTML page, with the main form's scripting object exposed to that page.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Ixraro
{
    public class BlogYearNode : BaseBlogTreeNode, IBlogTreeNode
    {
        private static MainPanelControl ItemEditor = new MainPanelControl();

        public int YearNr;

        public BlogYearNode(IxraroMainForm parentForm, string name, int yearNr)
            : base(parentForm, name)
        {
            ImageIndex = 2;
            SelectedImageIndex = 2;
            YearNr = yearNr;
        }
        public Control CreateRigthPanel()
        {
            string exeLoc = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            // TrimEnd avoids a doubled separator, so C:\App\ becomes C:/App/html/empty.htm after
            // the slash swap below.
            string path = exeLoc.TrimEnd('\\') + "\\html\\empty.htm";
            path = path.Replace("\\", "/");
            ItemEditor.SplashBrowser.Navigate(path);
            ItemEditor.SplashBrowser.ObjectForScripting = ParentForm.exObj;
            return ItemEditor;
        }
    }
}
