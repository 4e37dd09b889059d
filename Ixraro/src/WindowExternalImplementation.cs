/*
 * COM-visible object whose public methods pages in the embedded browser can call through
 * window.external. Each export method only shows a resource message box and takes no further
 * action.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Ixraro
{
    [ComVisibleAttribute(true)]
    public class WindowExternalImplementation
    {
        private IxraroMainForm Parent;

        public WindowExternalImplementation(IxraroMainForm parent)
        {
            Parent = parent;
        }
        public void ExportXml()
        {
            MessageBox.Show(Ixraro.Properties.Resources.msgNotImplemented);
        }
        public void ExportHtml()
        {
            MessageBox.Show(Ixraro.Properties.Resources.msgNotImplemented);
        }
        public void ExportTxt()
        {
            MessageBox.Show(Ixraro.Properties.Resources.msgNotImplemented);
        }
    }
}
