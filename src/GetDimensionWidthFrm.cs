using System.Drawing;
using System.Windows.Forms;

namespace RagsDesigner
{
    public class GetDimensionWidthFrm : Form
    {
        private Label label1;

        /// <summary>
        /// Public so the caller reads the column count: 1 to 100, default 2.
        /// </summary>
        public NumericUpDown udWidth;

        private Button btnOK;

        private Button btnCancel;

        public GetDimensionWidthFrm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            udWidth = new NumericUpDown();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)udWidth).BeginInit();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new Point(12, 14);
            label1.Text = "Number of columns:";
            udWidth.Location = new Point(130, 12);
            udWidth.Minimum = 1;
            udWidth.Maximum = 100;
            udWidth.Size = new Size(60, 20);
            udWidth.Value = 2;
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(34, 46);
            btnOK.Text = "OK";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(115, 46);
            btnCancel.Text = "Cancel";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(202, 81);
            Controls.Add(label1);
            Controls.Add(udWidth);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Array Width";
            ((System.ComponentModel.ISupportInitialize)udWidth).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
