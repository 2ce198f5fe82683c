/*
 * Shows a modal message box built on MessageDialogForm and returns the button type the user chose.
 * Each overload fills in defaults and forwards to a fuller one, ending at the thirteen-argument
 * overload, which is the only one that creates the form. A MessageDialogButtonSet is first turned
 * into three button-slot types, and optional per-slot texts override the form's labels. The
 * checkbox state travels both ways through a ref parameter: the value passed in sets the box, and
 * the value after closing is written back.
 */
using System.Windows.Forms;

namespace Brinotro.Windows.Forms
{
    public class MessageDialog
    {
        /// <summary>
        /// Puts OK in slot one with no icon, whereas the icon overload below puts OK in slot three.
        /// </summary>
        public static MessageDialogButtons ShowMessage(IWin32Window owner, string caption, string message)
        {
            return ShowMessage(owner, caption, message, MessageDialogButtons.OK, MessageDialogButtons.None, MessageDialogButtons.None, MessageDialogIcon.None);
        }

        public static MessageDialogButtons ShowMessage(IWin32Window owner, string caption, string message, MessageDialogIcon icon)
        {
            return ShowMessage(owner, caption, message, MessageDialogButtons.None, MessageDialogButtons.None, MessageDialogButtons.OK, icon);
        }

        public static MessageDialogButtons ShowMessage(IWin32Window owner, string caption, string message, MessageDialogButtonSet buttonSet, MessageDialogIcon icon)
        {
            // The ref argument needs a variable; the checkbox is hidden, and its value after
            // closing is dropped.
            bool checkboxChecked = false;
            return ShowMessage(owner, caption, message, buttonSet, icon, false, "", ref checkboxChecked);
        }

        public static MessageDialogButtons ShowMessage(IWin32Window owner, string caption, string message, MessageDialogButtonSet buttonSet, MessageDialogIcon icon, bool showCheckbox, string checkboxText, ref bool checkboxChecked)
        {
            MessageDialogButtons buttonOne = MessageDialogButtons.None;
            MessageDialogButtons buttonTwo = MessageDialogButtons.None;
            MessageDialogButtons buttonThree = MessageDialogButtons.None;
            // Sets are filled from slot three backwards, so the last button of each set lands in
            // slot three: OKCancel leaves slot one None, puts OK in slot two and Cancel in slot
            // three.
            switch (buttonSet)
            {
                case MessageDialogButtonSet.OK:
                    buttonThree = MessageDialogButtons.OK;
                    break;
                case MessageDialogButtonSet.AbortRetryIgnore:
                    buttonOne = MessageDialogButtons.Abort;
                    buttonTwo = MessageDialogButtons.Retry;
                    buttonThree = MessageDialogButtons.Ignore;
                    break;
                case MessageDialogButtonSet.OKCancel:
                    buttonTwo = MessageDialogButtons.OK;
                    buttonThree = MessageDialogButtons.Cancel;
                    break;
                case MessageDialogButtonSet.RetryIgnore:
                    buttonTwo = MessageDialogButtons.Retry;
                    buttonThree = MessageDialogButtons.Ignore;
                    break;
                case MessageDialogButtonSet.YesNo:
                    buttonTwo = MessageDialogButtons.Yes;
                    buttonThree = MessageDialogButtons.No;
                    break;
                case MessageDialogButtonSet.YesNoCancel:
                    buttonOne = MessageDialogButtons.Yes;
                    buttonTwo = MessageDialogButtons.No;
                    buttonThree = MessageDialogButtons.Cancel;
                    break;
                // An unlisted set leaves all three slots None.
                default:
                    break;
            }
            return ShowMessage(owner, caption, message, buttonOne, buttonTwo, buttonThree, icon, showCheckbox, checkboxText, ref checkboxChecked);
        }

        public static MessageDialogButtons ShowMessage(IWin32Window owner, string caption, string message, MessageDialogButtons buttonOne, MessageDialogButtons buttonTwo, MessageDialogButtons buttonThree, MessageDialogIcon icon)
        {
            bool checkboxChecked = false;
            return ShowMessage(owner, caption, message, buttonOne, buttonTwo, buttonThree, icon, false, "", ref checkboxChecked);
        }

        public static MessageDialogButtons ShowMessage(IWin32Window owner, string caption, string message, MessageDialogButtons buttonOne, MessageDialogButtons buttonTwo, MessageDialogButtons buttonThree, MessageDialogIcon icon, bool showCheckbox, string checkboxText, ref bool checkboxChecked)
        {
            // Null texts leave each button's text as the form has it.
            return ShowMessage(owner, caption, message, buttonOne, null, buttonTwo, null, buttonThree, null, icon, showCheckbox, checkboxText, ref checkboxChecked);
        }

        public static MessageDialogButtons ShowMessage(IWin32Window owner, string caption, string message, MessageDialogButtons buttonOne, string buttonOneText, MessageDialogButtons buttonTwo, string buttonTwoText, MessageDialogButtons buttonThree, string buttonThreeText, MessageDialogIcon icon, bool showCheckbox, string checkboxText, ref bool checkboxChecked)
        {
            // The form is disposed once the method returns, with its answers read.
            using MessageDialogForm md = new MessageDialogForm();
            md.Text = caption;
            md.Message = message;
            md.ButtonOneType = buttonOne;
            // Only a non-null text is assigned; a null leaves ButtonOneText as the form holds it
            // after the type has been set.
            if (buttonOneText != null) { md.ButtonOneText = buttonOneText; }
            md.ButtonTwoType = buttonTwo;
            if (buttonTwoText != null) { md.ButtonTwoText = buttonTwoText; }
            md.ButtonThreeType = buttonThree;
            if (buttonThreeText != null) { md.ButtonThreeText = buttonThreeText; }
            md.ShowCheckbox = showCheckbox;
            md.CheckboxText = checkboxText;
            md.CheckboxChecked = checkboxChecked;
            md.MessageIcon = icon;
            // ShowDialog blocks until the form closes; only then are the checkbox state and the
            // chosen button read back.
            md.ShowDialog(owner);
            checkboxChecked = md.CheckboxChecked;
            // Returns the button type the form recorded as selected, not a DialogResult.
            return md.SelectedButtonType;
        }
    }
}
