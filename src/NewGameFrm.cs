/*
 * Modal dialog for choosing how a new game starts: blank, two rooms or four rooms, with "Blank
 * game" checked by default. Its OK and Cancel buttons close it with their DialogResult, and the
 * caller then reads the public radio buttons and the startup check box.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RagsDesigner
{
    public class NewGameFrm : Form
    {
        /// <summary>
        /// Exactly one of the three radio buttons is checked at a time, because they share a
        /// container and start with radioButton1 checked.
        /// </summary>
        public RadioButton radioButton1;

        public RadioButton radioButton2;

        public RadioButton radioButton3;

        public CheckBox checkBox1;

        private Button btnOK;

        private Button btnCancel;

        public NewGameFrm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            radioButton1 = new RadioButton();
            radioButton2 = new RadioButton();
            radioButton3 = new RadioButton();
            checkBox1 = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            radioButton1.AutoSize = true;
            radioButton1.Checked = true;
            radioButton1.Location = new Point(12, 12);
            radioButton1.Text = "Blank game";
            radioButton2.AutoSize = true;
            radioButton2.Location = new Point(12, 35);
            radioButton2.Text = "Two rooms";
            radioButton3.AutoSize = true;
            radioButton3.Location = new Point(12, 58);
            radioButton3.Text = "Four rooms";
            checkBox1.AutoSize = true;
            checkBox1.Location = new Point(12, 91);
            checkBox1.Text = "Show this dialog at startup";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(56, 120);
            btnOK.Text = "OK";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(137, 120);
            btnCancel.Text = "Cancel";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(224, 155);
            Controls.Add(radioButton1);
            Controls.Add(radioButton2);
            Controls.Add(radioButton3);
            Controls.Add(checkBox1);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "New Game";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
