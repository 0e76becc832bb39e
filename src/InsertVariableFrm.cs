using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
    /// <summary>Picks a text token: a system token, a variable, a custom property or free text.</summary>
    public class InsertVariableFrm : Form
    {
        public TabControl tabControl1;
        public ListBox lbSysVariables;
        public ListBox lbVariables;
        public ListBox lbCustProp;
        public TextBox tbText;

        public InsertVariableFrm(ref Game game)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lbSysVariables = NewList();
            lbVariables = NewList();
            lbCustProp = NewList();
            tbText = new TextBox { Dock = DockStyle.Top };
            tabControl1 = new TabControl { Dock = DockStyle.Fill };
            tabControl1.TabPages.Add(NewPage("System", lbSysVariables));
            tabControl1.TabPages.Add(NewPage("Variables", lbVariables));
            tabControl1.TabPages.Add(NewPage("Custom Properties", lbCustProp));
            tabControl1.TabPages.Add(NewPage("Text", tbText));
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOK });
            Controls.Add(tabControl1);
            Controls.Add(buttons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(360, 320);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Insert Variable";
        }

        private ListBox NewList()
        {
            // IntegralHeight off lets the list fill its page instead of shrinking to whole rows.
            ListBox list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            // Double-clicking an item closes a modal dialog with OK; double-clicks with nothing
            // selected are ignored.
            list.DoubleClick += (s, e) =>
            {
                if (list.SelectedItem != null)
                {
                    DialogResult = DialogResult.OK;
                }
            };
            return list;
        }

        private static TabPage NewPage(string text, Control control)
        {
            TabPage page = new TabPage(text);
            page.Controls.Add(control);
            return page;
        }
    }
}
