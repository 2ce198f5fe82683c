/*
 * Shows an exception's message, collects the user's description and, when asked, sends an
 * ExceptionReport built from that exception. Sending saves the report to a temporary file,
 * optionally copies it to ReportFile, then either requires that file (File method) or posts the
 * file's text as multipart form data to HttpUri (Http method). Success raises ReportSent; any
 * exception along the way is caught and raised through ReportError instead of escaping the click
 * handler. Both buttons then set DialogResult to Retry or Abort from the continue checkbox.
 * ReportMethod, ReportFile and HttpUri must be set before the user clicks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;

namespace Brinotro.Core.Applications {
  public class ExceptionReportDialog : Form {
    public enum SendMethod {
      File,
      Http
    };
    /// <summary>
    /// Default endpoint used only by the Http method; callers can replace it through HttpUri.
    /// </summary>
    private Uri _httpUri = new Uri("http://vendor.example/support/feedback/");
    private ExceptionReport _exceptionReport;
    private SendMethod _reportMethod;
    private string _reportFile;
    private IContainer components;
    private Panel pnlBottom;
    private Panel pnlBottomRight;
    private Button btnDontReport;
    private Button btnReportError;
    private CheckBox chkContinue;
    private Brinotro.Windows.Forms.BorderedControl borderedControl1;
    private PictureBox pictError;
    private Label lblNotice;
    private Label lblUserDescription;
    private TextBox txtUserDescription;
    private TextBox txtExceptionText;
    /// <summary>
    /// The report is built from the exception before the controls exist; only the message is shown,
    /// while the full report stays reachable through ExceptionReport.
    /// </summary>
    public ExceptionReportDialog(Exception e) {
      _exceptionReport = new ExceptionReport(e);
      InitializeComponent();
      txtExceptionText.Text = e.Message;
    }
    public event EventHandler ReportSent;
    /// <summary>
    /// Raised from the catch in SendExceptionReport with IsTerminating false.
    /// </summary>
    public event UnhandledExceptionEventHandler ReportError;
    protected void OnReportSent(EventArgs e) {
      // The null check avoids a NullReferenceException when nobody has subscribed.
      if(ReportSent != null) {
        ReportSent(this,e);
      }
    }
    protected void DoReportSent() {
      OnReportSent(new EventArgs());
    }
    protected void OnReportError(UnhandledExceptionEventArgs e) {
      if(ReportError != null) {
        ReportError(this,e);
      }
    }
    protected void DoReportError(Exception e) {
      OnReportError(new UnhandledExceptionEventArgs(e,false));
    }
    public ExceptionReport ExceptionReport {
      get { return _exceptionReport; }
    }
    public SendMethod ReportMethod {
      get { return _reportMethod; }
      set { _reportMethod = value; }
    }
    public string ReportFile {
      get { return _reportFile; }
      set { _reportFile = value; }
    }
    public Uri HttpUri {
      get { return _httpUri; }
      set { _httpUri = value; }
    }
    private void btnReportError_Click(object sender,EventArgs e) {
      SendExceptionReport();
      CloseDialog();
    }
    protected void CloseDialog() {
      // The caller reads Retry to keep running and Abort to stop; a modal ShowDialog returns once
      // this is set.
      DialogResult = chkContinue.Checked ? DialogResult.Retry : DialogResult.Abort;
    }
    private void btnDontReport_Click(object sender,EventArgs e) {
      CloseDialog();
    }
    protected void SendExceptionReport() {
      try {
        // The description is copied in before Save so that it is part of the written file.
        _exceptionReport.UserDescription = txtUserDescription.Text;
        String filename = Path.GetTempFileName();
        try {
          // Save the report to a temporary file
          _exceptionReport.Save(filename);
          // If the user requested the file, save it in the desired location
          if (_reportFile != null){
            // File.Copy without overwrite throws if the target exists, so an old file is deleted
            // first.
            if (File.Exists(_reportFile)){
              File.Delete(_reportFile);
            }
            File.Copy(filename,_reportFile);
          }
          switch (_reportMethod){
            case SendMethod.File:
              // With no ReportFile the File method throws here, which reaches the catch and raises
              // ReportError, not ReportSent.
              if (_reportFile == null){
                throw new ArgumentNullException("ReportFile");
              }
              break;
            case SendMethod.Http:
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(_httpUri);
            wr.AllowAutoRedirect = false;
            wr.Method = "POST";
            // A new GUID per request serves as the boundary, a string unlikely to occur inside the
            // XML body.
            string boundary = Guid.NewGuid().ToString();
            wr.ContentType = "multipart/form-data; boundary=" + boundary;
            StringBuilder body = new StringBuilder();
            body.Append("\r\n--" + boundary + "\r\n");
            body.Append("Content-Disposition: form-data; name=\"type\"\r\n\r\n");
            body.Append("EXCEPTIONREPORT");
            body.Append("\r\n--" + boundary + "\r\n");
            body.Append("Content-Disposition: form-data; name=\"report\"; filename=\"" + filename + "\"\r\n");
            body.Append("Content-Type: text/xml\r\n\r\n");
            body.Append(File.ReadAllText(filename,UTF8Encoding.UTF8));
            body.Append("\r\n--" + boundary + "--");
            byte[] data = UTF8Encoding.UTF8.GetBytes(body.ToString());
            // ContentLength is the UTF-8 byte count, not the character count; for example "é" is
            // one char but two bytes.
            wr.ContentLength = data.Length;
            using (Stream stm = wr.GetRequestStream()) {
              stm.Write(data,0,data.Length);
            }
            // An HTTP error status comes back from GetResponse as a WebException, which the outer
            // catch turns into ReportError.
            HttpWebResponse resp = (HttpWebResponse)wr.GetResponse();
            break;
          }
        } finally {
          // Clean up the temporary file
          try {
            // Runs in finally so the temporary file is removed even when saving or posting fails;
            // an IOException here is ignored so cleanup does not replace the real outcome.
            File.Delete(filename);
          } catch(IOException) {
          }
        }
        // Reached only when saving, copying and sending all completed without throwing.
        DoReportSent();
      }catch(Exception e){
        DoReportError(e);
      }
    }
    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ExceptionReportDialog));
      pnlBottom = new Panel();
      chkContinue = new CheckBox();
      pnlBottomRight = new Panel();
      btnDontReport = new Button();
      btnReportError = new Button();
      borderedControl1 = new Brinotro.Windows.Forms.BorderedControl();
      txtExceptionText = new TextBox();
      pictError = new PictureBox();
      lblNotice = new Label();
      lblUserDescription = new Label();
      txtUserDescription = new TextBox();
      pnlBottom.SuspendLayout();
      pnlBottomRight.SuspendLayout();
      borderedControl1.SuspendLayout();
      ((ISupportInitialize)pictError).BeginInit();
      SuspendLayout();
      // pnlBottom
      pnlBottom.Controls.Add(chkContinue);
      pnlBottom.Controls.Add(pnlBottomRight);
      pnlBottom.Dock = DockStyle.Bottom;
      pnlBottom.Location = new Point(5,283);
      pnlBottom.Margin = new Padding(2,2,2,2);
      pnlBottom.Name = "pnlBottom";
      pnlBottom.Size = new Size(378,32);
      pnlBottom.TabIndex = 0;
      // chkContinue
      chkContinue.AutoSize = true;
      chkContinue.Location = new Point(0,10);
      chkContinue.Margin = new Padding(2,2,2,2);
      chkContinue.Name = "chkContinue";
      chkContinue.Size = new Size(162,17);
      chkContinue.TabIndex = 1;
      chkContinue.Text = "&Attempt to continue working";
      chkContinue.UseVisualStyleBackColor = true;
      // pnlBottomRight
      pnlBottomRight.Controls.Add(btnDontReport);
      pnlBottomRight.Controls.Add(btnReportError);
      pnlBottomRight.Dock = DockStyle.Right;
      pnlBottomRight.Location = new Point(193,0);
      pnlBottomRight.Margin = new Padding(2,2,2,2);
      pnlBottomRight.Name = "pnlBottomRight";
      pnlBottomRight.Size = new Size(185,32);
      pnlBottomRight.TabIndex = 0;
      // btnDontReport
      btnDontReport.AutoSize = true;
      btnDontReport.DialogResult = DialogResult.Cancel;
      btnDontReport.Location = new Point(106,7);
      btnDontReport.Margin = new Padding(2,2,2,2);
      btnDontReport.Name = "btnDontReport";
      btnDontReport.Size = new Size(78,23);
      btnDontReport.TabIndex = 1;
      btnDontReport.Text = "Don't Report";
      btnDontReport.UseVisualStyleBackColor = true;
      btnDontReport.Click += new EventHandler(btnDontReport_Click);
      // btnReportError
      btnReportError.AutoSize = true;
      btnReportError.Location = new Point(-1,7);
      btnReportError.Margin = new Padding(2,2,2,2);
      btnReportError.Name = "btnReportError";
      btnReportError.Size = new Size(102,23);
      btnReportError.TabIndex = 0;
      btnReportError.Text = "Report This Error";
      btnReportError.UseVisualStyleBackColor = true;
      btnReportError.Click += new EventHandler(btnReportError_Click);
      // borderedControl1
      borderedControl1.BackColor = SystemColors.Info;
      borderedControl1.BorderColor = SystemColors.ControlDark;
      borderedControl1.BorderRadius = 10;
      borderedControl1.BorderStyle = Brinotro.Windows.Forms.ControlBorderStyle.Round;
      borderedControl1.BorderWidth = 1;
      borderedControl1.Controls.Add(txtExceptionText);
      borderedControl1.Controls.Add(pictError);
      borderedControl1.Controls.Add(lblNotice);
      borderedControl1.Dock = DockStyle.Top;
      borderedControl1.GradientAngle = 0f;
      borderedControl1.GradientEndColor = SystemColors.ControlLightLight;
      borderedControl1.GradientStartColor = SystemColors.ControlDarkDark;
      borderedControl1.IsGradientBackground = false;
      borderedControl1.Location = new Point(5,5);
      borderedControl1.Margin = new Padding(2,2,2,2);
      borderedControl1.Name = "borderedControl1";
      borderedControl1.Size = new Size(378,146);
      borderedControl1.TabIndex = 4;
      borderedControl1.Text = "borderedControl1";
      // txtExceptionText
      txtExceptionText.BackColor = SystemColors.Info;
      txtExceptionText.BorderStyle = System.Windows.Forms.BorderStyle.None;
      txtExceptionText.ForeColor = Color.Red;
      txtExceptionText.Location = new Point(8,80);
      txtExceptionText.Margin = new Padding(2,2,2,2);
      txtExceptionText.Multiline = true;
      txtExceptionText.Name = "txtExceptionText";
      txtExceptionText.ReadOnly = true;
      txtExceptionText.Size = new Size(362,29);
      txtExceptionText.TabIndex = 5;
      // pictError
      pictError.Image = (Image)resources.GetObject("pictError.Image");
      pictError.Location = new Point(8,7);
      pictError.Margin = new Padding(2,2,2,2);
      pictError.Name = "pictError";
      pictError.Size = new Size(48,48);
      pictError.TabIndex = 3;
      pictError.TabStop = false;
      // lblNotice
      lblNotice.Location = new Point(69,6);
      lblNotice.Margin = new Padding(2,0,2,0);
      lblNotice.Name = "lblNotice";
      lblNotice.Size = new Size(297,74);
      lblNotice.TabIndex = 2;
      lblNotice.Text = resources.GetString("lblNotice.Text");
      // lblUserDescription
      lblUserDescription.Dock = DockStyle.Top;
      lblUserDescription.Location = new Point(5,151);
      lblUserDescription.Margin = new Padding(2,0,2,0);
      lblUserDescription.Name = "lblUserDescription";
      lblUserDescription.Size = new Size(378,25);
      lblUserDescription.TabIndex = 5;
      lblUserDescription.Text = "Please enter a description of how this error occurred:";
      lblUserDescription.TextAlign = ContentAlignment.MiddleLeft;
      // txtUserDescription
      txtUserDescription.AcceptsReturn = true;
      txtUserDescription.Dock = DockStyle.Fill;
      txtUserDescription.Location = new Point(5,176);
      txtUserDescription.Margin = new Padding(2,2,2,2);
      txtUserDescription.Multiline = true;
      txtUserDescription.Name = "txtUserDescription";
      txtUserDescription.Size = new Size(378,107);
      txtUserDescription.TabIndex = 6;
      // ExceptionReportDialog
      AcceptButton = btnReportError;
      AutoScaleMode = AutoScaleMode.None;
      CancelButton = btnDontReport;
      ClientSize = new Size(388,320);
      Controls.Add(txtUserDescription);
      Controls.Add(lblUserDescription);
      Controls.Add(pnlBottom);
      Controls.Add(borderedControl1);
      Font = new Font("Tahoma",8.25f,FontStyle.Regular,GraphicsUnit.Point,((byte)(0)));
      FormBorderStyle = FormBorderStyle.FixedSingle;
      Margin = new Padding(2,2,2,2);
      Name = "ExceptionReportDialog";
      Padding = new Padding(5,5,5,5);
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterScreen;
      Text = "Application Error ";
      pnlBottom.ResumeLayout(false);
      pnlBottom.PerformLayout();
      pnlBottomRight.ResumeLayout(false);
      pnlBottomRight.PerformLayout();
      borderedControl1.ResumeLayout(false);
      borderedControl1.PerformLayout();
      ((ISupportInitialize)pictError).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
