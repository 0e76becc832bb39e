/*
 * Dialog that shows one label above an ActionControl filling the rest of the form, with a Close
 * button docked at the bottom.
 */
using System.Windows.Forms;

namespace RagsDesigner
{
    /// <summary>Edits the actions of one quick command.</summary>
    public class QuickCommandEditFrm : Form
    {
        public Label label1;
        public ActionControl QuickCommandActionControl;

        public QuickCommandEditFrm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            label1 = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            QuickCommandActionControl = new ActionControl { Dock = DockStyle.Fill };
            Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(QuickCommandActionControl);
            Controls.Add(label1);
            Controls.Add(btnClose);
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(720, 420);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Quick Command Actions";
        }
    }
}
