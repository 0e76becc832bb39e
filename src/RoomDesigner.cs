/*
 * Dialog for a single room that shows its name, description and short description in text boxes
 * and lets the user load a picture file into a preview. Apply and Cancel only set the dialog
 * result; the text boxes, picture box and CurRoom are public, and this class does not copy edits
 * back into the Room.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
    public class RoomDesigner : Form
    {
        private Label label1;

        public TextBox txtDescription;

        private Label label2;

        private Label label3;

        private ListBox lbExits;

        private Label label4;

        private ListBox lbObjects;

        private Button btnApply;

        private ContextMenu cmLists;

        private MenuItem miAdd;

        private MenuItem miDelete;

        public TextBox txtSDesc;

        public TextBox txtRoomName;

        private Label label5;

        public PictureBox picRoom;

        private OpenFileDialog ofdPicture;

        private Button button1;

        /// <summary>
        /// The room being edited, stored as given even when null.
        /// </summary>
        public Room CurRoom;

        private Button button2;

        private Container components;

        public RoomDesigner(Room TheRoom)
        {
            InitializeComponent();
            CurRoom = TheRoom;
            // With a null room the text boxes keep the designer's placeholder text.
            if (TheRoom != null)
            {
                txtRoomName.Text = TheRoom.Name;
                txtDescription.Text = TheRoom.Description;
                txtSDesc.Text = TheRoom.SDesc;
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
        /// The Exits and Objects lists share one context menu, and only its Add item has a click
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RagsDesigner.RoomDesigner));
            this.label1 = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtSDesc = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbExits = new System.Windows.Forms.ListBox();
            this.cmLists = new System.Windows.Forms.ContextMenu();
            this.miAdd = new System.Windows.Forms.MenuItem();
            this.miDelete = new System.Windows.Forms.MenuItem();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lbObjects = new System.Windows.Forms.ListBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.txtRoomName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.picRoom = new System.Windows.Forms.PictureBox();
            this.ofdPicture = new System.Windows.Forms.OpenFileDialog();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)this.picRoom).BeginInit();
            this.SuspendLayout();
            this.label1.Location = new System.Drawing.Point(16, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Description:";
            this.txtDescription.Location = new System.Drawing.Point(80, 25);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(296, 20);
            this.txtDescription.TabIndex = 1;
            this.txtDescription.Text = "textBox1";
            this.txtSDesc.Location = new System.Drawing.Point(80, 49);
            this.txtSDesc.Name = "txtSDesc";
            this.txtSDesc.Size = new System.Drawing.Size(296, 20);
            this.txtSDesc.TabIndex = 3;
            this.txtSDesc.Text = "textBox1";
            this.label2.Location = new System.Drawing.Point(16, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "Short Desc:";
            this.lbExits.ContextMenu = this.cmLists;
            this.lbExits.Location = new System.Drawing.Point(16, 104);
            this.lbExits.Name = "lbExits";
            this.lbExits.Size = new System.Drawing.Size(120, 199);
            this.lbExits.TabIndex = 4;
            this.lbExits.SelectedIndexChanged += new System.EventHandler(lbExits_SelectedIndexChanged);
            this.cmLists.MenuItems.AddRange(new System.Windows.Forms.MenuItem[2] { this.miAdd, this.miDelete });
            this.cmLists.Popup += new System.EventHandler(cmLists_Popup);
            this.miAdd.Index = 0;
            this.miAdd.Text = "&Add";
            this.miAdd.Click += new System.EventHandler(miAdd_Click);
            this.miDelete.Index = 1;
            this.miDelete.Text = "&Delete";
            this.label3.Location = new System.Drawing.Point(16, 81);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 16);
            this.label3.TabIndex = 5;
            this.label3.Text = "Exits:";
            this.label4.Location = new System.Drawing.Point(240, 82);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 16);
            this.label4.TabIndex = 7;
            this.label4.Text = "Objects:";
            this.lbObjects.ContextMenu = this.cmLists;
            this.lbObjects.Location = new System.Drawing.Point(240, 104);
            this.lbObjects.Name = "lbObjects";
            this.lbObjects.Size = new System.Drawing.Size(120, 199);
            this.lbObjects.TabIndex = 6;
            this.btnApply.Location = new System.Drawing.Point(152, 304);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 8;
            this.btnApply.Text = "Apply";
            this.btnApply.Click += new System.EventHandler(btnApply_Click);
            this.txtRoomName.Location = new System.Drawing.Point(80, 1);
            this.txtRoomName.Name = "txtRoomName";
            this.txtRoomName.Size = new System.Drawing.Size(296, 20);
            this.txtRoomName.TabIndex = 10;
            this.txtRoomName.Text = "textBox1";
            this.label5.Location = new System.Drawing.Point(8, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 16);
            this.label5.TabIndex = 9;
            this.label5.Text = "Room Name:";
            this.picRoom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picRoom.Location = new System.Drawing.Point(376, 112);
            this.picRoom.Name = "picRoom";
            this.picRoom.Size = new System.Drawing.Size(160, 192);
            this.picRoom.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picRoom.TabIndex = 11;
            this.picRoom.TabStop = false;
            this.button1.Location = new System.Drawing.Point(376, 80);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 12;
            this.button1.Text = "Load Pic...";
            this.button1.Click += new System.EventHandler(button1_Click);
            this.button2.Location = new System.Drawing.Point(256, 304);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 13;
            this.button2.Text = "Cancel";
            this.button2.Click += new System.EventHandler(button2_Click);
            base.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            base.ClientSize = new System.Drawing.Size(688, 398);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.picRoom);
            base.Controls.Add(this.txtRoomName);
            base.Controls.Add(this.txtSDesc);
            base.Controls.Add(this.txtDescription);
            base.Controls.Add(this.label5);
            base.Controls.Add(this.btnApply);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.lbObjects);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.lbExits);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            base.Name = "RoomDesigner";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RoomDesigner";
            ((System.ComponentModel.ISupportInitialize)this.picRoom).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void lbExits_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void cmLists_Popup(object sender, EventArgs e)
        {
        }

        private void miAdd_Click(object sender, EventArgs e)
        {
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // Setting the result closes the modal dialog; nothing is saved here.
            base.DialogResult = DialogResult.OK;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Any result other than Cancel is treated as a chosen file.
            if (ofdPicture.ShowDialog() != DialogResult.Cancel)
            {
                try
                {
                    // The old image is kept so it is disposed only after the new one loads; if
                    // loading throws, the old image stays shown.
                    Image image = picRoom.Image;
                    picRoom.Image = Image.FromFile(ofdPicture.FileName);
                    if (image != null)
                    {
                        image.Dispose();
                    }
                }
                catch (Exception exception)
                {
                    // Shows the file name and the exception message; the picture box is left as it
                    // was.
                    MessageBox.Show("Error loading picture " + ofdPicture.FileName + ".\r\n" + exception.Message);
                }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
        }
    }
}
