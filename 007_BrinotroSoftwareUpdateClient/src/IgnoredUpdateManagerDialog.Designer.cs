using System.Drawing;
using System.Windows.Forms;

namespace Brinotro.SoftwareUpdate.Client {
    partial class IgnoredUpdateManagerDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblIgnored;
        private ListBox lstIgnored;
        private Button btnRemove;
        private Button btnOK;
        private Button btnCancel;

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
            this.lblIgnored = new Label();
            this.lstIgnored = new ListBox();
            this.btnRemove = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            //
            // lblIgnored
            //
            this.lblIgnored.Location = new Point(12, 12);
            this.lblIgnored.Name = "lblIgnored";
            this.lblIgnored.Size = new Size(360, 17);
            this.lblIgnored.Text = "Updates that are not offered to you:";
            this.Controls.Add(this.lblIgnored);
            //
            // lstIgnored
            //
            this.lstIgnored.Location = new Point(12, 32);
            this.lstIgnored.Name = "lstIgnored";
            this.lstIgnored.Size = new Size(279, 160);
            this.lstIgnored.SelectionMode = SelectionMode.MultiExtended;
            this.lstIgnored.SelectedIndexChanged += new System.EventHandler(this.lstIgnored_SelectedIndexChanged);
            this.Controls.Add(this.lstIgnored);
            //
            // btnRemove
            //
            this.btnRemove.Location = new Point(297, 32);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(75, 23);
            this.btnRemove.Text = "&Restore";
            this.btnRemove.Enabled = false;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            this.Controls.Add(this.btnRemove);
            //
            // btnOK
            //
            this.btnOK.Location = new Point(216, 202);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.Controls.Add(this.btnOK);
            //
            // btnCancel
            //
            this.btnCancel.Location = new Point(297, 202);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            //
            // IgnoredUpdateManagerDialog
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 237);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IgnoredUpdateManagerDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Ignored Updates";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
