using System;
using System.Windows.Forms;

namespace TelriRa.CoDeSysPlugin
{
    /// <summary>
    /// Closes the next modal dialog that CODESYS shows on this thread (e.g. the one a servo drive shows when it is added).
    /// </summary>
    internal class DialogCloser
    {
        public void CloseNextDialog()
        {
            // Closing waits for the next idle, because the dialog only becomes Form.ActiveForm
            // once its modal loop runs.
            Application.EnterThreadModal += OnEnterThreadModal;
        }

        private void OnEnterThreadModal(object sender, EventArgs e)
        {
            // Unsubscribing first means each call handles only one dialog.
            Application.EnterThreadModal -= OnEnterThreadModal;
            Application.Idle += OnIdle;
        }

        private void OnIdle(object sender, EventArgs e)
        {
            Application.Idle -= OnIdle;
            // A non-modal active form is left open.
            if (Form.ActiveForm is { Modal: true } dialog)
            {
                dialog.Close();
            }
        }
    }
}
