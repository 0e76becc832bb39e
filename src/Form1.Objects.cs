/*
 * Event handlers and helpers for the designer form that edit the rooms, objects, variables,
 * characters and timers held in TheGame. Most Leave handlers copy a control's value back onto the
 * model object tagged on the selected tree node or grid row, so editing relies on that Tag being
 * set when the lists are built. The add handlers enforce trial counts, prompt for a name, copy
 * custom properties from the first existing entry, append to TheGame's list and then rebuild the
 * matching view. An object's place is stored as a locationtype plus a locationname string (room
 * Guid, containing object ID, or empty for the player), and the Refresh methods rebuild their
 * lists by filtering ObjectList on that pair.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
	public partial class Form1 : Form
	{
		private void txtRoomDescription_Leave(object sender, EventArgs e)
		{
			// The selected room row's Tag holds the room's Guid, which is how the grid row is
			// mapped back to the Room instance.
			Room roomByID = TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag);
			if (roomByID != null)
			{
				// The text is stored before ValidateText runs, so the room keeps it whatever the
				// validation call does.
				roomByID.Description = txtRoomDescription.Text;
				TheGame.ValidateText(txtRoomDescription.Text);
			}
		}

		private void txtRoomSDesc_Leave(object sender, EventArgs e)
		{
			Room roomByID = TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag);
			if (roomByID != null)
			{
				roomByID.SDesc = txtRoomSDesc.Text;
				TheGame.ValidateText(txtRoomSDesc.Text);
			}
		}

		private void cbNorthExit_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The combo holds RoomComboItem entries, so the selected item's UniqueID is the
			// destination passed for the North exit.
			SetExitDestination(Exit.Directions.North, ((RoomComboItem)cbNorthExit.SelectedItem).UniqueID);
		}

		private void addObjectMenuItem_Click(object sender, EventArgs e)
		{
			// When IsLicensed returns false, at most 10 objects can exist: with 10 already in
			// ObjectList the 11th is refused before any dialog opens.
			if (!LockData.IsLicensed(false, sLicensePieces))
			{
				if (TheGame.ObjectList.Count >= 10)
				{
					MessageBox.Show("Sorry, you've reached the trial limit for objects.  Please register your copy of RAGS.");
					return;
				}
			}
			GetNameFrm getNameFrm = new GetNameFrm("Please enter object name:");
			if (getNameFrm.ShowDialog() == DialogResult.OK)
			{
				GameObject gameObject = new GameObject();
				gameObject.name = getNameFrm.txtEntry.Text;
				// Each new object copies name/value pairs from the first object's custom
				// properties, so objects share one set of property names; an empty list leaves the
				// new object with none.
				if (TheGame.ObjectList.Count > 0)
				{
					GameObject gameObject2 = TheGame.ObjectList[0] as GameObject;
					if (gameObject2 != null)
					{
						foreach (CustomProperty customProperty in gameObject2.CustomProperties)
						{
							gameObject.CustomProperties.Add(new CustomProperty(customProperty.Name, customProperty.Value));
						}
					}
				}
				// Object names are not checked for duplicates here, unlike the variable and
				// character add handlers.
				TheGame.ObjectList.Add(gameObject);
				// Both tab controls are switched to fixed pages before the tree is rebuilt and the
				// new node is searched for.
				tabControl1.SelectedIndex = 3;
				tabControl3.SelectedIndex = 0;
				RefreshObjects();
				PopulateObjectCustomProperties();
				// Nodes.Find matches node keys recursively; the first match is selected, so with
				// two objects of the same name the older one may be chosen.
				TreeNode[] array = tvItems.Nodes.Find(gameObject.name, true);
				if (array.Length != 0)
				{
					tvItems.SelectedNode = array[0];
					array[0].Expand();
				}
			}
		}

		private void RefreshObjects()
		{
			RefreshItemsList();
		}

		private void txtObjectName_TextChanged(object sender, EventArgs e)
		{
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// The toolbar button reuses the menu handler, so both share the trial limit and
			// property copying.
			addObjectMenuItem_Click(null, null);
		}

		private void RefreshContainedObjects()
		{
			lbContainedObjects.Items.Clear();
			// A node without a Tag is skipped, so group nodes show no contained objects.
			if (tvItems.SelectedNode != null && tvItems.SelectedNode.Tag != null)
			{
				GameObject gameObject = tvItems.SelectedNode.Tag as GameObject;
				foreach (GameObject gameObject2 in TheGame.ObjectList)
				{
					// Containment is matched by comparing locationname with the container's
					// UniqueIdentifier as a string, the same form AddContainedObjects writes.
					if (gameObject2.locationtype == GameObject.LocationType.Object && gameObject2.locationname == gameObject.UniqueIdentifier.ToString())
					{
						lbContainedObjects.Items.Add(new RoomComboItem(gameObject2.UniqueIdentifier, gameObject2.name));
					}
				}
			}
		}

		private void txtObjectSDesc_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null && tvItems.SelectedNode.Tag != null)
			{
				(tvItems.SelectedNode.Tag as GameObject).sdesc = txtObjectSDesc.Text;
				TheGame.ValidateText(txtObjectSDesc.Text);
			}
		}

		private void txtObjectDescription_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null && tvItems.SelectedNode.Tag != null)
			{
				(tvItems.SelectedNode.Tag as GameObject).description = txtObjectDescription.Text;
				TheGame.ValidateText(txtObjectDescription.Text);
			}
		}

		private void picPreview_Paint(object sender, PaintEventArgs e)
		{
		}

		private void picPreview_Click(object sender, EventArgs e)
		{
		}

		private void PictureDragEnter(object sender, DragEventArgs e)
		{
			// Drags without string data still get Move; string drags get Copy only when Copy is
			// the sole allowed effect, otherwise Move.
			if (!e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				e.Effect = DragDropEffects.Move;
			}
			else if (e.AllowedEffect == DragDropEffects.Copy)
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.Move;
			}
		}

		private void IgnoredDragEvent(object sender, DragEventArgs e)
		{
		}

		private void PictureDragDrop(object sender, DragEventArgs e)
		{
			// Only string drops are accepted, and the dropped text becomes the picture combo's
			// text.
			if (e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				cbPicList.Text = (string)e.Data.GetData(DataFormats.Text);
			}
		}

		private void cbObjectCarryable_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null)
			{
				((GameObject)tvItems.SelectedNode.Tag).bCarryable = cbObjectCarryable.Checked;
			}
		}

		private void cbObjectWearable_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null)
			{
				((GameObject)tvItems.SelectedNode.Tag).bWearable = cbObjectWearable.Checked;
			}
		}

		private void cbObjectOpenable_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null)
			{
				((GameObject)tvItems.SelectedNode.Tag).bOpenable = cbObjectOpenable.Checked;
			}
		}

		private void cbObjectLockable_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null)
			{
				((GameObject)tvItems.SelectedNode.Tag).bLockable = cbObjectLockable.Checked;
			}
		}

		private void cbObjectEnterable_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null)
			{
				((GameObject)tvItems.SelectedNode.Tag).bEnterable = cbObjectEnterable.Checked;
			}
		}

		private void cbObjectReadable_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null)
			{
				((GameObject)tvItems.SelectedNode.Tag).bReadable = cbObjectReadable.Checked;
			}
		}

		private void txtWeight_Leave(object sender, EventArgs e)
		{
			// Leave handlers for the object checkboxes and weight write straight onto the
			// GameObject in the selected node's Tag.
			if (tvItems.SelectedNode != null)
			{
				try
				{
					((GameObject)tvItems.SelectedNode.Tag).dWeight = Convert.ToDouble(txtWeight.Text);
				}
				catch
				{
					MessageBox.Show("Please Enter A Valid Number For Weight.");
					txtWeight.Text = ((GameObject)tvItems.SelectedNode.Tag).dWeight.ToString();
				}
			}
		}

		private void btnAssignRoomObjects_Click(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null && tvItems.SelectedNode.Tag != null)
			{
				GameObject gameObject = tvItems.SelectedNode.Tag as GameObject;
				// When the check passes, the object is placed in the selected room by storing that
				// room's Guid as a string, which RefreshRoomObjects parses back.
				if (lbRoomObjects.Items.IndexOf(gameObject.name) == -1)
				{
					((GameObject)tvItems.SelectedNode.Tag).locationtype = GameObject.LocationType.Room;
					((GameObject)tvItems.SelectedNode.Tag).locationname = dgvRoomList.SelectedRows[0].Tag.ToString();
				}
			}
			// RefreshCharData is called whether or not a node was selected.
			RefreshCharData();
		}

		private void RefreshRoomObjects()
		{
			lbRoomObjects.Items.Clear();
			// The list is filled only when exactly one room row is selected.
			if (dgvRoomList.SelectedRows.Count == 1)
			{
				foreach (GameObject gameObject in TheGame.ObjectList)
				{
					Guid guid;
					// TryParse comes first so that objects whose locationname is not a Guid, such
					// as the empty name used for the player, are skipped before new Guid could
					// throw.
					if (Guid.TryParse(gameObject.locationname, out guid) && gameObject.locationtype == GameObject.LocationType.Room && new Guid(gameObject.locationname) == (Guid)dgvRoomList.SelectedRows[0].Tag)
					{
						lbRoomObjects.Items.Add(new RoomComboItem(gameObject.UniqueIdentifier, gameObject.name));
					}
				}
			}
		}

		private void assignSelectedObjectsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btnAssignRoomObjects_Click(null, null);
		}

		private void removeSelectedObjectsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Selected items are walked from last to first, each passed by its ToString text
			// together with the selected room's Guid.
			for (int i = lbRoomObjects.SelectedItems.Count - 1; i >= 0; i--)
			{
				TheGame.RemoveRoomObject((Guid)dgvRoomList.SelectedRows[0].Tag, lbRoomObjects.SelectedItems[i].ToString());
			}
			RefreshCharData();
		}

		/// <summary>
		/// The picture, character, room and variable combos hold plain names, while the object
		/// combos hold RoomComboItem entries pairing ID and name so a choice can be mapped back to
		/// a GameObject.
		/// </summary>
		private void FillPictureCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			for (int i = 0; i < TheGame.PictureList.Count; i++)
			{
				comboBox.Items.Add(((GamePicture)TheGame.PictureList[i]).TheName);
			}
		}

		private void FillObjectCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			for (int i = 0; i < TheGame.ObjectList.Count; i++)
			{
				comboBox.Items.Add(new RoomComboItem(((GameObject)TheGame.ObjectList[i]).UniqueIdentifier, ((GameObject)TheGame.ObjectList[i]).name));
			}
		}

		/// <summary>
		/// The filtered object combos differ only in which flag admits an object: carryable,
		/// wearable, lockable or openable.
		/// </summary>
		private void FillCarryableObjectCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			int i = 0;
			while (i < TheGame.ObjectList.Count)
			{
				if (((GameObject)TheGame.ObjectList[i]).bCarryable)
				{
					comboBox.Items.Add(new RoomComboItem(((GameObject)TheGame.ObjectList[i]).UniqueIdentifier, ((GameObject)TheGame.ObjectList[i]).name));
				}
				i++;
			}
		}

		private void FillWearableObjectCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			int i = 0;
			while (i < TheGame.ObjectList.Count)
			{
				if (((GameObject)TheGame.ObjectList[i]).bWearable)
				{
					comboBox.Items.Add(new RoomComboItem(((GameObject)TheGame.ObjectList[i]).UniqueIdentifier, ((GameObject)TheGame.ObjectList[i]).name));
				}
				i++;
			}
		}

		private void FillCharacterCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			for (int i = 0; i < TheGame.CharacterList.Count; i++)
			{
				comboBox.Items.Add(((Character)TheGame.CharacterList[i]).Charname);
			}
		}

		private void FillLockableObjectCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			int i = 0;
			while (i < TheGame.ObjectList.Count)
			{
				if (((GameObject)TheGame.ObjectList[i]).bLockable)
				{
					comboBox.Items.Add(new RoomComboItem(((GameObject)TheGame.ObjectList[i]).UniqueIdentifier, ((GameObject)TheGame.ObjectList[i]).name));
				}
				i++;
			}
		}

		private void FillOpenableObjectCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			int i = 0;
			while (i < TheGame.ObjectList.Count)
			{
				if (((GameObject)TheGame.ObjectList[i]).bOpenable)
				{
					comboBox.Items.Add(new RoomComboItem(((GameObject)TheGame.ObjectList[i]).UniqueIdentifier, ((GameObject)TheGame.ObjectList[i]).name));
				}
				i++;
			}
		}

		/// <summary>
		/// Entries come in Active/InActive pairs in a fixed direction order, so index 2k is Active
		/// and 2k+1 is InActive for the k-th direction; index 5, for example, is East-InActive.
		/// </summary>
		private void FillExitStateCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			comboBox.Items.Add("North-Active");
			comboBox.Items.Add("North-InActive");
			comboBox.Items.Add("South-Active");
			comboBox.Items.Add("South-InActive");
			comboBox.Items.Add("East-Active");
			comboBox.Items.Add("East-InActive");
			comboBox.Items.Add("West-Active");
			comboBox.Items.Add("West-InActive");
			comboBox.Items.Add("Up-Active");
			comboBox.Items.Add("Up-InActive");
			comboBox.Items.Add("Down-Active");
			comboBox.Items.Add("Down-InActive");
			comboBox.Items.Add("NorthEast-Active");
			comboBox.Items.Add("NorthEast-InActive");
			comboBox.Items.Add("NorthWest-Active");
			comboBox.Items.Add("NorthWest-InActive");
			comboBox.Items.Add("SouthEast-Active");
			comboBox.Items.Add("SouthEast-InActive");
			comboBox.Items.Add("SouthWest-Active");
			comboBox.Items.Add("SouthWest-InActive");
		}

		private void FillRoomCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			for (int i = 0; i < TheGame.RoomList.Count; i++)
			{
				comboBox.Items.Add(((Room)TheGame.RoomList[i]).Name);
			}
		}

		private void FillVariableCombo(ref ComboBox comboBox)
		{
			comboBox.Items.Clear();
			for (int i = 0; i < TheGame.VariableList.Count; i++)
			{
				comboBox.Items.Add(((GameVariable)TheGame.VariableList[i]).varname);
			}
		}

		private void btnAddInventory_Click(object sender, EventArgs e)
		{
			// Moving an object to the player sets Player with an empty locationname, which
			// RefreshRoomObjects then skips because it is not a Guid.
			if (tvItems.SelectedNode != null && tvItems.SelectedNode.Tag != null)
			{
				((GameObject)tvItems.SelectedNode.Tag).locationtype = GameObject.LocationType.Player;
				((GameObject)tvItems.SelectedNode.Tag).locationname = "";
			}
			RefreshCharData();
		}

		private void RefreshPlayerInventory()
		{
			// Inventory is every object whose locationtype is Player; locationname is not
			// consulted.
			lbPlayerInventory.Items.Clear();
			int i = 0;
			while (i < TheGame.ObjectList.Count)
			{
				if (((GameObject)TheGame.ObjectList[i]).locationtype == GameObject.LocationType.Player)
				{
					lbPlayerInventory.Items.Add(new RoomComboItem(((GameObject)TheGame.ObjectList[i]).UniqueIdentifier, ((GameObject)TheGame.ObjectList[i]).name));
				}
				i++;
			}
		}

		private void addToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btnAddVariable_Click(null, null);
		}

		private void btnAddVariable_Click(object sender, EventArgs e)
		{
			// Without a license, at most 5 variables can exist.
			if (!LockData.IsLicensed(false, sLicensePieces))
			{
				if (TheGame.VariableList.Count >= 5)
				{
					MessageBox.Show("Sorry, you've reached the trial limit for variables.  Please register your copy of RAGS.");
					return;
				}
			}
			GetNameFrm getNameFrm = new GetNameFrm("Please Enter Variable Name:");
			if (getNameFrm.ShowDialog() == DialogResult.OK)
			{
				foreach (GameVariable gameVariable in TheGame.VariableList)
				{
					// The duplicate check is case-sensitive, so "Score" and "score" can both be
					// added.
					if (gameVariable.varname == getNameFrm.txtEntry.Text)
					{
						MessageBox.Show("Sorry, that variable name is already in use.");
						return;
					}
				}
				GameVariable gameVariable2 = new GameVariable(getNameFrm.txtEntry.Text);
				if (TheGame.VariableList.Count > 0)
				{
					GameVariable gameVariable3 = TheGame.VariableList[0] as GameVariable;
					if (gameVariable3 != null)
					{
						foreach (CustomProperty customProperty in gameVariable3.CustomProperties)
						{
							gameVariable2.CustomProperties.Add(new CustomProperty(customProperty.Name, customProperty.Value));
						}
					}
				}
				TheGame.VariableList.Add(gameVariable2);
				// The type is set to Number after the variable is already in the list, so the new
				// variable starts as a number.
				gameVariable2.vartype = GameVariable.VarType.Number;
				RefreshVariableTree();
				// Only root-level nodes are searched, so a new variable that is placed under a
				// group node is left unselected.
				foreach (TreeNode treeNode in tvVariables.Nodes)
				{
					if (treeNode.Tag == gameVariable2)
					{
						tvVariables.SelectedNode = treeNode;
						break;
					}
				}
			}
		}

		private void RefreshVariableTree()
		{
			tvVariables.Nodes.Clear();
			TreeNode treeNode = new TreeNode();
			RefreshParentGroup(ref treeNode, "Variables");
			// Group nodes built by RefreshParentGroup are moved to the tree root so that variables
			// can be placed under them by GroupName.
			foreach (TreeNode treeNode2 in treeNode.Nodes)
			{
				tvVariables.Nodes.Add(treeNode2);
			}
			int i = 0;
			while (i < TheGame.VariableList.Count)
			{
				GameVariable gameVariable = TheGame.VariableList[i] as GameVariable;
				// Variables with no group go at the root; a group name is looked up recursively by
				// node key, and when no group node exists the variable falls back to the root.
				if (gameVariable.GroupName == string.Empty)
				{
					tvVariables.Nodes.Add(gameVariable.varname, gameVariable.varname).Tag = gameVariable;
				}
				else
				{
					TreeNode[] array = tvVariables.Nodes.Find(gameVariable.GroupName, true);
					if (array.Length == 0)
					{
						tvVariables.Nodes.Add(gameVariable.varname, gameVariable.varname).Tag = gameVariable;
					}
					else
					{
						array[0].Nodes.Add(gameVariable.varname, gameVariable.varname).Tag = gameVariable;
					}
				}
				i++;
			}
			// Sorting and expanding run once after all nodes are placed.
			tvVariables.Sort();
			tvVariables.ExpandAll();
		}

		private void rtVarInitialVal_Leave(object sender, EventArgs e)
		{
			// SelectedNode is dereferenced directly, so a node must be selected when the box loses
			// focus.
			if (tvVariables.SelectedNode.Tag != null)
			{
				GameVariable gameVariable = tvVariables.SelectedNode.Tag as GameVariable;
				// Non-number variables take the raw text; number variables parse it, and on
				// failure keep their old dNumType while focus returns to the box.
				if (gameVariable.vartype != GameVariable.VarType.Number)
				{
					gameVariable.sString = rtVarInitialVal.Text;
					TheGame.ValidateText(rtVarInitialVal.Text);
				}
				else
				{
					try
					{
						gameVariable.dNumType = Convert.ToDouble(rtVarInitialVal.Text);
					}
					catch
					{
						MessageBox.Show("Please enter a valid number in the initial value box.");
						rtVarInitialVal.Focus();
					}
				}
			}
		}

		private void cbObjectOpenable_CheckedChanged(object sender, EventArgs e)
		{
			// The open and lock state groups are only editable while the matching checkbox is
			// ticked.
			gbCurrentOpenState.Enabled = cbObjectOpenable.Checked;
		}

		private void cbObjectLockable_CheckedChanged(object sender, EventArgs e)
		{
			gbCurrentLockState.Enabled = cbObjectLockable.Checked;
		}

		private void rbOpen_Leave(object sender, EventArgs e)
		{
			// The radio button's state becomes bOpen on the selected object: checked gives true,
			// unchecked gives false.
			if (!rbOpen.Checked)
			{
				((GameObject)tvItems.SelectedNode.Tag).bOpen = false;
				return;
			}
			((GameObject)tvItems.SelectedNode.Tag).bOpen = true;
		}

		private void rbLocked_Leave(object sender, EventArgs e)
		{
			// Likewise, rbLocked's state becomes bLocked.
			if (!rbLocked.Checked)
			{
				((GameObject)tvItems.SelectedNode.Tag).bLocked = false;
				return;
			}
			((GameObject)tvItems.SelectedNode.Tag).bLocked = true;
		}

		private void lbContainedObjects_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void lbContainedObjects_MouseEnter(object sender, EventArgs e)
		{
		}

		private void AddContainedObjects()
		{
			// The candidate list holds every object except the selected one, so an object cannot
			// be made to contain itself directly.
			ArrayList arrayList = new ArrayList();
			GameObject gameObject = tvItems.SelectedNode.Tag as GameObject;
			foreach (GameObject gameObject2 in TheGame.ObjectList)
			{
				if (gameObject.UniqueIdentifier != gameObject2.UniqueIdentifier)
				{
					arrayList.Add(new RoomComboItem(gameObject2.UniqueIdentifier, gameObject2.name));
				}
			}
			SelectObjectsFrm selectObjectsFrm = new SelectObjectsFrm(ref arrayList);
			if (selectObjectsFrm.ShowDialog() == DialogResult.OK)
			{
				for (int i = 0; i < selectObjectsFrm.lbObjectsToAdd.SelectedItems.Count; i++)
				{
					// Each chosen item is looked up by its UniqueID string and given locationtype
					// Object with the container's ID as locationname.
					GameObject objectByName = TheGame.GetObjectByID(((RoomComboItem)selectObjectsFrm.lbObjectsToAdd.SelectedItems[i]).UniqueID.ToString());
					if (objectByName != null)
					{
						objectByName.locationtype = GameObject.LocationType.Object;
						objectByName.locationname = gameObject.UniqueIdentifier.ToString();
					}
				}
			}
			// The tree's selection handler is re-run with null arguments to rebuild the panels for
			// the current object.
			tvItems_AfterSelect(null, null);
		}

		private void RemoveContainedObjects()
		{
			for (int i = 0; i < lbContainedObjects.SelectedItems.Count; i++)
			{
				// Only locationtype changes to Inventory; locationname keeps the old container ID,
				// but RefreshContainedObjects no longer lists the object because it needs
				// locationtype Object.
				TheGame.GetObjectByID(((RoomComboItem)lbContainedObjects.SelectedItems[i]).UniqueID.ToString()).locationtype = GameObject.LocationType.Inventory;
			}
			tvItems_AfterSelect(null, null);
		}

		private void ContainedObjectsMenu_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
			// Dispatch is by menu text, so these strings must match those built in
			// lbContainedObjects_MouseDown; any other text does nothing.
			if (!(toolStripMenuItem.Text == "Add Objects"))
			{
				if (!(toolStripMenuItem.Text == "Remove Selected Objects"))
				{
					return;
				}
				RemoveContainedObjects();
				return;
			}
			else
			{
				AddContainedObjects();
			}
		}

		private void lbContainedObjects_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && lbContainedObjects.Enabled)
			{
				// IndexFromPoint returns -1 over empty space; otherwise the item under the pointer
				// is added to the selection without clearing existing selections.
				int num = lbContainedObjects.IndexFromPoint(e.X, e.Y);
				if (num != -1)
				{
					lbContainedObjects.SelectedItems.Add(lbContainedObjects.Items[num]);
				}
				// A new context menu is built on every right-click, with both items wired to
				// ContainedObjectsMenu_Click.
				ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
				ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem("Add Objects");
				toolStripMenuItem.Click += ContainedObjectsMenu_Click;
				contextMenuStrip.Items.Add(toolStripMenuItem);
				toolStripMenuItem = new ToolStripMenuItem("Remove Selected Objects");
				toolStripMenuItem.Click += ContainedObjectsMenu_Click;
				contextMenuStrip.Items.Add(toolStripMenuItem);
				contextMenuStrip.Show(lbContainedObjects, e.X, e.Y);
			}
		}

		private void CharacterMenu_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
			if (!(toolStripMenuItem.Text == "Add Character"))
			{
				if (!(toolStripMenuItem.Text == "Remove Selected Characters"))
				{
					return;
				}
				foreach (DataGridViewRow dataGridViewRow in dgvCharacters.SelectedRows)
				{
					// Rows carry their Character in Tag, so removal works on the model list before
					// the grid is rebuilt.
					TheGame.CharacterList.Remove(dataGridViewRow.Tag);
				}
				RefreshCharacterGrid();
				// The previous sort is reapplied from column 0's glyph: Ascending keeps ascending,
				// and any other glyph, including None, gives descending.
				ListSortDirection direction = ListSortDirection.Ascending;
				if (dgvCharacters.Columns[0].HeaderCell.SortGlyphDirection != SortOrder.Ascending)
				{
					direction = ListSortDirection.Descending;
				}
				dgvCharacters.Sort(dgvCharacters.Columns[0], direction);
				return;
			}
			else
			{
				bAddCharacter_Click(null, null);
			}
		}

		private void bAddCharacter_Click(object sender, EventArgs e)
		{
			if (!LockData.IsLicensed(false, sLicensePieces))
			{
				// Without a license, at most 5 characters can exist.
				if (TheGame.CharacterList.Count >= 5)
				{
					MessageBox.Show("Sorry, you've reached the trial limit for characters.  Please register your copy of RAGS.");
					return;
				}
			}
			GetNameFrm getNameFrm = new GetNameFrm("Please enter character name:");
			if (getNameFrm.ShowDialog() == DialogResult.OK)
			{
				foreach (Character character in TheGame.CharacterList)
				{
					// Names are compared after ToUpper, so "Guard" and "GUARD" count as the same
					// character.
					if (character.Charname.ToUpper() == getNameFrm.txtEntry.Text.ToUpper())
					{
						MessageBox.Show("Sorry, you already have a character named " + getNameFrm.txtEntry.Text + ".  Please use a unique character name.  If you need duplicate character names, please use the override name option in the character's general setup.");
						return;
					}
				}
				Character character2 = new Character(getNameFrm.txtEntry.Text);
				if (TheGame.CharacterList.Count > 0)
				{
					Character character3 = TheGame.CharacterList[0] as Character;
					if (character3 != null)
					{
						foreach (CustomProperty customProperty in character3.CustomProperties)
						{
							character2.CustomProperties.Add(new CustomProperty(customProperty.Name, customProperty.Value));
						}
					}
				}
				TheGame.CharacterList.Add(character2);
				RefreshCharacterGrid();
				dgvCharacters.ClearSelection();
				// After the rebuild, the row whose name matches exactly is selected and scrolled
				// into view before the grid is re-sorted.
				foreach (DataGridViewRow dataGridViewRow in dgvCharacters.Rows)
				{
					character2 = (Character)dataGridViewRow.Tag;
					if (character2.Charname == getNameFrm.txtEntry.Text)
					{
						dataGridViewRow.Selected = true;
						dgvCharacters.FirstDisplayedScrollingRowIndex = dataGridViewRow.Index;
						break;
					}
				}
				ListSortDirection direction = ListSortDirection.Ascending;
				if (dgvCharacters.Columns[0].HeaderCell.SortGlyphDirection != SortOrder.Ascending)
				{
					direction = ListSortDirection.Descending;
				}
				dgvCharacters.Sort(dgvCharacters.Columns[0], direction);
				PopulateCharCustomProperties();
			}
		}

		/// <summary>
		/// Each row gets one name cell and keeps its Character in Tag for the menu and add
		/// handlers.
		/// </summary>
		private void RefreshCharacterGrid()
		{
			dgvCharacters.Rows.Clear();
			foreach (Character character in TheGame.CharacterList)
			{
				DataGridViewRow dataGridViewRow = new DataGridViewRow();
				DataGridViewTextBoxCell dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
				dataGridViewTextBoxCell.Value = character.Charname;
				dataGridViewRow.Cells.Add(dataGridViewTextBoxCell);
				dataGridViewRow.Tag = character;
				dgvCharacters.Rows.Add(dataGridViewRow);
			}
		}

		private void RefreshTimerGrid()
		{
			dgvTimers.Rows.Clear();
			for (int i = 0; i < TheGame.TimerList.Count; i++)
			{
				DataGridViewRow dataGridViewRow = new DataGridViewRow();
				dataGridViewRow.Tag = TheGame.TimerList[i];
				DataGridViewTextBoxCell dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
				dataGridViewRow.Cells.Add(dataGridViewTextBoxCell);
				dataGridViewTextBoxCell.ReadOnly = true;
				// The first cell shows the timer's 1-based position in TimerList, e.g. "1" for
				// index 0, and the second its name; both are read-only.
				dataGridViewTextBoxCell.Value = (i + 1).ToString();
				dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
				dataGridViewRow.Cells.Add(dataGridViewTextBoxCell);
				dataGridViewTextBoxCell.ReadOnly = true;
				dataGridViewTextBoxCell.Value = ((Rags.Timer)TheGame.TimerList[i]).Name;
				dgvTimers.Rows.Add(dataGridViewRow);
			}
			udTimerOrder.Minimum = 1;
			// The order spinner allows 1 to Count+1, e.g. 1 to 4 when there are 3 timers.
			udTimerOrder.Maximum = TheGame.TimerList.Count + 1;
			DataGridViewColumn dataGridViewColumn = null;
			// When column 0 has no sort glyph the grid is sorted by the name column; the direction
			// comes from the chosen column's glyph, with anything but Ascending giving descending.
			if (dgvTimers.Columns[0].HeaderCell.SortGlyphDirection == SortOrder.None)
			{
				dataGridViewColumn = dgvTimers.Columns[1];
			}
			else
			{
				dataGridViewColumn = dgvTimers.Columns[0];
			}
			ListSortDirection direction = ListSortDirection.Ascending;
			if (dataGridViewColumn.HeaderCell.SortGlyphDirection != SortOrder.Ascending)
			{
				direction = ListSortDirection.Descending;
			}
			dgvTimers.Sort(dataGridViewColumn, direction);
		}

		private void toolStripMenuItem5_Click(object sender, EventArgs e)
		{
			// The menu item forwards to the character object assignment button's handler.
			btnCharAssignObjects_Click(null, null);
		}
	}
}
