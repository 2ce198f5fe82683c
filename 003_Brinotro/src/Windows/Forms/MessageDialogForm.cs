/*
 * A message box form that callers fill in through properties: message text, an icon, up to three
 * buttons set by type or by custom text, and an optional checkbox. Each button keeps a
 * MessageDialogButtons type. Clicking a button stores that type in SelectedButtonType and closes
 * the form. Buttons are aligned from buttonThree leftward, so any change of button text or type
 * repositions them. Setting Message or ShowCheckbox re-measures the text and resizes the label,
 * the form and the rows below it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Brinotro.Windows.Forms {
	internal class MessageDialogForm : System.Windows.Forms.Form {
		private MessageDialogButtons _buttonOneType;
		private MessageDialogButtons _buttonTwoType;
		/// <summary>
		/// Defaults to OK to match buttonThree, which the designer leaves visible with the text
		/// "OK". The other two fields keep the enum default, and their buttons start hidden.
		/// </summary>
		private MessageDialogButtons _buttonThreeType = MessageDialogButtons.OK;
		/// <summary>
		/// Only CloseDialog sets this, so it keeps its default if the form is closed without one of
		/// the three buttons.
		/// </summary>
		private MessageDialogButtons _selectedButtonType;
		private MessageDialogIcon _messageIcon;
		/// <summary>
		/// LayoutDialog reads this field rather than chkOption.Visible, so the layout follows the
		/// value last passed to ShowCheckbox.
		/// </summary>
		private bool _checkboxVisible;
		private System.Windows.Forms.Button buttonOne;
		private System.Windows.Forms.Button buttonTwo;
		private System.Windows.Forms.Button buttonThree;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.CheckBox chkOption;
		private System.Windows.Forms.PictureBox pictBox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components = null;

		public MessageDialogForm() {
			InitializeComponent();
		}

		public MessageDialogButtons SelectedButtonType {
			get {
				return _selectedButtonType;
			}
		}

		public string ButtonOneText {
			get {
				return buttonOne.Text;
			}
			set {
				// The buttons are AutoSize, so new text can change a button's width; the buttons
				// to its left are moved to keep the 6-pixel gaps.
				if (buttonOne.Text != value) {
					buttonOne.Text = value;
					RepositionButtons();
				}
			}
		}
		public MessageDialogButtons ButtonOneType {
			get {
				return _buttonOneType;
			}
			set {
				if (value != _buttonOneType) {
					_buttonOneType = value;
					SetButtonTextForType(buttonOne, _buttonOneType);
				}
			}
		}

		public string ButtonTwoText {
			get {
				return buttonTwo.Text;
			}
			set {
				if (buttonTwo.Text != value) {
					buttonTwo.Text = value;
					RepositionButtons();
				}
			}
		}

		public MessageDialogButtons ButtonTwoType {
			get {
				return _buttonTwoType;
			}
			set {
				if (value != _buttonTwoType) {
					_buttonTwoType = value;
					SetButtonTextForType(buttonTwo, _buttonTwoType);
				}
			}
		}

		public string ButtonThreeText {
			get {
				return buttonThree.Text;
			}
			set {
				if (buttonThree.Text != value) {
					buttonThree.Text = value;
					RepositionButtons();
				}
			}
		}

		public MessageDialogButtons ButtonThreeType {
			get {
				return _buttonThreeType;
			}
			set {
				if (value != _buttonThreeType) {
					_buttonThreeType = value;
					SetButtonTextForType(buttonThree, _buttonThreeType);
				}
			}
		}

		public string Message {
			get {
				return lblMessage.Text;
			}
			set {
				lblMessage.Text = value;
				LayoutDialog();
			}
		}

		public bool ShowCheckbox {
			get {
				return chkOption.Visible;
			}
			set {
				_checkboxVisible = value;
				chkOption.Visible = _checkboxVisible;
				LayoutDialog();
			}
		}

		public bool CheckboxChecked {
			get {
				return chkOption.Checked;
			}
			set {
				chkOption.Checked = value;
			}
		}

		public string CheckboxText {
			get {
				return chkOption.Text;
			}
			set {
				chkOption.Text = value;
			}
		}

		public MessageDialogIcon MessageIcon {
			get {
				return _messageIcon;
			}
			set {
				if (value != _messageIcon) {
					_messageIcon = value;

					// The Icon(Type, string) constructor looks up this name as an embedded
					// resource scoped to the namespace of MessageDialogForm. No maps to none.ico,
					// while None clears the picture.
					string imageName = @"Resources.Icons.";
					switch (_messageIcon) {
						case MessageDialogIcon.Error:
							imageName += "error.ico";
							break;
						case MessageDialogIcon.Help:
							imageName += "help.ico";
							break;
						case MessageDialogIcon.Info:
							imageName += "INFO.ICO";
							break;
						case MessageDialogIcon.No:
							imageName += "none.ico";
							break;
						case MessageDialogIcon.None:
							imageName = null;
							break;
						case MessageDialogIcon.Question:
							imageName += "question.ico";
							break;
						case MessageDialogIcon.Security:
							imageName += "security.ico";
							break;
						case MessageDialogIcon.Warning:
							imageName += "warning.ico";
							break;
					}
					
					if (imageName != null) {
						System.Drawing.Icon icon = new System.Drawing.Icon(typeof(MessageDialogForm), imageName);
						 
						pictBox.Image = icon.ToBitmap();
					} else {
						pictBox.Image = null;
					}
				}
			}
		}

		protected void LayoutDialog() {
			using (Graphics g = this.CreateGraphics()) {
				// Measuring against a 600-pixel width makes long messages wrap at that width,
				// which bounds the width of the dialog.
				StringFormat stringFormat = new StringFormat(StringFormatFlags.LineLimit
					| StringFormatFlags.NoClip 
					| StringFormatFlags.MeasureTrailingSpaces);

				stringFormat.LineAlignment = StringAlignment.Near;
				stringFormat.Trimming = StringTrimming.None;
		
				SizeF size = g.MeasureString(lblMessage.Text, lblMessage.Font, 600, stringFormat);
				// This is a rough line count from the height divided by the font's point size. For
				// example, a height of 39 with size 8.25 gives 4, so the label gets 39 + 8 = 47
				// pixels of height.
				int lines = (int) (size.Height / lblMessage.Font.Size);

				lblMessage.Size = new Size((int) size.Width + 4, (int) size.Height + 2 * lines);
				// The form gets 9 pixels beyond the label's right edge, with a floor of 310. A
				// 200-wide measurement gives a label width of 204, so the right edge is 66 + 204 =
				// 270 and 279 rises to 310.
				this.Width = Math.Max(lblMessage.Bounds.Right + 9, 310);

				if (_checkboxVisible) {
					// The client height stacks the label, an 8-pixel gap, the checkbox, an 8-pixel
					// gap, the button row and a 9-pixel bottom margin, with a minimum of 140. The
					// button row sits above the checkbox.
					ClientSize = new Size(ClientSize.Width, Math.Max(lblMessage.Bounds.Bottom + 8 + chkOption.Height + 8 + buttonOne.Height + 9, 140));

					chkOption.Top = ClientSize.Height - (chkOption.Height + 9);
					buttonOne.Top = chkOption.Top - (buttonOne.Height + 8);
					buttonTwo.Top = buttonOne.Top;
					buttonThree.Top = buttonOne.Top;
				} else {
					// Without the checkbox, a label bottom of 54 gives 54 + 8 + 23 + 9 = 94, so
					// the 125 minimum applies.
					ClientSize = new Size(ClientSize.Width, Math.Max(lblMessage.Bounds.Bottom + 8 + buttonOne.Height + 9, 125));

					buttonOne.Top = ClientSize.Height - (buttonOne.Height + 9);
					buttonTwo.Top = buttonOne.Top;
					buttonThree.Top = buttonOne.Top;
				}
			}
		}

		/// <summary>
		/// None empties the text and hides the button. A type with no case leaves the text
		/// unchanged.
		/// </summary>
		protected void SetButtonTextForType(System.Windows.Forms.Button button, MessageDialogButtons buttonType) {
			switch (buttonType) {
				case MessageDialogButtons.None:
					button.Text = "";
					break;
				case MessageDialogButtons.OK:
					button.Text = "&OK";
					break;
				case MessageDialogButtons.Yes:
					button.Text = "&Yes";
					break;
				case MessageDialogButtons.No:
					button.Text = "&No";
					break;
				case MessageDialogButtons.Cancel:
					button.Text = "&Cancel";
					break;
				case MessageDialogButtons.Ignore:
					button.Text = "&Ignore";
					break;
				case MessageDialogButtons.Retry:
					button.Text = "&Retry";
					break;
				case MessageDialogButtons.Abort:
					button.Text = "&Abort";
					break;
				default:
					break;
			}

			button.Visible = (buttonType != MessageDialogButtons.None);

			RepositionButtons();
		}

		private void RepositionButtons() {
			// buttonThree's Left never changes here; the other two are placed to its left. Hidden
			// buttons still keep their slots. For example, buttonThree at 214 with 60-wide buttons
			// puts buttonTwo at 148 and buttonOne at 82.
			buttonTwo.Left = buttonThree.Left - (buttonTwo.Width + 6);
			buttonOne.Left = buttonTwo.Left - (buttonOne.Width + 6);
		}

		protected void CloseDialog(MessageDialogButtons selectedButton) {
			// The choice is stored before Close, so the caller can read SelectedButtonType once
			// the form has closed.
			_selectedButtonType = selectedButton;
			this.Close();
		}

		private void buttonOne_Click(object sender, System.EventArgs e) {
			this.CloseDialog(_buttonOneType);
		}

		private void buttonTwo_Click(object sender, System.EventArgs e) {
			this.CloseDialog(_buttonTwoType);
		}

		private void buttonThree_Click(object sender, System.EventArgs e) {
			this.CloseDialog(_buttonThreeType);
		}

		#region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.buttonOne = new System.Windows.Forms.Button();
			this.buttonTwo = new System.Windows.Forms.Button();
			this.buttonThree = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			this.chkOption = new System.Windows.Forms.CheckBox();
			this.pictBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictBox)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOne
			// 
			this.buttonOne.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonOne.AutoSize = true;
			this.buttonOne.Location = new System.Drawing.Point(86, 63);
			this.buttonOne.Margin = new System.Windows.Forms.Padding(2);
			this.buttonOne.Name = "buttonOne";
			this.buttonOne.Size = new System.Drawing.Size(60, 23);
			this.buttonOne.TabIndex = 0;
			this.buttonOne.Text = "button1";
			this.buttonOne.UseVisualStyleBackColor = true;
			this.buttonOne.Visible = false;
			this.buttonOne.Click += new System.EventHandler(this.buttonOne_Click);
			// 
			// buttonTwo
			// 
			this.buttonTwo.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonTwo.AutoSize = true;
			this.buttonTwo.Location = new System.Drawing.Point(150, 63);
			this.buttonTwo.Margin = new System.Windows.Forms.Padding(2);
			this.buttonTwo.Name = "buttonTwo";
			this.buttonTwo.Size = new System.Drawing.Size(60, 23);
			this.buttonTwo.TabIndex = 1;
			this.buttonTwo.Text = "button2";
			this.buttonTwo.UseVisualStyleBackColor = true;
			this.buttonTwo.Visible = false;
			this.buttonTwo.Click += new System.EventHandler(this.buttonTwo_Click);
			// 
			// buttonThree
			// 
			this.buttonThree.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.buttonThree.AutoSize = true;
			this.buttonThree.Location = new System.Drawing.Point(214, 63);
			this.buttonThree.Margin = new System.Windows.Forms.Padding(2);
			this.buttonThree.Name = "buttonThree";
			this.buttonThree.Size = new System.Drawing.Size(60, 23);
			this.buttonThree.TabIndex = 2;
			this.buttonThree.Text = "OK";
			this.buttonThree.UseVisualStyleBackColor = true;
			this.buttonThree.Click += new System.EventHandler(this.buttonThree_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(66, 7);
			this.lblMessage.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(206, 50);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "The dialog message goes here";
			this.lblMessage.UseMnemonic = false;
			// 
			// chkOption
			// 
			this.chkOption.AutoSize = true;
			this.chkOption.Location = new System.Drawing.Point(8, 93);
			this.chkOption.Margin = new System.Windows.Forms.Padding(2);
			this.chkOption.Name = "chkOption";
			this.chkOption.Size = new System.Drawing.Size(196, 17);
			this.chkOption.TabIndex = 4;
			this.chkOption.Text = "Please don\'t ask this question again";
			this.chkOption.UseVisualStyleBackColor = true;
			this.chkOption.Visible = false;
			// 
			// pictBox
			// 
			this.pictBox.Location = new System.Drawing.Point(8, 7);
			this.pictBox.Margin = new System.Windows.Forms.Padding(2);
			this.pictBox.Name = "pictBox";
			this.pictBox.Size = new System.Drawing.Size(48, 48);
			this.pictBox.TabIndex = 5;
			this.pictBox.TabStop = false;
			// 
			// MessageDialogForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(281, 114);
			this.Controls.Add(this.pictBox);
			this.Controls.Add(this.chkOption);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.buttonThree);
			this.Controls.Add(this.buttonTwo);
			this.Controls.Add(this.buttonOne);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MessageDialogForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pictBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
