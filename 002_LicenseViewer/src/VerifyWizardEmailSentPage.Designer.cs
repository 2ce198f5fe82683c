namespace LicenseViewer
{
    partial class VerifyWizardEmailSentPage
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
            this.lblSent = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblSent
            // 
            this.lblSent.Location = new System.Drawing.Point(0, 0);
            this.lblSent.Name = "lblSent";
            this.lblSent.Size = new System.Drawing.Size(316, 64);
            this.lblSent.Text = "Your request was sent. Technical Support will e-mail you a verification code.";
            // 
            // VerifyWizardEmailSentPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSent);
            this.Name = "VerifyWizardEmailSentPage";
            this.Size = new System.Drawing.Size(316, 180);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblSent;
    }
}
