/*
 * Starts the app: sets WinForms rendering, has FormManager's location handler track the main form
 * under app and form names, then runs its message loop.
 */
using System;
using System.Windows.Forms;

namespace Ixraro
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            IxraroMainForm MainForm = new IxraroMainForm();
            FormManager.FormLocationHandler.HandleFormForApp("Ixraro", "MainForm", MainForm);
            Application.Run(MainForm);
        }
    }
}
