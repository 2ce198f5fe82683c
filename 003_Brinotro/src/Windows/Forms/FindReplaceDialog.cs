/*
 * Puts a dialog in front of a TextFindReplace object: the buttons pass the find and replace box
 * text to FindNext, Replace and ReplaceAll. Each checkbox copies its state into the matching
 * option on that object whenever it changes. FindItem, the text being searched, is handed straight
 * through to the search object. When the search object raises EndOfSearch, the dialog says the
 * start or end was reached unless ShowNotFoundMessages is false.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Brinotro.Windows.Forms {
  public class FindReplaceDialog : System.Windows.Forms.Form {
    private System.ComponentModel.IContainer components;
    private Button btnFindNext;
    private Button btnClose;
    private Button btnReplace;
    private Button btnReplaceAll;
    private CheckBox chkMatchWholeWords;
    private CheckBox chkMatchCase;
    private CheckBox chkSearchUp;
    private TextBox txtFindText;
    private TextBox txtReplaceWith;
    private Label lblFindText;
    private Label lblReplaceWith;
    /// <summary>
    /// One search object per dialog; the CheckedChanged handlers keep its options in step with the
    /// checkboxes.
    /// </summary>
    private TextFindReplace _findReplace = new TextFindReplace();
    private bool _showNotFoundMessages = true;
    public FindReplaceDialog() {
      InitializeComponent();
      // The anonymous handler ignores the event arguments and stays subscribed for the dialog's
      // lifetime.
      _findReplace.EndOfSearch += delegate { ShowNotFoundMessage(); };
    }
    public ITextFindItem FindItem {
      get { return _findReplace.FindItem; }
      set { _findReplace.FindItem = value; }
    }
    public bool IsMatchWholeWord {
      get { return chkMatchWholeWords.Checked; }
      // Writes to the checkbox, not the search object; the CheckedChanged handler forwards the
      // value, and only when it actually changes.
      set { chkMatchWholeWords.Checked = value; }
    }
    public bool IsMatchCase {
      get { return chkMatchCase.Checked; }
      set { chkMatchCase.Checked = value; }
    }
    public bool IsSearchUp {
      get { return chkSearchUp.Checked; }
      set { chkSearchUp.Checked = value; }
    }
    public bool ShowNotFoundMessages {
      get { return _showNotFoundMessages; }
      set { _showNotFoundMessages = value; }
    }
    public TextFindReplace FindReplace {
      get { return _findReplace; }
    }
    public void CancelReplaceAll(){
      _findReplace.Cancel();
    }
    private void btnFindNext_Click(object sender,System.EventArgs e) {
      _findReplace.FindNext(txtFindText.Text);
    }
    private void btnReplace_Click(object sender,System.EventArgs e) {
      _findReplace.Replace(txtFindText.Text,txtReplaceWith.Text);
    }
    private void btnReplaceAll_Click(object sender,System.EventArgs e) {
      _findReplace.ReplaceAll(txtFindText.Text,txtReplaceWith.Text);
    }
    private void btnClose_Click(object sender,System.EventArgs e) {
      Close();
    }
    /// <summary>
    /// The Replace buttons start disabled, and this keeps them disabled while the find box is
    /// empty.
    /// </summary>
    private void txtFindText_TextChanged(object sender,System.EventArgs e) {
      // Replacing needs text to find; the replacement may be empty, which deletes the matches,
      // or only spaces.
      btnReplace.Enabled = txtFindText.Text != "";
      btnReplaceAll.Enabled = txtFindText.Text != "";
    }
    private void chkMatchWholeWords_CheckedChanged(object sender,System.EventArgs e) {
      _findReplace.IsMatchWholeWord = chkMatchWholeWords.Checked;
    }
    private void chkMatchCase_CheckedChanged(object sender,System.EventArgs e) {
      _findReplace.IsMatchCase = chkMatchCase.Checked;
    }
    private void chkSearchUp_CheckedChanged(object sender,System.EventArgs e) {
      _findReplace.IsSearchUp = chkSearchUp.Checked;
    }
    protected void ShowNotFoundMessage() {
      if(_showNotFoundMessages) {
        // The wording follows the search object's direction at the time of the event, "beginning"
        // when searching up and "end" otherwise; passing this keeps the box in front of the
        // dialog.
        MessageBox.Show(this,"The search has reached the "+ (_findReplace.IsSearchUp ? "beginning" : "end") +" of the text.","Find Text",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
      }
    }
    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// StartPosition is Manual, so the form opens wherever the caller sets Location.
    /// </summary>
    private void InitializeComponent() {
      btnFindNext = new Button();
      btnClose = new Button();
      btnReplace = new Button();
      btnReplaceAll = new Button();
      chkMatchWholeWords = new CheckBox();
      chkMatchCase = new CheckBox();
      chkSearchUp = new CheckBox();
      txtFindText = new TextBox();
      txtReplaceWith = new TextBox();
      lblFindText = new Label();
      lblReplaceWith = new Label();
      SuspendLayout();
      // btnFindNext
      btnFindNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnFindNext.AutoSize = true;
      btnFindNext.Location = new Point(51,114);
      btnFindNext.Margin = new Padding(2,2,2,2);
      btnFindNext.Name = "btnFindNext";
      btnFindNext.Size = new Size(63,23);
      btnFindNext.TabIndex = 7;
      btnFindNext.Text = "&Find Next";
      btnFindNext.UseVisualStyleBackColor = true;
      btnFindNext.Click += new System.EventHandler(btnFindNext_Click);
      // btnClose
      btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnClose.AutoSize = true;
      btnClose.DialogResult = DialogResult.Cancel;
      btnClose.Location = new Point(255,114);
      btnClose.Margin = new Padding(2,2,2,2);
      btnClose.Name = "btnClose";
      btnClose.Size = new Size(60,23);
      btnClose.TabIndex = 10;
      btnClose.Text = "Close";
      btnClose.UseVisualStyleBackColor = true;
      btnClose.Click += new System.EventHandler(btnClose_Click);
      // btnReplace
      btnReplace.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnReplace.AutoSize = true;
      btnReplace.Enabled = false;
      btnReplace.Location = new Point(118,114);
      btnReplace.Margin = new Padding(2,2,2,2);
      btnReplace.Name = "btnReplace";
      btnReplace.Size = new Size(60,23);
      btnReplace.TabIndex = 8;
      btnReplace.Text = "&Replace";
      btnReplace.UseVisualStyleBackColor = true;
      btnReplace.Click += new System.EventHandler(btnReplace_Click);
      // btnReplaceAll
      btnReplaceAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnReplaceAll.AutoSize = true;
      btnReplaceAll.Enabled = false;
      btnReplaceAll.Location = new Point(182,114);
      btnReplaceAll.Margin = new Padding(2,2,2,2);
      btnReplaceAll.Name = "btnReplaceAll";
      btnReplaceAll.Size = new Size(69,23);
      btnReplaceAll.TabIndex = 9;
      btnReplaceAll.Text = "Replace &All";
      btnReplaceAll.UseVisualStyleBackColor = true;
      btnReplaceAll.Click += new System.EventHandler(btnReplaceAll_Click);
      // chkMatchWholeWords
      chkMatchWholeWords.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      chkMatchWholeWords.AutoSize = true;
      chkMatchWholeWords.Location = new Point(89,59);
      chkMatchWholeWords.Margin = new Padding(2,2,2,2);
      chkMatchWholeWords.Name = "chkMatchWholeWords";
      chkMatchWholeWords.Size = new Size(113,17);
      chkMatchWholeWords.TabIndex = 4;
      chkMatchWholeWords.Text = "Match &whole word";
      chkMatchWholeWords.UseVisualStyleBackColor = true;
      chkMatchWholeWords.CheckedChanged += new System.EventHandler(chkMatchWholeWords_CheckedChanged);
      // chkMatchCase
      chkMatchCase.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      chkMatchCase.AutoSize = true;
      chkMatchCase.Location = new Point(89,80);
      chkMatchCase.Margin = new Padding(2,2,2,2);
      chkMatchCase.Name = "chkMatchCase";
      chkMatchCase.Size = new Size(80,17);
      chkMatchCase.TabIndex = 5;
      chkMatchCase.Text = "Match &case";
      chkMatchCase.UseVisualStyleBackColor = true;
      chkMatchCase.CheckedChanged += new System.EventHandler(chkMatchCase_CheckedChanged);
      // chkSearchUp
      chkSearchUp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      chkSearchUp.AutoSize = true;
      chkSearchUp.Location = new Point(220,59);
      chkSearchUp.Margin = new Padding(2,2,2,2);
      chkSearchUp.Name = "chkSearchUp";
      chkSearchUp.Size = new Size(74,17);
      chkSearchUp.TabIndex = 6;
      chkSearchUp.Text = "Search &up";
      chkSearchUp.UseVisualStyleBackColor = true;
      chkSearchUp.CheckedChanged += new System.EventHandler(chkSearchUp_CheckedChanged);
      // txtFindText
      txtFindText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      txtFindText.Location = new Point(89,9);
      txtFindText.Margin = new Padding(2,2,2,2);
      txtFindText.Name = "txtFindText";
      txtFindText.Size = new Size(226,21);
      txtFindText.TabIndex = 1;
      txtFindText.TextChanged += new System.EventHandler(txtFindText_TextChanged);
      // txtReplaceWith
      txtReplaceWith.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      txtReplaceWith.Location = new Point(89,34);
      txtReplaceWith.Margin = new Padding(2,2,2,2);
      txtReplaceWith.Name = "txtReplaceWith";
      txtReplaceWith.Size = new Size(226,21);
      txtReplaceWith.TabIndex = 3;
      // lblFindText
      lblFindText.AutoSize = true;
      lblFindText.Location = new Point(6,11);
      lblFindText.Margin = new Padding(2,0,2,0);
      lblFindText.Name = "lblFindText";
      lblFindText.Size = new Size(54,13);
      lblFindText.TabIndex = 0;
      lblFindText.Text = "Find &text:";
      // lblReplaceWith
      lblReplaceWith.AutoSize = true;
      lblReplaceWith.Location = new Point(6,37);
      lblReplaceWith.Margin = new Padding(2,0,2,0);
      lblReplaceWith.Name = "lblReplaceWith";
      lblReplaceWith.Size = new Size(72,13);
      lblReplaceWith.TabIndex = 2;
      lblReplaceWith.Text = "R&eplace with:";
      // FindReplaceDialog
      AcceptButton = btnFindNext;
      AutoScaleDimensions = new SizeF(96f,96f);
      AutoScaleMode = AutoScaleMode.Dpi;
      CancelButton = btnClose;
      ClientSize = new Size(321,144);
      Controls.Add(lblReplaceWith);
      Controls.Add(lblFindText);
      Controls.Add(txtReplaceWith);
      Controls.Add(txtFindText);
      Controls.Add(chkSearchUp);
      Controls.Add(chkMatchCase);
      Controls.Add(chkMatchWholeWords);
      Controls.Add(btnReplaceAll);
      Controls.Add(btnReplace);
      Controls.Add(btnClose);
      Controls.Add(btnFindNext);
      Font = new Font("Tahoma",8.25f,FontStyle.Regular,GraphicsUnit.Point,((byte)(0)));
      FormBorderStyle = FormBorderStyle.FixedSingle;
      Margin = new Padding(2,2,2,2);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "FindReplaceDialog";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      Text = "Find and Replace";
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
