/*
 * A modal dialog that reads an mshtml image element into its controls when it loads. It lets the
 * user pick a file whose pixel size fills in the width and height, and on OK writes the file, size
 * and alt text back into the same element. The caller sets ImageTag before the form is shown. With
 * ImageTag null the dialog still closes with OK but changes nothing, and Cancel runs no code of
 * its own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using mshtml;

namespace HtmlEddie
{
    /// <summary>
    /// Edits an image tag: its file, size and alternative text. The file is chosen with OpenDial;
    /// choosing it fills the size from the image. OK writes the values into ImageTag, Cancel
    /// leaves it as it was.
    /// </summary>
    public class ImageInsertForm : Form
    {
        public IHTMLImgElement ImageTag = null;

        public ImageInsertForm()
        {
            this.InitializeComponent();
        }

        private void ImageInsertForm_Load(object sender, EventArgs e)
        {
            if (ImageTag != null)
            {
                FileTextBox.Text = ImageTag.src;
                // NumericUpDown throws when Value falls outside Minimum (0 here) to Maximum
                // (10000), so the tag's size is clamped first: a width of 12000 shows as 10000,
                // and a negative width shows as 0.
                WidthBox.Value = Math.Min(Math.Max(ImageTag.width, 0), (int)WidthBox.Maximum);
                HeightBox.Value = Math.Min(Math.Max(ImageTag.height, 0), (int)HeightBox.Maximum);
                AltTextBox.Text = ImageTag.alt;
            }
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            if (OpenDial.ShowDialog(this) == DialogResult.OK)
            {
                FileTextBox.Text = OpenDial.FileName;
                // The image is opened only to read its size and is disposed at once, which
                // releases the file that Image.FromFile keeps open.
                using (Image Picture = Image.FromFile(OpenDial.FileName))
                {
                    // Only the 10000 ceiling is applied here, because an image's width and height
                    // are never negative.
                    WidthBox.Value = Math.Min(Picture.Width, (int)WidthBox.Maximum);
                    HeightBox.Value = Math.Min(Picture.Height, (int)HeightBox.Maximum);
                }
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (ImageTag != null)
            {
                //an existing src stays when no file was chosen
                if (OpenDial.FileName != "")
                    ImageTag.src = new Uri(OpenDial.FileName).ToString();
                // Size and alt text are written back every time, so a 0 in either box sets that
                // attribute to 0.
                ImageTag.width = (int)WidthBox.Value;
                ImageTag.height = (int)HeightBox.Value;
                ImageTag.alt = AltTextBox.Text;
            }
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
            this.FileLabel = new System.Windows.Forms.Label();
            this.FileTextBox = new System.Windows.Forms.TextBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.WidthLabel = new System.Windows.Forms.Label();
            this.WidthBox = new System.Windows.Forms.NumericUpDown();
            this.HeightLabel = new System.Windows.Forms.Label();
            this.HeightBox = new System.Windows.Forms.NumericUpDown();
            this.AltLabel = new System.Windows.Forms.Label();
            this.AltTextBox = new System.Windows.Forms.TextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelDialogButton = new System.Windows.Forms.Button();
            this.OpenDial = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.WidthBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.HeightBox)).BeginInit();
            this.SuspendLayout();
            // 
            // FileLabel
            // 
            this.FileLabel.AutoSize = true;
            this.FileLabel.Location = new System.Drawing.Point(12, 15);
            this.FileLabel.Name = "FileLabel";
            this.FileLabel.Size = new System.Drawing.Size(80, 13);
            this.FileLabel.TabIndex = 0;
            this.FileLabel.Text = "Plik obrazka:";
            // 
            // FileTextBox
            // 
            this.FileTextBox.Location = new System.Drawing.Point(120, 12);
            this.FileTextBox.Name = "FileTextBox";
            this.FileTextBox.ReadOnly = true;
            this.FileTextBox.Size = new System.Drawing.Size(240, 20);
            this.FileTextBox.TabIndex = 1;
            // 
            // BrowseButton
            // 
            this.BrowseButton.Location = new System.Drawing.Point(366, 10);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(90, 23);
            this.BrowseButton.TabIndex = 2;
            this.BrowseButton.Text = "Przeglądaj...";
            this.BrowseButton.UseVisualStyleBackColor = true;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // WidthLabel
            // 
            this.WidthLabel.AutoSize = true;
            this.WidthLabel.Location = new System.Drawing.Point(12, 43);
            this.WidthLabel.Name = "WidthLabel";
            this.WidthLabel.Size = new System.Drawing.Size(60, 13);
            this.WidthLabel.TabIndex = 3;
            this.WidthLabel.Text = "Szerokość:";
            // 
            // WidthBox
            // 
            this.WidthBox.Location = new System.Drawing.Point(120, 41);
            this.WidthBox.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.WidthBox.Name = "WidthBox";
            this.WidthBox.Size = new System.Drawing.Size(80, 20);
            this.WidthBox.TabIndex = 4;
            // 
            // HeightLabel
            // 
            this.HeightLabel.AutoSize = true;
            this.HeightLabel.Location = new System.Drawing.Point(12, 69);
            this.HeightLabel.Name = "HeightLabel";
            this.HeightLabel.Size = new System.Drawing.Size(60, 13);
            this.HeightLabel.TabIndex = 5;
            this.HeightLabel.Text = "Wysokość:";
            // 
            // HeightBox
            // 
            this.HeightBox.Location = new System.Drawing.Point(120, 67);
            this.HeightBox.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.HeightBox.Name = "HeightBox";
            this.HeightBox.Size = new System.Drawing.Size(80, 20);
            this.HeightBox.TabIndex = 6;
            // 
            // AltLabel
            // 
            this.AltLabel.AutoSize = true;
            this.AltLabel.Location = new System.Drawing.Point(12, 96);
            this.AltLabel.Name = "AltLabel";
            this.AltLabel.Size = new System.Drawing.Size(100, 13);
            this.AltLabel.TabIndex = 7;
            this.AltLabel.Text = "Tekst alternatywny:";
            // 
            // AltTextBox
            // 
            this.AltTextBox.Location = new System.Drawing.Point(120, 93);
            this.AltTextBox.Name = "AltTextBox";
            this.AltTextBox.Size = new System.Drawing.Size(336, 20);
            this.AltTextBox.TabIndex = 8;
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(300, 128);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 9;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // CancelDialogButton
            // 
            this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelDialogButton.Location = new System.Drawing.Point(381, 128);
            this.CancelDialogButton.Name = "CancelDialogButton";
            this.CancelDialogButton.Size = new System.Drawing.Size(75, 23);
            this.CancelDialogButton.TabIndex = 10;
            this.CancelDialogButton.Text = "Anuluj";
            this.CancelDialogButton.UseVisualStyleBackColor = true;
            // 
            // OpenDial
            // 
            this.OpenDial.Filter = "Obrazki (*.jpg;*.jpeg;*.gif;*.png;*.bmp)|*.jpg;*.jpeg;*.gif;*.png;*.bmp|Wszystkie pliki (*.*)|*.*";
            this.OpenDial.Title = "Wybierz obrazek";
            // 
            // ImageInsertForm
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelDialogButton;
            this.ClientSize = new System.Drawing.Size(468, 163);
            this.Controls.Add(this.FileLabel);
            this.Controls.Add(this.FileTextBox);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.WidthLabel);
            this.Controls.Add(this.WidthBox);
            this.Controls.Add(this.HeightLabel);
            this.Controls.Add(this.HeightBox);
            this.Controls.Add(this.AltLabel);
            this.Controls.Add(this.AltTextBox);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelDialogButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImageInsertForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Obrazek";
            this.Load += new System.EventHandler(this.ImageInsertForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.WidthBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.HeightBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label FileLabel;
        private System.Windows.Forms.TextBox FileTextBox;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.Label WidthLabel;
        private System.Windows.Forms.NumericUpDown WidthBox;
        private System.Windows.Forms.Label HeightLabel;
        private System.Windows.Forms.NumericUpDown HeightBox;
        private System.Windows.Forms.Label AltLabel;
        private System.Windows.Forms.TextBox AltTextBox;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button CancelDialogButton;
        public System.Windows.Forms.OpenFileDialog OpenDial;
        #endregion
    }
}
