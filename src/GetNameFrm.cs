using System.Drawing;
using System.Windows.Forms;

namespace RagsDesigner
{
    public class GetNameFrm : Form
    {
        private Label lblPrompt;

        public TextBox txtEntry;

        private Button btnOK;

        private Button btnCancel;

        public GetNameFrm(string prompt)
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the label; earlier it would be null.
            lblPrompt.Text = prompt;
        }

        private void InitializeComponent()
        {
            lblPrompt = new Label();
            txtEntry = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            lblPrompt.AutoSize = true;
            lblPrompt.Location = new Point(12, 9);
            txtEntry.Location = new Point(12, 28);
            txtEntry.Size = new Size(300, 20);
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(156, 58);
            btnOK.Text = "OK";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(237, 58);
            btnCancel.Text = "Cancel";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(324, 93);
            Controls.Add(lblPrompt);
            Controls.Add(txtEntry);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Rags Designer";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
