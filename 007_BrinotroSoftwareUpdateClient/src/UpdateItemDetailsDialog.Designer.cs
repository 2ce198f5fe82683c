using System.Drawing;
using System.Windows.Forms;

namespace Brinotro.SoftwareUpdate.Client {
    partial class UpdateItemDetailsDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblTitle;
        private Label lblEdition;
        private Label lblSize;
        private TextBox txtDescription;
        private LinkLabel lnkNoLicense;
        private Button btnClose;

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
            this.lblTitle = new Label();
            this.lblEdition = new Label();
            this.lblSize = new Label();
            this.txtDescription = new TextBox();
            this.lnkNoLicense = new LinkLabel();
            this.btnClose = new Button();
            this.SuspendLayout();
            //
            // lblTitle
            //
            this.lblTitle.Location = new Point(12, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(360, 20);
            this.lblTitle.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            this.Controls.Add(this.lblTitle);
            //
            // lblEdition
            //
            this.lblEdition.Location = new Point(12, 36);
            this.lblEdition.Name = "lblEdition";
            this.lblEdition.Size = new Size(360, 17);
            this.Controls.Add(this.lblEdition);
            //
            // lblSize
            //
            this.lblSize.Location = new Point(12, 56);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new Size(360, 17);
            this.Controls.Add(this.lblSize);
            //
            // txtDescription
            //
            this.txtDescription.Location = new Point(12, 80);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new Size(360, 120);
            this.txtDescription.Multiline = true;
            this.txtDescription.ReadOnly = true;
            this.txtDescription.ScrollBars = ScrollBars.Vertical;
            this.Controls.Add(this.txtDescription);
            //
            // lnkNoLicense
            //
            this.lnkNoLicense.Location = new Point(12, 206);
            this.lnkNoLicense.Name = "lnkNoLicense";
            this.lnkNoLicense.Size = new Size(360, 34);
            this.lnkNoLicense.Visible = false;
            this.lnkNoLicense.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkNoLicense_LinkClicked);
            this.Controls.Add(this.lnkNoLicense);
            //
            // btnClose
            //
            this.btnClose.Location = new Point(297, 246);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.Text = "Close";
            this.btnClose.DialogResult = DialogResult.OK;
            this.Controls.Add(this.btnClose);
            this.AcceptButton = this.btnClose;
            this.CancelButton = this.btnClose;
            //
            // UpdateItemDetailsDialog
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 281);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateItemDetailsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Update Details";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
