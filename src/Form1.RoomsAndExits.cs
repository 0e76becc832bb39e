/*
 * Edits rooms and the player in the designer form: it adds rooms, shows a room's twelve exits in
 * checkboxes and combo boxes, and writes edits back to the game model. Most handlers work on the
 * room selected in dgvRoomList, whose row Tag holds the room's Guid. They look it up through
 * TheGame.GetRoomByID each time instead of keeping a room reference. _ShowRoomData fills the
 * controls from a room, the per-direction Leave and SelectedIndexChanged handlers push changes
 * back, and SetExitDestination also updates the reverse exit on the destination room. The player
 * handlers write name, start room, prompts, gender and portrait into TheGame.ThePlayer. Picture
 * choices show either an Image in a picture box or a string URL in a media control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Web.Services.Protocols;

using Rags;
using RagsDesigner;

namespace RagsDesigner
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Adds a room named through a dialog, gives it the same custom property names and values
        /// as the first room in RoomList, appends it, refreshes and re-sorts the grid, and then
        /// shows the new room's exits.
        /// </summary>
        private void addToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            // When IsLicensed returns false the room count is capped: with five or more rooms
            // already present the add is refused before the name dialog opens.
            if (!LockData.IsLicensed(false, this.sLicensePieces))
            {
                if (TheGame.RoomList.Count >= 5)
                {
                    MessageBox.Show("Sorry, you've reached the trial limit for rooms.  Please register your copy of RAGS.");
                    return;
                }
            }

            GetNameFrm frm = new GetNameFrm("Please Enter Room Name:");
            // A cancelled dialog leaves the game unchanged.
            if (frm.ShowDialog() != DialogResult.OK) return;

            // A name made only of whitespace is silently ignored, while an accepted name is stored
            // untrimmed, so leading and trailing spaces are kept.
            if (frm.txtEntry.Text.Trim() != string.Empty)
            {
                Rags.Room newRoom = new Rags.Room();
                newRoom.Name = frm.txtEntry.Text;
                // With no rooms yet, the new room starts with no custom properties at all.
                if (TheGame.RoomList.Count > 0)
                {
                    // The first entry acts as a template; if it is not a Room, the cast gives null
                    // and nothing is copied.
                    Rags.Room exampleRoom = TheGame.RoomList[0] as Rags.Room;
                    if (exampleRoom != null)
                    {
                        foreach (Rags.CustomProperty cp in exampleRoom.CustomProperties)
                        {
                            // Each property is a new CustomProperty built from name and value, so
                            // the new room holds its own property objects rather than the
                            // template's.
                            newRoom.CustomProperties.Add(new Rags.CustomProperty(cp.Name, cp.Value));
                        }
                    }
                }
                TheGame.RoomList.Add(newRoom);
                // The room list is rebuilt after the add, so it is up to date before the grid is
                // selected and re-sorted below.
                UpdateRoomList();
                // The last grid row is marked as selected before the sort below runs.
                dgvRoomList.ClearSelection();
                dgvRoomList.Rows[dgvRoomList.Rows.Count - 1].Selected = true;

                // The sort direction follows the first column's header glyph, so adding a room
                // keeps the order the user last chose.
                System.ComponentModel.ListSortDirection direction = System.ComponentModel.ListSortDirection.Ascending;
                // The direction is Ascending for both None and Ascending glyphs, and Descending
                // only when the column shows a Descending glyph.
                if(dgvRoomList.Columns[0].HeaderCell.SortGlyphDirection == System.Windows.Forms.SortOrder.Descending)
                {
                    direction = System.ComponentModel.ListSortDirection.Descending;
                }
                
                dgvRoomList.Sort(this.dgvRoomList.Columns[0], direction);

                dgvRoomList.FirstDisplayedScrollingRowIndex = dgvRoomList.Rows.Count - 1;
                // The room is shown from the newRoom object directly, not by reading the grid
                // selection.
                _ShowRoomData(newRoom);
            }
        }

        /// <summary>
        /// Does a linear search for the item whose UniqueID equals id and selects it. If none
        /// matches, the combo keeps its current selection. Every item must be a RoomComboItem, or
        /// the foreach cast throws InvalidCastException.
        /// </summary>
        private void ComboByID(ref ComboBox comboBox, Guid id)
        {
            foreach (RoomComboItem current in comboBox.Items)
            {
                if (current.UniqueID == id)
                {
                    comboBox.SelectedItem = current;
                    return;
                }
            }
        }

        /// <summary>
        /// Loads a room into the exit controls in three passes: active flags into the checkboxes,
        /// portal names into the portal combos, and destination Guids into the exit combos. Nothing
        /// is written back to the room, apart from the FixExits repair.
        /// </summary>
        private void _ShowRoomData(Room room)
        {
            // The twelve matches the twelve directions read below. A room with any other exit
            // count is repaired by FixExits before any GetExit call.
            if (room.Exits.Count != 12)
            {
                room.FixExits();
            }

            // The checkboxes show the stored bActive flags; the matching Leave handlers below copy
            // them back when focus leaves.
            ActiveExitNorth.Checked = room.GetExit(Exit.Directions.North).bActive;
            ActiveExitSouth.Checked = room.GetExit(Exit.Directions.South).bActive;
            ActiveExitEast.Checked = room.GetExit(Exit.Directions.East).bActive;
            ActiveExitWest.Checked = room.GetExit(Exit.Directions.West).bActive;
            ActiveExitUp.Checked = room.GetExit(Exit.Directions.Up).bActive;
            ActiveExitDown.Checked = room.GetExit(Exit.Directions.Down).bActive;
            ActiveExitNorthWest.Checked = room.GetExit(Exit.Directions.NorthWest).bActive;
            ActiveExitNorthEast.Checked = room.GetExit(Exit.Directions.NorthEast).bActive;
            ActiveExitSouthWest.Checked = room.GetExit(Exit.Directions.SouthWest).bActive;
            ActiveExitSouthEast.Checked = room.GetExit(Exit.Directions.SouthEast).bActive;
            ActiveExitIn.Checked = room.GetExit(Exit.Directions.In).bActive;
            ActiveExitOut.Checked = room.GetExit(Exit.Directions.Out).bActive;

            // Each portal combo is refilled by FillObjectCombo and then gets a "<None>" entry
            // carrying Room.VoidRoomGuid inserted at index 0. That shifts every filled item down
            // by one.
            FillObjectCombo(ref this.cbNorthPortal);
            this.cbNorthPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbSouthPortal);
            this.cbSouthPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbEastPortal);
            this.cbEastPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbWestPortal);
            this.cbWestPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbUpPortal);
            this.cbUpPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbDownPortal);
            this.cbDownPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbNorthEastPortal);
            this.cbNorthEastPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbNorthWestPortal);
            this.cbNorthWestPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbSouthWestPortal);
            this.cbSouthWestPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbSouthEastPortal);
            this.cbSouthEastPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbInPortal);
            this.cbInPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));
            FillObjectCombo(ref this.cbOutPortal);
            this.cbOutPortal.Items.Insert(0, new RoomComboItem(Room.VoidRoomGuid, "<None>"));

            // The indices come from cbOutPortal's item list and are applied to all twelve portal
            // combos. That holds only while every portal combo was filled with the same items in
            // the same order. A portal name matches when it equals the item's Guid in the default
            // lowercase hyphenated ToString form. If it equals VoidRoomGuid's string, index 0 (the
            // "<None>" entry) is chosen. A name that matches nothing leaves that combo's selection
            // as FillObjectCombo left it.
            for (int i = 0; i < cbOutPortal.Items.Count; i++)
            {
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.North).PortalObjectName)
                {
                    cbNorthPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.South).PortalObjectName)
                {
                    cbSouthPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.East).PortalObjectName)
                {
                    this.cbEastPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.West).PortalObjectName)
                {
                    this.cbWestPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.Up).PortalObjectName)
                {
                    this.cbUpPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.Down).PortalObjectName)
                {
                    this.cbDownPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.NorthWest).PortalObjectName)
                {
                    this.cbNorthWestPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.NorthEast).PortalObjectName)
                {
                    this.cbNorthEastPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.SouthWest).PortalObjectName)
                {
                    this.cbSouthWestPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.SouthEast).PortalObjectName)
                {
                    this.cbSouthEastPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.In).PortalObjectName)
                {
                    this.cbInPortal.SelectedIndex = i;
                }
                if (((RoomComboItem)cbOutPortal.Items[i]).UniqueID.ToString() == room.GetExit(Exit.Directions.Out).PortalObjectName)
                {
                    this.cbOutPortal.SelectedIndex = i;
                }
            }

            // A null or empty destination clears the combo text; any other value must parse as a
            // Guid, or new Guid throws FormatException. For example, a null DestinationRoom passes
            // the first test (null differs from string.Empty) and is cleared by the inner else.
            if (room.GetExit(Exit.Directions.North).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.North).DestinationRoom != null)
                {
                    ComboByID(ref this.cbNorthExit, new Guid(room.GetExit(Exit.Directions.North).DestinationRoom));
                }
                else
                {
                    this.cbNorthExit.Text = "";
                }
            }
            else
            {
                this.cbNorthExit.Text = "";
            }

            // The same three-way handling of empty, null and Guid text repeats for each of the
            // remaining eleven directions.
            if (room.GetExit(Exit.Directions.South).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.South).DestinationRoom != null)
                {
                    ComboByID(ref this.cbSouthExit, new Guid(room.GetExit(Exit.Directions.South).DestinationRoom));
                }
                else
                {
                    this.cbSouthExit.Text = "";
                }
            }
            else
            {
                this.cbSouthExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.East).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.East).DestinationRoom != null)
                {
                    ComboByID(ref this.cbEastExit, new Guid(room.GetExit(Exit.Directions.East).DestinationRoom));
                }
                else
                {
                    this.cbEastExit.Text = "";
                }
            }
            else
            {
                this.cbEastExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.West).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.West).DestinationRoom != null)
                {
                    ComboByID(ref this.cbWestExit, new Guid(room.GetExit(Exit.Directions.West).DestinationRoom));
                }
                else
                {
                    this.cbWestExit.Text = "";
                }
            }
            else
            {
                this.cbWestExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.Up).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.Up).DestinationRoom != null)
                {
                    ComboByID(ref this.cbUpExit, new Guid(room.GetExit(Exit.Directions.Up).DestinationRoom));
                }
                else
                {
                    this.cbUpExit.Text = "";
                }
            }
            else
            {
                this.cbUpExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.Down).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.Down).DestinationRoom != null)
                {
                    ComboByID(ref this.cbDownExit, new Guid(room.GetExit(Exit.Directions.Down).DestinationRoom));
                }
                else
                {
                    this.cbDownExit.Text = "";
                }
            }
            else
            {
                this.cbDownExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.NorthWest).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.NorthWest).DestinationRoom != null)
                {
                    ComboByID(ref this.cbNorthWestExit, new Guid(room.GetExit(Exit.Directions.NorthWest).DestinationRoom));
                }
                else
                {
                    this.cbNorthWestExit.Text = "";
                }
            }
            else
            {
                this.cbNorthWestExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.NorthEast).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.NorthEast).DestinationRoom != null)
                {
                    ComboByID(ref this.cbNorthEastExit, new Guid(room.GetExit(Exit.Directions.NorthEast).DestinationRoom));
                }
                else
                {
                    this.cbNorthEastExit.Text = "";
                }
            }
            else
            {
                this.cbNorthEastExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.SouthWest).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.SouthWest).DestinationRoom != null)
                {
                    ComboByID(ref this.cbSouthWestExit, new Guid(room.GetExit(Exit.Directions.SouthWest).DestinationRoom));
                }
                else
                {
                    this.cbSouthWestExit.Text = "";
                }
            }
            else
            {
                this.cbSouthWestExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.SouthEast).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.SouthEast).DestinationRoom != null)
                {
                    ComboByID(ref this.cbSouthEastExit, new Guid(room.GetExit(Exit.Directions.SouthEast).DestinationRoom));
                }
                else
                {
                    this.cbSouthEastExit.Text = "";
                }
            }
            else
            {
                this.cbSouthEastExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.In).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.In).DestinationRoom != null)
                {
                    ComboByID(ref this.cbInExit, new Guid(room.GetExit(Exit.Directions.In).DestinationRoom));
                }
                else
                {
                    this.cbInExit.Text = "";
                }
            }
            else
            {
                this.cbInExit.Text = "";
            }

            if (room.GetExit(Exit.Directions.Out).DestinationRoom != string.Empty)
            {
                if (room.GetExit(Exit.Directions.Out).DestinationRoom != null)
                {
                    ComboByID(ref this.cbOutExit, new Guid(room.GetExit(Exit.Directions.Out).DestinationRoom));
                }
                else
                {
                    this.cbOutExit.Text = "";
                }
            }
            else
            {
                this.cbOutExit.Text = "";
            }
        }

        /// <summary>
        /// Reuses the menu handler; passing null for sender and e is harmless because that handler
        /// reads neither.
        /// </summary>
        private void btnAddRoom_Click(object sender, EventArgs e)
        {
            this.addToolStripMenuItem3_Click(null, null);
        }

        /// <summary>
        /// Copy is chosen only when the data holds a string and AllowedEffect equals exactly Copy.
        /// The test is equality, not a flag check, so a source allowing Copy|Move gets Move.
        /// </summary>
        private void Media_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat) && e.AllowedEffect == DragDropEffects.Copy)
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Each destination handler casts the chosen item to RoomComboItem and hands its UniqueID
        /// to SetExitDestination, which does all model updates. A null SelectedItem makes the
        /// UniqueID read throw NullReferenceException.
        /// </summary>
        private void cbSouthExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.South, ((RoomComboItem)this.cbSouthExit.SelectedItem).UniqueID);
        }

        private void cbSouthWestExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.SouthWest, ((RoomComboItem)this.cbSouthWestExit.SelectedItem).UniqueID);
        }

        private void cbDownExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.Down, ((RoomComboItem)this.cbDownExit.SelectedItem).UniqueID);
        }

        private void cbUpExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.Up, ((RoomComboItem)this.cbUpExit.SelectedItem).UniqueID);
        }

        private void cbSouthEastExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.SouthEast, ((RoomComboItem)this.cbSouthEastExit.SelectedItem).UniqueID);
        }

        private void cbEastExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.East, ((RoomComboItem)this.cbEastExit.SelectedItem).UniqueID);
        }

        private void cbNorthWestExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.NorthWest, ((RoomComboItem)this.cbNorthWestExit.SelectedItem).UniqueID);
        }

        private void cbNorthEastExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.NorthEast, ((RoomComboItem)this.cbNorthEastExit.SelectedItem).UniqueID);
        }

        private void cbWestExit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetExitDestination(Exit.Directions.West, ((RoomComboItem)this.cbWestExit.SelectedItem).UniqueID);
        }

        /// <summary>
        /// The checkbox state is written when focus leaves, not on each click. The room is looked
        /// up by the Guid in the first selected grid row's Tag, so the write goes to whichever room
        /// is selected at that moment.
        /// </summary>
        private void ActiveExitNorth_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.North).bActive = this.ActiveExitNorth.Checked;
        }

        private void ActiveExitSouth_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.South).bActive = this.ActiveExitSouth.Checked;
        }

        private void ActiveExitWest_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.West).bActive = this.ActiveExitWest.Checked;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        private void ActiveExitWest_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void ActiveExitEast_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.East).bActive = this.ActiveExitEast.Checked;
        }

        private void ActiveExitUp_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.Up).bActive = this.ActiveExitUp.Checked;
        }

        private void ActiveExitDown_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.Down).bActive = this.ActiveExitDown.Checked;
        }

        private void ActiveExitNorthWest_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.NorthWest).bActive = this.ActiveExitNorthWest.Checked;
        }

        private void ActiveExitNorthEast_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.NorthEast).bActive = this.ActiveExitNorthEast.Checked;
        }

        private void ActiveExitSouthWest_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.SouthWest).bActive = this.ActiveExitSouthWest.Checked;
        }

        private void ActiveExitSouthEast_Leave(object sender, EventArgs e)
        {
            TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.SouthEast).bActive = this.ActiveExitSouthEast.Checked;
        }

        /// <summary>
        /// Fills the zone list box and zone combo from LayeredClothingZones in the same order, and
        /// selects the first zone when any exist. cbLevel is set to index 0 unconditionally, so it
        /// must already hold items, or ArgumentOutOfRangeException is thrown.
        /// </summary>
        private void _FillClothingZoneLists()
        {
            this.lbZones.Items.Clear();
            this.cbZone.Items.Clear();
            foreach (string text in TheGame.LayeredClothingZones)
            {
                this.lbZones.Items.Add(text);
                this.cbZone.Items.Add(text);
            }
            if (this.cbZone.Items.Count > 0)
            {
                this.cbZone.SelectedIndex = 0;
            }
            this.cbLevel.SelectedIndex = 0;
        }

        private void cbPicList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Mono deselects the box when a room names a picture the list lacks, and raises this event.
            if (this.cbPicList.SelectedItem == null) return;
            // "None" is matched case-insensitively here. It clears the picture box image and tag
            // and records "None" on the selected room, but leaves axRoomPic's visibility as it
            // was.
            if (string.Compare(this.cbPicList.Items[this.cbPicList.SelectedIndex].ToString(), "None", true) == 0)
            {
                this.picRoom.Tag = null;
                this.picRoom.BackgroundImage = null;
                Room noneRoom = TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag);
                if (noneRoom != null)
                {
                    noneRoom.RoomPic = "None";
                }
                return;
            }

            // GetPictureByName returns an object: an Image is drawn in picRoom, and anything else
            // is treated as a URL string for axRoomPic. A value that is not a string becomes a
            // null URL through the as cast.
            object pictureByName = TheGame.GetPictureByName(this.cbPicList.SelectedItem.ToString());
            Image image = pictureByName as Image;
            if (image != null)
            {
                this.axRoomPic.Visible = false;
                this.picRoom.Visible = true;
                // The Tag keeps the game picture object found under the same name, alongside the
                // Image drawn in the background.
                this.picRoom.Tag = TheGame.GetGamePictureByName(this.cbPicList.SelectedItem.ToString());
                this.picRoom.BackgroundImage = image;
            }
            else
            {
                this.axRoomPic.Visible = true;
                this.picRoom.Visible = false;
                this.axRoomPic.URL = pictureByName as string;
            }

            // The room stores the chosen picture's name, not the image or URL, so the picture is
            // resolved again by name when needed.
            Room room = TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag);
            if (room != null)
            {
                room.RoomPic = this.cbPicList.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Points an exit of the selected room at destinationId, or clears it when the id is
        /// Guid.Empty. It first unlinks the reverse exit of the room the exit used to lead to, then
        /// sets the new destination and optionally links the new room back. Each step re-reads the
        /// selected room through the grid row's Tag.
        /// </summary>
        private void SetExitDestination(Exit.Directions direction, Guid destinationId)
        {
            // Clearing resets the old destination's opposite exit portal to "<None>", then sets
            // this exit's portal to "<None>" and its destination to string.Empty. For example,
            // clearing North on a room leading to B resets B's South portal, while B's South
            // destination is left as it was.
            if (destinationId == Guid.Empty)
            {
                if (TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom != null)
                {
                    if (TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom != string.Empty)
                    {
                        string destinationRoom = TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom;
                        // new Guid throws FormatException if the stored destination is not Guid
                        // text, and a null room from GetRoomByID would fail on GetExit.
                        TheGame.GetRoomByID(new Guid(destinationRoom)).GetExit(Rags.Exit.GetOppositeDir(direction)).PortalObjectName = "<None>";
                    }
                }
                TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).PortalObjectName = "<None>";
                TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom = string.Empty;
                return;
            }

            // This branch runs only when the exit already leads somewhere else. A null destination
            // also passes the string.Empty test and is caught by the null check below.
            if (TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom != string.Empty)
            {
                if (TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom != destinationId.ToString())
                {
                    Rags.Room roomByID = TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag);
                    Rags.Room room = null;
                    if (roomByID.GetExit(direction).DestinationRoom != null)
                    {
                        // The old destination's room may not exist; GetRoomByID's result is
                        // checked before the reverse exit is touched.
                        room = TheGame.GetRoomByID(new Guid(roomByID.GetExit(direction).DestinationRoom));
                    }
                    if (room != null)
                    {
                        // The old destination's reverse exit loses its portal and destination (set
                        // to null, not string.Empty), while its bActive flag is left unchanged.
                        room.GetExit(Rags.Exit.GetOppositeDir(direction)).PortalObjectName = "<None>";
                        room.GetExit(Rags.Exit.GetOppositeDir(direction)).DestinationRoom = null;
                    }
                    roomByID.GetExit(direction).PortalObjectName = "<None>";
                    // All twelve portal combos are reassigned from the selected room's exits, so
                    // the changed exit's "<None>" portal shows at once.
                    this.cbNorthPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.North).PortalObjectName;
                    this.cbSouthPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.South).PortalObjectName;
                    this.cbEastPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.East).PortalObjectName;
                    this.cbWestPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.West).PortalObjectName;
                    this.cbUpPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.Up).PortalObjectName;
                    this.cbDownPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.Down).PortalObjectName;
                    this.cbNorthWestPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.NorthWest).PortalObjectName;
                    this.cbNorthEastPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.NorthEast).PortalObjectName;
                    this.cbSouthWestPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.SouthWest).PortalObjectName;
                    this.cbSouthEastPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.SouthEast).PortalObjectName;
                    this.cbInPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.In).PortalObjectName;
                    this.cbOutPortal.SelectedItem = roomByID.GetExit(Rags.Exit.Directions.Out).PortalObjectName;
                }
            }

            // The destination is written only when it is null or differs from the new id.
            // Reselecting the room an exit already leads to therefore changes nothing and asks no
            // question.
            if (TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom == null
                || TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom != destinationId.ToString())
            {
                TheGame.GetRoomByID((Guid)this.dgvRoomList.SelectedRows[0].Tag).GetExit(direction).DestinationRoom = destinationId.ToString();
                // On Yes, the destination's opposite exit is pointed back at the selected room and
                // activated; its portal name is not changed. The selected room's own exit bActive
                // flag is not set here.
                if (MessageBox.Show("Would you like the destination room to link back to this room?", "Two way exit?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    TheGame.GetRoomByID(destinationId).GetExit(Rags.Exit.GetOppositeDir(direction)).DestinationRoom = ((Guid)this.dgvRoomList.SelectedRows[0].Tag).ToString();
                    TheGame.GetRoomByID(destinationId).GetExit(Rags.Exit.GetOppositeDir(direction)).bActive = true;
                }
            }
        }

        private void txtPlayerName_Leave(object sender, EventArgs e)
        {
            // The player name is copied as typed, without trimming, each time the box loses focus.
            TheGame.ThePlayer.Name = this.txtPlayerName.Text;
        }

        /// <summary>
        /// The start room is set only when an item is selected and the combo text is not blank;
        /// otherwise the previous starting room stays. GetRoomByID's result is stored as returned.
        /// </summary>
        private void cbPlayerStartRoom_Leave(object sender, EventArgs e)
        {
            if (this.cbPlayerStartRoom.SelectedItem != null)
            {
                if (this.cbPlayerStartRoom.Text.Trim().Length > 0)
                {
                    TheGame.ThePlayer.StartingRoom = TheGame.GetRoomByID(((RoomComboItem)this.cbPlayerStartRoom.SelectedItem).UniqueID);
                }
            }
        }

        private void cbPlayerPromptForName_Leave(object sender, EventArgs e)
        {
            TheGame.ThePlayer.bPromptForName = this.cbPlayerPromptForName.Checked;
        }

        private void cbPlayerPromptForGender_Leave(object sender, EventArgs e)
        {
            TheGame.ThePlayer.bPromptForGender = this.cbPlayerPromptForGender.Checked;
        }

        /// <summary>
        /// This checks radioButton1, then 2, then 3, setting Male, Female or Other in turn. If
        /// none is checked, the gender is left as it was.
        /// </summary>
        private void radioButton1_Leave(object sender, EventArgs e)
        {
            if (this.radioButton1.Checked)
            {
                TheGame.ThePlayer.PlayerGender = Player.Gender.Male;
            }
            else if (this.radioButton2.Checked)
            {
                TheGame.ThePlayer.PlayerGender = Player.Gender.Female;
            }
            else if (this.radioButton3.Checked)
            {
                TheGame.ThePlayer.PlayerGender = Player.Gender.Other;
            }
        }

        private void cbPlayerPortrait_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Unlike the room picture, "None" is matched case-sensitively here. Any other name is
            // stored as the portrait before the picture is looked up.
            if (this.cbPlayerPortrait.SelectedItem.ToString() != "None")
            {
                TheGame.ThePlayer.PlayerPortrait = this.cbPlayerPortrait.SelectedItem.ToString();
            }
            else
            {
                // For "None" the picture box is cleared and invalidated to repaint, and the
                // portrait becomes an empty string rather than "None".
                this.PlayerPic.Tag = null;
                this.PlayerPic.BackgroundImage = null;
                PlayerPic.Invalidate();
                TheGame.ThePlayer.PlayerPortrait = "";
                return;
            }
            // The same split as for room pictures applies: an Image goes to PlayerPic, and any
            // other value is used as a URL string for axPlayerPic.
            object pictureByName = TheGame.GetPictureByName(this.cbPlayerPortrait.SelectedItem.ToString());
            Image image = pictureByName as Image;
            if (image == null)
            {
                this.axPlayerPic.Visible = true;
                this.PlayerPic.Visible = false;
                this.axPlayerPic.URL = pictureByName as string;
                return;
            }
            this.axPlayerPic.Visible = false;
            this.PlayerPic.Visible = true;
            // The Tag keeps the game picture object found under the same name as the drawn image.
            this.PlayerPic.Tag = TheGame.GetGamePictureByName(this.cbPlayerPortrait.SelectedItem.ToString());
            this.PlayerPic.BackgroundImage = image;
        }
    }
}
