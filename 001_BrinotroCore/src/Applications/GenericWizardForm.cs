/*
 * Hosts a handler's pages in pnlPage. The constructor fills the header from the handler, passes
 * the form to the handler's Initialize, then shows the first page. Next lets BeforeNext
 * subscribers cancel, then has the page validate, then either pushes the page onto the history and
 * shows the next one or closes with OK. Back pops the history, and Cancel closes with Cancel after
 * BeforeCancel. The button texts and enabled states are reset each time a page is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Brinotro.Core.Properties;

namespace Brinotro.Core.Applications
{
    /// <summary>
    /// The wizard host: shows a handler's pages one at a time, with Back, Next and Cancel. Pages
    /// that were shown stay alive, so Back returns to what was typed on them.
    /// </summary>
    public partial class GenericWizardForm : Form, IGenericWizard
    {
        private IGenericWizardHandler _handler;
        private IGenericWizardPage _currentPage;
        /// <summary>
        /// Pages left by Next, the latest on top; a non-empty stack is what enables Back.
        /// </summary>
        private Stack<IGenericWizardPage> _history = new Stack<IGenericWizardPage>();

        public GenericWizardForm(IGenericWizardHandler handler)
        {
            InitializeComponent();
            _handler = handler;
            Text = handler.Title;
            lblTitle.Text = handler.Title;
            lblDescription.Text = handler.Description;
            pictWizardImage.Image = (handler.SupportsWizardImage && handler.WizardImage != null) ? handler.WizardImage : Resources.GenericWizardDefaultImage;
            btnHelp.Visible = handler.ShowHelp;

            // Initialize runs before GetFirstPage, so the handler holds the wizard before any page
            // is shown.
            _handler.Initialize(this);
            ShowPage(_handler.GetFirstPage());
        }

        /// <summary>
        /// The page on show.
        /// </summary>
        public IGenericWizardPage CurrentPage
        {
            get { return _currentPage; }
        }

        private void ShowPage(IGenericWizardPage page)
        {
            _currentPage = page;
            // Clear detaches the old page's control without disposing it, which keeps its typed
            // values for Back.
            pnlPage.Controls.Clear();
            page.Control.Dock = DockStyle.Fill;
            pnlPage.Controls.Add(page.Control);

            // For example, a page with no text of its own and ExpectMorePages false gets
            // "&Finish".
            btnNext.Text = page.NextButtonText ?? (page.ExpectMorePages ? "&Next >" : "&Finish");
            btnBack.Text = page.BackButtonText ?? "< &Back";
            btnCancel.Text = page.CancelButtonText ?? "Cancel";
            BackEnabled = _history.Count > 0;
            NextEnabled = true;
            CancelEnabled = true;

            // Runs after the button states are reset, so a page can change them here and the
            // change stays.
            page.PageLoadedNotification();
        }

        private static bool Raise(CancelEventHandler handler, object sender)
        {
            CancelEventArgs e = new CancelEventArgs();
            if (handler != null)
                handler(sender, e);
            // True when no subscriber set Cancel, and also when there are no subscribers.
            return !e.Cancel;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            if (!Raise(BeforeNext, this))
                return;

            try
            {
                // A false result or an exception keeps the user on this page; the exception's
                // message is shown first.
                if (!_currentPage.Validate())
                    return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A last page is never asked for a next page, and a null next page also ends the
            // wizard.
            IGenericWizardPage next = _currentPage.ExpectMorePages ? _currentPage.GetNextPage() : null;
            if (next == null)
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            _history.Push(_currentPage);
            ShowPage(next);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // With an empty history Back does nothing and BeforeBack is not raised.
            if (_history.Count == 0 || !Raise(BeforeBack, this))
                return;
            ShowPage(_history.Pop());
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (!Raise(BeforeCancel, this))
                return;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            _handler.DoHelp();
        }

        #region IGenericWizard Members

        public bool NextEnabled
        {
            get { return btnNext.Enabled; }
            set { btnNext.Enabled = value; }
        }

        public bool BackEnabled
        {
            get { return btnBack.Enabled; }
            set { btnBack.Enabled = value; }
        }

        public bool CancelEnabled
        {
            get { return btnCancel.Enabled; }
            set { btnCancel.Enabled = value; }
        }

        public event CancelEventHandler BeforeNext;
        public event CancelEventHandler BeforeBack;
        public event CancelEventHandler BeforeCancel;

        #endregion
    }
}
