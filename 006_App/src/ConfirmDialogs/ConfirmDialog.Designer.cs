using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConfirmDialogs {
    internal partial class ConfirmDialog : Form {

        internal delegate void SetControlEvent();

        public ConfirmDialog() {
            InitializeComponent();
        }

        public void AddCenteredControl(Control control) {
            ClientSize = new Size(control.Width + 20, control.Height + 60);

            control.Left = 10;
            control.Top = 10;
            Controls.Add(control);
        }

        private void btnOk_Click(object sender, EventArgs e) {
            try {
                btnOk.Enabled = false;

                DialogResult = DialogResult.OK;
                Close();
            } catch { }
        }

        public void ReenableOkSafely(object sender, EventArgs e) {
            if (InvokeRequired) {
                BeginInvoke(new EventHandler(ReenableOkSafely), new object[]{sender, e});

            } else {

                btnOk.Enabled = true;
            }
        }
        
        private void btnCancel_Click(object sender, EventArgs e) {
            Close();
        }

        private void SettingsForm_Deactivate(object sender, EventArgs e) {
        }
    }
}
