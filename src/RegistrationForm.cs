/*
 * Activates the program by posting the entered key, email and a machine identifier to a web
 * service and, when accepted, writing an encrypted lock file under the user's application-data
 * folder. The reply is a comma-separated list of name:value fields whose first value is an install
 * count; only a count of 1 writes a lock file and closes the dialog with OK. On load the dialog
 * copies a lock file from the program folder if the application-data one is missing, decrypts it
 * with the machine identifier and fills in the saved email and key.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
    public class RegistrationForm : Form
    {
        private IContainer components;

        private Button btnRegister;

        private Button btnGetAKey;

        private TextBox tbEmail;

        private TextBox tbKey;

        private Label label1;

        private Label label2;

        private Button btnCancel;

        private Label label3;

        private string data = string.Empty;

        public RegistrationForm(string data)
        {
            this.InitializeComponent();
            this.data = data;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal dialog with Cancel.
            base.DialogResult = DialogResult.Cancel;
        }

        private void btnGetAKey_Click(object sender, EventArgs e)
        {
            MessageBox.Show("You will now be directed to the Rags registration page.If you have any troubles getting to the registration site, you can simply go to http://www.gamemaker.example/purchase.aspx.");
            try
            {
                // A failure starting the browser is shown in a message box instead of propagating.
                Process.Start("IEXPLORE.EXE", "http://www.gamemaker.example/purchase.aspx");
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            // The cursor is reset after the try/catch, so it is restored after both success and
            // failure.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (WebClient client = new WebClient())
                {
                    // UploadValues sends the three fields as a form POST and returns the raw reply
                    // bytes.
                    byte[] responseArray = client.UploadValues("http://gamemaker.example/RagsIPN4.php", new System.Collections.Specialized.NameValueCollection
                    {
                        {
                            "key",
                            tbKey.Text
                        },
                        {
                            "email",
                            tbEmail.Text
                        },
                        {
                            "id",
                            LockData.GetMacAddress()
                        }
                    });
                    string[] colResponse = System.Text.Encoding.UTF8.GetString(responseArray).Split(',');
                    // Each value is the text after the first colon of its field; e.g. a reply
                    // "n:1,e:X,c:19.95" gives 1, "X" and "19.95". A field without a colon is used
                    // whole, because IndexOf returns -1 and Substring then starts at 0.
                    int numInstalled = Convert.ToInt32(colResponse[0].Substring(colResponse[0].IndexOf(":") + 1));
                    string Expires = "";
                    string cost = "";
                    // Expiry and cost are read only when at least one install is reported; for 0
                    // they stay empty and are never converted.
                    if (numInstalled > 0)
                    {
                        Expires = colResponse[1].Substring(colResponse[1].IndexOf(":") + 1);
                        cost = colResponse[2].Substring(colResponse[2].IndexOf(":") + 1);
                    }
                    // Counts of 2 or more are refused, 0 means an unknown key and email, and only
                    // 1 registers; a negative count matches no branch and shows nothing.
                    if (numInstalled >= 2)
                    {
                        MessageBox.Show("I'm sorry, this key has been registered on three computers already.  If you feel this is incorrect, or if you need to register additional computers, please contact support@gamemaker.example for more licenses.");
                    }
                    else if (numInstalled == 0)
                    {
                        MessageBox.Show("I'm sorry, this key and email combination has not been registered.  If you feel this is in error, please contact support@gamemaker.example.  If you have not yet purchased a key, please click on the Get A Key button on the Registration form.");
                    }
                    else if (numInstalled == 1)
                    {
                        string localFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");
                        if (!Directory.Exists(localFolder))
                        {
                            Directory.CreateDirectory(localFolder);
                        }
                        string fileName = Path.Combine(localFolder, "lock.lck");
                        // An existing lock file is copied to .bak, overwriting any older backup,
                        // and removed before the new one is written.
                        if (File.Exists(fileName))
                        {
                            File.Copy(fileName, fileName + ".bak", overwrite: true);
                            File.Delete(fileName);
                        }
                        LockData TheLock = new LockData();
                        TheLock.email = tbEmail.Text;
                        TheLock.string_0 = tbKey.Text;
                        TheLock.registrationtime = DateTime.Now;
                        // Cost sets the subscription length: above 13.95 adds two years to the
                        // server's expiry, otherwise one; e.g. 19.95 gives expiry plus 2 years. A
                        // value that fails to parse is caught below.
                        double cval = Convert.ToDouble(cost);
                        int YearsToSubscribe = 1;
                        if (cval > 13.95)
                        {
                            YearsToSubscribe = 2;
                        }
                        TheLock.ExpirationDate = Convert.ToDateTime(Expires).AddYears(YearsToSubscribe);
                        // The machine identifier is stored in the lock and also passed to
                        // EncDec.Encrypt, and the load handler passes the same value to
                        // EncDec.Decrypt to read the file back.
                        TheLock.string_1 = LockData.GetMacAddress();
                        TheLock.VersionNumber = Game.ObjectVersionNumber;
                        MemoryStream memoryStream2 = new MemoryStream();
                        BinaryFormatter localFormatter2 = new BinaryFormatter();
                        localFormatter2.Serialize(memoryStream2, TheLock);
                        // Rewinds the stream so encryption reads the serialized lock from its
                        // start.
                        memoryStream2.Seek(0L, SeekOrigin.Begin);
                        EncDec.Encrypt(memoryStream2, fileName, LockData.GetMacAddress());
                        MessageBox.Show("Congratulations.  Your copy of Rags Designer is now registered.  Your subscription will expire on " + TheLock.ExpirationDate + ".");
                        base.DialogResult = DialogResult.OK;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any failure in this method, including a malformed reply or parse error, is
                // reported with this same server message.
                MessageBox.Show(Ex.Message + "Sorry, Rags is unable to communicate with the server.  Please try again later.");
            }
            Cursor.Current = Cursors.Default;
        }

        private void RegistrationForm_Load(object sender, EventArgs e)
        {
            // A lock file beside the executable is copied into the application-data folder only
            // when none exists there, so an existing lock there is never replaced.
            string TrialFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lock.lck");
            string localFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");
            if (!Directory.Exists(localFolder))
            {
                Directory.CreateDirectory(localFolder);
            }
            string fileName = Path.Combine(localFolder, "lock.lck");
            if (File.Exists(TrialFile) && !File.Exists(fileName))
            {
                File.Copy(TrialFile, fileName);
            }
            if (File.Exists(fileName))
            {
                MemoryStream memStr = new MemoryStream();
                CryptoStream desdecrypt = null;
                // Decrypt fills memStr and returns the CryptoStream it used so that stream can be
                // closed afterwards.
                EncDec.Decrypt(fileName, ref memStr, ref desdecrypt, LockData.GetMacAddress());
                memStr.Seek(0L, SeekOrigin.Begin);
                StreamReader file = new StreamReader(memStr);
                BinaryFormatter bformatter = new BinaryFormatter();
                LockData TheLock = null;
                try
                {
                    // Deserialization errors are swallowed; TheLock stays null and the text boxes
                    // keep their current values.
                    TheLock = (LockData)bformatter.Deserialize(file.BaseStream);
                }
                catch
                {
                }
                if (TheLock != null)
                {
                    tbEmail.Text = TheLock.email;
                    tbKey.Text = TheLock.string_0;
                }
                file.Close();
                file.Dispose();
                // Errors while closing the CryptoStream are ignored, including a null reference if
                // Decrypt left it unset.
                try
                {
                    desdecrypt.Close();
                    desdecrypt.Dispose();
                }
                catch
                {
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Register is the AcceptButton and Cancel the CancelButton, so Enter and Escape trigger
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RagsDesigner.RegistrationForm));
            this.btnRegister = new System.Windows.Forms.Button();
            this.btnGetAKey = new System.Windows.Forms.Button();
            this.tbEmail = new System.Windows.Forms.TextBox();
            this.tbKey = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.btnRegister.Location = new System.Drawing.Point(10, 192);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(75, 23);
            this.btnRegister.TabIndex = 0;
            this.btnRegister.Text = "Register";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(btnRegister_Click);
            this.btnGetAKey.Location = new System.Drawing.Point(110, 192);
            this.btnGetAKey.Name = "btnGetAKey";
            this.btnGetAKey.Size = new System.Drawing.Size(75, 23);
            this.btnGetAKey.TabIndex = 1;
            this.btnGetAKey.Text = "Get A Key";
            this.btnGetAKey.UseVisualStyleBackColor = true;
            this.btnGetAKey.Click += new System.EventHandler(btnGetAKey_Click);
            this.tbEmail.Location = new System.Drawing.Point(12, 32);
            this.tbEmail.Name = "tbEmail";
            this.tbEmail.Size = new System.Drawing.Size(268, 20);
            this.tbEmail.TabIndex = 2;
            this.tbKey.Location = new System.Drawing.Point(11, 80);
            this.tbKey.Name = "tbKey";
            this.tbKey.Size = new System.Drawing.Size(269, 20);
            this.tbKey.TabIndex = 3;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(174, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Enter your registered email address:";
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Enter your key:";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(208, 192);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(btnCancel_Click);
            this.label3.Location = new System.Drawing.Point(12, 136);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(268, 31);
            this.label3.TabIndex = 7;
            this.label3.Text = "If you don't have a key yet, you can click the \"Get A Key\" button below to get one.";
            base.AcceptButton = this.btnRegister;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.CancelButton = this.btnCancel;
            base.ClientSize = new System.Drawing.Size(292, 229);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.tbKey);
            base.Controls.Add(this.tbEmail);
            base.Controls.Add(this.btnGetAKey);
            base.Controls.Add(this.btnRegister);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            base.Name = "RegistrationForm";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RegistrationForm";
            base.Load += new System.EventHandler(RegistrationForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
