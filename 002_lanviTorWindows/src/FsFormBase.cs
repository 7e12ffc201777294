/*
 * Base form with two closing behaviours that subclasses switch on: a user close can hide the form
 * instead, and Escape can set a Cancel dialog result and close it. ForceClose sets a flag that
 * skips the hide rule, so a form that hides on close can still really close; on a disposed form it
 * does nothing.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    public class FsFormBase : Form
    {
        [Browsable(false)]
        public bool HideInsteadOfClosing { get; protected set; }

        [Browsable(false)]
        public bool CloseWithEscapeKey { get; protected set; }
        
        private bool forcedClose;

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        public void ForceClose()
        {
            if (IsDisposed)
                return;

            forcedClose = true;
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only UserClosing closes turn into hides; any other close reason, such as a Windows
            // shutdown, goes through even with hiding on.
            if (HideInsteadOfClosing && 
                !forcedClose && 
                e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
                e.Cancel = true;
                return;
            }

            base.OnFormClosing(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!CloseWithEscapeKey || keyData != Keys.Escape)
                return base.ProcessCmdKey(ref msg, keyData);

            DialogResult = DialogResult.Cancel;
            Close();
            return true;
        }
    }
}
