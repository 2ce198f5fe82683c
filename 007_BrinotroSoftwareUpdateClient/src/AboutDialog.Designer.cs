using System.Drawing;
using System.Windows.Forms;

namespace Brinotro.SoftwareUpdate.Client {
    partial class AboutDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblProduct;
        private Label lblVersion;
        private Button btnOK;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            //
            // lblProduct
            //
            this.lblProduct.Location = new Point(12, 12);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new Size(260, 20);
            this.lblProduct.Text = "Brinotro Software Update";
            this.lblProduct.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            this.Controls.Add(this.lblProduct);
            //
            // lblVersion
            //
            this.lblVersion.Location = new Point(12, 36);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(260, 17);
            this.Controls.Add(this.lblVersion);
            //
            // btnOK
            //
            this.btnOK.Location = new Point(197, 64);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.Controls.Add(this.btnOK);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            //
            // AboutDialog
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 99);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About Brinotro Software Update";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
