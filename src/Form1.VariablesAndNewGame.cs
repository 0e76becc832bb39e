/*
 * Event handlers for the designer's main form that copy control values into the game model and
 * refresh controls from it. The edited objects come from the selected tree node or grid row: a
 * GameVariable, GameObject or Rags.Timer held in the Tag, or a Guid in the Tag that is looked up
 * in the static Form1.TheGame. New-game paths fill TheGame from a template before UpdateUIFromGame
 * loads it into the controls. Handlers that rebuild a grid or tree (rename, timer reorder) select
 * the edited entry again afterwards by Guid or name. Number text boxes are parsed in Validating
 * and stored only in Validated.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Rags;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Threading;
using System.Text;

namespace RagsDesigner
{
    public partial class Form1 : Form
    {

        #region Main

        /// <summary>
        /// Sets the selected GameVariable's vartype from whichever type radio button is checked,
        /// then shows the editor that fits the type: the numeric box with min/max, the rich text
        /// box, or the date picker. It does nothing when the selected node has no Tag. gbArray is
        /// disabled first and enabled again only by the three array branches. Moving an array to a
        /// different array type clears VarArray after a Yes/No prompt. For example, a TextArray
        /// holding 3 entries switched to NumberArray asks first, and answering Yes empties the
        /// list.
        /// </summary>
        private void rbVarNumberType_CheckedChanged(object sender, EventArgs e)
        {
            gbArray.Enabled = false;
            if (tvVariables.SelectedNode.Tag != null)
            {
                GameVariable gameVariable = tvVariables.SelectedNode.Tag as GameVariable;
                if (rbVarTextType.Checked)
                {
                    gameVariable.vartype = GameVariable.VarType.Text;
                }
                else if (rbVarNumberType.Checked)
                {
                    gameVariable.vartype = GameVariable.VarType.Number;
                }
                else if (rbVarDateTime.Checked)
                {
                    gameVariable.vartype = GameVariable.VarType.DateTime;
                }
                else if (rbNumberArray.Checked)
                {
                    // The prompt appears only when entries would be lost. An empty array, or one
                    // that is already a NumberArray, passes straight through.
                    if (gameVariable.VarArray.Count > 0 && gameVariable.vartype != GameVariable.VarType.NumberArray)
                    {
                        if (MessageBox.Show("Warning, this will clear out your current array.  Do you wish to continue?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            // Declining the warning calls tvVariables_AfterSelect and returns before
                            // vartype is assigned, so the variable keeps its old type and its array
                            // entries.
                            tvVariables_AfterSelect(null, null);
                            return;
                        }
                        // The array is emptied before RefreshArrayItems runs, and vartype is only set
                        // after this block.
                        gameVariable.VarArray.Clear();
                        RefreshArrayItems();
                    }
                    gbArray.Enabled = true;
                    gameVariable.vartype = GameVariable.VarType.NumberArray;
                }
                else if (rbTextArray.Checked)
                {
                    if (gameVariable.VarArray.Count > 0 && gameVariable.vartype != GameVariable.VarType.TextArray)
                    {
                        if (MessageBox.Show("Warning, this will clear out your current array.  Do you wish to continue?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            tvVariables_AfterSelect(null, null);
                            return;
                        }
                        gameVariable.VarArray.Clear();
                        RefreshArrayItems();
                    }
                    gbArray.Enabled = true;
                    gameVariable.vartype = GameVariable.VarType.TextArray;
                }
                else if (rbDateTimeArray.Checked)
                {
                    if (gameVariable.VarArray.Count > 0 && gameVariable.vartype != GameVariable.VarType.DateTimeArray)
                    {
                        if (MessageBox.Show("Warning, this will clear out your current array.  Do you wish to continue?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            tvVariables_AfterSelect(null, null);
                            return;
                        }
                        gameVariable.VarArray.Clear();
                        RefreshArrayItems();
                    }
                    gbArray.Enabled = true;
                    gameVariable.vartype = GameVariable.VarType.DateTimeArray;
                }
                // The switch reads the type just stored, so each case pair (scalar and array)
                // shares one layout. Every branch returns, so nothing runs after the switch.
                switch (gameVariable.vartype)
                {
                    case GameVariable.VarType.Number:
                    case GameVariable.VarType.NumberArray:
                        lblInitialValue.Visible = true;
                        tbInitialValue.Visible = true;
                        gbMinMaxValues.Visible = true;
                        rtVarInitialVal.Visible = false;
                        dtVarInitialVal.Visible = false;
                        return;
                    case GameVariable.VarType.Text:
                    case GameVariable.VarType.TextArray:
                        lblInitialValue.Visible = false;
                        tbInitialValue.Visible = false;
                        gbMinMaxValues.Visible = false;
                        rtVarInitialVal.Visible = true;
                        dtVarInitialVal.Visible = false;
                        return;
                    case GameVariable.VarType.DateTime:
                    case GameVariable.VarType.DateTimeArray:
                        lblInitialValue.Visible = false;
                        tbInitialValue.Visible = false;
                        gbMinMaxValues.Visible = false;
                        rtVarInitialVal.Visible = false;
                        dtVarInitialVal.Visible = true;
                        // The date and AM/PM parts are built as quoted literals with Game.myDTFI,
                        // while hh:mm:ss stays a live picker field. The literal part is fixed to
                        // the current Value, so dtVarInitialVal_ValueChanged rebuilds it whenever
                        // the date changes.
                        dtVarInitialVal.CustomFormat = "'" + dtVarInitialVal.Value.ToString("dddd, MMMM, dd yyyy", Game.myDTFI) + "' hh:mm:ss '" + dtVarInitialVal.Value.ToString("tt", Game.myDTFI) + "'";
                        return;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// The picker value is written to the selected variable's dtDateTime only when focus leaves
        /// the control, not on every change.
        /// </summary>
        private void dtVarInitialVal_Leave(object sender, EventArgs e)
        {
            ((GameVariable)tvVariables.SelectedNode.Tag).dtDateTime = dtVarInitialVal.Value;
        }

        private void rtVarInitialVal_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stores the menu item's checked state in the application settings. The handlers below for
        /// the game checker and the startup dialog follow the same pattern.
        /// </summary>
        private void enableUpgradeNotificationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RagsDesigner.Properties.Settings.Default.CheckForUpdates = enableUpgradeNotificationsToolStripMenuItem.Checked;
        }

        private void dtVarInitialVal_ValueChanged(object sender, EventArgs e)
        {
            // Rebuilds the same literal-plus-time format as rbVarNumberType_CheckedChanged, so the
            // shown weekday, month and AM/PM stay in step with the new value.
            dtVarInitialVal.CustomFormat = "'" + dtVarInitialVal.Value.ToString("dddd, MMMM, dd yyyy", Game.myDTFI) + "' hh:mm:ss '" + dtVarInitialVal.Value.ToString("tt", Game.myDTFI) + "'";
        }

        private void runGameCheckerAtSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RagsDesigner.Properties.Settings.Default.RunGameCheckOnSave = runGameCheckerAtSaveToolStripMenuItem.Checked;
        }

        private void runGameCheckerNoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passing true shows the report even when no errors are found. That is the case for a
            // manual check from the menu.
            StartVerification(true);
        }

        /// <summary>
        /// Builds the game check report. bShowCleanResult controls whether a clean result is shown; when
        /// errors are found the report is always shown.
        /// </summary>
        private void StartVerification(bool bShowCleanResult)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Current errors detected in your rags game:\r\n");
            if (Form1.TheGame.RoomList.Count == 0)
            {
                stringBuilder.Append("Rooms: You have no rooms in your game.  You should have at least one room.\r\n");
            }
            if (Form1.TheGame.ThePlayer.StartingRoom == null)
            {
                stringBuilder.Append("Player: Your player has not been assigned a starting room.\r\n");
            }
            if (!Form1.TheGame.ThePlayer.bPromptForName && Form1.TheGame.ThePlayer.Name == "")
            {
                stringBuilder.Append("Player: Your player has no name and is not set to prompt for name on startup.\r\n");
            }
            stringBuilder.Append(Form1.TheGame.ValidateCommandsAndConditions());
            // The header appended above is exactly 44 characters: 42 for the text and 2 for \r\n.
            // A length of 44 therefore means that neither the three checks nor
            // ValidateCommandsAndConditions added anything.
            if (stringBuilder.Length == 44)
            {
                stringBuilder.Append("No Serious Errors Detected.");
                if (bShowCleanResult)
                {
                    MessageBox.Show(stringBuilder.ToString(), "Game Check");
                }
            }
            else if (DialogResult.No == MessageBox.Show(stringBuilder.ToString(), "Game Check"))
            {
                MessageBox.Show(stringBuilder.ToString(), "Game Check");
            }
        }

        private void displayNewGameDialogAtStartupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RagsDesigner.Properties.Settings.Default.displayNewGameDialogAtStartup = displayNewGameDialogAtStartupToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Starts a new game only when the dialog returns OK. The current file name, window title
        /// and Game.DBName are cleared, and TheGame is replaced. radioButton2 picks the two-room
        /// template, radioButton3 the four-room one, and any other choice leaves the new Game
        /// empty. The startup-dialog checkbox is copied back and saved even when the dialog is
        /// cancelled.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewGameFrm newGameFrm = new NewGameFrm();
            newGameFrm.checkBox1.Checked = displayNewGameDialogAtStartupToolStripMenuItem.Checked;
            if (newGameFrm.ShowDialog() == DialogResult.OK)
            {
                openGameFileDialog.FileName = string.Empty;
                OpenedFile = string.Empty;
                Text = "Rags Designer - " + OpenedFile;
                Form1.TheGame = new Game();
                Game.DBName = string.Empty;
                if (newGameFrm.radioButton2.Checked)
                {
                    CreateTwoRoomGame();
                }
                else if (newGameFrm.radioButton3.Checked)
                {
                    CreateFourRoomGame();
                }
                // UpdateUIFromGame runs after a template fills TheGame, so the UI loads the
                // finished rooms.
                UpdateUIFromGame();
            }
            displayNewGameDialogAtStartupToolStripMenuItem.Checked = newGameFrm.checkBox1.Checked;
            // The Click handler is called directly so the newly copied checked state is also
            // written to the settings.
            displayNewGameDialogAtStartupToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Adds two rooms linked north and south to TheGame and makes the first one the player's
        /// starting room. Each exit stores its destination as the other room's UniqueID string and
        /// is set active. A link needs both the destination and bActive on each side to work in
        /// both directions.
        /// </summary>
        private void CreateTwoRoomGame()
        {
            Room room = new Room();
            room.Description = "Beginning test room.";
            room.Name = "Beginning room";
            TheGame.RoomList.Add(room);
            Room room2 = new Room();
            TheGame.RoomList.Add(room2);
            room.GetExit(Exit.Directions.North).DestinationRoom = room2.UniqueID.ToString();
            room2.GetExit(Exit.Directions.South).DestinationRoom = room.UniqueID.ToString();
            room.GetExit(Exit.Directions.North).bActive = true;
            room2.GetExit(Exit.Directions.South).bActive = true;
            room2.Description = "Destination room.";
            room2.Name = "Destination room";
            TheGame.ThePlayer.StartingRoom = room;
            TheGame.ThePlayer.Name = "Bobby";
            TheGame.Title = "Simple two room game";
            TheGame.OpeningMessage = "This is a simple two room game demonstration.";
        }

        /// <summary>
        /// Builds on the two-room layout: the destination room becomes a hub with a west exit to
        /// room3 and an east exit to room4. Each link is made in both directions and marked active.
        /// The player starts in the first room, which is one step south of the hub.
        /// </summary>
        private void CreateFourRoomGame()
        {
            TheGame.Title = "Simple four room game";
            TheGame.OpeningMessage = "This is a simple four room game demonstration.";
            TheGame.ThePlayer.Name = "Bobby";
            Room room = new Room();
            room.Description = "Beginning test room.";
            room.Name = "Beginning room";
            TheGame.RoomList.Add(room);
            Room room2 = new Room();
            TheGame.RoomList.Add(room2);
            room.GetExit(Exit.Directions.North).DestinationRoom = room2.UniqueID.ToString();
            room2.GetExit(Exit.Directions.South).DestinationRoom = room.UniqueID.ToString();
            room.GetExit(Exit.Directions.North).bActive = true;
            room2.GetExit(Exit.Directions.South).bActive = true;
            room2.Description = "Destination room.";
            room2.Name = "Destination room";
            Room room3 = new Room();
            TheGame.RoomList.Add(room3);
            room2.GetExit(Exit.Directions.West).DestinationRoom = room3.UniqueID.ToString();
            room3.GetExit(Exit.Directions.East).DestinationRoom = room2.UniqueID.ToString();
            room2.GetExit(Exit.Directions.West).bActive = true;
            room3.GetExit(Exit.Directions.East).bActive = true;
            room3.Description = "Western room.";
            room3.Name = "Western room";
            Room room4 = new Room();
            TheGame.RoomList.Add(room4);
            room2.GetExit(Exit.Directions.East).DestinationRoom = room4.UniqueID.ToString();
            room4.GetExit(Exit.Directions.West).DestinationRoom = room2.UniqueID.ToString();
            room2.GetExit(Exit.Directions.East).bActive = true;
            room4.GetExit(Exit.Directions.West).bActive = true;
            room4.Description = "Eastern room.";
            room4.Name = "Eastern room";
            TheGame.ThePlayer.StartingRoom = room;
        }

        /// <summary>
        /// Runs once the form is first shown. The template choice here adds to the existing TheGame
        /// without making a new Game, unlike the New menu. UpdateUIFromGame runs whether or not the
        /// dialog was shown.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            if (displayNewGameDialogAtStartupToolStripMenuItem.Checked)
            {
                NewGameFrm newGameFrm = new NewGameFrm();
                newGameFrm.checkBox1.Checked = displayNewGameDialogAtStartupToolStripMenuItem.Checked;
                if (newGameFrm.ShowDialog() == DialogResult.OK)
                {
                    if (newGameFrm.radioButton2.Checked)
                    {
                        CreateTwoRoomGame();
                    }
                    else if (newGameFrm.radioButton3.Checked)
                    {
                        CreateFourRoomGame();
                    }
                }
                displayNewGameDialogAtStartupToolStripMenuItem.Checked = newGameFrm.checkBox1.Checked;
                displayNewGameDialogAtStartupToolStripMenuItem_Click(null, null);
            }
            UpdateUIFromGame();
        }

        private void lbCharacterInventory_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Any drop with string data runs the same code as the assign-objects button. DragOver sets
        /// a drop effect only for the "tvItems" marker, so other string drags normally end with no
        /// effect.
        /// </summary>
        private void lbCharacterInventory_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                btnCharAssignObjects_Click(null, null);
            }
        }

        private void lbCharacterInventory_DragOver(object sender, DragEventArgs e)
        {
            // A drop is accepted only when the dragged string is exactly "tvItems", the marker for
            // a drag that started in the items tree. Other string drops get no effect.
            if (e.Data.GetDataPresent(DataFormats.StringFormat) && (string)e.Data.GetData(DataFormats.StringFormat) == "tvItems")
            {
                e.Effect = DragDropEffects.All;
            }
        }

        /// <summary>
        /// Saves first, then polls every 30 ms for Game.bDoneWithWaitDlg for at most 5 seconds.
        /// After that it closes Game.TheCon and starts Rags.exe from the application folder with
        /// the saved file and a DEBUG argument. The wait ends at 5 seconds even if the flag is
        /// still false.
        /// </summary>
        private void debugCurrentGameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveToolStripMenuItem_Click(null, null);
            DateTime now = DateTime.Now;
            while (!Game.bDoneWithWaitDlg && (DateTime.Now - now).TotalSeconds <= 5.0)
            {
                Thread.Sleep(30);
            }
            try
            {
                Game.TheCon.Close();
                // The file path is wrapped in quotes so that a path containing spaces reaches
                // Rags.exe as one argument, followed by DEBUG.
                Process.Start(Path.Combine(Application.StartupPath, "Rags.exe"), "\"" + OpenedFile + "\" DEBUG");
            }
            catch
            {
                MessageBox.Show("Unable to start the Rags Game in debug mode.  You can try reinstalling the Rags Suite to correct this issue.");
            }
        }

        /// <summary>
        /// The contained-objects list and its add and remove buttons are usable only while the
        /// container box is checked. The flag itself is stored on the object in
        /// cbObjectContainer_Leave.
        /// </summary>
        private void cbObjectContainer_CheckedChanged(object sender, EventArgs e)
        {
            lbContainedObjects.Enabled = cbObjectContainer.Checked;
            btnAddContainedObjects.Enabled = cbObjectContainer.Checked;
            btnRemoveContainedObjects.Enabled = cbObjectContainer.Checked;
        }

        private void cbObjectContainer_Leave(object sender, EventArgs e)
        {
            if (tvItems.SelectedNode != null)
            {
                ((GameObject)tvItems.SelectedNode.Tag).bContainer = cbObjectContainer.Checked;
            }
        }

        /// <summary>
        /// Mono validates every control when the window closes (Windows only the focused one), so
        /// untouched variable number boxes kept the designer from closing; only enabled, visible
        /// controls are validated.
        /// </summary>
        public override bool ValidateChildren()
        {
            // Because only enabled, visible controls are checked, tbMinValue and tbMaxValue skip
            // validation while cbVarEnforceLimits has disabled them.
            return ValidateChildren(ValidationConstraints.Enabled | ValidationConstraints.Visible);
        }

        private void tbMinValue_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                Convert.ToDouble(Form1.TheGame.PerformTextReplacements(tbMinValue.Text, null, ""));
            }
            catch
            {
                MessageBox.Show("You must enter a valid numeric value here.");
                tbMinValue.Focus();
                e.Cancel = true;
            }
        }

        private void tbMaxValue_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                Convert.ToDouble(Form1.TheGame.PerformTextReplacements(tbMaxValue.Text, null, ""));
            }
            catch
            {
                MessageBox.Show("You must enter a valid numeric value here.");
                tbMaxValue.Focus();
                e.Cancel = true;
            }
        }

        private void tbMinValue_Leave(object sender, EventArgs e)
        {
        }

        private void tbMaxValue_Leave(object sender, EventArgs e)
        {
        }

        private void tbInitialValue_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                // The converted value is discarded here. tbInitialValue_Validated converts it
                // again and stores it.
                Convert.ToDouble(Form1.TheGame.PerformTextReplacements(tbInitialValue.Text, null, ""));
            }
            catch
            {
                MessageBox.Show("You must enter a valid numeric value here.");
                tbInitialValue.Focus();
                e.Cancel = true;
            }
        }

        private void tbInitialValue_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs only after tbInitialValue_Validating succeeded, so the conversion here has already
        /// passed once. The replaced text is stored as a double in dNumType.
        /// </summary>
        private void tbInitialValue_Validated(object sender, EventArgs e)
        {
            ((GameVariable)tvVariables.SelectedNode.Tag).dNumType = Convert.ToDouble(Form1.TheGame.PerformTextReplacements(tbInitialValue.Text, null, ""));
        }

        /// <summary>
        /// dMax and dMin keep the raw text, not the replaced or parsed number, so replacements in
        /// them are not resolved at this point.
        /// </summary>
        private void tbMaxValue_Validated(object sender, EventArgs e)
        {
            ((GameVariable)tvVariables.SelectedNode.Tag).dMax = tbMaxValue.Text;
        }

        private void tbMinValue_Validated(object sender, EventArgs e)
        {
            ((GameVariable)tvVariables.SelectedNode.Tag).dMin = tbMinValue.Text;
        }

        private void cbSortObjects_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void cbSortPictures_CheckedChanged(object sender, EventArgs e)
        {
            LoadMediaList();
        }

        /// <summary>
        /// Visibility is written to the selected object when focus leaves the group. rbVisible
        /// checked gives true, and anything else gives false.
        /// </summary>
        private void groupBox2_Leave(object sender, EventArgs e)
        {
            if (tvItems.SelectedNode != null)
            {
                if (rbVisible.Checked)
                {
                    ((GameObject)tvItems.SelectedNode.Tag).bVisible = true;
                    return;
                }
                ((GameObject)tvItems.SelectedNode.Tag).bVisible = false;
            }
        }

        /// <summary>
        /// The combo box and the assign menu are filled in the same order: "None" first, then each
        /// group in TheGame.RoomGroups, then "&lt;Add New Group&gt;" last. For example, with groups
        /// Cave and Town both show None, Cave, Town, &lt;Add New Group&gt;.
        /// </summary>
        private void FillRoomGroupCombo()
        {
            cbRoomGroup.Items.Clear();
            assignRoomGroupToolStripMenuItem.DropDownItems.Clear();
            foreach (string item in Form1.TheGame.RoomGroups)
            {
                cbRoomGroup.Items.Add(item);
                assignRoomGroupToolStripMenuItem.DropDownItems.Add(item);
            }
            cbRoomGroup.Items.Insert(0, "None");
            assignRoomGroupToolStripMenuItem.DropDownItems.Insert(0, new ToolStripMenuItem("None"));
            cbRoomGroup.Items.Add("<Add New Group>");
            assignRoomGroupToolStripMenuItem.DropDownItems.Add("<Add New Group>");
        }

        /// <summary>
        /// The room tabs are enabled only when exactly one row is selected and it has a Tag. The
        /// Tag is the room's Guid, which is used to fetch the Room and fill the name, description,
        /// group, picture, actions, custom properties and objects.
        /// </summary>
        private void dgvRoomList_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvRoomList.SelectedRows.Count != 1 || dgvRoomList.SelectedRows[0].Tag == null)
            {
                tabControl2.Enabled = false;
            }
            else
            {
                tabControl2.Enabled = true;
                RoomActions.SetObjectName(dgvRoomList.SelectedRows[0].Tag.ToString());
                RoomActions.Enabled = true;
                txtRoomDescription.Enabled = true;
                txtRoomSDesc.Enabled = true;
                cbPicList.Enabled = true;
                lbRoomObjects.Enabled = true;
                gbRoomDirections.Enabled = true;
                btnAssignRoomObjects.Enabled = true;
                lbRoomObjects.Enabled = true;
                Room roomByID = Form1.TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag);
                if (roomByID != null)
                {
                    lblRoomName.Text = roomByID.Name;
                    tbRoomID.Text = roomByID.UniqueID.ToString();
                    lblRoomName2.Text = roomByID.Name;
                    lblRoomName1.Text = roomByID.Name;
                    txtRoomName.Text = roomByID.Name;
                    txtRoomDescription.Text = roomByID.Description;
                    txtRoomSDesc.Text = roomByID.SDesc;
                    cbRoomGroup.SelectedItem = roomByID.Group;
                    // RoomPic is compared with "None" ignoring case. Any other name loads both the
                    // picture object into picRoom.Tag and the image for display.
                    if (string.Compare(roomByID.RoomPic, "None", true) != 0)
                    {
                        picRoom.Tag = Form1.TheGame.GetGamePictureByName(roomByID.RoomPic);
                        picRoom.BackgroundImage = (Form1.TheGame.GetPictureByName(roomByID.RoomPic) as Image);
                        cbPicList.SelectedItem = roomByID.RoomPic;
                    }
                    else
                    {
                        // "None" is selected in the picture list only when the list has items. The
                        // displayed picture is cleared either way.
                        if (cbPicList.Items.Count > 0)
                        {
                            cbPicList.SelectedItem = "None";
                        }
                        picRoom.Tag = null;
                        picRoom.BackgroundImage = null;
                    }
                    _ShowRoomData(roomByID);
                    RoomActions.RefreshActions();
                    PopulateRoomCustomProperties();
                    RefreshRoomObjects();
                    dgvRoomCustProp_SelectionChanged(null, null);
                }
            }
        }

        /// <summary>
        /// After renaming, RefreshItemsList rebuilds the tree, so the node is searched again by the
        /// new name across all levels. With duplicate names the first match is the one selected and
        /// expanded.
        /// </summary>
        private void renameObjectMenuItem_Click(object sender, EventArgs e)
        {
            GameObject gameObject = (GameObject)tvItems.SelectedNode.Tag;
            if (gameObject != null)
            {
                GetNameFrm getNameFrm = new GetNameFrm("Please enter object name:");
                if (getNameFrm.ShowDialog() == DialogResult.OK)
                {
                    gameObject.name = getNameFrm.txtEntry.Text;
                    RefreshItemsList();
                    TreeNode[] array = tvItems.Nodes.Find(gameObject.name, true);
                    if (array.Length != 0)
                    {
                        tvItems.SelectedNode = array[0];
                        array[0].Expand();
                    }
                }
            }
        }

        /// <summary>
        /// The room renamed is the one in the first selected row, looked up by the Guid in that
        /// row's Tag.
        /// </summary>
        private void renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GetNameFrm getNameFrm = new GetNameFrm("Please Enter Room Name:");
            if (getNameFrm.ShowDialog() == DialogResult.OK)
            {
                Room roomByID = Form1.TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag);
                roomByID.Name = getNameFrm.txtEntry.Text;
                UpdateRoomList();
                dgvRoomList.ClearSelection();
                // Rows are rebuilt by UpdateRoomList, so the renamed room is found again by its Guid
                // and scrolled into view.
                foreach (DataGridViewRow item in dgvRoomList.Rows)
                {
                    if ((Guid)item.Tag == roomByID.UniqueID)
                    {
                        item.Selected = true;
                        dgvRoomList.FirstDisplayedScrollingRowIndex = item.Index;
                        break;
                    }
                }
                _ShowRoomData(roomByID);
            }
        }

        /// <summary>
        /// With an ascending or unset glyph, rows compare by cell text. With a descending glyph,
        /// rows are ordered by their rooms' positions in TheGame.RoomList, and a Guid not found
        /// keeps position -1. For example, rooms at indexes 0 and 2 give num=0 and num2=2, so
        /// SortResult = 2.CompareTo(0) = 1.
        /// </summary>
        private void dgvRoomList_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (dgvRoomList.Columns[0].HeaderCell.SortGlyphDirection != SortOrder.Descending)
            {
                e.SortResult = string.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
                e.Handled = true;
            }
            else
            {
                Guid a = (Guid)dgvRoomList.Rows[e.RowIndex1].Tag;
                Guid b = (Guid)dgvRoomList.Rows[e.RowIndex2].Tag;
                int num = -1;
                int num2 = -1;
                // The loop stops as soon as both positions are found, so it reads no more of
                // RoomList than it needs.
                for (int i = 0; i < Form1.TheGame.RoomList.Count; i++)
                {
                    Room room = (Room)Form1.TheGame.RoomList[i];
                    if (room.UniqueID == a)
                    {
                        num = i;
                    }
                    if (room.UniqueID == b)
                    {
                        num2 = i;
                    }
                    if (num != -1 && num2 != -1)
                    {
                        break;
                    }
                }
                e.SortResult = num2.CompareTo(num);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The up-down value is a 1-based position in TheGame.TimerList. A value above the count is
        /// clamped and the handler returns; the clamped value raises this handler again. For
        /// example, with timers [A,B,C] and C selected, setting the value to 1 gives num=0. Since
        /// TimerList[0] is A and not C, C is removed and inserted at 0, giving [C,A,B].
        /// </summary>
        private void udTimerOrder_ValueChanged(object sender, EventArgs e)
        {
            if (Form1.TheGame != null && Form1.TheGame.TimerList.Count != 0)
            {
                if (udTimerOrder.Value > Form1.TheGame.TimerList.Count)
                {
                    udTimerOrder.Value = Form1.TheGame.TimerList.Count;
                    return;
                }
                int num = Convert.ToInt32(udTimerOrder.Value) - 1;
                // The timer's name is saved before RefreshTimerGrid rebuilds the grid, because the
                // rebuild drops the selection and the name is used to select the row again.
                string text = dgvTimers.SelectedRows[0].Cells[1].Value.ToString();
                // Nothing moves when the timer already sits at the chosen position. That case
                // happens when dgvTimers_SelectionChanged loads the row's own order into
                // udTimerOrder.
                if (Form1.TheGame.TimerList[num] != dgvTimers.SelectedRows[0].Tag)
                {
                    Rags.Timer item = (Rags.Timer)dgvTimers.SelectedRows[0].Tag;
                    Form1.TheGame.TimerList.Remove(item);
                    Form1.TheGame.TimerList.Insert(Convert.ToInt32(udTimerOrder.Value) - 1, item);
                    RefreshTimerGrid();
                    dgvTimers.ClearSelection();
                    foreach (DataGridViewRow item2 in dgvTimers.Rows)
                    {
                        if (item2.Cells[1].Value.ToString() == text)
                        {
                            item2.Selected = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the selection is not exactly one row, the timer editing groups are disabled.
        /// Otherwise the selected timer's fields are copied into the controls, and the run-length
        /// details are enabled only when the timer is not RunAlways.
        /// </summary>
        private void dgvTimers_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvTimers.SelectedRows.Count != 1)
            {
                gbTimerType.Enabled = false;
                gbTimerDetail.Enabled = false;
                cbTimerInitiallyActive.Enabled = false;
                TimerActions.Enabled = false;
                gbExecutionOrder.Enabled = false;
                groupBox12.Enabled = false;
            }
            else
            {
                Rags.Timer timer = (Rags.Timer)dgvTimers.SelectedRows[0].Tag;
                TimerActions.Enabled = true;
                if (timer != null)
                {
                    try
                    {
                        // The cbLiveTimer handler is removed while the controls are loaded, so
                        // setting Checked from the timer does not run cbLiveTimer_CheckedChanged.
                        // The finally block adds it back even if loading throws.
                        cbLiveTimer.CheckedChanged -= new EventHandler(cbLiveTimer_CheckedChanged);
                        // Setting this value raises udTimerOrder_ValueChanged. Column 0 holds the
                        // row's order, so the timer is normally already in that position and is
                        // not moved.
                        udTimerOrder.Value = Convert.ToInt32(dgvTimers.SelectedRows[0].Cells[0].Value.ToString());
                        lbTimerGeneralName.Text = timer.Name;
                        lbTimerActionName.Text = timer.Name;
                        TimerActions.SetObjectName(timer.Name);
                        cbLiveTimer.Checked = timer.LiveTimer;
                        if (timer.TType != Rags.Timer.TimerType.RunAlways)
                        {
                            rbRunLength.Checked = true;
                        }
                        else
                        {
                            rbRunAlways.Checked = true;
                        }
                        tbTimerLength.Text = timer.Length.ToString();
                        cbRestartAutomatically.Checked = timer.Restart;
                        cbTimerInitiallyActive.Checked = timer.Active;
                        udSecondsToFire.Value = timer.TimerSeconds;
                        gbTimerType.Enabled = true;
                        gbTimerDetail.Enabled = true;
                        cbTimerInitiallyActive.Enabled = true;
                        TimerActions.Enabled = true;
                        gbExecutionOrder.Enabled = true;
                        gbTimerDetail.Enabled = !rbRunAlways.Checked;
                        groupBox12.Enabled = true;
                        TimerActions.RefreshActions();
                        PopulateTimerCustomProperties();
                    }
                    finally
                    {
                        cbLiveTimer.CheckedChanged += new EventHandler(cbLiveTimer_CheckedChanged);
                    }
                }
            }
        }

        private void dgvTimers_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column.Index == 0)
            {
                // Column 0 is compared as integers so that 10 sorts after 9 rather than before 2.
                // Other columns are left to the grid's default comparison.
                e.SortResult = Convert.ToInt32(e.CellValue1).CompareTo(Convert.ToInt32(e.CellValue2));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enables the min and max boxes together with the flag stored on the selected variable, so
        /// limits can only be edited while they are enforced.
        /// </summary>
        private void cbVarEnforceLimits_CheckedChanged(object sender, EventArgs e)
        {
            tbMinValue.Enabled = cbVarEnforceLimits.Checked;
            tbMaxValue.Enabled = cbVarEnforceLimits.Checked;
            ((GameVariable)tvVariables.SelectedNode.Tag).bEnforceRestrictions = cbVarEnforceLimits.Checked;
        }

        private void dgvCharacters_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && dgvCharacters.Enabled)
            {
                // A new menu is built on every right click, with both items wired to
                // CharacterMenu_Click.
                ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem("Add Character");
                toolStripMenuItem.Click += CharacterMenu_Click;
                contextMenuStrip.Items.Add(toolStripMenuItem);
                toolStripMenuItem = new ToolStripMenuItem("Remove Selected Characters");
                toolStripMenuItem.Click += CharacterMenu_Click;
                contextMenuStrip.Items.Add(toolStripMenuItem);
                contextMenuStrip.Show(dgvCharacters, e.X, e.Y);
            }
        }
        #endregion

    }
}
