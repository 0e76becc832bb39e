using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace RagsDesigner
{
    public class AutoSaveSettingsFrm : Form
    {
        private CheckBox cbUseAutoSave;

        private Label label1;

        private NumericUpDown udMinutes;

        private Button btnOK;

        private Button btnCancel;

        public AutoSaveSettingsFrm()
        {
            InitializeComponent();
            cbUseAutoSave.Checked = Form1.bUseAutoSave;
            udMinutes.Value = Math.Max(udMinutes.Minimum, Math.Min(udMinutes.Maximum, Form1.iAutoSaveMinutes));
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Form1.bUseAutoSave = cbUseAutoSave.Checked;
            Form1.iAutoSaveMinutes = (int)udMinutes.Value;
            // Same file and layout that Form1.LoadUserPreferences reads; other sections of the file are kept.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "RagsConfig.xml");
            XmlDocument doc = new XmlDocument();
            if (File.Exists(file))
                doc.Load(file);
            else
                doc.LoadXml("<Configuration />");
            XmlElement settings = doc.CreateElement("DesignerAutoSaveSettings");
            AddSetting(settings, "UseAutoSave", Form1.bUseAutoSave.ToString());
            AddSetting(settings, "Minutes", Form1.iAutoSaveMinutes.ToString());
            XmlNode old = doc.SelectSingleNode("Configuration/DesignerAutoSaveSettings");
            if (old != null)
                old.ParentNode.ReplaceChild(settings, old);
            else
                doc.DocumentElement.AppendChild(settings);
            doc.Save(file);
            DialogResult = DialogResult.OK;
        }

        private static void AddSetting(XmlElement parent, string name, string value)
        {
            XmlElement setting = parent.OwnerDocument.CreateElement("Setting");
            setting.SetAttribute("Name", name);
            setting.SetAttribute("Value", value);
            parent.AppendChild(setting);
        }

        private void InitializeComponent()
        {
            cbUseAutoSave = new CheckBox();
            label1 = new Label();
            udMinutes = new NumericUpDown();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)udMinutes).BeginInit();
            SuspendLayout();
            cbUseAutoSave.AutoSize = true;
            cbUseAutoSave.Location = new Point(12, 12);
            cbUseAutoSave.Text = "Use auto-save";
            label1.AutoSize = true;
            label1.Location = new Point(12, 42);
            label1.Text = "Minutes between saves:";
            udMinutes.Location = new Point(150, 40);
            udMinutes.Minimum = 1;
            udMinutes.Maximum = 1440;
            udMinutes.Size = new Size(60, 20);
            btnOK.Location = new Point(54, 76);
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(135, 76);
            btnCancel.Text = "Cancel";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(222, 111);
            Controls.Add(cbUseAutoSave);
            Controls.Add(label1);
            Controls.Add(udMinutes);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Auto-Save Settings";
            ((System.ComponentModel.ISupportInitialize)udMinutes).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
