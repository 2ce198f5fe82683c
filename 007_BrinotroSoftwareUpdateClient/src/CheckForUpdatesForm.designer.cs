using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Brinotro.SoftwareUpdate.Net;
using System.Windows.Forms;
using System.Drawing;
using Brinotro.SoftwareUpdate.Model;


namespace Brinotro.SoftwareUpdate.Client {
    /// <summary>
    /// Main dialog window.
    /// </summary>	
    partial class CheckForUpdatesForm {
        private ListView lvUpdateItems;
        private ColumnHeader colHeadTitle;
        private ColumnHeader colHeadEdition;
        private Button btnInstallUpdates;
        private Label lblTitle;
        private Label lblDialogHead;
        private ColumnHeader colHeadSize;
        private PictureBox pictBoxImage;
        private Panel pnlSelectUpdates;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem menuFile;
        private ToolStripMenuItem menuFileClose;
        private ToolStripMenuItem menuView;
        private ToolStripMenuItem menuTools;
        private ToolStripMenuItem menuToolsOptions;
        private ToolStripMenuItem menuHelp;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem menuViewMoreInformation;
        private ToolStripMenuItem menuToolsManageIgnoredUpdateList;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuFileInstallSelectedUpdates;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem menuViewRefresh;
        private System.ComponentModel.BackgroundWorker bgwkrCheckForUpdates;
        private Label lblUnavailableWarning;
        private Panel pnlUnavailableWarning;
        private PictureBox pictureBox1;
        private PictureBox pictBoxWorking;
        private ToolStripMenuItem menuToolsIgnoreSelectedUpdates;
        private Button btnClose;

