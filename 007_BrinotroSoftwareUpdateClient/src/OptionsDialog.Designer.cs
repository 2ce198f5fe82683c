using System.Drawing;
using System.Windows.Forms;

namespace Brinotro.SoftwareUpdate.Client {
    partial class OptionsDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private CheckBox chkCheckAutomatically;
        private Label lblInterval;
        private ComboBox cboInterval;
        private CheckBox chkLaunchOnStartup;
        private CheckBox chkShowUnavailableUpdates;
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
            this.chkCheckAutomatically = new CheckBox();
            this.lblInterval = new Label();
            this.cboInterval = new ComboBox();
            this.chkLaunchOnStartup = new CheckBox();
            this.chkShowUnavailableUpdates = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            //
            // chkCheckAutomatically
            //
            this.chkCheckAutomatically.Location = new Point(12, 12);
            this.chkCheckAutomatically.Name = "chkCheckAutomatically";
            this.chkCheckAutomatically.Size = new Size(300, 20);
            this.chkCheckAutomatically.Text = "&Check for updates automatically";
            this.Controls.Add(this.chkCheckAutomatically);
            //
            // lblInterval
            //
            this.lblInterval.Location = new Point(30, 38);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Size = new Size(90, 17);
            this.lblInterval.Text = "Check &every:";
            this.Controls.Add(this.lblInterval);
            //
            // cboInterval
            //
            this.cboInterval.Location = new Point(126, 35);
            this.cboInterval.Name = "cboInterval";
            this.cboInterval.Size = new Size(120, 21);
            this.cboInterval.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Controls.Add(this.cboInterval);
            //
            // chkLaunchOnStartup
            //
            this.chkLaunchOnStartup.Location = new Point(12, 64);
            this.chkLaunchOnStartup.Name = "chkLaunchOnStartup";
            this.chkLaunchOnStartup.Size = new Size(300, 20);
            this.chkLaunchOnStartup.Text = "&Launch when Windows starts";
            this.Controls.Add(this.chkLaunchOnStartup);
            //
            // chkShowUnavailableUpdates
            //
            this.chkShowUnavailableUpdates.Location = new Point(12, 88);
            this.chkShowUnavailableUpdates.Name = "chkShowUnavailableUpdates";
            this.chkShowUnavailableUpdates.Size = new Size(300, 20);
            this.chkShowUnavailableUpdates.Text = "&Show updates that are not available to me";
            this.Controls.Add(this.chkShowUnavailableUpdates);
            //
            // btnOK
            //
            this.btnOK.Location = new Point(156, 120);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.Controls.Add(this.btnOK);
            //
            // btnCancel
            //
            this.btnCancel.Location = new Point(237, 120);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            //
            // OptionsDialog
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(324, 155);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
