/*
 * Right panel that shows a local page in its browser, SplashBrowser, which fills the panel.
 */
using System;
using System.Windows.Forms;

namespace Ixraro
{
    public class MainPanelControl : System.Windows.Forms.UserControl
    {
        public System.Windows.Forms.WebBrowser SplashBrowser;

        public MainPanelControl()
        {
            // Builds and attaches SplashBrowser here, so the public field is non-null as soon as
            // the constructor returns; the panel starts at 600 by 500.
            InitializeComponent();
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SplashBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // SplashBrowser
            // 
            this.SplashBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplashBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.SplashBrowser.Name = "SplashBrowser";
            this.SplashBrowser.TabIndex = 0;
            // 
            // MainPanelControl
            // 
            this.Controls.Add(this.SplashBrowser);
            this.Name = "MainPanelControl";
            this.Size = new System.Drawing.Size(600, 500);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
