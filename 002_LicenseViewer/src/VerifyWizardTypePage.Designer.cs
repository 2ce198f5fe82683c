namespace LicenseViewer
{
    partial class VerifyWizardTypePage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPrompt = new System.Windows.Forms.Label();
            this.rdoPhone = new System.Windows.Forms.RadioButton();
            this.rdoEmail = new System.Windows.Forms.RadioButton();
            this.rdoCode = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // lblPrompt
            // 
            this.lblPrompt.Location = new System.Drawing.Point(0, 0);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Size = new System.Drawing.Size(316, 32);
            this.lblPrompt.Text = "How would you like to contact Technical Support to verify your license?";
            // 
            // rdoPhone
            // 
            this.rdoPhone.Location = new System.Drawing.Point(8, 40);
            this.rdoPhone.Name = "rdoPhone";
            this.rdoPhone.Size = new System.Drawing.Size(300, 20);
            this.rdoPhone.Text = "Verify by &phone";
            this.rdoPhone.Checked = true;
            this.rdoPhone.TabIndex = 0;
            // 
            // rdoEmail
            // 
            this.rdoEmail.Location = new System.Drawing.Point(8, 64);
            this.rdoEmail.Name = "rdoEmail";
            this.rdoEmail.Size = new System.Drawing.Size(300, 20);
            this.rdoEmail.Text = "Verify by &e-mail";
            this.rdoEmail.TabIndex = 1;
            // 
            // rdoCode
            // 
            this.rdoCode.Location = new System.Drawing.Point(8, 88);
            this.rdoCode.Name = "rdoCode";
            this.rdoCode.Size = new System.Drawing.Size(300, 20);
            this.rdoCode.Text = "I already have a verification &code";
            this.rdoCode.TabIndex = 2;
            // 
            // VerifyWizardTypePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.rdoPhone);
            this.Controls.Add(this.rdoEmail);
            this.Controls.Add(this.rdoCode);
            this.Name = "VerifyWizardTypePage";
            this.Size = new System.Drawing.Size(316, 180);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblPrompt;
        private System.Windows.Forms.RadioButton rdoPhone;
        private System.Windows.Forms.RadioButton rdoEmail;
        private System.Windows.Forms.RadioButton rdoCode;
    }
}
