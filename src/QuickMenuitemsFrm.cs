/*
 * Edits a list of QuickMenuItem entries in a modal dialog: a list box shows the entries, and the
 * controls on the right show and change the selected one. The constructor keeps the passed
 * ArrayList, and UpdateUI rebuilds the list box from it whenever entries change. Selecting an
 * entry copies its name and flags into the controls, and each checkbox handler writes its flag
 * straight back to the selected entry, so no separate save step exists. Add and Delete change
 * Form1.TheGame.QuickCommands, and View/Edit opens a nested dialog for the selected entry's
 * actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Rags;
using Microsoft.Win32;

namespace RagsDesigner
{
	public class QuickMenuitemsFrm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The list the list box is rebuilt from; it holds QuickMenuItem objects and is cast to
		/// that type when read.
		/// </summary>
		private ArrayList commands;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox cbObjectContainer;
		private System.Windows.Forms.CheckBox cbObjectReadable;
		private System.Windows.Forms.CheckBox cbObjectEnterable;
		private System.Windows.Forms.CheckBox cbObjectLockable;
		private System.Windows.Forms.CheckBox cbObjectOpenable;
		private System.Windows.Forms.CheckBox cbObjectWearable;
		private System.Windows.Forms.CheckBox cbObjectCarryable;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox cbObjects;
		private System.Windows.Forms.CheckBox cbCharacters;
		private System.Windows.Forms.CheckBox cbPlayer;
		private System.Windows.Forms.CheckBox cbRooms;
		public System.Windows.Forms.ListBox lbMenuItems;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbMenuItemName;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox cbOverwrite;

		/// <summary>
		/// The list comes in by ref, but only the reference is kept, so entries edited here are the
		/// caller's own objects.
		/// </summary>
		public QuickMenuitemsFrm(ref ArrayList commands)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.commands = commands;
			UpdateUI();
		}
	
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// With nothing selected, Delete does nothing.
			if (lbMenuItems.SelectedItem != null)
			{
				Form1.TheGame.QuickCommands.Remove(lbMenuItems.SelectedItem);
				// The refresh rebuilds from the commands field, not from
				// Form1.TheGame.QuickCommands.
				UpdateUI();
			}
		}

		/// <summary>
		/// Loads the selected entry into the controls. Setting a checkbox raises its CheckedChanged
		/// handler only when the value changes, and that handler writes the same value back, so
		/// loading never alters the entry.
		/// </summary>
		private void lbMenuItems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			QuickMenuItem item = (QuickMenuItem) lbMenuItems.SelectedItem;
			// UpdateUI's Items.Clear raises this event with no selection, which this guard
			// absorbs.
			if (item == null)
				return;
			tbMenuItemName.Text = item.Name;
			
			if (item.bCarryable)
				cbObjectCarryable.Checked = true;
			else
				cbObjectCarryable.Checked = false;

			if (item.bCharacters)
				cbCharacters.Checked = true;
			else
				cbCharacters.Checked = false;

			if (item.bContainer)
				cbObjectContainer.Checked = true;
			else
				cbObjectContainer.Checked = false;

			if (item.bEnterable)
				cbObjectEnterable.Checked = true;
			else
				cbObjectEnterable.Checked = false;

			if (item.bLockable)
				cbObjectLockable.Checked = true;
			else
				cbObjectLockable.Checked = false;

			// A change here also passes through cbObjects_CheckedChanged, which enables or
			// disables groupBox1 to match.
			if (item.bObjects)
				cbObjects.Checked = true;
			else
				cbObjects.Checked = false;

			if (item.bOpenable)
				cbObjectOpenable.Checked = true;
			else
				cbObjectOpenable.Checked = false;

			if (item.bPlayer)
				cbPlayer.Checked = true;
			else
				cbPlayer.Checked = false;

			if (item.bReadable)
				cbObjectReadable.Checked = true;
			else
				cbObjectReadable.Checked = false;

			if (item.bRooms)
				cbRooms.Checked = true;
			else
				cbRooms.Checked = false;

			if (item.bWearable)
				cbObjectWearable.Checked = true;
			else
				cbObjectWearable.Checked = false;

			if (item.bOverwrite)
				cbOverwrite.Checked = true;
			else
				cbOverwrite.Checked = false;
		}

		/// <summary>
		/// The designer gives this button a Cancel result, which WinForms applies before Click
		/// runs. Setting OK here means clicking Close reports OK.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Clearing and re-adding makes the box match the list after any change, but it also moves
		/// the selection to the first entry.
		/// </summary>
		private void UpdateUI()
		{
			this.lbMenuItems.Items.Clear();
			for(int i = 0; i < commands.Count; i++)
			{
				QuickMenuItem item = (QuickMenuItem) commands[i];
				lbMenuItems.Items.Add(item);
			}
			if (lbMenuItems.Items.Count > 0)
			{
				// Selecting index 0 raises SelectedIndexChanged, which fills the controls from the
				// first entry. An empty list leaves the controls showing the last values.
				lbMenuItems.SelectedIndex = 0;
			}
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show("This will overwrite your current quick commands.  Are you sure you want to proceed?", "Proceed", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// Passed by ref, so RestoreDefaults can replace the field's list. UpdateUI then
				// reads whichever list the field holds.
				Game.RestoreDefaults(ref commands);
				UpdateUI();
			}
		}

		private void cbObjects_CheckStateChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The object-attribute group is usable only while Objects is checked. Disabling it leaves
		/// the attribute flags on the entry unchanged.
		/// </summary>
		private void cbObjects_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!cbObjects.Checked)
			{
				groupBox1.Enabled = false;
			}
			else 
			{
				groupBox1.Enabled = true;
			}
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bObjects = cbObjects.Checked;
		}

		private void cbRooms_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bRooms = cbRooms.Checked;
		}

		private void cbPlayer_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bPlayer = cbPlayer.Checked;
		}

		private void cbCharacters_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bCharacters = cbCharacters.Checked;
		}

		private void cbObjectCarryable_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bCarryable = cbObjectCarryable.Checked;
		}

		private void cbObjectWearable_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bWearable = cbObjectWearable.Checked;
		}

		private void cbObjectContainer_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bContainer = cbObjectContainer.Checked;
		}

		private void cbObjectOpenable_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bOpenable = cbObjectOpenable.Checked;
		}

		private void cbObjectLockable_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bLockable = cbObjectLockable.Checked;
		}

		private void cbObjectEnterable_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bEnterable = cbObjectEnterable.Checked;
		}

		private void cbObjectReadable_CheckedChanged(object sender, System.EventArgs e)
		{
			if (lbMenuItems.SelectedItem != null)
				((QuickMenuItem) lbMenuItems.SelectedItem).bReadable = cbObjectReadable.Checked;
		}

		/// <summary>
		/// Also wired to the list box's DoubleClick event.
		/// </summary>
		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			QuickMenuItem menuItem = (QuickMenuItem) lbMenuItems.SelectedItem;
			if (menuItem != null)
			{
				QuickCommandEditFrm qc = new QuickCommandEditFrm();
				qc.label1.Text = menuItem.Name;
				// The action control is keyed by the entry's UniqueID, so renaming an entry does
				// not detach its actions.
				qc.QuickCommandActionControl.SetObjectName(menuItem.UniqueID.ToString());
				qc.QuickCommandActionControl.SetPageType(ActionControl.PageType.QuickCommand);
				qc.QuickCommandActionControl.SetGame(ref Form1.TheGame);
				// RefreshActions runs last because it needs the name, page type and game set
				// first.
				qc.QuickCommandActionControl.RefreshActions();

				qc.ShowDialog();
				// ShowDialog does not dispose the form when it closes, so it is disposed here.
				qc.Dispose();

			}
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			GetNameFrm gn = new GetNameFrm("Name of new quick command:");
			if (gn.ShowDialog() == DialogResult.OK)
			{
				QuickMenuItem menuItem = new QuickMenuItem();
				// The name is taken as typed; an empty or duplicate name is not rejected.
				menuItem.Name = gn.txtEntry.Text;
				Form1.TheGame.QuickCommands.Add(menuItem);
				
				UpdateUI();
			}
			gn.Dispose();
		}

		/// <summary>
		/// The name is committed only when focus leaves the text box, not on each keystroke.
		/// </summary>
		private void tbMenuItemName_Leave(object sender, System.EventArgs e)
		{
			QuickMenuItem menuItem = (QuickMenuItem) lbMenuItems.SelectedItem;
			if (menuItem != null)
			{
				menuItem.Name = tbMenuItemName.Text;
			}
			// The rebuild runs even with nothing selected, and it returns the selection to the
			// first entry.
			UpdateUI();
		}

		private void cbOverwrite_CheckedChanged(object sender, System.EventArgs e)
		{
			QuickMenuItem menuItem = (QuickMenuItem) lbMenuItems.SelectedItem;
			if (menuItem != null)
			{
				menuItem.bOverwrite = cbOverwrite.Checked;
			}

		}

		#region InitializeComponent
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickMenuitemsFrm));
			this.lbMenuItems = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbObjectContainer = new System.Windows.Forms.CheckBox();
			this.cbObjectReadable = new System.Windows.Forms.CheckBox();
			this.cbObjectEnterable = new System.Windows.Forms.CheckBox();
			this.cbObjectLockable = new System.Windows.Forms.CheckBox();
			this.cbObjectOpenable = new System.Windows.Forms.CheckBox();
			this.cbObjectWearable = new System.Windows.Forms.CheckBox();
			this.cbObjectCarryable = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbObjects = new System.Windows.Forms.CheckBox();
			this.cbCharacters = new System.Windows.Forms.CheckBox();
			this.cbPlayer = new System.Windows.Forms.CheckBox();
			this.cbRooms = new System.Windows.Forms.CheckBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbMenuItemName = new System.Windows.Forms.TextBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cbOverwrite = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbMenuItems
			// 
			this.lbMenuItems.FormattingEnabled = true;
			this.lbMenuItems.Location = new System.Drawing.Point(15, 25);
			this.lbMenuItems.Name = "lbMenuItems";
			this.lbMenuItems.Size = new System.Drawing.Size(199, 316);
			this.lbMenuItems.TabIndex = 0;
			this.lbMenuItems.SelectedIndexChanged += new System.EventHandler(this.lbMenuItems_SelectedIndexChanged);
			this.lbMenuItems.DoubleClick += new System.EventHandler(this.btnEdit_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Menu Items:";
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(15, 352);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(49, 23);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "Add";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(165, 352);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(49, 23);
			this.btnDelete.TabIndex = 3;
			this.btnDelete.Text = "Delete";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox1.Controls.Add(this.cbObjectContainer);
			this.groupBox1.Controls.Add(this.cbObjectReadable);
			this.groupBox1.Controls.Add(this.cbObjectEnterable);
			this.groupBox1.Controls.Add(this.cbObjectLockable);
			this.groupBox1.Controls.Add(this.cbObjectOpenable);
			this.groupBox1.Controls.Add(this.cbObjectWearable);
			this.groupBox1.Controls.Add(this.cbObjectCarryable);
			this.groupBox1.Location = new System.Drawing.Point(357, 56);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(158, 190);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Required Object Attributes";
			// 
			// cbObjectContainer
			// 
			this.cbObjectContainer.AutoSize = true;
			this.cbObjectContainer.Location = new System.Drawing.Point(6, 69);
			this.cbObjectContainer.Name = "cbObjectContainer";
			this.cbObjectContainer.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbObjectContainer.Size = new System.Drawing.Size(71, 17);
			this.cbObjectContainer.TabIndex = 11;
			this.cbObjectContainer.Text = "Container";
			this.cbObjectContainer.UseVisualStyleBackColor = true;
			this.cbObjectContainer.CheckedChanged += new System.EventHandler(this.cbObjectContainer_CheckedChanged);
			// 
			// cbObjectReadable
			// 
			this.cbObjectReadable.AutoSize = true;
			this.cbObjectReadable.Location = new System.Drawing.Point(6, 161);
			this.cbObjectReadable.Name = "cbObjectReadable";
			this.cbObjectReadable.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbObjectReadable.Size = new System.Drawing.Size(72, 17);
			this.cbObjectReadable.TabIndex = 5;
			this.cbObjectReadable.Text = "Readable";
			this.cbObjectReadable.UseVisualStyleBackColor = true;
			this.cbObjectReadable.CheckedChanged += new System.EventHandler(this.cbObjectReadable_CheckedChanged);
			// 
			// cbObjectEnterable
			// 
			this.cbObjectEnterable.AutoSize = true;
			this.cbObjectEnterable.Location = new System.Drawing.Point(6, 138);
			this.cbObjectEnterable.Name = "cbObjectEnterable";
			this.cbObjectEnterable.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbObjectEnterable.Size = new System.Drawing.Size(71, 17);
			this.cbObjectEnterable.TabIndex = 4;
			this.cbObjectEnterable.Text = "Enterable";
			this.cbObjectEnterable.UseVisualStyleBackColor = true;
			this.cbObjectEnterable.CheckedChanged += new System.EventHandler(this.cbObjectEnterable_CheckedChanged);
			// 
			// cbObjectLockable
			// 
			this.cbObjectLockable.AutoSize = true;
			this.cbObjectLockable.Location = new System.Drawing.Point(6, 115);
			this.cbObjectLockable.Name = "cbObjectLockable";
			this.cbObjectLockable.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbObjectLockable.Size = new System.Drawing.Size(70, 17);
			this.cbObjectLockable.TabIndex = 3;
			this.cbObjectLockable.Text = "Lockable";
			this.cbObjectLockable.UseVisualStyleBackColor = true;
			this.cbObjectLockable.CheckedChanged += new System.EventHandler(this.cbObjectLockable_CheckedChanged);
			// 
			// cbObjectOpenable
			// 
			this.cbObjectOpenable.AutoSize = true;
			this.cbObjectOpenable.Location = new System.Drawing.Point(6, 92);
			this.cbObjectOpenable.Name = "cbObjectOpenable";
			this.cbObjectOpenable.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbObjectOpenable.Size = new System.Drawing.Size(72, 17);
			this.cbObjectOpenable.TabIndex = 2;
			this.cbObjectOpenable.Text = "Openable";
			this.cbObjectOpenable.UseVisualStyleBackColor = true;
			this.cbObjectOpenable.CheckedChanged += new System.EventHandler(this.cbObjectOpenable_CheckedChanged);
			// 
			// cbObjectWearable
			// 
			this.cbObjectWearable.AutoSize = true;
			this.cbObjectWearable.Location = new System.Drawing.Point(6, 46);
			this.cbObjectWearable.Name = "cbObjectWearable";
			this.cbObjectWearable.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbObjectWearable.Size = new System.Drawing.Size(72, 17);
			this.cbObjectWearable.TabIndex = 1;
			this.cbObjectWearable.Text = "Wearable";
			this.cbObjectWearable.UseVisualStyleBackColor = true;
			this.cbObjectWearable.CheckedChanged += new System.EventHandler(this.cbObjectWearable_CheckedChanged);
			// 
			// cbObjectCarryable
			// 
			this.cbObjectCarryable.AutoSize = true;
			this.cbObjectCarryable.Location = new System.Drawing.Point(6, 23);
			this.cbObjectCarryable.Name = "cbObjectCarryable";
			this.cbObjectCarryable.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbObjectCarryable.Size = new System.Drawing.Size(70, 17);
			this.cbObjectCarryable.TabIndex = 0;
			this.cbObjectCarryable.Text = "Carryable";
			this.cbObjectCarryable.UseVisualStyleBackColor = true;
			this.cbObjectCarryable.CheckedChanged += new System.EventHandler(this.cbObjectCarryable_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox2.Controls.Add(this.cbObjects);
			this.groupBox2.Controls.Add(this.cbCharacters);
			this.groupBox2.Controls.Add(this.cbPlayer);
			this.groupBox2.Controls.Add(this.cbRooms);
			this.groupBox2.Location = new System.Drawing.Point(221, 56);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(130, 118);
			this.groupBox2.TabIndex = 9;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Show Command For";
			// 
			// cbObjects
			// 
			this.cbObjects.AutoSize = true;
			this.cbObjects.Location = new System.Drawing.Point(6, 69);
			this.cbObjects.Name = "cbObjects";
			this.cbObjects.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbObjects.Size = new System.Drawing.Size(62, 17);
			this.cbObjects.TabIndex = 11;
			this.cbObjects.Text = "Objects";
			this.cbObjects.UseVisualStyleBackColor = true;
			this.cbObjects.CheckedChanged += new System.EventHandler(this.cbObjects_CheckedChanged);
			this.cbObjects.CheckStateChanged += new System.EventHandler(this.cbObjects_CheckStateChanged);
			// 
			// cbCharacters
			// 
			this.cbCharacters.AutoSize = true;
			this.cbCharacters.Location = new System.Drawing.Point(6, 92);
			this.cbCharacters.Name = "cbCharacters";
			this.cbCharacters.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbCharacters.Size = new System.Drawing.Size(77, 17);
			this.cbCharacters.TabIndex = 2;
			this.cbCharacters.Text = "Characters";
			this.cbCharacters.UseVisualStyleBackColor = true;
			this.cbCharacters.CheckedChanged += new System.EventHandler(this.cbCharacters_CheckedChanged);
			// 
			// cbPlayer
			// 
			this.cbPlayer.AutoSize = true;
			this.cbPlayer.Location = new System.Drawing.Point(6, 46);
			this.cbPlayer.Name = "cbPlayer";
			this.cbPlayer.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbPlayer.Size = new System.Drawing.Size(55, 17);
			this.cbPlayer.TabIndex = 1;
			this.cbPlayer.Text = "Player";
			this.cbPlayer.UseVisualStyleBackColor = true;
			this.cbPlayer.CheckedChanged += new System.EventHandler(this.cbPlayer_CheckedChanged);
			// 
			// cbRooms
			// 
			this.cbRooms.AutoSize = true;
			this.cbRooms.Location = new System.Drawing.Point(6, 23);
			this.cbRooms.Name = "cbRooms";
			this.cbRooms.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbRooms.Size = new System.Drawing.Size(59, 17);
			this.cbRooms.TabIndex = 0;
			this.cbRooms.Text = "Rooms";
			this.cbRooms.UseVisualStyleBackColor = true;
			this.cbRooms.CheckedChanged += new System.EventHandler(this.cbRooms_CheckedChanged);
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.Location = new System.Drawing.Point(440, 352);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 10;
			this.button1.Text = "Close";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(276, 352);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(98, 23);
			this.button2.TabIndex = 11;
			this.button2.Text = "Restore Defaults";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.Location = new System.Drawing.Point(80, 352);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(67, 23);
			this.btnEdit.TabIndex = 12;
			this.btnEdit.Text = "View/Edit";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(221, 262);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(294, 69);
			this.label2.TabIndex = 13;
			this.label2.Text = resources.GetString("label2.Text");
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(224, 9);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(91, 13);
			this.label3.TabIndex = 14;
			this.label3.Text = "Menu Item Name:";
			// 
			// tbMenuItemName
			// 
			this.tbMenuItemName.Location = new System.Drawing.Point(227, 25);
			this.tbMenuItemName.Name = "tbMenuItemName";
			this.tbMenuItemName.Size = new System.Drawing.Size(268, 20);
			this.tbMenuItemName.TabIndex = 15;
			this.tbMenuItemName.Leave += new System.EventHandler(this.tbMenuItemName_Leave);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cbOverwrite);
			this.groupBox3.Location = new System.Drawing.Point(221, 181);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(130, 65);
			this.groupBox3.TabIndex = 16;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Overwrite Commands";
			// 
			// cbOverwrite
			// 
			this.cbOverwrite.Location = new System.Drawing.Point(6, 19);
			this.cbOverwrite.Name = "cbOverwrite";
			this.cbOverwrite.Size = new System.Drawing.Size(118, 40);
			this.cbOverwrite.TabIndex = 0;
			this.cbOverwrite.Text = "Overwrite Actions Without Warning";
			this.cbOverwrite.UseVisualStyleBackColor = true;
			this.cbOverwrite.CheckedChanged += new System.EventHandler(this.cbOverwrite_CheckedChanged);
			// 
			// QuickMenuitemsFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button1;
			this.ClientSize = new System.Drawing.Size(527, 387);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.tbMenuItemName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnEdit);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbMenuItems);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "QuickMenuitemsFrm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "QuickMenuitemsFrm";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion
	}

}
