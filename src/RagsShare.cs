/*
 * A dialog that uploads the current game file by HTTP POST and shows the text the server sends
 * back, or the error message if the upload fails.
 */
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
    public class RagsShare : Form
    {
        private Label lblFile;

        private Button btnShare;

        private TextBox tbResult;

        private Button btnClose;

        public RagsShare()
        {
            InitializeComponent();
            lblFile.Text = "Game file: " + (Game.DBName == string.Empty ? "(none - save the game first)" : Game.DBName);
            // With no game file there is nothing to upload, so the button stays off.
            btnShare.Enabled = Game.DBName != string.Empty;
        }

        private void btnShare_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (WebClient client = new WebClient())
                {
                    byte[] response = client.UploadFile("http://gamemaker.example/RagsShare.php", "POST", Game.DBName);
                    // The reply bytes are shown as UTF-8 text.
                    tbResult.Text = Encoding.UTF8.GetString(response);
                }
            }
            catch (Exception ex)
            {
                tbResult.Text = ex.Message;
            }
            finally
            {
                // This runs after success or failure alike, so the wait cursor does not stay.
                Cursor.Current = Cursors.Default;
            }
        }

        private void InitializeComponent()
        {
            lblFile = new Label();
            btnShare = new Button();
            tbResult = new TextBox();
            btnClose = new Button();
            SuspendLayout();
            lblFile.AutoEllipsis = true;
            lblFile.Location = new Point(12, 12);
            lblFile.Size = new Size(360, 18);
            btnShare.Location = new Point(12, 36);
            btnShare.Text = "Share";
            btnShare.Click += new EventHandler(btnShare_Click);
            tbResult.Location = new Point(12, 66);
            tbResult.Multiline = true;
            tbResult.ReadOnly = true;
            tbResult.Size = new Size(360, 60);
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(297, 136);
            btnClose.Text = "Close";
            CancelButton = btnClose;
            ClientSize = new Size(384, 171);
            Controls.Add(lblFile);
            Controls.Add(btnShare);
            Controls.Add(tbResult);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Rags Share";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
