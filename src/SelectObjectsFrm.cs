/*
 * Lists the given items in a public list box where Shift and Ctrl pick several at once. OK and
 * Cancel close the dialog with their matching results.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RagsDesigner
{
    public class SelectObjectsFrm : Form
    {
        public ListBox lbObjectsToAdd;

        private Button btnOK;

        private Button btnCancel;

        public SelectObjectsFrm(ref ArrayList items)
        {
            InitializeComponent();
            lbObjectsToAdd.Items.AddRange(items.ToArray());
        }

        private void InitializeComponent()
        {
            lbObjectsToAdd = new ListBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            lbObjectsToAdd.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbObjectsToAdd.Location = new Point(12, 12);
            lbObjectsToAdd.SelectionMode = SelectionMode.MultiExtended;
            lbObjectsToAdd.Size = new Size(260, 225);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(116, 246);
            btnOK.Text = "OK";
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(197, 246);
            btnCancel.Text = "Cancel";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(284, 281);
            Controls.Add(lbObjectsToAdd);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Objects";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
