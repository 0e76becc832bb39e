using System.Drawing;
using System.Windows.Forms;

namespace RagsDesigner
{
    public class ExportXMLSelectionFrm : Form
    {
        public CheckBox cbRooms;

        public CheckBox cbCharacters;

        public CheckBox cbObjects;

        public CheckBox cbVariables;

        public CheckBox cbTimers;

        public CheckBox cbStatusBarItems;

        public CheckBox cbPlayer;

        public CheckBox cbImages;

        private Button btnOK;

        private Button btnCancel;

        public ExportXMLSelectionFrm()
        {
            InitializeComponent();
        }

        private CheckBox AddBox(string text, int y)
        {
            CheckBox cb = new CheckBox();
            cb.AutoSize = true;
            cb.Checked = true;
            cb.Location = new Point(12, y);
            cb.Text = text;
            Controls.Add(cb);
            return cb;
        }

        private void InitializeComponent()
        {
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            cbRooms = AddBox("Rooms", 12);
            cbCharacters = AddBox("Characters", 35);
            cbObjects = AddBox("Objects", 58);
            cbVariables = AddBox("Variables", 81);
            cbTimers = AddBox("Timers", 104);
            cbStatusBarItems = AddBox("Status bar items", 127);
            cbPlayer = AddBox("Player", 150);
            cbImages = AddBox("Images", 173);
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(36, 206);
            btnOK.Text = "OK";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(117, 206);
            btnCancel.Text = "Cancel";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(204, 241);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Export XML";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