        [DllImport("user32.dll", CharSet=CharSet.Unicode)]
        public static extern IntPtr SendMessage(
    				HandleRef hWnd,
    				uint Msg,
    				IntPtr wParam,
    				IntPtr lParam);
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent() {
            this.lvUpdateItems = new ListView();
            this.colHeadTitle = new ColumnHeader();
            this.colHeadEdition = new ColumnHeader();
            this.colHeadSize = new ColumnHeader();
            this.btnInstallUpdates = new Button();
            this.lblTitle = new Label();
            this.lblDialogHead = new Label();
            this.pnlSelectUpdates = new Panel();
            this.pictBoxWorking = new PictureBox();
            this.pnlUnavailableWarning = new Panel();
            this.pictureBox1 = new PictureBox();
            this.lblUnavailableWarning = new Label();
            this.menuStrip1 = new MenuStrip();
            this.menuFile = new ToolStripMenuItem();
            this.menuFileInstallSelectedUpdates = new ToolStripMenuItem();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.menuFileClose = new ToolStripMenuItem();
            this.menuView = new ToolStripMenuItem();
            this.menuViewMoreInformation = new ToolStripMenuItem();
            this.toolStripMenuItem5 = new ToolStripSeparator();
            this.menuViewRefresh = new ToolStripMenuItem();
            this.menuTools = new ToolStripMenuItem();
            this.menuToolsIgnoreSelectedUpdates = new ToolStripMenuItem();
            this.menuToolsManageIgnoredUpdateList = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.menuToolsOptions = new ToolStripMenuItem();
            this.menuHelp = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.bgwkrCheckForUpdates = new System.ComponentModel.BackgroundWorker();
            this.pictBoxImage = new PictureBox();
            this.btnClose = new Button();
            this.pnlSelectUpdates.SuspendLayout();
            ((ISupportInitialize)(this.pictBoxWorking)).BeginInit();
            this.pnlUnavailableWarning.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.menuStrip1.SuspendLayout();
            ((ISupportInitialize)(this.pictBoxImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lvUpdateItems
            // 
            this.lvUpdateItems.CheckBoxes = true;
            this.lvUpdateItems.Columns.AddRange(new ColumnHeader[] {
                    this.colHeadTitle,
                    this.colHeadEdition,
                    this.colHeadSize});
            this.lvUpdateItems.Dock = DockStyle.Fill;
            this.lvUpdateItems.FullRowSelect = true;
            this.lvUpdateItems.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvUpdateItems.HideSelection = false;
            this.lvUpdateItems.Location = new Point(0, 60);
            this.lvUpdateItems.Name = "lvUpdateItems";
            this.lvUpdateItems.Size = new Size(505, 132);
            this.lvUpdateItems.TabIndex = 2;
            this.lvUpdateItems.UseCompatibleStateImageBehavior = false;
            this.lvUpdateItems.View = View.Details;
            this.lvUpdateItems.ItemCheck += new ItemCheckEventHandler(this.lvUpdateItems_ItemCheck);
            this.lvUpdateItems.ItemChecked += new ItemCheckedEventHandler(this.lvUpdateItems_ItemChecked);
            this.lvUpdateItems.SelectedIndexChanged += new EventHandler(this.lvUpdateItems_SelectedIndexChanged);
            this.lvUpdateItems.DoubleClick += new EventHandler(this.lvUpdateItems_DoubleClick);
            this.lvUpdateItems.Resize += new EventHandler(this.lvUpdateItems_Resize);
            // 
            // colHeadTitle
            // 
            this.colHeadTitle.Text = "Title";
            this.colHeadTitle.Width = 300;
            // 
            // colHeadEdition
            // 
            this.colHeadEdition.Text = "Edition";
            this.colHeadEdition.Width = 125;
            // 
            // colHeadSize
            // 
            this.colHeadSize.Text = "Size";
            this.colHeadSize.Width = 65;
            // 
            // btnInstallUpdates
            // 
            this.btnInstallUpdates.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnInstallUpdates.DialogResult = DialogResult.Cancel;
            this.btnInstallUpdates.Enabled = false;
            this.btnInstallUpdates.FlatStyle = FlatStyle.System;
            this.btnInstallUpdates.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnInstallUpdates.Location = new Point(378, 280);
            this.btnInstallUpdates.Name = "btnInstallUpdates";
            this.btnInstallUpdates.Size = new Size(135, 23);
            this.btnInstallUpdates.TabIndex = 3;
            this.btnInstallUpdates.Text = "&Install Updates";
            this.btnInstallUpdates.UseVisualStyleBackColor = true;
            this.btnInstallUpdates.Click += new EventHandler(this.btnProcess_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.Location = new Point(0, 35);
            this.lblTitle.Margin = new Padding(3, 0, 3, 3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new Padding(0, 6, 0, 6);
            this.lblTitle.Size = new Size(386, 25);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "Select the updates you would like to install and click the Install Updates button.";
            // 
            // lblDialogHead
            // 
            this.lblDialogHead.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblDialogHead.Location = new Point(85, 35);
            this.lblDialogHead.Name = "lblDialogHead";
            this.lblDialogHead.Size = new Size(427, 32);
            this.lblDialogHead.TabIndex = 1;
            this.lblDialogHead.Text = "Download and install software and data updates for installed products\r\nfrom Craft" +
                "sman Book Company";
            // 
            // pnlSelectUpdates
            // 
            this.pnlSelectUpdates.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.pnlSelectUpdates.Controls.Add(this.pictBoxWorking);
            this.pnlSelectUpdates.Controls.Add(this.lvUpdateItems);
            this.pnlSelectUpdates.Controls.Add(this.lblTitle);
            this.pnlSelectUpdates.Controls.Add(this.pnlUnavailableWarning);
            this.pnlSelectUpdates.Location = new Point(8, 82);
            this.pnlSelectUpdates.Name = "pnlSelectUpdates";
            this.pnlSelectUpdates.Size = new Size(505, 192);
            this.pnlSelectUpdates.TabIndex = 14;
            // 
            // pictBoxWorking
            // 
            this.pictBoxWorking.Image = ((Image)(global::Brinotro.SoftwareUpdate.Client.Properties.Resources.load));
            this.pictBoxWorking.Location = new Point(237, 113);
            this.pictBoxWorking.Name = "pictBoxWorking";
            this.pictBoxWorking.Size = new Size(36, 36);
            this.pictBoxWorking.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictBoxWorking.TabIndex = 10;
            this.pictBoxWorking.TabStop = false;
            this.pictBoxWorking.Visible = false;
            // 
            // pnlUnavailableWarning
            // 
            this.pnlUnavailableWarning.BackColor = SystemColors.Info;
            this.pnlUnavailableWarning.BorderStyle = BorderStyle.FixedSingle;
            this.pnlUnavailableWarning.Controls.Add(this.pictureBox1);
            this.pnlUnavailableWarning.Controls.Add(this.lblUnavailableWarning);
            this.pnlUnavailableWarning.Dock = DockStyle.Top;
            this.pnlUnavailableWarning.Location = new Point(0, 0);
            this.pnlUnavailableWarning.Name = "pnlUnavailableWarning";
            this.pnlUnavailableWarning.Size = new Size(505, 35);
            this.pnlUnavailableWarning.TabIndex = 0;
            this.pnlUnavailableWarning.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.Transparent;
            this.pictureBox1.Image = global::Brinotro.SoftwareUpdate.Client.Properties.Resources.Info_24x24;
            this.pictureBox1.Location = new Point(4, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(26, 26);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // lblUnavailableWarning
            // 
            this.lblUnavailableWarning.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.lblUnavailableWarning.AutoEllipsis = true;
            this.lblUnavailableWarning.BackColor = Color.Transparent;
            this.lblUnavailableWarning.Location = new Point(34, 0);
            this.lblUnavailableWarning.Name = "lblUnavailableWarning";
            this.lblUnavailableWarning.Padding = new Padding(3);
            this.lblUnavailableWarning.Size = new Size(469, 33);
            this.lblUnavailableWarning.TabIndex = 0;
            this.lblUnavailableWarning.Text = "Some of the updates are unavailable because you have not licensed your software.  " +
                "For more information, double-click the grayed items in the list below.";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.menuFile,
            this.menuView,
            this.menuTools,
            this.menuHelp});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(521, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // menuFile
            // 
            this.menuFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuFileInstallSelectedUpdates,
            this.toolStripSeparator4,
            this.menuFileClose});
            this.menuFile.Name = "menuFile";
            this.menuFile.Size = new Size(37, 20);
            this.menuFile.Text = "&File";
            this.menuFile.DropDownOpening += new EventHandler(this.menuFile_DropDownOpening);
            // 
            // menuFileInstallSelectedUpdates
            // 
            this.menuFileInstallSelectedUpdates.Name = "menuFileInstallSelectedUpdates";
            this.menuFileInstallSelectedUpdates.Size = new Size(198, 22);
            this.menuFileInstallSelectedUpdates.Text = "Install Selected Updates";
            this.menuFileInstallSelectedUpdates.Click += new EventHandler(this.btnProcess_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new Size(195, 6);
            // 
            // menuFileClose
            // 
            this.menuFileClose.Name = "menuFileClose";
            this.menuFileClose.Size = new Size(198, 22);
            this.menuFileClose.Text = "&Close";
            this.menuFileClose.Click += new EventHandler(this.menuFileClose_Click);
            // 
            // menuView
            // 
            this.menuView.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuViewMoreInformation,
            this.toolStripMenuItem5,
            this.menuViewRefresh});
            this.menuView.Name = "menuView";
            this.menuView.Size = new Size(44, 20);
            this.menuView.Text = "&View";
            this.menuView.DropDownOpening += new EventHandler(this.menuView_DropDownOpening);
            // 
            // menuViewMoreInformation
            // 
            this.menuViewMoreInformation.Name = "menuViewMoreInformation";
            this.menuViewMoreInformation.Size = new Size(177, 22);
            this.menuViewMoreInformation.Text = "More Information...";
            this.menuViewMoreInformation.Click += new EventHandler(this.menuViewMoreInformation_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new Size(174, 6);
            // 
            // menuViewRefresh
            // 
            this.menuViewRefresh.Name = "menuViewRefresh";
            this.menuViewRefresh.ShortcutKeys = ((Keys)(Keys.F5));
            this.menuViewRefresh.Size = new Size(177, 22);
            this.menuViewRefresh.Text = "Refresh";
            this.menuViewRefresh.Click += new EventHandler(this.menuViewRefresh_Click);
            // 
            // menuTools
            // 
            this.menuTools.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuToolsIgnoreSelectedUpdates,
            this.menuToolsManageIgnoredUpdateList,
            this.toolStripSeparator2,
            this.menuToolsOptions});
            this.menuTools.Name = "menuTools";
            this.menuTools.Size = new Size(48, 20);
            this.menuTools.Text = "&Tools";
            this.menuTools.DropDownOpening += new EventHandler(this.menuTools_DropDownOpening);
            // 
            // menuToolsIgnoreSelectedUpdates
            // 
            this.menuToolsIgnoreSelectedUpdates.Name = "menuToolsIgnoreSelectedUpdates";
            this.menuToolsIgnoreSelectedUpdates.Size = new Size(232, 22);
            this.menuToolsIgnoreSelectedUpdates.Text = "Ignore Selected Updates";
            this.menuToolsIgnoreSelectedUpdates.Click += new EventHandler(this.menuEditIgnoreSelectedUpdates_Click);
            // 
            // menuToolsManageIgnoredUpdateList
            // 
            this.menuToolsManageIgnoredUpdateList.Name = "menuToolsManageIgnoredUpdateList";
            this.menuToolsManageIgnoredUpdateList.Size = new Size(232, 22);
            this.menuToolsManageIgnoredUpdateList.Text = "Manage Ignored Update List...";
            this.menuToolsManageIgnoredUpdateList.Click += new EventHandler(this.menuToolsManageIgnoredUpdateList_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(229, 6);
            // 
            // menuToolsOptions
            // 
            this.menuToolsOptions.Name = "menuToolsOptions";
            this.menuToolsOptions.Size = new Size(232, 22);
            this.menuToolsOptions.Text = "&Options...";
            this.menuToolsOptions.Click += new EventHandler(this.menuToolsOptions_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new Size(44, 20);
            this.menuHelp.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new Size(116, 22);
            this.aboutToolStripMenuItem.Text = "About...";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // bgwkrCheckForUpdates
            // 
            this.bgwkrCheckForUpdates.WorkerSupportsCancellation = true;
            this.bgwkrCheckForUpdates.DoWork += new DoWorkEventHandler(this.CheckForUpdates_DoWork);
            this.bgwkrCheckForUpdates.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.CheckForUpdates_RunWorkerCompleted);
            // 
            // pictBoxImage
            // 
            this.pictBoxImage.Location = new Point(20, 27);
            this.pictBoxImage.Name = "pictBoxImage";
            this.pictBoxImage.Size = new Size(48, 48);
            this.pictBoxImage.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictBoxImage.TabIndex = 12;
            this.pictBoxImage.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.FlatStyle = FlatStyle.System;
            this.btnClose.Location = new Point(297, 280);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // CheckForUpdatesForm
            // 
            this.AcceptButton = this.btnInstallUpdates;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(521, 312);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.pnlSelectUpdates);
            this.Controls.Add(this.pictBoxImage);
            this.Controls.Add(this.lblDialogHead);
            this.Controls.Add(this.btnInstallUpdates);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimumSize = new Size(450, 350);
            this.Name = "CheckForUpdatesForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Brinotro Software Update";
            this.pnlSelectUpdates.ResumeLayout(false);
            this.pnlSelectUpdates.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxWorking)).EndInit();
            this.pnlUnavailableWarning.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
    }
}
