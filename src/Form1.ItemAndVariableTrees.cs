/*
 * Drives the designer's two grouped tree views, one for game items and one for game variables, and
 * keeps the group tables in the game's SQL Server Compact database in step with what the user does
 * in them. A drag runs in four steps: MouseDown selects the node under the cursor and sets the
 * shared bItemsDragging flag, MouseMove starts a drag that carries only the tree's name as a
 * string, DragOver accepts that string only over a node of the same tree, and DragDrop reads the
 * selected node as the thing moved and the hit node as the target. In both trees a node with a
 * null Tag is a group and a node with a Tag is a leaf, so that test decides each branch. Every
 * database change is followed by RefreshItemsList or RefreshVariableTree, which rebuilds the tree
 * from stored data. The rest of the handlers add and remove groups, copy checkbox and combo values
 * into TheGame, save the window placement, and fill the variable editor when a variable is
 * selected.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RagsDesigner
{
    public partial class Form1
    {
        /// <summary>
        /// Moves the selected tvItems node, either an item or a group, into the group under the
        /// drop point or up to the root. A group move rewrites ItemGroups.Parent for the group's
        /// name, and an item move rewrites Items.GroupName for the item's UniqueID. In both cases
        /// an empty string stands for the root, the same value that removing a top-level group
        /// writes.
        /// </summary>
        private void tvItems_DragDrop(System.Object sender, DragEventArgs e)
        {
            // Ensure that the list item index is contained in the data.
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                // e.X and e.Y are screen coordinates, so they are turned into tree client
                // coordinates before the hit test; without this the hit would land on the wrong
                // node.
                TreeViewHitTestInfo HitInfo = tvItems.HitTest(tvItems.PointToClient(new System.Drawing.Point(e.X, e.Y)));
                TreeNode NodeDraggedOnTo = HitInfo.Node;
                // make sure we're dragging on to a group
                if (NodeDraggedOnTo.Tag != null)
                {
                    // A drop on an item leaf counts as a drop into the group that holds that item.
                    // For an item at the top level, Parent is null, and every branch below takes
                    // null to mean the root.
                    NodeDraggedOnTo = NodeDraggedOnTo.Parent;
                }

                // The dragged node is whatever is selected, because MouseDown selects the node
                // under the cursor before the drag begins. The as cast gives null for a group
                // node, whose Tag is null, and that is how a group drag is told apart from an item
                // drag.
                Rags.GameObject draggedObject = tvItems.SelectedNode.Tag as Rags.GameObject;


                if (draggedObject == null)  // we're dragging a group
                {
                    if (NodeDraggedOnTo == null)  // we're dragging on to the root
                    {
                        // Dropping a group on the root clears its Parent column. Rows are matched
                        // by Name, which the add-group handler keeps unique, so exactly one group
                        // row is meant.
                        SqlCeConnection conn = Rags.Game.GetDBConnection();
                        SqlCeCommand cmdReparent = new SqlCeCommand("update ItemGroups set Parent=@Parent\r\n" +
                            "                            where Name=@name", conn);
                        cmdReparent.Parameters.AddWithValue("@Parent","");
                        cmdReparent.Parameters.AddWithValue("@name", tvItems.SelectedNode.Text);
                        cmdReparent.ExecuteNonQuery();
                        // The tree is rebuilt from the tables instead of moving the node by hand,
                        // so the view shows the stored hierarchy.
                        RefreshItemsList();
                    }
                    else
                    {
                        // A group dropped on itself, or on one of its own items (which resolves to
                        // the same group above), is ignored, because making a group its own parent
                        // would form a one-step loop.
                        if( NodeDraggedOnTo.Text == tvItems.SelectedNode.Text)
                        {
                            return;
                        }

                        // The climb starts from the target's direct parent. If the target name has
                        // no row, TargetParent stays empty and the loop below never runs.
                        SqlCeConnection conn = Rags.Game.GetDBConnection();
                        // if the target group is below the dragged group, move the target up to the dragged group's parent first
                        SqlCeCommand cmdGetParent = new SqlCeCommand("select Parent from ItemGroups where Name=@name", conn);
                        cmdGetParent.Parameters.AddWithValue("@name", NodeDraggedOnTo.Text);
                        SqlCeDataReader reader = cmdGetParent.ExecuteReader();
                        string TargetParent = string.Empty;
                        if (reader.Read())
                        {
                            TargetParent = reader.GetString(0);
                        }
                        reader.Close();
                        // The target's parents are followed up to the root, so a target anywhere
                        // below the dragged group is found, not only a direct child.
                        while (TargetParent != string.Empty && !TargetParent.Equals(tvItems.SelectedNode.Text))
                        {
                            // Each pass looks up the parent of the previous name. A missing row
                            // ends the climb with an empty string, just like reaching the root.
                            // Trace with A holding B and B holding C, dragging A onto C:
                            // TargetParent starts as B, the next pass gives A, and A equals the
                            // dragged name, so the loop stops with the target known to lie under
                            // A.
                            cmdGetParent = new SqlCeCommand("select Parent from ItemGroups where Name=@name", conn);
                            cmdGetParent.Parameters.AddWithValue("@name", TargetParent);
                            reader = cmdGetParent.ExecuteReader();
                            TargetParent = reader.Read() ? reader.GetString(0) : string.Empty;
                            reader.Close();
                        }
                        // Without this step the drop would make a loop in the group tree. If the
                        // target is below the dragged group, the target is first lifted to the
                        // dragged group's parent. For example, with A holding B and B holding C,
                        // dropping A on C first moves C up to A's old parent, then puts A under C.
                        if (TargetParent.Equals(tvItems.SelectedNode.Text))
                        {
                            // Reads the dragged group's current parent, which becomes the target's
                            // new parent. It is empty when the dragged group sits at the root or
                            // has no row.
                            SqlCeCommand cmdGetDraggedParent = new SqlCeCommand("select Parent from ItemGroups where Name=@name", conn);
                            cmdGetDraggedParent.Parameters.AddWithValue("@name", tvItems.SelectedNode.Text);
                            reader = cmdGetDraggedParent.ExecuteReader();
                            string DraggedParent = string.Empty;
                            if (reader.Read())
                            {
                                DraggedParent = reader.GetString(0);
                            }
                            reader.Close();
                            SqlCeCommand cmdMoveUp = new SqlCeCommand("update ItemGroups set Parent=@Parent\r\n" +
                                "                            where Name=@name", conn);
                            // Only the target's own Parent changes, so its child groups and items
                            // come along with it. In the example, C keeps whatever it held, and B
                            // stays under A.
                            cmdMoveUp.Parameters.AddWithValue("@parent", DraggedParent);
                            cmdMoveUp.Parameters.AddWithValue("@name", NodeDraggedOnTo.Text);
                            cmdMoveUp.ExecuteNonQuery();
                        }

                        // The final reparent runs whether or not the target had to be lifted
                        // first. After the lift the target is no longer below the dragged group,
                        // so putting the dragged group under it cannot form a loop.
                        SqlCeCommand cmdReparent = new SqlCeCommand("update ItemGroups set Parent=@Parent\r\n" +
                            "                            where Name=@name", conn);
                        cmdReparent.Parameters.AddWithValue("@parent", NodeDraggedOnTo.Text);
                        cmdReparent.Parameters.AddWithValue("@name", tvItems.SelectedNode.Text);
                        cmdReparent.ExecuteNonQuery();
                        RefreshItemsList();
                    }
                }
                else
                {
                    // For items, the raw hit node is compared with the selected node by text, so
                    // dropping an item onto its own node does nothing and leaves the tree
                    // untouched.
                    if( HitInfo.Node.Text == tvItems.SelectedNode.Text)
                    {
                        return;
                    }
                    // we're dragging an item
                    if ( NodeDraggedOnTo == null )
                    {
                        // Item dropped on empty root space or on a top-level item: its GroupName
                        // becomes empty. The row is found by the text form of the object's
                        // UniqueIdentifier.
                        SqlCeConnection  conn = Rags.Game.GetDBConnection();
                        SqlCeCommand cmdReparent = new SqlCeCommand("update Items set GroupName=@Groupname\r\n" +
                            "                            where UniqueID=@name", conn);
                        cmdReparent.Parameters.AddWithValue("@Groupname", string.Empty);
                        cmdReparent.Parameters.AddWithValue("@name", draggedObject.UniqueIdentifier.ToString());
                        cmdReparent.ExecuteNonQuery();
                        // The in-memory GameObject gets the same group name as the row, so the
                        // refreshed tree and the object model agree without a reload.
                        draggedObject.GroupName = string.Empty;
                        RefreshItemsList();
                    }
                    else
                    {
                        // Item dropped into a group: GroupName takes the group node's text, which
                        // is the group's name as stored in ItemGroups.
                        SqlCeConnection  conn = Rags.Game.GetDBConnection();
                        SqlCeCommand cmdReparent = new SqlCeCommand("update Items set GroupName=@Groupname\r\n" +
                            "                            where UniqueID=@name", conn);
                        cmdReparent.Parameters.AddWithValue("@Groupname", NodeDraggedOnTo.Text);
                        cmdReparent.Parameters.AddWithValue("@name", draggedObject.UniqueIdentifier.ToString());
                        cmdReparent.ExecuteNonQuery();
                        draggedObject.GroupName = NodeDraggedOnTo.Text;
                        RefreshItemsList();
                    }
                }

                // Only a drop that names a target group reselects afterward. A drop on the root
                // keeps whatever selection the rebuild leaves.
                if (NodeDraggedOnTo != null)
                {
                    // RefreshItemsList has rebuilt the tree, so the old node objects are gone.
                    // Nodes are added with their name as the key, so the target group is found
                    // again by name, then selected and expanded.
                    TreeNode[] FoundNodes = tvItems.Nodes.Find(NodeDraggedOnTo.Text, true);
                    // If the rebuilt tree has no node keyed by that name, Find returns an empty
                    // array and the selection is left as the refresh set it.
                    if (FoundNodes.Length > 0)
                    {
                        tvItems.SelectedNode = FoundNodes[0];
                        tvItems.SelectedNode.Expand();
                    }
                }
            }
        }

        /// <summary>
        /// Allows a drop only when the payload is the string "tvItems", which only
        /// tvItems_MouseMove sends, and the cursor is over a node. A variable drag, outside text,
        /// or empty space below the last node shows the no-drop cursor.
        /// </summary>
        private void tvItems_DragOver(System.Object sender, System.Windows.Forms.DragEventArgs e)
        {
            // By default set the drop effect to None to prevent dropping.
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                string dataString = (string)e.Data.GetData(DataFormats.StringFormat);
                // Specify a custom drop effect for locations in the target list.
                if (dataString == "tvItems" &&
                    tvItems.HitTest(tvItems.PointToClient(
                    new System.Drawing.Point(e.X, e.Y))).Node != null)
                {
                    e.Effect = DragDropEffects.All;
                }
            }
        }

        /// <summary>
        /// A left click selects the node under the cursor so a following drag carries that node.
        /// The flag is set even when the click misses every node; in that case the earlier
        /// selection, if any, is what would be dragged.
        /// </summary>
        private void tvItems_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                TreeViewHitTestInfo info = tvItems.HitTest( e.X, e.Y );
                if( info.Node != null )
                {
                    tvItems.SelectedNode = info.Node;
                }
                bItemsDragging = true;
            }
        }
        /// <summary>
        /// Any move with the left button held after MouseDown starts a drag. DoDragDrop blocks
        /// until the drop ends. The payload is only the tree's name, used by DragOver to filter;
        /// the node itself is read from SelectedNode when it is dropped.
        /// </summary>
        private void tvItems_MouseMove(System.Object sender, MouseEventArgs e)
        {
            // The mouse must be down when the mouse is moved.
            if ((e.Button == MouseButtons.Left) && bItemsDragging )
            {
                // Initiate drag and drop.
                if (tvItems.SelectedNode != null)
                {
                    DoDragDrop("tvItems", DragDropEffects.All);
                }
            }
        }
        /// <summary>
        /// Creates a new item group. The handler asks for a name, makes sure a database file
        /// exists, refuses a name already in ItemGroups, and works out the parent from the
        /// selection. It then inserts the row and rebuilds the tree.
        /// </summary>
        private void addGroupMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            GetNameFrm GetItemName = new GetNameFrm( "Enter Group Name:" );
            if (GetItemName.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // An empty DBName means the game has never been saved, so there is no database to
            // write to. The save handler is run, and if the user cancels it DBName stays empty and
            // the handler returns. The loop therefore ends after one pass either way.
            if( Rags.Game.DBName == string.Empty )
            {
                MessageBox.Show("The game will now be saved to create your item repository.");
                while( Rags.Game.DBName == string.Empty )
                {
                    saveToolStripMenuItem_Click( null, null );
                    if( Rags.Game.DBName == string.Empty )
                    {
                        MessageBox.Show("Item insertion cancelled.");
                        return;
                    }
                }
            }

            string GroupName = string.Empty;
            string ParentName = string.Empty;
            GroupName = GetItemName.txtEntry.Text;

            SqlCeConnection conn = Rags.Game.GetDBConnection();
            // Group names act as keys: reparenting, deletion, and node lookup after a drop all go
            // by name. So any existing row with the same name is enough to refuse.
            SqlCeCommand findExistingGroup = new SqlCeCommand("select Name from ItemGroups\r\n" +
            "                    where Name=@name", conn);
            findExistingGroup.Parameters.AddWithValue("@name", GroupName);
            SqlCeDataReader reader = findExistingGroup.ExecuteReader();
            bool GroupExists = reader.Read();
            reader.Close();

            if(GroupExists)
            {
                MessageBox.Show("Sorry, a group with that name already exists.  Please use a different name.");
                return;
            }

            // With nothing selected, the new group goes at the top level and its Parent is empty.
            if (tvItems.SelectedNode == null)
            {
                // Nodes are added with the name as both key and text. The key is what lets
                // Nodes.Find locate a group again after a drag.
                tvItems.Nodes.Add(GetItemName.txtEntry.Text, GetItemName.txtEntry.Text, 3, 3);
                ParentName = string.Empty;
            }
            else
            {
                // A selected group node receives the new group as a child.
                if (tvItems.SelectedNode.Tag == null)
                {
                    tvItems.SelectedNode.Nodes.Add(GetItemName.txtEntry.Text, GetItemName.txtEntry.Text, 3, 3);
                    ParentName = tvItems.SelectedNode.Text;
                }
                else
                {
                    // A selected item leads to a sibling group in that item's group, or at the top
                    // level when the item has no parent node.
                    TreeNode parent = tvItems.SelectedNode.Parent;
                    if (parent != null)
                    {
                        parent.Nodes.Add(GetItemName.txtEntry.Text, GetItemName.txtEntry.Text, 3, 3);
                        ParentName = parent.Text;
                    }
                    else
                    {
                        tvItems.Nodes.Add(GetItemName.txtEntry.Text, GetItemName.txtEntry.Text, 3, 3);
                        ParentName = string.Empty;
                    }
                }
            }



            // The connection is fetched again just before the insert. If it is null, the user is
            // asked to save and the connection is requested once more.
            conn = Rags.Game.GetDBConnection();
            if( conn == null )
            {
                MessageBox.Show( "The game must be created before we can proceed.  Please select a filename.");
                saveToolStripMenuItem_Click(null, null);
                conn = Rags.Game.GetDBConnection();
            }

            // Parent is stored as the parent group's name, or an empty string for the root,
            // matching how the drag handlers write it.
            SqlCeCommand cmd = new SqlCeCommand("insert into ItemGroups (Name,Parent)\r\n" +
                            "                            values (@name,@parent)", conn);
            cmd.Parameters.AddWithValue("@name", GroupName );
            cmd.Parameters.AddWithValue("@parent",ParentName);
            
            cmd.ExecuteNonQuery();
            // The rebuild replaces the node added by hand above with one built from the stored
            // rows.
            RefreshItemsList();
        }
        /// <summary>
        /// Removes the selected group after a Yes confirmation. Item nodes and an empty selection
        /// fall through the Tag and null checks. Its child groups and its items move up one level
        /// before its row is deleted, so nothing is left naming a group that no longer exists.
        /// </summary>
        private void removeGroupMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            if ((tvItems.SelectedNode != null) && (tvItems.SelectedNode.Tag == null) && (MessageBox.Show("Are you sure you want to remove group " +
                tvItems.SelectedNode.Text + "?", "Delete Group Confirmation", MessageBoxButtons.YesNo) == DialogResult.Yes))
            {
                SqlCeConnection conn = Rags.Game.GetDBConnection();
                // Example: with Tools at the root holding Keys, removing Tools changes Keys'
                // Parent from "Tools" to "". Removing Keys instead would hand its items and
                // subgroups to "Tools".
                SqlCeCommand cmd = new SqlCeCommand("update ItemGroups set Parent=@newparent\r\n" +
                    "                        where Parent=@curparent", conn);
                string NewParentname = string.Empty;

                if (tvItems.SelectedNode.Parent != null)
                {
                    NewParentname = tvItems.SelectedNode.Parent.Text;
                }
                cmd.Parameters.AddWithValue("@newparent", NewParentname);
                cmd.Parameters.AddWithValue("@curparent", tvItems.SelectedNode.Text);
                cmd.ExecuteNonQuery();

                // Items directly in the removed group get the same new group as the child groups.
                cmd = new SqlCeCommand("update Items set GroupName=@newparent\r\n" +
                    "                        where GroupName=@curparent", conn);
                cmd.Parameters.AddWithValue("@newparent", NewParentname);
                cmd.Parameters.AddWithValue("@curparent", tvItems.SelectedNode.Text);
                cmd.ExecuteNonQuery();
                // The group row is deleted only after everything that pointed at it has been
                // repointed.
                cmd = new SqlCeCommand("delete from ItemGroups where name=@curparent", conn);
                cmd.Parameters.AddWithValue("@curparent", tvItems.SelectedNode.Text);
                cmd.ExecuteNonQuery();
                // UpdateGroupName is called on every GameObject after the tables change and before
                // the tree is rebuilt.
                foreach (Rags.GameObject o in TheGame.ObjectList)
                {
                    o.UpdateGroupName();
                }

                RefreshItemsList();
            }
        }


        /// <summary>
        /// These windowstate/size/location save and restore is to save the size/location of the main window.
        /// </summary>
        private void Form1_LocationChanged(object sender, EventArgs e)
        {
            // The location is stored only in the Normal state, so a maximized or minimized
            // position does not replace the restored placement.
            if (WindowState == FormWindowState.Normal)
            {
                RagsDesigner.Properties.Settings.Default.Location = Location;
            }
        }
        private void Form1_Resize(object sender, EventArgs e)
        {

            // The window state is always stored, but the size only in the Normal state, for the
            // same reason as the location.
            RagsDesigner.Properties.Settings.Default.State = WindowState;

            if (WindowState == FormWindowState.Normal)
            {
                RagsDesigner.Properties.Settings.Default.Size = Size;
            }
        }
        private void commandConditionFilter_Click(object sender, EventArgs e)
        {
            // TheGame is passed by reference. ShowDialog blocks, so the combo refill below runs
            // only after the filter dialog closes.
            CommandConditionFilter filter = new CommandConditionFilter(ref TheGame);

            filter.ShowDialog();

            // The filter dialog can change which commands and conditions are shown, so the
            // first-step combos in all five action editors are filled again afterward.
            Rags.Command.PopulateComboWithCommands(RoomActions.cbCommandStep1, true);
            Rags.Condition.PopulateComboWithConditions(RoomActions.cbConditionStep1, true);
            Rags.Command.PopulateComboWithCommands(PlayerActions.cbCommandStep1, true);
            Rags.Condition.PopulateComboWithConditions(PlayerActions.cbConditionStep1, true);
            Rags.Command.PopulateComboWithCommands(ObjectActions.cbCommandStep1, true);
            Rags.Condition.PopulateComboWithConditions(ObjectActions.cbConditionStep1, true);
            Rags.Command.PopulateComboWithCommands(TimerActions.cbCommandStep1, true);
            Rags.Condition.PopulateComboWithConditions(TimerActions.cbConditionStep1, true);
            Rags.Command.PopulateComboWithCommands(CharacterActions.cbCommandStep1, true);
            Rags.Condition.PopulateComboWithConditions(CharacterActions.cbConditionStep1, true);
        }

        private void searchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The search window is shown modelessly and receives this form, so the user can keep
            // working in the designer while it is open.
            SearchForm SearchForm = new SearchForm( this );
            SearchForm.Show();
        }

        private void cbTurnOffNotifications_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the checkbox straight into the game setting; no database write happens here.
            TheGame.bTurnOffNotifications = cbTurnOffNotifications.Checked;
        }

        private void cbSortOrderRoomItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index is cast directly to SortOrder, so the combo's entries must stay in
            // the same order as the enum's values. The same holds for the two sort handlers below.
            TheGame.SortOrderRoomObjects = (Rags.Game.SortOrder)cbSortOrderRoomItem.SelectedIndex;
        }

        private void cbSortOrderCharacters_SelectedIndexChanged(object sender, EventArgs e)
        {
            TheGame.SortOrderCharacters = (Rags.Game.SortOrder)cbSortOrderCharacters.SelectedIndex;
        }

        private void cbSortOrderInventory_SelectedIndexChanged(object sender, EventArgs e)
        {
            TheGame.SortOrderInventory = (Rags.Game.SortOrder)cbSortOrderInventory.SelectedIndex;
        }

        private void cbBackGroundMusic_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null SelectedItem, as when the list has no selection, leaves the current music
            // setting unchanged.
            if (cbBackGroundMusic.SelectedItem != null)
            {
                TheGame.bgMusic = cbBackGroundMusic.SelectedItem.ToString();
            }
        }

        private void cbLoopMusic_CheckedChanged(object sender, EventArgs e)
        {
            // Whether background music repeats is taken directly from the checkbox.
            TheGame.bRepeatbgMusic = cbLoopMusic.Checked;
        }

        private void cbImportant_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the Important flag onto the GameObject held in the selected item node's Tag.
            if (tvItems.SelectedNode != null)
            {
                ((Rags.GameObject)tvItems.SelectedNode.Tag).bImportant = cbImportant.Checked;
            }
        }

        private void cbStatusItemInitiallyVisible_CheckedChanged(object sender, EventArgs e)
        {
            // The status bar item is found by the text shown in the list box. If no item has that
            // name, nothing changes.
            Rags.StatusBarItem SelectedItem = TheGame.GetStatusBarItemByName(lbStatusBarItems.SelectedItem.ToString());

            if (SelectedItem != null)
            {
                SelectedItem.bVisisble = cbStatusItemInitiallyVisible.Checked;
            }
        }

        private void dgvMultiDimensional_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Works the same way as tvItems_DragDrop, but against VariableGroups and Variables, and
        /// rebuilds with RefreshVariableTree. A dragged variable's row is found by VarName, so a
        /// variable's name is its key rather than a generated identifier.
        /// </summary>
        private void tvVariables_DragDrop(System.Object sender, DragEventArgs e)
        {
            // Ensure that the list item index is contained in the data.
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                // Screen coordinates from the drag event are converted to tvVariables client
                // coordinates before the hit test.
                TreeViewHitTestInfo HitInfo = tvVariables.HitTest(tvVariables.PointToClient(new System.Drawing.Point(e.X, e.Y)));
                TreeNode NodeDraggedOnTo = HitInfo.Node;
                // make sure we're dragging on to a group
                if (NodeDraggedOnTo.Tag != null)
                {
                    // A drop on a variable leaf means its group. For a top-level variable this
                    // gives null, which is handled as the root.
                    NodeDraggedOnTo = NodeDraggedOnTo.Parent;
                }

                // A group node has a null Tag, so the as cast gives null and the group branch is
                // taken.
                Rags.GameVariable draggedVariable = tvVariables.SelectedNode.Tag as Rags.GameVariable;


                if (draggedVariable == null)  // we're dragging a group
                {
                    if (NodeDraggedOnTo == null)  // we're dragging on to the root
                    {
                        SqlCeConnection conn = Rags.Game.GetDBConnection();
                        SqlCeCommand cmdReparent = new SqlCeCommand("update VariableGroups set Parent=@Parent\r\n" +
                            "                            where Name=@name", conn);
                        cmdReparent.Parameters.AddWithValue("@Parent", "");
                        cmdReparent.Parameters.AddWithValue("@name", tvVariables.SelectedNode.Text);
                        cmdReparent.ExecuteNonQuery();
                        RefreshVariableTree();
                    }
                    else
                    {
                        // Dropping a group on itself or on one of its own variables is ignored, so
                        // a group cannot become its own parent.
                        if (NodeDraggedOnTo.Text == tvVariables.SelectedNode.Text)
                        {
                            return;
                        }

                        SqlCeConnection conn = Rags.Game.GetDBConnection();
                        // if the target group is below the dragged group, move the target up to the dragged group's parent first
                        SqlCeCommand cmdGetParent = new SqlCeCommand("select Parent from VariableGroups where Name=@name", conn);
                        cmdGetParent.Parameters.AddWithValue("@name", NodeDraggedOnTo.Text);
                        SqlCeDataReader reader = cmdGetParent.ExecuteReader();
                        string TargetParent = string.Empty;
                        if (reader.Read())
                        {
                            TargetParent = reader.GetString(0);
                        }
                        reader.Close();
                        // The target's parents are followed up to the root, so a target anywhere
                        // below the dragged group is found, not only a direct child.
                        while (TargetParent != string.Empty && !TargetParent.Equals(tvVariables.SelectedNode.Text))
                        {
                            // Walks up VariableGroups one parent at a time until it reaches the
                            // root (empty) or the dragged group's name.
                            cmdGetParent = new SqlCeCommand("select Parent from VariableGroups where Name=@name", conn);
                            cmdGetParent.Parameters.AddWithValue("@name", TargetParent);
                            reader = cmdGetParent.ExecuteReader();
                            TargetParent = reader.Read() ? reader.GetString(0) : string.Empty;
                            reader.Close();
                        }
                        // Without this step the drop would make a loop in the group tree. If the
                        // target is below the dragged group, the target is first lifted to the
                        // dragged group's parent. For example, with A holding B and B holding C,
                        // dropping A on C first moves C up to A's old parent, then puts A under C.
                        if (TargetParent.Equals(tvVariables.SelectedNode.Text))
                        {
                            // The dragged group's current parent, or empty, becomes the lifted
                            // target's new parent.
                            SqlCeCommand cmdGetDraggedParent = new SqlCeCommand("select Parent from VariableGroups where Name=@name", conn);
                            cmdGetDraggedParent.Parameters.AddWithValue("@name", tvVariables.SelectedNode.Text);
                            reader = cmdGetDraggedParent.ExecuteReader();
                            string DraggedParent = string.Empty;
                            if (reader.Read())
                            {
                                DraggedParent = reader.GetString(0);
                            }
                            reader.Close();
                            SqlCeCommand cmdMoveUp = new SqlCeCommand("update VariableGroups set Parent=@Parent\r\n" +
                                "                            where Name=@name", conn);
                            cmdMoveUp.Parameters.AddWithValue("@parent", DraggedParent);
                            cmdMoveUp.Parameters.AddWithValue("@name", NodeDraggedOnTo.Text);
                            cmdMoveUp.ExecuteNonQuery();
                        }

                        // The connection is fetched again before the final reparent, which runs
                        // whether or not a lift was needed.
                        conn = Rags.Game.GetDBConnection();
                        SqlCeCommand cmdReparent = new SqlCeCommand("update VariableGroups set Parent=@Parent\r\n" +
                            "                            where Name=@name", conn);
                        cmdReparent.Parameters.AddWithValue("@parent", NodeDraggedOnTo.Text);
                        cmdReparent.Parameters.AddWithValue("@name", tvVariables.SelectedNode.Text);
                        cmdReparent.ExecuteNonQuery();
                        RefreshVariableTree();
                    }
                }
                else
                {
                    // A variable dropped on its own node is ignored by comparing the raw hit
                    // node's text with the selection.
                    if (HitInfo.Node.Text == tvVariables.SelectedNode.Text)
                    {
                        return;
                    }
                    // we're dragging an item
                    if (NodeDraggedOnTo == null)
                    {
                        // Variable moved to the root: GroupName is cleared in the Variables row
                        // matched by the variable's name.
                        SqlCeConnection conn = Rags.Game.GetDBConnection();
                        SqlCeCommand cmdReparent = new SqlCeCommand("update Variables set GroupName=@Groupname\r\n" +
                            "                            where VarName=@name", conn);
                        cmdReparent.Parameters.AddWithValue("@Groupname", string.Empty);
                        cmdReparent.Parameters.AddWithValue("@name", draggedVariable.varname.ToString());
                        cmdReparent.ExecuteNonQuery();
                        // The GameVariable object is kept in step with its row, so no reload is
                        // needed.
                        draggedVariable.GroupName = string.Empty;
                        RefreshVariableTree();
                    }
                    else
                    {
                        SqlCeConnection conn = Rags.Game.GetDBConnection();
                        SqlCeCommand cmdReparent = new SqlCeCommand("update Variables set GroupName=@Groupname\r\n" +
                            "                            where VarName=@name", conn);
                        // GroupName takes the target group node's text, the name stored in
                        // VariableGroups.
                        cmdReparent.Parameters.AddWithValue("@Groupname", NodeDraggedOnTo.Text);
                        cmdReparent.Parameters.AddWithValue("@name", draggedVariable.varname.ToString());
                        cmdReparent.ExecuteNonQuery();
                        draggedVariable.GroupName = NodeDraggedOnTo.Text;
                        RefreshVariableTree();
                    }
                }

                if (NodeDraggedOnTo != null)
                {
                    // RefreshVariableTree has rebuilt the tree, so the old node objects are gone.
                    // Nodes are added with their name as the key, so the target group is found
                    // again by name, then selected and expanded.
                    TreeNode[] FoundNodes = tvVariables.Nodes.Find(NodeDraggedOnTo.Text, true);
                    if (FoundNodes.Length > 0)
                    {
                        tvVariables.SelectedNode = FoundNodes[0];
                        tvVariables.SelectedNode.Expand();
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only the "tvVariables" payload over a node, so items and variables cannot be
        /// dragged between the two trees.
        /// </summary>
        private void tvVariables_DragOver(System.Object sender, System.Windows.Forms.DragEventArgs e)
        {
            // By default set the drop effect to None to prevent dropping.
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                string dataString = (string)e.Data.GetData(DataFormats.StringFormat);
                // Specify a custom drop effect for locations in the target list.
                if (dataString == "tvVariables" &&
                    tvVariables.HitTest(tvVariables.PointToClient(
                    new System.Drawing.Point(e.X, e.Y))).Node != null)
                {
                    e.Effect = DragDropEffects.All;
                }
            }
        }

        /// <summary>
        /// Shares bItemsDragging with the item tree, so the flag set here also lets
        /// tvItems_MouseMove start a drag.
        /// </summary>
        private void tvVariables_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                TreeViewHitTestInfo info = tvVariables.HitTest(e.X, e.Y);
                if (info.Node != null)
                {
                    tvVariables.SelectedNode = info.Node;
                }
                bItemsDragging = true;
            }
        }
        /// <summary>
        /// Starts a variable drag carrying the tree name. The moved node is taken from the
        /// selection when it is dropped.
        /// </summary>
        private void tvVariables_MouseMove(System.Object sender, MouseEventArgs e)
        {
            // The mouse must be down when the mouse is moved.
            if ((e.Button == MouseButtons.Left) && bItemsDragging)
            {
                // Initiate drag and drop.
                if (tvVariables.SelectedNode != null)
                {
                    DoDragDrop("tvVariables", DragDropEffects.All);
                }
            }
        }
        /// <summary>
        /// Adds a variable group by the same steps as addGroupMenuItem_Click, using tvVariables and
        /// the VariableGroups table: it makes sure the game is saved, refuses duplicate names,
        /// takes the parent from the selection, inserts the row, and rebuilds the tree.
        /// </summary>
        private void toolStripMenuItem13_Click(System.Object sender, System.EventArgs e)
        {
            GetNameFrm GetItemName = new GetNameFrm("Enter Group Name:");
            if (GetItemName.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // With no database yet, the save handler runs once; if the user cancels, the group is
            // not created.
            if (Rags.Game.DBName == string.Empty)
            {
                MessageBox.Show("The game will now be saved to create your item repository.");
                while (Rags.Game.DBName == string.Empty)
                {
                    saveToolStripMenuItem_Click(null, null);
                    if (Rags.Game.DBName == string.Empty)
                    {
                        MessageBox.Show("Variable insertion cancelled.");
                        return;
                    }
                }
            }

            string GroupName = string.Empty;
            string ParentName = string.Empty;
            GroupName = GetItemName.txtEntry.Text;

            SqlCeConnection conn = Rags.Game.GetDBConnection();
            // Any existing VariableGroups row with this name blocks the insert, because group
            // names are used as keys.
            SqlCeCommand findExistingGroup = new SqlCeCommand("select Name from VariableGroups\r\n" +
            "                    where Name=@name", conn);
            findExistingGroup.Parameters.AddWithValue("@name", GroupName);
            SqlCeDataReader reader = findExistingGroup.ExecuteReader();
            bool GroupExists = reader.Read();
            reader.Close();

            if (GroupExists)
            {
                MessageBox.Show("Sorry, a group with that name already exists.  Please use a different name.");
                return;
            }

            // The parent is the selected group, the selected variable's group, or the root when
            // nothing usable is selected.
            if (tvVariables.SelectedNode == null)
            {
                tvVariables.Nodes.Add(GetItemName.txtEntry.Text, GetItemName.txtEntry.Text, 3, 3);
                ParentName = string.Empty;
            }
            else
            {
                if (tvVariables.SelectedNode.Tag == null)
                {
                    tvVariables.SelectedNode.Nodes.Add(GetItemName.txtEntry.Text, GetItemName.txtEntry.Text, 3, 3);
                    ParentName = tvVariables.SelectedNode.Text;
                }
                else
                {
                    TreeNode parent = tvVariables.SelectedNode.Parent;
                    if (parent != null)
                    {
                        parent.Nodes.Add(GetItemName.txtEntry.Text, GetItemName.txtEntry.Text, 3, 3);
                        ParentName = parent.Text;
                    }
                    else
                    {
                        tvVariables.Nodes.Add(GetItemName.txtEntry.Text, GetItemName.txtEntry.Text, 3, 3);
                        ParentName = string.Empty;
                    }
                }
            }



            // If the connection is still null, the user is asked to save and the connection is
            // requested again before the insert.
            conn = Rags.Game.GetDBConnection();
            if (conn == null)
            {
                MessageBox.Show("The game must be created before we can proceed.  Please select a filename.");
                saveToolStripMenuItem_Click(null, null);
                conn = Rags.Game.GetDBConnection();
            }

            SqlCeCommand cmd = new SqlCeCommand("insert into VariableGroups (Name,Parent)\r\n" +
                            "                            values (@name,@parent)", conn);
            cmd.Parameters.AddWithValue("@name", GroupName);
            cmd.Parameters.AddWithValue("@parent", ParentName);

            cmd.ExecuteNonQuery();
            RefreshVariableTree();
        }
        /// <summary>
        /// Removes the selected variable group after confirmation. Its child groups and variables
        /// move to its parent group, or to the root, before its row is deleted.
        /// </summary>
        private void toolStripMenuItem14_Click(System.Object sender, System.EventArgs e)
        {
            if ((tvVariables.SelectedNode != null) && (tvVariables.SelectedNode.Tag == null) && (MessageBox.Show("Are you sure you want to remove group " +
                tvVariables.SelectedNode.Text + "?", "Delete Group Confirmation", MessageBoxButtons.YesNo) == DialogResult.Yes))
            {
                SqlCeConnection conn = Rags.Game.GetDBConnection();
                SqlCeCommand cmd = new SqlCeCommand("update VariableGroups set Parent=@newparent\r\n" +
                    "                        where Parent=@curparent", conn);
                string NewParentname = string.Empty;

                if (tvVariables.SelectedNode.Parent != null)
                {
                    NewParentname = tvVariables.SelectedNode.Parent.Text;
                }
                cmd.Parameters.AddWithValue("@newparent", NewParentname);
                cmd.Parameters.AddWithValue("@curparent", tvVariables.SelectedNode.Text);
                cmd.ExecuteNonQuery();

                // Variables directly in the removed group are repointed to the same new parent as
                // the child groups.
                cmd = new SqlCeCommand("update Variables set GroupName=@newparent\r\n" +
                    "                        where GroupName=@curparent", conn);
                cmd.Parameters.AddWithValue("@newparent", NewParentname);
                cmd.Parameters.AddWithValue("@curparent", tvVariables.SelectedNode.Text);
                cmd.ExecuteNonQuery();
                cmd = new SqlCeCommand("delete from VariableGroups where name=@curparent", conn);
                cmd.Parameters.AddWithValue("@curparent", tvVariables.SelectedNode.Text);
                cmd.ExecuteNonQuery();
                // UpdateGroupName runs on every GameVariable after the table changes, before the
                // tree is rebuilt.
                foreach (Rags.GameVariable o in TheGame.VariableList)
                {
                    o.UpdateGroupName();
                }

                RefreshVariableTree();
            }
        }

        private void toolStripMenuItem11_Click(object sender, EventArgs e)
        {
            // This menu entry reuses the add-variable button's handler, passing null sender and
            // arguments.
            btnAddVariable_Click(null, null);
        }

        private void toolStripMenuItem12_Click(object sender, EventArgs e)
        {
            // This menu entry reuses the existing delete handler with null arguments.
            deleteToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Loads the newly selected variable into the editor panel. A group selection clears the
        /// name and initial value and disables the value and type boxes. A variable selection fills
        /// the comment and name, picks the type radio button, and shows only the editor controls
        /// that type uses.
        /// </summary>
        private void tvVariables_AfterSelect(object sender, TreeViewEventArgs e)
        {
            lbArrayItems.Items.Clear();
            if (tvVariables.SelectedNode.Tag == null)  // we selected a group, not an item
            {
                lblCurVarName.Text = "";
                rtVarInitialVal.Text = "";
                gbVarInitialValue.Enabled = false;
                gbVarType.Enabled = false;
                return;
            }
            // The handler is detached while the checkbox is reset, so resetting it from code does
            // not run cbVarMultiDimensional_CheckedChanged as if the user had clicked it. It is
            // attached again straight after.
            cbVarMultiDimensional.CheckedChanged -= cbVarMultiDimensional_CheckedChanged;
            rtVarInitialVal.Text = "";
            cbVarMultiDimensional.Checked = false;
            cbVarMultiDimensional.CheckedChanged += cbVarMultiDimensional_CheckedChanged;
            gbVarInitialValue.Enabled = true;
            gbVarType.Enabled = true;
            // This cast is reached only when Tag is non-null; in this tree a non-null Tag holds
            // the GameVariable for that node.
            Rags.GameVariable CurrentItem = tvVariables.SelectedNode.Tag as Rags.GameVariable;

            tbVarComments.Text = CurrentItem.VarComment;

            lblCurVarName.Text = CurrentItem.varname;
            // Text types show rtVarInitialVal, number types show tbInitialValue with min and max
            // limits, and date types show dtVarInitialVal. Array variants also call
            // RefreshArrayItems.
            switch (CurrentItem.vartype)
            {
                case Rags.GameVariable.VarType.DateTimeArray:
                    {
                        rbDateTimeArray.Checked = true;
                        dtVarInitialVal.Value = CurrentItem.dtDateTime;
                        rtVarInitialVal.Visible = false;
                        dtVarInitialVal.Visible = true;
                        lblInitialValue.Visible = false;
                        tbInitialValue.Visible = false;
                        gbMinMaxValues.Visible = false;
                        // Array types hand the grid and list display to RefreshArrayItems.
                        // Scalar types hide the grid themselves.
                        RefreshArrayItems();
                    }
                    break;
                case Rags.GameVariable.VarType.Text:
                    {
                        rbVarTextType.Checked = true;
                        rtVarInitialVal.Text = CurrentItem.sString;
                        rtVarInitialVal.Visible = true;
                        dtVarInitialVal.Visible = false;
                        lblInitialValue.Visible = false;
                        tbInitialValue.Visible = false;
                        gbMinMaxValues.Visible = false;
                        // Scalar types hide the multi-column grid and show the plain list, which
                        // was emptied at the start of this handler.
                        dgvMultiDimensional.Visible = false;
                        lbArrayItems.Visible = true;
                    }
                    break;
                case Rags.GameVariable.VarType.TextArray:
                    {
                        rbTextArray.Checked = true;
                        rtVarInitialVal.Text = CurrentItem.sString;
                        rtVarInitialVal.Visible = true;
                        dtVarInitialVal.Visible = false;
                        lblInitialValue.Visible = false;
                        tbInitialValue.Visible = false;
                        gbMinMaxValues.Visible = false;
                        RefreshArrayItems();
                    }
                    break;
                case Rags.GameVariable.VarType.Number:
                    {
                        rbVarNumberType.Checked = true;
                        tbInitialValue.Text = CurrentItem.dNumType.ToString();
                        cbVarEnforceLimits.Checked = CurrentItem.bEnforceRestrictions;
                        // Setting Checked raises CheckedChanged only when the value changes, so
                        // the handler is also called directly to make sure the limit controls
                        // follow the stored flag even when it is unchanged.
                        cbVarEnforceLimits_CheckedChanged(null, null);
                        tbMinValue.Text = CurrentItem.dMin.ToString();
                        tbMaxValue.Text = CurrentItem.dMax.ToString();
                        rtVarInitialVal.Visible = false;
                        dtVarInitialVal.Visible = false;
                        lblInitialValue.Visible = true;
                        tbInitialValue.Visible = true;
                        gbMinMaxValues.Visible = true;
                        dgvMultiDimensional.Visible = false;
                        lbArrayItems.Visible = true;

                    }
                    break;
                case Rags.GameVariable.VarType.NumberArray:
                    {
                        rbNumberArray.Checked = true;
                        // Number arrays fill the same initial value and limit controls as plain
                        // numbers, then show their elements through RefreshArrayItems.
                        tbInitialValue.Text = CurrentItem.dNumType.ToString();
                        cbVarEnforceLimits.Checked = CurrentItem.bEnforceRestrictions;
                        cbVarEnforceLimits_CheckedChanged(null, null);
                        tbMinValue.Text = CurrentItem.dMin.ToString();
                        tbMaxValue.Text = CurrentItem.dMax.ToString();

                        rtVarInitialVal.Visible = false;
                        dtVarInitialVal.Visible = false;
                        lblInitialValue.Visible = true;
                        tbInitialValue.Visible = true;
                        gbMinMaxValues.Visible = true;
                        RefreshArrayItems();
                    }
                    break;
                case Rags.GameVariable.VarType.DateTime:
                    {
                        rbVarDateTime.Checked = true;
                        // The stored date is shown in the date picker for a plain date variable,
                        // with the grid hidden.
                        dtVarInitialVal.Value = CurrentItem.dtDateTime;
                        rtVarInitialVal.Visible = false;
                        dtVarInitialVal.Visible = true;
                        lblInitialValue.Visible = false;
                        tbInitialValue.Visible = false;
                        gbMinMaxValues.Visible = false;
                        dgvMultiDimensional.Visible = false;
                        lbArrayItems.Visible = true;
                    }
                    break;
            }
            // The custom properties are refreshed at the end, once the selected variable's fields
            // are filled in.
            PopulateVarCustomProperties();
        }
        
        /// <summary>
        /// Deletes the first selected grid row and then resyncs the array display. With no
        /// selection it does nothing. The placeholder new row at the bottom of a DataGridView
        /// cannot be removed, so it is skipped.
        /// </summary>
        private void deleteRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dgvMultiDimensional.SelectedRows.Count == 0)
            {
                return;
            }
            DataGridViewRow row = dgvMultiDimensional.SelectedRows[0];

            if (row == null)
            {
                return;
            }
            if (row.IsNewRow == false)
            {
                dgvMultiDimensional.Rows.Remove(row);
                // RefreshArrayItems runs after the removal so the array display matches the grid's
                // remaining rows.
                RefreshArrayItems();
            }

        }
    }
}
