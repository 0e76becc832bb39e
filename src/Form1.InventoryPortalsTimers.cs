/*
 * Event handlers for the main editor form that copy values from its controls into the shared game
 * model TheGame and redraw the lists that show it. Text fields are mostly written back when they
 * lose focus, while checkboxes, radio buttons and combo boxes mostly write on change. After
 * objects move between player, character, room or container, RefreshCharData rebuilds every
 * inventory list from ObjectList so all views agree. Drag-and-drop targets accept a string payload
 * naming the source tree and then run the same routine as the matching button. Portal choices keep
 * both sides of an exit on the same door object, and closing the form compares a serialized copy
 * of the game with a held snapshot to decide whether to ask about saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.IO;
using System.Diagnostics;

using RagsDesigner.Properties;

namespace RagsDesigner
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Accepts a drop only when the dragged string is exactly "tvItems"; any other string, or
        /// non-string data, leaves Effect at None, so the drop is refused.
        /// </summary>
        private void lbContainedObjects_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                if ((string)e.Data.GetData(DataFormats.StringFormat) == "tvItems")
                    e.Effect = DragDropEffects.All;
            }
        }

        /// <summary>
        /// Runs the same routine as the add button once string data lands; the payload text is not
        /// checked again here because DragOver already filtered it.
        /// </summary>
        private void lbContainedObjects_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                AddContainedObjects();
            }
        }

        /// <summary>
        /// A string drop on the room object list acts exactly like clicking the assign button,
        /// which is called with a null sender and null args.
        /// </summary>
        private void lbRoomObjects_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                btnAssignRoomObjects_Click(null, null);
            }
        }

        private void btnAddContainedObjects_Click(object sender, System.EventArgs e)
        {
            AddContainedObjects();
        }

        private void btnRemoveContainedObjects_Click(object sender, System.EventArgs e)
        {
            RemoveContainedObjects();
        }

        #region Character Methods
        
        /// <summary>
        /// Takes each selected entry out of the selected character's inventory by moving matching
        /// objects to Nowhere. An object changes only if its id matches, it is held by a character,
        /// and that character's name equals the first cell of the selected grid row. Requires a
        /// selected character row.
        /// </summary>
        private void toolStripMenuItem6_Click(object sender, System.EventArgs e)
        {
            foreach (Rags.RoomComboItem rci in lbCharacterInventory.SelectedItems)
            {
               // A full scan of ObjectList runs for each selected entry: 3 selected entries and
               // 200 objects give 600 comparisons.
               for(int i=0; i<TheGame.ObjectList.Count; i++) 
			    { 
					Rags.GameObject go = (Rags.GameObject)TheGame.ObjectList[i];
					if((go.UniqueIdentifier == rci.UniqueID) && (go.locationtype == Rags.GameObject.LocationType.Character) && (go.locationname == dgvCharacters.SelectedRows[0].Cells[0].Value.ToString()))
			 		{
			 			go.locationtype = Rags.GameObject.LocationType.Nowhere;
			 		}
			    }
            }

            // Rebuilds every inventory list, not just the character one, because the freed objects
            // leave all of them.
            RefreshCharData();
        }

        #endregion

        private void Form1_MouseUp(object sender, MouseEventArgs e)
        {
            bItemsDragging = false;
            bMediaDragging = false;
        }

        #region Game Methods

        /// <summary>
        /// A string drop on the player inventory list is handled as a click on the add-inventory
        /// button.
        /// </summary>
        private void lbPlayerInventory_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                btnAddInventory_Click(null, null);
            }
        }

        #endregion

        #region Player Methods
        
        /// <summary>
        /// Only the string "tvNode" gets a drop effect here, so a drag carrying "tvItems" cannot
        /// land on the portrait panel.
        /// </summary>
        private void PlayerPortraitPanel_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                if ((string)e.Data.GetData(DataFormats.StringFormat) == "tvNode")
                    e.Effect = DragDropEffects.All;
            }

        }

        /// <summary>
        /// The portrait comes from the media tree's current selection, not from the drag data;
        /// nodes without a Tag are ignored, and the choice is made by selecting the node's text in
        /// the portrait combo box.
        /// </summary>
        private void PlayerPortraitPanel_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                if (tvMedia.SelectedNode != null && tvMedia.SelectedNode.Tag != null)
                {
                    cbPlayerPortrait.SelectedItem = tvMedia.SelectedNode.Text;
                }
            }
        }

        /// <summary>
        /// Same pattern as the portrait panel, but fills the picture combo box cbPicList.
        /// </summary>
        private void PicturePanel_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                if (tvMedia.SelectedNode != null && tvMedia.SelectedNode.Tag != null)
                {
                    cbPicList.SelectedItem = tvMedia.SelectedNode.Text;
                }
            }
        }

        #endregion

        private void toolStripMenuItem7_Click(object sender, System.EventArgs e)
        {
            this.btnAddInventory_Click(null, null);
        }

        private void toolStripMenuItem8_Click(object sender, System.EventArgs e)
        {
            this.btnRemovePlayerObjects_Click(null, null);
        }

        /// <summary>
        /// Gives the object selected in the item tree to the character chosen in the grid: its
        /// location type becomes Character and its location name becomes the first cell of the
        /// selected row, so the character's name is what links the two. Requires a selected
        /// character row.
        /// </summary>
        private void btnCharAssignObjects_Click(object sender, System.EventArgs e)
        {
            if (tvItems.SelectedNode != null)
            {
                if (tvItems.SelectedNode.Tag != null)
                {
                    Rags.GameObject go = tvItems.SelectedNode.Tag as Rags.GameObject;
                    if (lbCharacterInventory.Items.IndexOf(go.name) == -1)
                    {
                        ((Rags.GameObject)tvItems.SelectedNode.Tag).locationtype = Rags.GameObject.LocationType.Character;
                        ((Rags.GameObject)tvItems.SelectedNode.Tag).locationname = this.dgvCharacters.SelectedRows[0].Cells[0].Value.ToString();
                    }
                }
            }
            // Runs even when nothing is selected, so the lists are redrawn either way.
            RefreshCharData();
        }

        /// <summary>
        /// Each of the four lists is rebuilt from ObjectList, so after any location change the
        /// character, player, room and container views all agree.
        /// </summary>
        private void RefreshCharData()
        {
            DisplayCharInventory();
            RefreshPlayerInventory();
            RefreshRoomObjects();
            RefreshContainedObjects();
        }


        private void DisplayCharInventory()
        {
            // With no character row selected the list is neither cleared nor refilled and keeps
            // its last contents.
            if (this.dgvCharacters.SelectedRows.Count > 0)
            {
                this.lbCharacterInventory.Items.Clear();
                for (int i = 0; i < TheGame.ObjectList.Count; i++)
                {
                    Rags.GameObject go = (Rags.GameObject)TheGame.ObjectList[i];
                    if (go.locationtype == Rags.GameObject.LocationType.Character)
                    {
                        if (go.locationname == this.dgvCharacters.SelectedRows[0].Cells[0].Value.ToString())
                        {
                            // Entries carry the object's id as well as its name; the removal
                            // handler reads the id back from these entries.
                            lbCharacterInventory.Items.Add(new Rags.RoomComboItem(go.UniqueIdentifier, go.name));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Writes gender from the radio buttons when the group loses focus. Female is tested first,
        /// then Male; anything else, including no button checked, becomes Other. Needs a selected
        /// row; a row without a Tag returns early.
        /// </summary>
        private void gbCharGender_Leave(object sender, System.EventArgs e)
        {
            Rags.Character ch = (Rags.Character)this.dgvCharacters.SelectedRows[0].Tag;
            if(ch == null)
            return;

            if (this.rbCharFemale.Checked == true)
                    ch.CharGender = Rags.Player.Gender.Female;
                else if (this.rbCharMale.Checked == true)
                    ch.CharGender = Rags.Player.Gender.Male;
                else
                ch.CharGender = Rags.Player.Gender.Other;
        }

        private void cbCharInitialRoom_Leave(object sender, System.EventArgs e)
        {
            Rags.Character ch = (Rags.Character)this.dgvCharacters.SelectedRows[0].Tag;
            if (ch != null)
            {
                // Stores the chosen room's unique id as a string, not its display name.
                ch.CurrentRoom = ((Rags.RoomComboItem)this.cbCharInitialRoom.SelectedItem).UniqueID.ToString ();
            }
        }

        private void txtCharDesc_Leave(object sender, System.EventArgs e)
        {
            Rags.Character ch = (Rags.Character)this.dgvCharacters.SelectedRows[0].Tag;
            if (ch != null)
            {
                // The description is stored before ValidateText is called, so it is kept whatever
                // that check reports.
                ch.Description = this.txtCharDesc.Text;
                TheGame.ValidateText(this.txtCharDesc.Text);
            }
        }

        private void tbCharacterNameOverride_Leave(object sender, System.EventArgs e)
        {
            // Written only when exactly one character row is selected.
            if (this.dgvCharacters.SelectedRows.Count == 1)
                ((Rags.Character)this.dgvCharacters.SelectedRows[0].Tag).CharnameOverride = this.tbCharacterNameOverride.Text;
        }

        private void tbPlayerDescription_Leave(object sender, System.EventArgs e)
        {
            TheGame.ThePlayer.Description = this.tbPlayerDescription.Text;
            TheGame.ValidateText(this.tbPlayerDescription.Text);
        }

        private void btnRemovePlayerObjects_Click(object sender, System.EventArgs e)
        {
            // Each selected entry's id is used to look up its object, which is moved to Nowhere;
            // all inventory lists are then rebuilt.
            foreach (Rags.RoomComboItem rci in lbPlayerInventory.SelectedItems)
            {
                TheGame.GetObjectByID(rci.UniqueID.ToString()).locationtype = Rags.GameObject.LocationType.Nowhere;
            }

            RefreshCharData();
        }

        private void deleteObjectMenuItem_Click(object sender, System.EventArgs e)
        {
            // Asks for confirmation by name, then removes the object by reference from ObjectList
            // and rebuilds the item tree; a selected node without a Tag does nothing.
            if ((this.tvItems.SelectedNode != null) && (this.tvItems.SelectedNode.Tag != null))
            {
                Rags.GameObject go = this.tvItems.SelectedNode.Tag as Rags.GameObject;
                if (MessageBox.Show("Are you sure you want to delete " + go.name + "?", "Delete Confirmation", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    TheGame.ObjectList.Remove(this.tvItems.SelectedNode.Tag);
                    this.RefreshItemsList();
                }
            }
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only a node tagged with a GameVariable removes anything, but the tree is rebuilt for
            // any selected node.
            if (this.tvVariables.SelectedNode != null)
            {
                Rags.GameVariable gv = this.tvVariables.SelectedNode.Tag as Rags.GameVariable;
                if (gv != null)
                {
                    TheGame.VariableList.Remove(gv);
                }
                this.RefreshVariableTree();
            }
        }

        private void deleteToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            // Each selected row's Tag holds the room's Guid, which is used to find the room object
            // to remove.
            foreach (DataGridViewRow dr in this.dgvRoomList.SelectedRows)
            {
                TheGame.RoomList.Remove(TheGame.GetRoomByID((Guid)dr.Tag));
            }
            // Rebuilding the grid loses its sort, which is why it is sorted again below.
            this.UpdateRoomList();
            //Now re-sort the list
            ListSortDirection sortorder = ListSortDirection.Ascending;
            // Maps the column 0 glyph to a direction: None or Descending give Descending,
            // Ascending keeps Ascending. For example, after an ascending sort the grid is sorted
            // ascending again.
            if (this.dgvRoomList.Columns[0].HeaderCell.SortGlyphDirection == System.Windows.Forms.SortOrder.None)
                sortorder = ListSortDirection.Descending;
            else
                if (this.dgvRoomList.Columns[0].HeaderCell.SortGlyphDirection == System.Windows.Forms.SortOrder.Descending)
                    sortorder = ListSortDirection.Descending;
            this.dgvRoomList.Sort(this.dgvRoomList.Columns[0], sortorder);

        }

        #region Password Methods

        private void cbPasswordProtected_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox enables the password field and sets the game's protected flag in the
            // same step.
            this.tbGamePassword.Enabled = this.cbPasswordProtected.Checked;
            TheGame.bPasswordProtected = this.cbPasswordProtected.Checked;
        }

        private void tbGamePassword_Leave(object sender, EventArgs e)
        {
            // Only the value returned by ComputeHash is kept in the game, computed with the
            // algorithm name "SHA1" and a null third argument; an empty box is hashed too.
            TheGame.GamePassword = Rags.EncDec.ComputeHash(this.tbGamePassword.Text, "SHA1", null);
        }
        #endregion

        #region Weight Methods

        private void cbWeightRestrictions_CheckedChanged(object sender, EventArgs e)
        {
            // Only toggles the editor; the player's flag is written on Leave below, so the
            // checkbox state reaches the model only when focus leaves it.
            this.tbWeightLimit.Enabled = this.cbWeightRestrictions.Checked;
        }

        private void cbWeightRestrictions_Leave(object sender, EventArgs e)
        {
            TheGame.ThePlayer.bEnforceWeight = this.cbWeightRestrictions.Checked;
        }

        private void tbWeightLimit_Leave(object sender, EventArgs e)
        {
            double limit = 0;
            try
            {
                limit = Convert.ToDouble(this.tbWeightLimit.Text);
            }
            catch
            {
                MessageBox.Show("Please Enter A Valid Number For Carry Weight Limit.");
                this.tbWeightLimit.Text = TheGame.ThePlayer.dWeightLimit.ToString();
                this.tbWeightLimit.Focus();
                return;
            }
            TheGame.ThePlayer.dWeightLimit = limit;
        }

        #endregion
        #region Item Node Modifier (Worn, Wearable) Methods

        private void tabControl3_Selected(object sender, TabControlEventArgs e)
        {
            if (this.tvItems.SelectedNode != null)
            {
                if (this.tvItems.SelectedNode.Tag != null)
                {
                    // Only when the tab named "tabPage6" opens are the selected object's flags
                    // copied into its checkboxes. Setting Checked raises their CheckedChanged
                    // handlers, so, for example, the wearable box enables the worn-state group.
                    if (e.TabPage.Name == "tabPage6")
                    {
                        Rags.GameObject go = this.tvItems.SelectedNode.Tag as Rags.GameObject;

                        if (go != null)
                        {
                            this.cbObjectCarryable.Checked = go.bCarryable;
                            this.cbObjectWearable.Checked = go.bWearable;
                            this.cbObjectOpenable.Checked = go.bOpenable;
                            // The contained-objects list is enabled, not checked, by the container
                            // flag.
                            this.lbContainedObjects.Enabled = go.bContainer;
                            this.cbObjectLockable.Checked = go.bLockable;
                            this.cbObjectEnterable.Checked = go.bEnterable;
                            this.cbObjectReadable.Checked = go.bReadable;
                        }
                    }
                }
            }
        }

        private void gbCurrentWornState_Leave(object sender, EventArgs e)
        {
            // Writes the worn flag from the Worn radio button when the group loses focus; needs a
            // selected item node tagged with a GameObject.
            if (this.rbWorn.Checked == false)
                ((Rags.GameObject)this.tvItems.SelectedNode.Tag).bWorn = false;
            else
                ((Rags.GameObject)this.tvItems.SelectedNode.Tag).bWorn = true;
        }

        private void cbObjectWearable_CheckedChanged(object sender, EventArgs e)
        {
            // Worn state can only be edited while the object is marked wearable.
            this.gbCurrentWornState.Enabled = this.cbObjectWearable.Checked;
        }
        #endregion
        #region Form Methods
        private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Pushes the timer editors into the selected timer first, so edits still sitting in
            // those fields count in the change check below and in any save.
            ApplyTimerData();
            // Save the VS settings
            Settings.Default.Save();
            SaveDisplaySettings();

            // Starts as unsaved, so a game with no opened file always triggers the prompt.
            bool bUnsaved = true;
            if (OpenedFile != string.Empty)
            {
                // Serializes the whole game with BinaryFormatter and compares the bytes with the
                // gameStream snapshot; identical bytes mean nothing changed. Without a snapshot
                // the prompt is shown.
                MemoryStream ms = new MemoryStream();
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bFormatter.Serialize(ms, TheGame);
                ms.Seek(0, SeekOrigin.Begin);

                if (gameStream != null)
                {
                    if (System.Linq.Enumerable.SequenceEqual(ms.ToArray(), gameStream.ToArray()))
                        bUnsaved = false;
                }

                ms.Close();
                ms.Dispose();
            }

            if (bUnsaved == true)
            {
                System.Windows.Forms.DialogResult dr = MessageBox.Show("Would you like to save any changes before exiting?", "Save", MessageBoxButtons.YesNoCancel);
                if (dr == System.Windows.Forms.DialogResult.Yes)
                {
                    // Saves through the same handler as the Save menu.
                    this.saveToolStripMenuItem_Click(null, null);
                }
                else if (dr == System.Windows.Forms.DialogResult.Cancel)
                {
                    // Cancel keeps the form open.
                    e.Cancel = true;
                }
            }
            // Deletes files in the temp folder whose names end with a picture's name; the leading
            // wildcard matches any prefix, and a file that cannot be deleted is skipped.
            if (TheGame != null)
            {
                foreach (Rags.GamePicture gp in TheGame.PictureList)
                {
                    string[] tempFiles = Directory.GetFiles(Path.GetTempPath(), "*" + gp.TheName);
                    foreach (string file in tempFiles)
                    {
                        try
                        {
                            System.IO.File.Delete(file);
                        }
                        catch { }
                    }
                }
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            AboutBox aboutBox = new AboutBox(sLicensePieces);
            aboutBox.ShowDialog();
        }

        #endregion

        #region Portal Methods

        private void cbNorthPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Mono deselects a box given a SelectedItem it does not hold (as SetExitDestination does) and raises this event.
            if (this.cbNorthPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.North, ((Rags.RoomComboItem)this.cbNorthPortal.SelectedItem).UniqueID.ToString(), ref cbNorthPortal);
        }

        /// <summary>
        /// Sets the door object for one exit of the room selected in the grid and mirrors it on the
        /// linked room. Choosing an object for North in room A whose North leads to B marks the
        /// object as a Portal and sets both A's North exit and B's exit for GetOppositeDir(North)
        /// to its id. Choosing the void item or an empty id sets both sides to "&lt;None&gt;".
        /// </summary>
        private void PortalSelectionChanged(Rags.Exit.Directions dir, string sPortal, ref ComboBox cbPortalObject)
        {
            Rags.Room thisRoom = TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag);
            // A door needs a destination: without one the choice is rejected and the box is reset
            // to index 0, which raises its SelectedIndexChanged event again.
            if (string.IsNullOrEmpty(thisRoom.GetExit(dir).DestinationRoom) && sPortal != Rags.Room.VoidRoomGuid.ToString())
            {
                MessageBox.Show("Sorry, you must specify a destination room before setting the door/portal object.");
                cbPortalObject.SelectedIndex = 0;
                return;
            }

            // When clearing, the linked room is only updated if this exit has a destination.
            if (sPortal == string.Empty || sPortal == Rags.Room.VoidRoomGuid.ToString())
            {
                thisRoom.GetExit(dir).PortalObjectName = "<None>";
                string linkedRoom = thisRoom.GetExit(dir).DestinationRoom;
                if (string.IsNullOrEmpty(linkedRoom))
                    return;
                else
                    TheGame.GetRoomByID(new Guid(linkedRoom)).GetExit(Rags.Exit.GetOppositeDir(dir)).PortalObjectName = "<None>";
                return;
            }

            // Execution reaches here only with a non-empty destination, since the first check
            // returns for an empty one, so the Guid below is built from a set value.
            TheGame.GetObjectByID(sPortal).locationtype = Rags.GameObject.LocationType.Portal;
            // This is the same room as thisRoom, looked up again from the grid's selected row.
            Rags.Room r = TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag);
            r.GetExit(dir).PortalObjectName = sPortal;
            TheGame.GetRoomByID(new Guid(r.GetExit(dir).DestinationRoom)).GetExit(Rags.Exit.GetOppositeDir(dir)).PortalObjectName = sPortal;
        }

        /// <summary>
        /// Each remaining direction box follows the north handler: ignore a null selection, then
        /// pass its direction, the item's id and the box itself.
        /// </summary>
        private void cbSouthPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbSouthPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.South, ((Rags.RoomComboItem)this.cbSouthPortal.SelectedItem).UniqueID.ToString(), ref this.cbSouthPortal);
        }

        private void cbWestPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbWestPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.West, ((Rags.RoomComboItem)this.cbWestPortal.SelectedItem).UniqueID.ToString(), ref this.cbWestPortal);
        }

        private void cbEastPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbEastPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.East, ((Rags.RoomComboItem)this.cbEastPortal.SelectedItem).UniqueID.ToString(), ref this.cbEastPortal);
        }

        private void cbUpPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbUpPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.Up, ((Rags.RoomComboItem)this.cbUpPortal.SelectedItem).UniqueID.ToString(), ref this.cbUpPortal);
        }

        private void cbDownPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbDownPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.Down, ((Rags.RoomComboItem)this.cbDownPortal.SelectedItem).UniqueID.ToString(), ref this.cbDownPortal);
        }

        private void cbNorthWestPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbNorthWestPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.NorthWest, ((Rags.RoomComboItem)this.cbNorthWestPortal.SelectedItem).UniqueID.ToString(), ref this.cbNorthWestPortal);
        }

        private void cbNorthEastPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbNorthEastPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.NorthEast, ((Rags.RoomComboItem)this.cbNorthEastPortal.SelectedItem).UniqueID.ToString(), ref this.cbNorthEastPortal);
        }

        private void cbSouthWestPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbSouthWestPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.SouthWest, ((Rags.RoomComboItem)this.cbSouthWestPortal.SelectedItem).UniqueID.ToString(), ref this.cbSouthWestPortal);
        }

        private void cbSouthEastPortal_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cbSouthEastPortal.SelectedItem == null) return;
            PortalSelectionChanged(Rags.Exit.Directions.SouthEast, ((Rags.RoomComboItem)this.cbSouthEastPortal.SelectedItem).UniqueID.ToString(), ref this.cbSouthEastPortal);
        }
        #endregion

        private void viewOnlineHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Launches the help page with the system's default handler; a failure to start is
            // shown as a message rather than thrown.
            try
            {
                Process.Start("http://www.adventure-site.example/phpBB2/viewforum.php?f=6&sid=SESSION_ID");
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        #region Timer Methods
        private void rbRunAlways_CheckedChanged(object sender, EventArgs e)
        {
            // Run-always timers need no detail settings, so the group is disabled. Switching to
            // on-demand first clears the live-timer box, whose handler writes LiveTimer false, and
            // then sets the type.
            this.gbTimerDetail.Enabled = !this.rbRunAlways.Checked;
            if (this.rbRunAlways.Checked == true)
                ((Rags.Timer)this.dgvTimers.SelectedRows[0].Tag).TType = Rags.Timer.TimerType.RunAlways;
            else
            {
                if(this.cbLiveTimer.Checked)
                    this.cbLiveTimer.Checked = false;
                ((Rags.Timer)this.dgvTimers.SelectedRows[0].Tag).TType = Rags.Timer.TimerType.RunOnDemand;
            }
        }

        private void tbTimerLength_Leave(object sender, EventArgs e)
        {
            // Any Int32 is accepted, zero and negatives included. Text that fails to parse shows a
            // message, resets the box to "1" and returns focus without touching the timer, so that
            // 1 is stored only on the next Leave.
            int length = -1;
            if (Int32.TryParse(this.tbTimerLength.Text, out length) == false)
            {
                MessageBox.Show("You must enter a valid number for the timer length.");
                this.tbTimerLength.Text = "1";
                this.tbTimerLength.Focus();
                return;
            }

            // The timer is written only when a row is selected.
            if(this.dgvTimers.SelectedRows.Count > 0)
                ((Rags.Timer)this.dgvTimers.SelectedRows[0].Tag).Length = length;
        }

        private void cbRestartAutomatically_CheckedChanged(object sender, EventArgs e)
        {
            ((Rags.Timer)this.dgvTimers.SelectedRows[0].Tag).Restart = this.cbRestartAutomatically.Checked;
        }

        private void cbTimerInitiallyActive_CheckedChanged(object sender, EventArgs e)
        {
            if (this.dgvTimers.SelectedRows.Count > 0)
            {
                ((Rags.Timer)this.dgvTimers.SelectedRows[0].Tag).Active = this.cbTimerInitiallyActive.Checked;
            }
        }

        private void cbLiveTimer_CheckedChanged(object sender, EventArgs e)
        {
            // The pattern match requires exactly one selected row whose Tag is a Timer.
            if (this.dgvTimers.SelectedRows.Count == 1 && this.dgvTimers.SelectedRows[0].Tag is Rags.Timer t)
                t.LiveTimer = this.cbLiveTimer.Checked;
        }

        private void udSecondsToFire_ValueChanged(object sender, EventArgs e)
        {
            // The cast truncates the decimal value, so 2.9 becomes 2.
            if (this.dgvTimers.SelectedRows.Count == 1 && this.dgvTimers.SelectedRows[0].Tag is Rags.Timer t)
                t.TimerSeconds = (int)this.udSecondsToFire.Value;
        }

        private void ApplyTimerData()
        {
            // Copies all three timer editors into the selected timer in one pass, as used while
            // closing. Length text that does not parse leaves Length unchanged, with no message.
            if (this.dgvTimers.SelectedRows.Count != 1 || !(this.dgvTimers.SelectedRows[0].Tag is Rags.Timer t))
                return;
            if (Int32.TryParse(this.tbTimerLength.Text, out int length))
                t.Length = length;
            t.TimerSeconds = (int)this.udSecondsToFire.Value;
            t.LiveTimer = this.cbLiveTimer.Checked;
        }

        private void btnAddTimer_Click(object sender, EventArgs e)
        {
            // Unlicensed, a timer can be added only while there are 0 to 4, so at most five exist;
            // with five timers and no license the message below is shown.
            if (Rags.LockData.IsLicensed(false, sLicensePieces) || (TheGame.TimerList.Count < 5))
            {
                GetNameFrm frm = new GetNameFrm("Please enter a name for the timer:");
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    Rags.Timer gt = new Rags.Timer();
                    gt.Name = frm.txtEntry.Text;

                    // Apply copied properties if a timer exists
                    if (TheGame.TimerList.Count > 0)
                    {
                        // New timers get new CustomProperty objects built from the name and value
                        // of each custom property on the first timer, so they start with the same
                        // property set.
                        Rags.Timer gt0 = TheGame.TimerList[0] as Rags.Timer;
                        if (gt0 != null)
                        {
                            foreach (Rags.CustomProperty cp in gt0.CustomProperties)
                            {
                                gt.CustomProperties.Add(new Rags.CustomProperty(cp.Name, cp.Value));
                            }
                        }
                    }
                    TheGame.TimerList.Add(gt);
                    this.RefreshTimerGrid();

                    // Selects the new row by matching column 1 against the entered name and
                    // scrolls to it; with duplicate names the first match wins.
                    this.dgvTimers.ClearSelection();
                    foreach (DataGridViewRow dgvr in this.dgvTimers.Rows)
                    {
                        if (dgvr.Cells[1].Value.ToString() == frm.txtEntry.Text)
                        {
                            dgvr.Selected = true;
                            this.dgvTimers.FirstDisplayedScrollingRowIndex = dgvr.Index;
                            break;
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Sorry, you've reached the trial limit for timers.  Please register your copy of RAGS.");
            }
        }

        #endregion
        #region Context Menu Methods
        private void toolStripMenuItem9_Click(object sender, EventArgs e)
        {
            this.btnAddTimer_Click(null, null);
        }

        private void toolStripMenuItem10_Click(object sender, EventArgs e)
        {
            // Removes every selected timer, then rebuilds the grid.
            foreach (DataGridViewRow dr in this.dgvTimers.SelectedRows)
            {
                Rags.Timer gts = (Rags.Timer)dr.Tag;
                TheGame.TimerList.Remove(gts);
            }
            RefreshTimerGrid();
        }
        #endregion

        #region Update Checking Methods

        private void updateCheckTimer_Tick(object sender, EventArgs e)
        {
            if (bUpdateAvailable == true)
            {
                // The flag is cleared before the message box opens, so the prompt appears once
                // even though the timer keeps ticking while the modal box is shown.
                bUpdateAvailable = false;
                if (MessageBox.Show("There is a newer version of the Rags Suite available.  Would you like to update now?", "Update Available", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    try
                    {
                        // Starts the named browser executable with the downloads page; a launch
                        // error is shown as a message.
                        System.Diagnostics.Process.Start("IEXPLORE.EXE", "http://www.adventure-site.example/Downloads.aspx");
                    }
                    catch (Exception Ex)
                    {
                        MessageBox.Show(Ex.Message);
                    }
                }
            }
        }

        #endregion

        #region Registration Methods

        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RegistrationForm rf = new RegistrationForm(sLicensePieces);
            rf.ShowDialog();
            // Rechecks the license after the dialog closes, whatever happened in it.
            bRegistered = Rags.LockData.IsLicensed(false, sLicensePieces);
        }
        #endregion

        #region Status Bar Methods
        private void button2_Click(object sender, EventArgs e)
        {
            // Adds the item to both the game and the list box; the list text is later passed to
            // GetStatusBarItemByName, so it has to match sbi.Name.
            GetNameFrm frm = new GetNameFrm("Add A New Status Item");
            if (frm.ShowDialog() == DialogResult.OK)
            {
                Rags.StatusBarItem sbi = new Rags.StatusBarItem();
                sbi.Name = frm.txtEntry.Text;
                TheGame.StatusBarItems.Add(sbi);
                int index = this.lbStatusBarItems.Items.Add(frm.txtEntry.Text);
                this.lbStatusBarItems.SelectedIndex = index;
            }
        }

        private void lbStatusBarItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The editors are enabled only for exactly one selection; otherwise they are disabled
            // and keep their old values.
            if (this.lbStatusBarItems.SelectedItems.Count != 1)
            {
                this.tbStatusWidth.Enabled = false;
                this.tbStatusText.Enabled = false;
                this.btnStatusItemDelete.Enabled = false;
                this.cbStatusItemInitiallyVisible.Enabled = false;
                return;
            }

            this.tbStatusWidth.Enabled = true;
            this.tbStatusText.Enabled = true;
            this.cbStatusItemInitiallyVisible.Enabled = true;
            this.btnStatusItemDelete.Enabled = true;

            // If the name finds no item, the editors stay enabled but keep their previous values.
            Rags.StatusBarItem sbi = TheGame.GetStatusBarItemByName(this.lbStatusBarItems.SelectedItem.ToString());
            if (sbi != null)
            {
                this.tbStatusText.Text = sbi.Text;
                this.tbStatusWidth.Text = sbi.Width.ToString();
                this.cbStatusItemInitiallyVisible.Checked = sbi.bVisisble;
            }
        }

        private void btnStatusItemDelete_Click(object sender, EventArgs e)
        {
            if (this.lbStatusBarItems.SelectedItem == null)
                return;

            // Removes the item from the model and the list, then blanks the editors; if the lookup
            // fails nothing changes.
            Rags.StatusBarItem sbi = TheGame.GetStatusBarItemByName(this.lbStatusBarItems.SelectedItem.ToString());
            if (sbi != null)
            {
                TheGame.StatusBarItems.Remove(sbi);
                this.lbStatusBarItems.Items.Remove(this.lbStatusBarItems.SelectedItem);
                this.tbStatusText.Text = "";
                this.tbStatusWidth.Text = "0";
            }
        }

        private void tbStatusText_Leave(object sender, EventArgs e)
        {
            if (this.lbStatusBarItems.SelectedItems.Count == 1)
            {
                Rags.StatusBarItem sbi = TheGame.GetStatusBarItemByName(this.lbStatusBarItems.SelectedItem.ToString());
                if (sbi != null)
                {
                    sbi.Text = this.tbStatusText.Text;
                    // The text is stored before ValidateText is called.
                    TheGame.ValidateText(this.tbStatusText.Text);
                }
            }
        }

        private void tbStatusWidth_Leave(object sender, EventArgs e)
        {
            if (this.lbStatusBarItems.SelectedItems.Count == 1)
            {
                int length;
                try
                {
                    // Convert.ToInt32 throws on empty, non-numeric or too large text such as
                    // "3000000000"; the box then reverts to the stored width and keeps focus.
                    // Negative widths are accepted.
                    length = Convert.ToInt32(this.tbStatusWidth.Text);
                }
                catch
                {
                    MessageBox.Show("You must enter a valid number in the status width field.");
                    this.tbStatusWidth.Text = TheGame.GetStatusBarItemByName(this.lbStatusBarItems.SelectedItem.ToString()).Width.ToString();
                    this.tbStatusWidth.Focus();
                    return;
                }
                Rags.StatusBarItem sbi = TheGame.GetStatusBarItemByName(this.lbStatusBarItems.SelectedItem.ToString());
                if (sbi != null)
                {
                    sbi.Width = length;
                }
            }
        }

        private void addToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // The context menu Add entry runs the same handler as the add button.
            this.button2_Click(null, null);
        }

        private void deleteToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            this.btnStatusItemDelete_Click(null, null);
        }

        #endregion
    }
}
