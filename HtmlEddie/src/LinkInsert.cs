/*
 * A modal dialog that shows an anchor's href in a text box, can fill the box from a
 * caller-supplied ChooseHandler, and on OK writes the text back to the anchor. The Load handler
 * reads LinkTag and ChooseHandler once, so the caller must set them before the form is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using mshtml;

namespace HtmlEddie
{
    /// <summary>
    /// Edits a link's address. The Choose button asks ChooseHandler for a target (it is disabled
    /// when there is none). OK writes the address into LinkTag, Cancel leaves it as it was.
    /// </summary>
    public class LinkInsert : Form
    {
        public ChooseLinkHandler ChooseHandler = null;
        public IHTMLAnchorElement LinkTag = null;

        public LinkInsert()
        {
            this.InitializeComponent();
        }

        private void LinkInsert_Load(object sender, EventArgs e)
        {
            if (LinkTag != null)
                UrlTextBox.Text = LinkTag.href;
            // With no handler the Choose button is greyed out, so the check in the Click handler
            // only matters if ChooseHandler is cleared after the form has loaded.
            ChooseButton.Enabled = ChooseHandler != null;
        }

        private void ChooseButton_Click(object sender, EventArgs e)
        {
            if (ChooseHandler != null)
            {
                string ChosenUrl;
                ChooseHandler(this, out ChosenUrl);
                // A null result means nothing was chosen, and the address already in the box
                // stays.
                if (ChosenUrl != null)
                    UrlTextBox.Text = ChosenUrl;
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // The text goes in as typed, so an empty box sets an empty href.
            if (LinkTag != null)
                LinkTag.href = UrlTextBox.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.UrlLabel = new System.Windows.Forms.Label();
            this.UrlTextBox = new System.Windows.Forms.TextBox();
            this.ChooseButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelDialogButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // UrlLabel
            // 
            this.UrlLabel.AutoSize = true;
            this.UrlLabel.Location = new System.Drawing.Point(12, 15);
            this.UrlLabel.Name = "UrlLabel";
            this.UrlLabel.Size = new System.Drawing.Size(40, 13);
            this.UrlLabel.TabIndex = 0;
            this.UrlLabel.Text = "Adres:";
            // 
            // UrlTextBox
            // 
            this.UrlTextBox.Location = new System.Drawing.Point(60, 12);
            this.UrlTextBox.Name = "UrlTextBox";
            this.UrlTextBox.Size = new System.Drawing.Size(300, 20);
            this.UrlTextBox.TabIndex = 1;
            // 
            // ChooseButton
            // 
            this.ChooseButton.Location = new System.Drawing.Point(366, 10);
            this.ChooseButton.Name = "ChooseButton";
            this.ChooseButton.Size = new System.Drawing.Size(90, 23);
            this.ChooseButton.TabIndex = 2;
            this.ChooseButton.Text = "Wybierz...";
            this.ChooseButton.UseVisualStyleBackColor = true;
            this.ChooseButton.Click += new System.EventHandler(this.ChooseButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(300, 45);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 3;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // CancelDialogButton
            // 
            this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelDialogButton.Location = new System.Drawing.Point(381, 45);
            this.CancelDialogButton.Name = "CancelDialogButton";
            this.CancelDialogButton.Size = new System.Drawing.Size(75, 23);
            this.CancelDialogButton.TabIndex = 4;
            this.CancelDialogButton.Text = "Anuluj";
            this.CancelDialogButton.UseVisualStyleBackColor = true;
            // 
            // LinkInsert
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelDialogButton;
            this.ClientSize = new System.Drawing.Size(468, 80);
            this.Controls.Add(this.UrlLabel);
            this.Controls.Add(this.UrlTextBox);
            this.Controls.Add(this.ChooseButton);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelDialogButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LinkInsert";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Łącze";
            this.Load += new System.EventHandler(this.LinkInsert_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label UrlLabel;
        private System.Windows.Forms.TextBox UrlTextBox;
        private System.Windows.Forms.Button ChooseButton;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button CancelDialogButton;
        #endregion
    }
}
