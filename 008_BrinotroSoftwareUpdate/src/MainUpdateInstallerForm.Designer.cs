namespace Brinotro.SoftwareUpdate {
    partial class MainUpdateInstallerForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainUpdateInstallerForm));
            this.bgwkrDownloader = new System.ComponentModel.BackgroundWorker();
            this.bgwkrInstaller = new System.ComponentModel.BackgroundWorker();
            this.btnCancel = new System.Windows.Forms.Button();
            this.progbarStatus = new System.Windows.Forms.ProgressBar();
            this.lblStatusDescription = new System.Windows.Forms.Label();
            this.lblStatusDetail = new System.Windows.Forms.Label();
            this.lblStatusHeader = new System.Windows.Forms.Label();
            this.pictAdvertisement = new System.Windows.Forms.PictureBox();
            this.btnRestartNow = new System.Windows.Forms.Button();
            this.btnRestartLater = new System.Windows.Forms.Button();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.lnkLabelBrinotro = new System.Windows.Forms.LinkLabel();
            this.btnHide = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pictIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictAdvertisement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // bgwkrDownloader
            // 
            this.bgwkrDownloader.WorkerSupportsCancellation = true;
            this.bgwkrDownloader.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DownloadUpdates_DoWork);
            this.bgwkrDownloader.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.DownloadUpdates_RunWorkerCompleted);
            // 
            // bgwkrInstaller
            // 
            this.bgwkrInstaller.WorkerSupportsCancellation = true;
            this.bgwkrInstaller.DoWork += new System.ComponentModel.DoWorkEventHandler(this.InstallUpdates_DoWork);
            this.bgwkrInstaller.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.InstallUpdates_RunWorkerCompleted);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(299, 245);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // progbarStatus
            // 
            this.progbarStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progbarStatus.Location = new System.Drawing.Point(12, 189);
            this.progbarStatus.MarqueeAnimationSpeed = 75;
            this.progbarStatus.Name = "progbarStatus";
            this.progbarStatus.Size = new System.Drawing.Size(362, 17);
            this.progbarStatus.TabIndex = 1;
            // 
            // lblStatusDescription
            // 
            this.lblStatusDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatusDescription.AutoEllipsis = true;
            this.lblStatusDescription.Location = new System.Drawing.Point(12, 169);
            this.lblStatusDescription.MaximumSize = new System.Drawing.Size(362, 0);
            this.lblStatusDescription.Name = "lblStatusDescription";
            this.lblStatusDescription.Size = new System.Drawing.Size(360, 14);
            this.lblStatusDescription.TabIndex = 2;
            this.lblStatusDescription.Text = "Downloading SomeFile.exe...";
            // 
            // lblStatusDetail
            // 
            this.lblStatusDetail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblStatusDetail.AutoSize = true;
            this.lblStatusDetail.Location = new System.Drawing.Point(12, 211);
            this.lblStatusDetail.MaximumSize = new System.Drawing.Size(362, 0);
            this.lblStatusDetail.Name = "lblStatusDetail";
            this.lblStatusDetail.Size = new System.Drawing.Size(139, 13);
            this.lblStatusDetail.TabIndex = 3;
            this.lblStatusDetail.Text = "0/12346789 (0%) complete";
            // 
            // lblStatusHeader
            // 
            this.lblStatusHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblStatusHeader.AutoSize = true;
            this.lblStatusHeader.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatusHeader.Location = new System.Drawing.Point(9, 128);
            this.lblStatusHeader.Name = "lblStatusHeader";
            this.lblStatusHeader.Size = new System.Drawing.Size(130, 16);
            this.lblStatusHeader.TabIndex = 4;
            this.lblStatusHeader.Text = "Initializing Updates";
            // 
            // pictAdvertisement
            // 
            this.pictAdvertisement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pictAdvertisement.Location = new System.Drawing.Point(12, 35);
            this.pictAdvertisement.Name = "pictAdvertisement";
            this.pictAdvertisement.Size = new System.Drawing.Size(362, 80);
            this.pictAdvertisement.TabIndex = 5;
            this.pictAdvertisement.TabStop = false;
            // 
            // btnRestartNow
            // 
            this.btnRestartNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRestartNow.Location = new System.Drawing.Point(182, 245);
            this.btnRestartNow.Name = "btnRestartNow";
            this.btnRestartNow.Size = new System.Drawing.Size(93, 23);
            this.btnRestartNow.TabIndex = 6;
            this.btnRestartNow.Text = "Restart Now";
            this.btnRestartNow.UseVisualStyleBackColor = true;
            this.btnRestartNow.Visible = false;
            this.btnRestartNow.Click += new System.EventHandler(this.btnRestartNow_Click);
            // 
            // btnRestartLater
            // 
            this.btnRestartLater.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRestartLater.Location = new System.Drawing.Point(281, 245);
            this.btnRestartLater.Name = "btnRestartLater";
            this.btnRestartLater.Size = new System.Drawing.Size(93, 23);
            this.btnRestartLater.TabIndex = 7;
            this.btnRestartLater.Text = "Restart Later";
            this.btnRestartLater.UseVisualStyleBackColor = true;
            this.btnRestartLater.Visible = false;
            this.btnRestartLater.Click += new System.EventHandler(this.btnRestartLater_Click);
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "notifyIcon1";
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
            // 
            // lnkLabelBrinotro
            // 
            this.lnkLabelBrinotro.ActiveLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkLabelBrinotro.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkLabelBrinotro.AutoSize = true;
            this.lnkLabelBrinotro.LinkColor = System.Drawing.Color.SteelBlue;
            this.lnkLabelBrinotro.Location = new System.Drawing.Point(9, 250);
            this.lnkLabelBrinotro.Name = "lnkLabelBrinotro";
            this.lnkLabelBrinotro.Size = new System.Drawing.Size(131, 13);
            this.lnkLabelBrinotro.TabIndex = 8;
            this.lnkLabelBrinotro.TabStop = true;
            this.lnkLabelBrinotro.Text = "Brinotro Book Company";
            this.lnkLabelBrinotro.VisitedLinkColor = System.Drawing.Color.SteelBlue;
            this.lnkLabelBrinotro.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLabelBrinotro_LinkClicked);
            // 
            // btnHide
            // 
            this.btnHide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHide.Location = new System.Drawing.Point(218, 245);
            this.btnHide.Name = "btnHide";
            this.btnHide.Size = new System.Drawing.Size(75, 23);
            this.btnHide.TabIndex = 9;
            this.btnHide.Text = "Hide";
            this.btnHide.UseVisualStyleBackColor = true;
            this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(26, 5, 0, 0);
            this.label1.Size = new System.Drawing.Size(386, 26);
            this.label1.TabIndex = 10;
            this.label1.Text = "Brinotro Software Update";
            // 
            // pictIcon
            // 
            this.pictIcon.Location = new System.Drawing.Point(8, 6);
            this.pictIcon.Name = "pictIcon";
            this.pictIcon.Size = new System.Drawing.Size(16, 16);
            this.pictIcon.TabIndex = 11;
            this.pictIcon.TabStop = false;
            // 
            // MainUpdateInstallerForm
            // 
            this.AcceptButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 280);
            this.Controls.Add(this.pictIcon);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnHide);
            this.Controls.Add(this.lnkLabelBrinotro);
            this.Controls.Add(this.btnRestartNow);
            this.Controls.Add(this.pictAdvertisement);
            this.Controls.Add(this.lblStatusHeader);
            this.Controls.Add(this.lblStatusDetail);
            this.Controls.Add(this.lblStatusDescription);
            this.Controls.Add(this.progbarStatus);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnRestartLater);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainUpdateInstallerForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Brinotro Software Update";
            this.TransparencyKey = System.Drawing.Color.Green;
            this.Activated += new System.EventHandler(this.MainUpdateInstallerForm_Activated);
            this.Deactivate += new System.EventHandler(this.MainUpdateInstallerForm_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainUpdateInstallerForm_FormClosing);
            this.Load += new System.EventHandler(this.MainUpdateInstallerForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictAdvertisement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.ComponentModel.BackgroundWorker bgwkrDownloader;
        private System.ComponentModel.BackgroundWorker bgwkrInstaller;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar progbarStatus;
        private System.Windows.Forms.Label lblStatusDescription;
        private System.Windows.Forms.Label lblStatusDetail;
        private System.Windows.Forms.Label lblStatusHeader;
        private System.Windows.Forms.PictureBox pictAdvertisement;
        private System.Windows.Forms.Button btnRestartNow;
        private System.Windows.Forms.Button btnRestartLater;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.LinkLabel lnkLabelBrinotro;
        private System.Windows.Forms.Button btnHide;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictIcon;
    }
}
