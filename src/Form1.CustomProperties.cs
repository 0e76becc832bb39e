/*
 * Event handlers that edit the game held in TheGame: room groups, a room context menu, picture
 * export, display flags, status bar order, game information text, variable insertion, and custom
 * properties. Custom properties for rooms, objects, characters, variables and timers share one
 * pattern. A Populate method rebuilds a grid from the selected entity and tags each row with its
 * CustomProperty. A SelectionChanged handler copies that row's name and value into two text boxes,
 * and Add, Update and Delete buttons change the model and then call Populate again. Add and Delete
 * act by name on every entity of the kind, while Update changes only the value of the one instance
 * in the selected row; the player's properties are edited alone.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Resources;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Rags;

namespace RagsDesigner
{
	public partial class Form1 : Form
	{
        /// <summary>
        /// The last combo entry acts as the command to create a group. Any other entry becomes the
        /// group of the room in the first selected row of dgvRoomList, whose Tag holds the room's
        /// Guid; an unknown id changes nothing.
        /// </summary>
        void cbRoomGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbRoomGroup.SelectedIndex != cbRoomGroup.Items.Count - 1)
            {
                Room room = TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag);
                if (room == null)
                    return;

                room.Group = cbRoomGroup.SelectedItem.ToString();
            }
            else
            {
                var dlg = new GetNameFrm("Enter new room group name:");
                DialogResult res = dlg.ShowDialog();
                if (res != DialogResult.OK)
                {
                    // Cancelling resets the combo to "None". Changing SelectedItem raises
                    // SelectedIndexChanged again, so this handler reruns through the first branch
                    // whenever the new index is not the last one.
                    cbRoomGroup.SelectedItem = "None";
                    return;
                }

                // A blank name, or one equal to the command entry's text, is rejected, and the
                // combo stays on the command entry. The check uses the trimmed text, but the
                // untrimmed text is what gets stored below.
                if (dlg.txtEntry.Text.Trim() == string.Empty || dlg.txtEntry.Text.Trim() == "<Add New Group>")
                    return;

                TheGame.RoomGroups.Add(dlg.txtEntry.Text);
                // The combo is rebuilt before the new name is selected, so that the name is among
                // its items.
                FillRoomGroupCombo();

                cbRoomGroup.SelectedItem = dlg.txtEntry.Text;

                Room room = TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag);
                if (room == null)
                    return;

                // The room receives the same string that was added to RoomGroups.
                room.Group = dlg.txtEntry.Text;
            }
        }

        /// <summary>
        /// Applies a group picked from the context submenu to every selected room row. The combo
        /// changes only the room in the first selected row; ids that are not found are skipped.
        /// </summary>
        private void assignRoomGroupToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Text != "<Add New Group>")
            {
                foreach (DataGridViewRow dgvRow in dgvRoomList.SelectedRows)
                {
                    Room room = TheGame.GetRoomByID((Guid)dgvRow.Tag);
                    if (room != null)
                        room.Group = e.ClickedItem.Text;
                }

                // Syncing the combo may raise its own handler, which sets the same group on the
                // first selected room again.
                cbRoomGroup.SelectedItem = e.ClickedItem.Text;
            }
            else
            {
                // Uses the same naming rules as the combo's create path, except that cancelling
                // leaves the combo as it was.
                var dlg = new GetNameFrm("Enter new room group name:");
                DialogResult res = dlg.ShowDialog();
                if (res != DialogResult.OK)
                    return;

                if (dlg.txtEntry.Text.Trim() == string.Empty || dlg.txtEntry.Text.Trim() == "<Add New Group>")
                    return;

                TheGame.RoomGroups.Add(dlg.txtEntry.Text);
                FillRoomGroupCombo();

                cbRoomGroup.SelectedItem = dlg.txtEntry.Text;

                // The new group goes to each selected room, not only to the first.
                foreach (DataGridViewRow dgvRow in dgvRoomList.SelectedRows)
                {
                    Room room = TheGame.GetRoomByID((Guid)dgvRow.Tag);
                    if (room != null)
                        room.Group = dlg.txtEntry.Text;
                }
            }
        }

        /// <summary>
        /// Rename and delete act on one room, so they are disabled whenever more than one row is
        /// selected; with zero or one row both are enabled.
        /// </summary>
        private void contextMnuRoom_Opening(object sender, CancelEventArgs e)
        {
            if (dgvRoomList.SelectedRows.Count > 1)
            {
                deleteToolStripMenuItem3.Enabled = false;
                renameToolStripMenuItem.Enabled = false;
            }
            else
            {
                deleteToolStripMenuItem3.Enabled = true;
                renameToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Exports a picture's bytes. The name comes from the selected node of tvMedia, and the
        /// bytes come from the Data column of the Media row with that Name.
        /// </summary>
        private void saveToDiskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GamePicture pict = TheGame.GetGamePictureByName(tvMedia.SelectedNode.Text);
            if (pict == null)
                return;

            // The dialog proposes the picture's name as the file name; the user's chosen path is
            // used for the write.
            saveToDiskFileDialog.FileName = pict.TheName;
            if (saveToDiskFileDialog.ShowDialog() != DialogResult.OK)
                return;

            byte[] data = null;
            SqlCeConnection conn = Game.GetDBConnection();

            var cmd = new SqlCeCommand(@"select Data from Media where 
                            Name=@Name", conn);
            // The name is passed as a parameter, so quotes or other SQL characters in a picture
            // name stay part of the value and do not change the query.
            cmd.Parameters.AddWithValue("@Name", pict.TheName);

            SqlCeDataReader dr = cmd.ExecuteReader();
            // Only the first matching row is read; when no row matches, data stays null.
            if (dr.Read())
            {
                data = (byte[]) dr["Data"];
            }
            dr.Close();
            cmd.Dispose();

            File.WriteAllBytes(saveToDiskFileDialog.FileName, data);
        }

        /// <summary>
        /// Inline images can be toggled only while the main picture display is hidden. Unchecking
        /// hide disables the inline box but keeps its checked state and the stored flag.
        /// </summary>
        private void cbHideMainPicDisplay_CheckedChanged(object sender, EventArgs e)
        {
            cbUseInlineImages.Enabled = cbHideMainPicDisplay.Checked;
        }

        private void cbUseInlineImages_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void cbHidePortraitDisplay_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each display flag is written to the game when its check box loses focus, not when its
        /// state changes.
        /// </summary>
        private void cbHideMainPicDisplay_Leave(object sender, EventArgs e)
        {
            TheGame.bHideMainPicDisplay = cbHideMainPicDisplay.Checked;
        }

        private void cbUseInlineImages_Leave(object sender, EventArgs e)
        {
            TheGame.bUseInlineImages = cbUseInlineImages.Checked;
        }

        private void cbHidePortraitDisplay_Leave(object sender, EventArgs e)
        {
            TheGame.bHidePortrait = cbHidePortraitDisplay.Checked;
        }

        /// <summary>
        /// Moves the selected status bar item up one place. InitStatusBarList fills the list box in
        /// collection order, so the list index is also the index in StatusBarItems.
        /// </summary>
        private void btnStatusItemUp_Click(object sender, EventArgs e)
        {
            if (lbStatusBarItems.SelectedIndex == -1)
                return;

            int index = lbStatusBarItems.SelectedIndex;
            if (index == 0)
                return;

            var item = (StatusBarItem) TheGame.StatusBarItems[lbStatusBarItems.SelectedIndex];

            // With [A, B, C] and B selected (index 1), Remove gives [A, C] and Insert(0) gives [B,
            // A, C].
            TheGame.StatusBarItems.Remove(item);
            TheGame.StatusBarItems.Insert(index - 1, item);
            // Rebuilding clears Items, so the list box has no selection afterwards.
            InitStatusBarList();
        }

        private void btnStatusItemDown_Click(object sender, EventArgs e)
        {
            if (lbStatusBarItems.SelectedIndex == -1)
                return;

            int index = lbStatusBarItems.SelectedIndex;
            // The last item cannot move down, and this guard also keeps the Insert below within
            // range.
            if (index == lbStatusBarItems.Items.Count - 1)
                return;

            var item = (StatusBarItem) TheGame.StatusBarItems[lbStatusBarItems.SelectedIndex];

            // With [A, B, C] and B selected (index 1), Remove gives [A, C] and Insert(2) gives [A,
            // C, B]. Index + 1 is correct because the removal has already shifted the later items
            // left.
            TheGame.StatusBarItems.Remove(item);
            TheGame.StatusBarItems.Insert(index + 1, item);
            InitStatusBarList();
        }

        private void InitStatusBarList()
        {
            // The list box shows only each item's Name; the move handlers rely on its order
            // matching StatusBarItems.
            lbStatusBarItems.Items.Clear();
            foreach (StatusBarItem i in TheGame.StatusBarItems)
                lbStatusBarItems.Items.Add(i.Name);
        }

        /// <summary>
        /// Stores the text and then passes it to ValidateText; nothing happens while no game is
        /// loaded. The version and information boxes below follow the same steps.
        /// </summary>
        private void tbAuthorName_Leave(object sender, EventArgs e)
        {
            if (TheGame != null)
            {
                TheGame.AuthorName = tbAuthorName.Text;
                TheGame.ValidateText(tbAuthorName.Text);
            }
        }

        private void tbGameVersion_Leave(object sender, EventArgs e)
        {
            if (TheGame != null)
            {
                TheGame.GameVersion = tbGameVersion.Text;
                TheGame.ValidateText(tbGameVersion.Text);
            }
        }

        private void tbGameInformation_Leave(object sender, EventArgs e)
        {
            if (TheGame != null)
            {
                TheGame.GameInformation = tbGameInformation.Text;
                TheGame.ValidateText(tbGameInformation.Text);
            }
        }

		private void ragsShareToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The game check runs and its result is shown before the share dialog opens.
			testPackageToolStripMenuItem_Click(null, null);

			var dlg = new RagsShare();
			dlg.ShowDialog();
		}

		private void testPackageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			StartVerification(true);
		}

        /// <summary>
        /// Alt+V opens the variable picker and inserts the chosen text into the sending box. An
        /// empty result means nothing was chosen and leaves the text unchanged.
        /// </summary>
        private void tbMaxValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == (Keys.V | Keys.Alt))
            {
                var box = sender as TextBox;
                if (box != null)
                {
                    // The caret is read before the dialog opens and the text is inserted there,
                    // with any selected text kept. For example, "abc" with caret 1 and result "X"
                    // becomes "aXbc".
                    int ipos = box.SelectionStart;
                    string var = ShowInsertVariableDialog();
                    if (var != string.Empty)
                        box.Text = box.Text.Insert(ipos, var);
                }
            }
        }

        /// <summary>
        /// Same behaviour as the maximum value box, for the minimum value box.
        /// </summary>
        private void tbMinValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == (Keys.V | Keys.Alt))
            {
                var box = sender as TextBox;
                if (box != null)
                {
                    int ipos = box.SelectionStart;
                    string var = ShowInsertVariableDialog();
                    if (var != string.Empty)
                        box.Text = box.Text.Insert(ipos, var);
                }
            }
        }

        /// <summary>
        /// Adds a property name to every room. Uniqueness is checked only against the room in the
        /// first selected row, by exact, case-sensitive comparison of the untrimmed text, so " hp"
        /// and "hp" count as different names.
        /// </summary>
        private void btnRoomAddCustProp_Click(object sender, EventArgs e)
        {
            if (tbRoomPropName.Text.Trim() == string.Empty)
            {
                MessageBox.Show("Please fill in a valid property name before clicking the add button.");
                return;
            }


            Room room = TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag);
            if (room != null)
            {
                foreach (CustomProperty prop in room.CustomProperties)
                {
                    if (prop.Name == tbRoomPropName.Text)
                    {
                        MessageBox.Show("Please select a unique property name.  The name " + tbRoomPropName.Text + " is already in the custom properties list.");
                        return;
                    }
                }

                // A new CustomProperty is created for each room, so each room's value can later
                // change on its own. The grid is rebuilt on every pass, and only the last rebuild
                // is visible.
                foreach (Room r in TheGame.RoomList)
                {
                    var cp = new CustomProperty(tbRoomPropName.Text, tbRoomPropVal.Text);

                    r.CustomProperties.Add(cp);
                    PopulateRoomCustomProperties();
                }
            }
        }

        /// <summary>
        /// Rebuilds the room property grid from the room in the first selected room row. Each row's
        /// Tag keeps the CustomProperty itself, which the select, update and delete handlers read
        /// back.
        /// </summary>
        void PopulateRoomCustomProperties()
        {
            dgvRoomCustProp.Rows.Clear();

            Room room = TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag);
            if (room != null)
            {
                foreach (CustomProperty prop in room.CustomProperties)
                {
                    int iRow = dgvRoomCustProp.Rows.Add(new object[] { prop.Name, prop.Value });
                    dgvRoomCustProp.Rows[iRow].Tag = prop;
                }
            }
        }

        /// <summary>
        /// The object comes from the selected tree node's Tag; a missing node or a Tag that is not
        /// a GameObject leaves the grid empty.
        /// </summary>
        void PopulateObjectCustomProperties()
        {
            dgvObjectProperties.Rows.Clear();

            if (tvItems.SelectedNode == null || tvItems.SelectedNode.Tag == null)
                return;

            var obj = tvItems.SelectedNode.Tag as GameObject;
            if (obj == null)
                return;

            foreach (CustomProperty prop in obj.CustomProperties)
            {
                int iRow = dgvObjectProperties.Rows.Add(new object[] { prop.Name, prop.Value });
                dgvObjectProperties.Rows[iRow].Tag = prop;
            }
        }

        /// <summary>
        /// The character comes from the Tag of the first selected character row.
        /// </summary>
        void PopulateCharCustomProperties()
        {
            dgvCharProperties.Rows.Clear();

            if (dgvCharacters.SelectedRows.Count > 0)
            {
                var ch = (Character)dgvCharacters.SelectedRows[0].Tag;
                if (ch != null)
                {
                    foreach (CustomProperty prop in ch.CustomProperties)
                    {
                        int iRow = dgvCharProperties.Rows.Add(new object[] { prop.Name, prop.Value });
                        dgvCharProperties.Rows[iRow].Tag = prop;
                    }
                }
            }
            
            // Calling the selection handler directly makes the name and value boxes match the grid
            // after the rebuild, and clears them when no row is selected.
            dgvCharProperties_SelectionChanged(null, null);
        }

        /// <summary>
        /// Copies the selected property into the edit boxes only when exactly one row with a
        /// CustomProperty Tag is selected. Otherwise the boxes keep whatever text they hold.
        /// </summary>
        private void dgvRoomCustProp_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvRoomCustProp.SelectedRows.Count != 1 || dgvRoomCustProp.SelectedRows[0].Tag == null)
                return;

            var prop = dgvRoomCustProp.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            tbRoomPropName.Text = prop.Name;
            tbRoomPropVal.Text = prop.Value;
        }

        /// <summary>
        /// Only the value changes, and only on this room's instance; an edited name in
        /// tbRoomPropName is ignored.
        /// </summary>
        private void btnRoomUpdateCustProp_Click(object sender, EventArgs e)
        {
            if (dgvRoomCustProp.SelectedRows.Count != 1 || dgvRoomCustProp.SelectedRows[0].Tag == null)
                return;

            var prop = dgvRoomCustProp.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            prop.Value = tbRoomPropVal.Text;
            PopulateRoomCustomProperties();
        }

        private void btnRoomDeleteCustProp_Click(object sender, EventArgs e)
        {
            if (dgvRoomCustProp.SelectedRows.Count != 1 || dgvRoomCustProp.SelectedRows[0].Tag == null)
                return;

            var prop = dgvRoomCustProp.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            // Deleting removes the property by name from all rooms, so it asks for a Yes first.
            if (MessageBox.Show("Warning: This will delete this custom property from all rooms. Do you wish to continue?", "Warning", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            foreach (Room room in TheGame.RoomList)
            {
                // Each room loses at most the first property with that name. The break leaves the
                // foreach right after Remove, so enumeration does not continue over the changed
                // collection.
                foreach (CustomProperty p in room.CustomProperties)
                {
                    if (prop.Name == p.Name)
                    {
                        room.CustomProperties.Remove(p);
                        break;
                    }
                }
            }

            PopulateRoomCustomProperties();
        }

        /// <summary>
        /// Works like the room handler: with no single tagged selection, the boxes keep their text.
        /// </summary>
        private void dgvPlayerCustomProperties_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvPlayerCustomProperties.SelectedRows.Count != 1 || dgvPlayerCustomProperties.SelectedRows[0].Tag == null)
                return;

            var prop = dgvPlayerCustomProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            tbPlayerPropertyName.Text = prop.Name;
            tbPlayerPropertyValue.Text = prop.Value;
        }

        /// <summary>
        /// Player properties belong only to ThePlayer, so add and delete touch no other entity, and
        /// deletion asks no confirmation.
        /// </summary>
        private void btnAddPlayerCustProp_Click(object sender, EventArgs e)
        {
            if (tbPlayerPropertyName.Text.Trim() == string.Empty)
            {
                MessageBox.Show("Please fill in a valid property name before clicking the add button.");
                return;
            }

            // Uniqueness is an exact, case-sensitive name match against the player's current list.
            foreach (CustomProperty prop in TheGame.ThePlayer.CustomProperties)
            {
                if (prop.Name == tbPlayerPropertyName.Text)
                {
                    MessageBox.Show("Please select a unique property name.  The name " + tbPlayerPropertyName.Text + " is already in the custom properties list.");
                    return;
                }
            }

            TheGame.ThePlayer.CustomProperties.Add(new CustomProperty(tbPlayerPropertyName.Text, tbPlayerPropertyValue.Text));
            PopulatePlayerCustomProperties();
        }

        private void btnUpdatePlayerCustProp_Click(object sender, EventArgs e)
        {
            if (dgvPlayerCustomProperties.SelectedRows.Count != 1 || dgvPlayerCustomProperties.SelectedRows[0].Tag == null)
                return;

            var prop = dgvPlayerCustomProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            prop.Value = tbPlayerPropertyValue.Text;
            PopulatePlayerCustomProperties();
        }

        private void btnDeletePlayerCustProp_Click(object sender, EventArgs e)
        {
            if (dgvPlayerCustomProperties.SelectedRows.Count != 1 || dgvPlayerCustomProperties.SelectedRows[0].Tag == null)
                return;

            var prop = dgvPlayerCustomProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            // Removes the first property whose name matches the selected one, then breaks before
            // the foreach can move on over the changed list.
            foreach (CustomProperty p in TheGame.ThePlayer.CustomProperties)
            {
                if (prop.Name == p.Name)
                {
                    TheGame.ThePlayer.CustomProperties.Remove(p);
                    break;
                }
            }

            PopulatePlayerCustomProperties();
        }

        /// <summary>
        /// Unlike the character, variable and timer versions, this does not call the selection
        /// handler, so the edit boxes keep their previous text.
        /// </summary>
        void PopulatePlayerCustomProperties()
        {
            dgvPlayerCustomProperties.Rows.Clear();
            foreach (CustomProperty p in TheGame.ThePlayer.CustomProperties)
            {
                int iRow = dgvPlayerCustomProperties.Rows.Add(new object[] { p.Name, p.Value });
                dgvPlayerCustomProperties.Rows[iRow].Tag = p;
            }
        }

        /// <summary>
        /// Works like the room add, with uniqueness checked against the object in the selected tree
        /// node and the property added to every object in ObjectList.
        /// </summary>
        private void btnObjectAddProperty_Click(object sender, EventArgs e)
        {
            if (tvItems.SelectedNode== null)
                return;

            if (tbObjectPropName.Text.Trim() == string.Empty)
            {
                MessageBox.Show("Please fill in a valid property name before clicking the add button.");
                return;
            }

            var obj = tvItems.SelectedNode.Tag as GameObject;
            if (obj == null)
                return;

            foreach (CustomProperty prop in obj.CustomProperties)
            {
                if (prop.Name == tbObjectPropName.Text)
                {
                    MessageBox.Show("Please select a unique property name.  The name " + tbObjectPropName.Text + " is already in the custom properties list.");
                    return;
                }
            }

            foreach (GameObject o in TheGame.ObjectList)
            {
                var cp = new CustomProperty(tbObjectPropName.Text, tbObjectValue.Text);

                // Each object gets its own instance; the grid is rebuilt on every pass.
                o.CustomProperties.Add(cp);
                PopulateObjectCustomProperties();
            }
        }

        private void btnObjectUpdateProperty_Click(object sender, EventArgs e)
        {
            if (dgvObjectProperties.SelectedRows.Count != 1 || dgvObjectProperties.SelectedRows[0].Tag == null)
                return;

            var prop = dgvObjectProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            // Only the selected object's instance is changed; the name box is ignored.
            prop.Value = tbObjectValue.Text;
            PopulateObjectCustomProperties();
        }

        private void btnObjectDeleteProperty_Click(object sender, EventArgs e)
        {
            if (dgvObjectProperties.SelectedRows.Count != 1 || dgvObjectProperties.SelectedRows[0].Tag == null)
                return;

            var prop = dgvObjectProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            if (MessageBox.Show("Warning: This will delete this custom property from all objects. Do you wish to continue?", "Warning", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            // The same name is removed from every object, at most once per object, with the break
            // protecting the enumeration.
            foreach (GameObject o in TheGame.ObjectList)
            {
                foreach (CustomProperty p in o.CustomProperties)
                {
                    if (prop.Name == p.Name)
                    {
                        o.CustomProperties.Remove(p);
                        break;
                    }
                }
            }

            PopulateObjectCustomProperties();
        }

        private void dgvObjectProperties_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvObjectProperties.SelectedRows.Count != 1 || dgvObjectProperties.SelectedRows[0].Tag == null)
                return;

            var prop = dgvObjectProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            tbObjectPropName.Text = prop.Name;
            tbObjectValue.Text = prop.Value;
        }

        /// <summary>
        /// Clears both boxes first, so a rebuild with no selected row leaves them empty. The room
        /// and object handlers leave them untouched instead.
        /// </summary>
        private void dgvCharProperties_SelectionChanged(object sender, EventArgs e)
        {
            tbCharPropValue.Text = string.Empty;
            tbCharPropName.Text = string.Empty;

            if (dgvCharProperties.SelectedRows.Count != 1 || dgvCharProperties.SelectedRows[0].Tag == null)
                return;

            var prop = dgvCharProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            tbCharPropName.Text = prop.Name;
            tbCharPropValue.Text = prop.Value;
        }

        private void btnCharAddProperty_Click(object sender, EventArgs e)
        {
            // Name and value are read once, so every character receives the same starting text.
            string name = tbCharPropName.Text;
            string value = tbCharPropValue.Text;
            if (name.Trim() == string.Empty)
            {
                MessageBox.Show("Please fill in a valid property name before clicking the add button.");
                return;
            }

            // Expects a selected character row; uniqueness is checked only against that character.
            var ch = (Character)dgvCharacters.SelectedRows[0].Tag;
            if (ch == null)
                return;

            foreach (CustomProperty prop in ch.CustomProperties)
            {
                if (prop.Name == name)
                {
                    MessageBox.Show("Please select a unique property name.  The name " + tbCharPropName.Text + " is already in the custom properties list.");
                    return;
                }
            }

            // Each character gets its own instance; the grid is rebuilt on every pass.
            foreach (Character c in TheGame.CharacterList)
            {
                var cp = new CustomProperty(name, value);

                c.CustomProperties.Add(cp);
                PopulateCharCustomProperties();
            }
        }

        /// <summary>
        /// Needs a selected character row. The property is taken from the first selected property
        /// row, even when several are selected.
        /// </summary>
        private void btnCharUpdateProperty_Click(object sender, EventArgs e)
        {
            var ch = (Character)dgvCharacters.SelectedRows[0].Tag;
            if (ch == null)
                return;

            var prop = dgvCharProperties.SelectedRows.Count > 0 ? dgvCharProperties.SelectedRows[0].Tag as CustomProperty : null;
            if (prop == null)
                return;

            prop.Value = tbCharPropValue.Text;
            PopulateCharCustomProperties();
        }

        private void btnCharDeleteProperty_Click(object sender, EventArgs e)
        {
            var ch = (Character)dgvCharacters.SelectedRows[0].Tag;
            if (ch == null)
                return;

            var prop = dgvCharProperties.SelectedRows.Count > 0 ? dgvCharProperties.SelectedRows[0].Tag as CustomProperty : null;
            if (prop == null)
                return;

            // Deletion by name reaches every character in CharacterList once Yes is chosen.
            if (MessageBox.Show("Warning: This will delete this custom property from all characters. Do you wish to continue?", "Warning", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            foreach (Character c in TheGame.CharacterList)
            {
                foreach (CustomProperty p in c.CustomProperties)
                {
                    if (prop.Name == p.Name)
                    {
                        c.CustomProperties.Remove(p);
                        break;
                    }
                }
            }

            PopulateCharCustomProperties();
        }

        private void dgvVarProperties_SelectionChanged(object sender, EventArgs e)
        {
            tbVarPropName.Text = string.Empty;
            tbVarPropValue.Text = string.Empty;

            if (dgvVarProperties.SelectedRows.Count != 1 || dgvVarProperties.SelectedRows[0].Tag == null)
                return;

            var prop = dgvVarProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            tbVarPropName.Text = prop.Name;
            tbVarPropValue.Text = prop.Value;
        }

        /// <summary>
        /// The variable comes from the selected tree node's Tag. The grid stays empty when no node
        /// is selected or the Tag is not a GameVariable.
        /// </summary>
        void PopulateVarCustomProperties()
        {
            dgvVarProperties.Rows.Clear();

            if (tvVariables.SelectedNode == null)
                return;

            var gv = tvVariables.SelectedNode.Tag as GameVariable;
            if (gv != null)
            {
                foreach (CustomProperty prop in gv.CustomProperties)
                {
                    int iRow = dgvVarProperties.Rows.Add(new object[] { prop.Name, prop.Value });
                    dgvVarProperties.Rows[iRow].Tag = prop;
                }
            }

            // Re-syncing the edit boxes after the rebuild clears them when no row is selected.
            dgvVarProperties_SelectionChanged(null, null);
        }

        private void btnVarAddProperty_Click(object sender, EventArgs e)
        {
            string name = tbVarPropName.Text;
            string value = tbVarPropValue.Text;
            if (name.Trim() == string.Empty)
            {
                MessageBox.Show("Please fill in a valid property name before clicking the add button.");
                return;
            }

            // Expects a selected node in tvVariables; uniqueness is checked only against that
            // variable.
            var gv = tvVariables.SelectedNode.Tag as GameVariable;
            if (gv == null)
                return;

            foreach (CustomProperty prop in gv.CustomProperties)
            {
                if (prop.Name == name)
                {
                    MessageBox.Show("Please select a unique property name.  The name " + name + " is already in the custom properties list.");
                    return;
                }
            }

            // A fresh CustomProperty is added to every variable, and the grid is rebuilt on each
            // pass.
            foreach (GameVariable v in TheGame.VariableList)
            {
                v.CustomProperties.Add(new CustomProperty(name, value));
                PopulateVarCustomProperties();
            }
        }

        private void btnVarUpdateProperty_Click(object sender, EventArgs e)
        {
            var gv = tvVariables.SelectedNode.Tag as GameVariable;
            if (gv == null)
                return;

            // The property is read from the first selected row of dgvVarProperties, which must
            // exist.
            var prop = dgvVarProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            // Only the value changes; the name box is ignored.
            prop.Value = tbVarPropValue.Text;
            PopulateVarCustomProperties();
        }

        private void btnVarDeleteProperty_Click(object sender, EventArgs e)
        {
            var gv = tvVariables.SelectedNode.Tag as GameVariable;
            if (gv == null)
                return;

            var prop = dgvVarProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            if (MessageBox.Show("Warning: This will delete this custom property from all variables. Do you wish to continue?", "Warning", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            // Removes the first property with the selected name from each variable, breaking
            // before the enumeration continues.
            foreach (GameVariable v in TheGame.VariableList)
            {
                foreach (CustomProperty p in v.CustomProperties)
                {
                    if (prop.Name == p.Name)
                    {
                        v.CustomProperties.Remove(p);
                        break;
                    }
                }
            }

            PopulateVarCustomProperties();
        }


        private void dgvTimerProperties_SelectionChanged(object sender, EventArgs e)
        {
            tbTimerPropName.Text = string.Empty;
            tbTimerPropVal.Text = string.Empty;

            // A null or non-property Tag is handled by the as-cast below; either way the boxes
            // stay cleared.
            if (dgvTimerProperties.SelectedRows.Count != 1)
                return;

            var prop = dgvTimerProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            tbTimerPropName.Text = prop.Name;
            tbTimerPropVal.Text = prop.Value;
        }

        void PopulateTimerCustomProperties()
        {
            dgvTimerProperties.Rows.Clear();

            if (dgvTimers.SelectedRows.Count > 0)
            {
                // Rags.Timer is written in full because System.Threading and System.Windows.Forms,
                // which are both imported, also declare a Timer type.
                var timer = (Rags.Timer)dgvTimers.SelectedRows[0].Tag;
                if (timer != null)
                {
                    foreach (CustomProperty prop in timer.CustomProperties)
                    {
                        int iRow = dgvTimerProperties.Rows.Add(new object[] { prop.Name, prop.Value });
                        dgvTimerProperties.Rows[iRow].Tag = prop;
                    }
                }
            }

            // Re-syncs the edit boxes with the rebuilt grid, or leaves them cleared when it has no
            // selected row.
            dgvTimerProperties_SelectionChanged(null, null);
        }

        private void btnTimerAddProp_Click(object sender, EventArgs e)
        {
            string name = tbTimerPropName.Text;
            string value = tbTimerPropVal.Text;
            if (name.Trim() == string.Empty)
            {
                MessageBox.Show("Please fill in a valid property name before clicking the add button.");
                return;
            }

            // Expects a selected timer row; uniqueness is checked only against that timer's
            // properties.
            var timer = (Rags.Timer)dgvTimers.SelectedRows[0].Tag;
            if (timer == null)
                return;

            foreach (CustomProperty prop in timer.CustomProperties)
            {
                if (prop.Name == name)
                {
                    MessageBox.Show("Please select a unique property name.  The name " + name + " is already in the custom properties list.");
                    return;
                }
            }

            // Every timer gets its own instance, so the values can differ per timer.
            foreach (Rags.Timer t in TheGame.TimerList)
                t.CustomProperties.Add(new CustomProperty(name, value));
            PopulateTimerCustomProperties();
        }

        private void btnTimerUpdateProp_Click(object sender, EventArgs e)
        {
            var timer = (Rags.Timer)dgvTimers.SelectedRows[0].Tag;
            if (timer == null)
                return;

            // The property is read from the first selected timer property row, and only that
            // instance's value changes.
            var prop = dgvTimerProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            prop.Value = tbTimerPropVal.Text;
            PopulateTimerCustomProperties();
        }

        private void btnTimerDeleteProp_Click(object sender, EventArgs e)
        {
            var timer = (Rags.Timer)dgvTimers.SelectedRows[0].Tag;
            if (timer == null)
                return;

            var prop = dgvTimerProperties.SelectedRows[0].Tag as CustomProperty;
            if (prop == null)
                return;

            if (MessageBox.Show("Warning: This will delete this custom property from all timers. Do you wish to continue?", "Warning", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            // Deletes by name from every timer, at most one property each, breaking right after
            // Remove.
            foreach (Rags.Timer t in TheGame.TimerList)
            {
                foreach (CustomProperty p in t.CustomProperties)
                {
                    if (prop.Name == p.Name)
                    {
                        t.CustomProperties.Remove(p);
                        break;
                    }
                }
            }

            PopulateTimerCustomProperties();
        }
    } // Form1
} // namespace RagsDesigner
