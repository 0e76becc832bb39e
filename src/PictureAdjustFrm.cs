/*
 * Dialog that re-encodes either one named game picture or all of them as JPEG at a chosen quality
 * from 1 to 100 (75 by default). OK saves each matching picture to JPEG bytes and reloads the
 * in-memory image from those bytes. When a database is open, it also writes the same bytes into
 * that picture's Media row. The ArrayList passed in is the game's own picture list, so the images
 * are replaced in place.
 */
using System;
using System.Collections;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
    public class PictureAdjustFrm : Form
    {
        private ArrayList pictures;

        private string target;

        private Label label1;

        private NumericUpDown udQuality;

        private Button btnOK;

        private Button btnCancel;

        public PictureAdjustFrm(ref ArrayList pictures, string target)
        {
            InitializeComponent();
            this.pictures = pictures;
            this.target = target;
            // The literal "all" selects every picture; any other value is matched exactly and
            // case-sensitively against TheName.
            Text = target == "all" ? "Adjust Quality - all pictures" : "Adjust Quality - " + target;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Quality is the only encoder parameter; for example, a spinner value of 40 asks the
            // JPEG encoder for quality 40.
            ImageCodecInfo jpegCodec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.MimeType == "image/jpeg");
            EncoderParameters encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)udQuality.Value);
            foreach (GamePicture gp in pictures)
            {
                // Pictures with no loaded image are skipped, as are pictures whose name is not the
                // target when a single picture was chosen.
                if (gp.TheImage == null || (target != "all" && gp.TheName != target))
                    continue;
                MemoryStream stream = new MemoryStream();
                gp.TheImage.Save(stream, jpegCodec, encoderParams);
                byte[] data = stream.ToArray();
                // Image.FromStream needs its stream for the image's lifetime.
                gp.TheImage = Image.FromStream(new MemoryStream(data));
                // Without an open game database the image is still replaced in memory, but nothing
                // is written.
                SqlCeConnection con = Game.GetDBConnection();
                if (con == null)
                    continue;
                // The Media row is matched by name, so every row that carries that name receives
                // the new bytes.
                using (SqlCeCommand cmd = new SqlCeCommand("update Media set Data=@data where Name=@name", con))
                {
                    cmd.Parameters.AddWithValue("@data", data);
                    cmd.Parameters.AddWithValue("@name", gp.TheName);
                    cmd.ExecuteNonQuery();
                }
            }
            // The OK button has no DialogResult of its own; setting it here, after all pictures
            // are processed, is what closes the dialog.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            udQuality = new NumericUpDown();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)udQuality).BeginInit();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new Point(12, 14);
            label1.Text = "JPEG quality (1-100):";
            udQuality.Location = new Point(140, 12);
            udQuality.Minimum = 1;
            udQuality.Maximum = 100;
            udQuality.Size = new Size(60, 20);
            udQuality.Value = 75;
            btnOK.Location = new Point(44, 46);
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(125, 46);
            btnCancel.Text = "Cancel";
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(212, 81);
            Controls.Add(label1);
            Controls.Add(udQuality);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)udQuality).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
