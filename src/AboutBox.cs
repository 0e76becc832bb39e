using System.Drawing;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
    public class AboutBox : Form
    {
        private Label lblProduct;

        private Label lblVersion;

        private Label lblLicense;

        private Button btnOK;

        public AboutBox(string theArgument)
        {
            InitializeComponent();
            lblVersion.Text = "Version " + Game.ObjectVersionNumber;
            lblLicense.Text = LockData.IsLicensed(false, theArgument) ? "Registered" : "Unregistered (trial)";
        }

        private void InitializeComponent()
        {
            lblProduct = new Label();
            lblVersion = new Label();
            lblLicense = new Label();
            btnOK = new Button();
            SuspendLayout();
            lblProduct.AutoSize = true;
            lblProduct.Location = new Point(12, 12);
            lblProduct.Text = "Rags Designer";
            lblVersion.AutoSize = true;
            lblVersion.Location = new Point(12, 35);
            lblLicense.AutoSize = true;
            lblLicense.Location = new Point(12, 58);
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(137, 86);
            btnOK.Text = "OK";
            AcceptButton = btnOK;
            CancelButton = btnOK;
            ClientSize = new Size(224, 121);
            Controls.Add(lblProduct);
            Controls.Add(lblVersion);
            Controls.Add(lblLicense);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "About Rags Designer";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
