/*
 * Drives the designer's object tab end to end through its event handlers and modal-dialog answers.
 * It covers adding, renaming, deleting and copying objects, editing fields, flags, contents,
 * custom properties, clothing zones, the object library, and tree groups that survive a save and
 * reopen. Small helpers add an object and return the selected node's tag, select nodes by text,
 * fire Leave handlers to commit edits, and build drag args carrying the tvItems marker. The
 * collection attribute keeps these tests from running alongside others that share Form1's static
 * game and library.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    [Collection("Designer statics")]
    public class ObjectJobTests
    {
        private static TreeView Tree(Designer d)
        {
            return d.Get<TreeView>("tvItems");
        }

        /// <summary>
        /// Depends on the add leaving the new object's node selected, since it returns that node's
        /// tag.
        /// </summary>
        private static GameObject Add(Designer d, string name)
        {
            d.Name(name);
            d.Click("button1_Click");
            return (GameObject)Tree(d).SelectedNode.Tag;
        }

        private static TreeNode Node(Designer d, string text)
        {
            // Searches every level of the tree; First throws if no node has that text, so a wrong
            // name fails the test at once.
            return Tree(d).Nodes.Find(text, true).First();
        }

        private static void Select(Designer d, string text)
        {
            Tree(d).SelectedNode = Node(d, text);
            // Pumps messages so any work queued by the selection change is handled before the
            // panel is read.
            Application.DoEvents();
        }

        // Types into a text box or ticks a check box, then leaves it.
        private static void Enter(Designer d, string control, string text = null)
        {
            // A null text means the control is a check box to tick, not a text box to fill.
            if (text == null)
                d.Get<CheckBox>(control).Checked = true;
            else
                d.Get<TextBox>(control).Text = text;
            // The Leave handler is called directly because focus never moves in the test; the
            // asserts show that this handler is what stores the edit.
            d.Click(control + "_Leave");
        }

        private static bool On(Designer d, string control)
        {
            // Any control that is not a check box is read as a radio button.
            return d.Get<Control>(control) is CheckBox box ? box.Checked : d.Get<RadioButton>(control).Checked;
        }

        private static string[] Texts(IEnumerable items)
        {
            return items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        private static void Press(Form f, string button)
        {
            // The lambda starts as null so it can refer to itself; it yields each child and then
            // that child's descendants, so buttons nested in panels are found too.
            Func<Control, IEnumerable<Control>> all = null;
            all = p => p.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(all(c)));
            // Matches the button's exact text; First throws if no such button exists.
            all(f).OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        private static DragEventArgs Drag(Point screen)
        {
            // Key state 1 is the left mouse button. The point is in screen coordinates, which is
            // what drag args carry.
            return new DragEventArgs(new DataObject(DataFormats.StringFormat, "tvItems"), 1, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
        }

        private static void DragInTree(Designer d, string dragged, string target)
        {
            // Expands every node so that nodes inside groups have real bounds to aim at.
            Tree(d).ExpandAll();
            Rectangle r = Node(d, target).Bounds;
            Tree(d).SelectedNode = Node(d, dragged);
            // Aims two pixels inside the target's left edge, halfway down, then converts to screen
            // coordinates as a real drop would supply them.
            d.Call("tvItems_DragDrop", null, Drag(Tree(d).PointToScreen(new Point(r.X + 2, r.Y + r.Height / 2))));
        }

        [Fact]
        public void AddSelectsTheObjectAndRefusesTheEleventh()
        {
            using (Designer d = new Designer())
            {
                GameObject lamp = Add(d, "lamp");
                Assert.Same(lamp, Assert.Single(Form1.TheGame.ObjectList));
                Assert.Equal("lamp", d.Get<Label>("lblObjectName").Text);
                // Nine more adds bring the count to ten before the refused click.
                for (int i = 2; i <= 10; i++)
                    Add(d, "thing" + i);
                // Clears the record of shown messages so that only the refusal message remains to
                // compare.
                d.Shown.Clear();
                d.Click("button1_Click");
                Assert.Equal(new[] { "Sorry, you've reached the trial limit for objects.  Please register your copy of RAGS." }, d.Shown);
                Assert.Equal(10, Form1.TheGame.ObjectList.Count);
            }
        }

        [Fact]
        public void RenameAndDeleteFromTheTreeMenu()
        {
            using (Designer d = new Designer())
            {
                GameObject lamp = Add(d, "lamp");
                // Provides the name the rename prompt will ask for.
                d.Name("lantern");
                d.Click("renameObjectMenuItem_Click");
                Assert.Equal("lantern", lamp.name);
                Assert.Same(lamp, Tree(d).SelectedNode.Tag);
                // Confirms the delete prompt, whose text uses the new name.
                d.Answer(DialogResult.Yes);
                d.Click("deleteObjectMenuItem_Click");
                Assert.Equal("Are you sure you want to delete lantern?", d.Shown.Last());
                Assert.Empty(Form1.TheGame.ObjectList);
                Assert.Empty(Tree(d).Nodes);
            }
        }

        [Fact]
        public void CtrlCCtrlVPastesACopyWithItsOwnId()
        {
            using (Designer d = new Designer())
            {
                GameObject lamp = Add(d, "lamp");
                // The command points at lamp itself, so the paste can be checked for redirecting
                // self-references.
                Command take = new Command { CmdType = Command.CommandType.MoveObjectToPlayer, Part1 = lamp.UniqueIdentifier.ToString() };
                lamp.Actions.Add(new Rags.Action("take"));
                ((Rags.Action)lamp.Actions[0]).Commands.Add(take);
                d.Call("tvItems_KeyDown", null, new KeyEventArgs(Keys.C | Keys.Control));
                // The copy is taken at Ctrl+C, so this later change must not reach it; the copy's
                // short description stays "".
                lamp.sdesc = "changed after the copy";
                d.Call("tvItems_KeyDown", null, new KeyEventArgs(Keys.V | Keys.Control));
                GameObject copy = (GameObject)Form1.TheGame.ObjectList[1];
                Assert.NotEqual(lamp.UniqueIdentifier, copy.UniqueIdentifier);
                Assert.Equal(new[] { "lamp", "" }, new[] { copy.name, copy.sdesc });
                // The copied command now points at the copy's id, while the original command below
                // still points at lamp, so the commands were copied rather than shared.
                Assert.Equal(copy.UniqueIdentifier.ToString(), ((Command)((Rags.Action)copy.Actions[0]).Commands[0]).Part1);
                Assert.Equal(lamp.UniqueIdentifier.ToString(), take.Part1);
                Assert.Equal(2, Tree(d).Nodes.Find("lamp", true).Length);
            }
        }

        [Fact]
        public void TextFieldsAreStoredAndALetterLeavesTheWeight()
        {
            using (Designer d = new Designer())
            {
                GameObject box = Add(d, "box");
                Add(d, "coin");
                // Selects box again after coin's add, so the fields being edited belong to box.
                Select(d, "box");
                d.Shown.Clear();
                Enter(d, "txtObjectSDesc", "a wooden box");
                Enter(d, "txtObjectDescription", "A sturdy box.");
                Enter(d, "tbObjectPreposition", "a");
                Enter(d, "txtWeight", "2.5");
                // A non-number is rejected with a message, and both the weight and the text box
                // keep 2.5.
                Enter(d, "txtWeight", "abc");
                Assert.Equal(new object[] { "a wooden box", "A sturdy box.", "a", 2.5 }, new object[] { box.sdesc, box.description, box.preposition, box.dWeight });
                // Adds the text box's current text after the shown messages so one assert checks
                // the message and the restored text together.
                Assert.Equal(new[] { "Please Enter A Valid Number For Weight.", "2.5" }, d.Shown.Append(d.Get<TextBox>("txtWeight").Text));
            }
        }

        [Fact]
        public void FlagsStatesAndActionsAreShownForTheSelectedObject()
        {
            using (Designer d = new Designer())
            {
                GameObject chest = Add(d, "chest"), coin = Add(d, "coin");
                chest.Actions.Add(new Rags.Action("Open"));
                TreeView actions = d.Get<ActionControl>("ObjectActions").tvActionsConditions;
                Select(d, "chest");
                // Each check box is ticked and its Leave handler fired; the radio buttons below
                // are set directly and then committed through their own and their group boxes'
                // Leave handlers.
                foreach (string flag in new[] { "Carryable", "Wearable", "Openable", "Lockable", "Enterable", "Readable", "Container" })
                    Enter(d, "cbObject" + flag);
                foreach (string radio in new[] { "rbOpen", "rbLocked", "rbWorn", "rbInvisible" })
                    d.Get<RadioButton>(radio).Checked = true;
                d.Get<CheckBox>("cbImportant").Checked = true;
                foreach (string leave in new[] { "rbOpen_Leave", "rbLocked_Leave", "gbCurrentWornState_Leave", "groupBox2_Leave" })
                    d.Click(leave);
                Assert.True(chest.bCarryable && chest.bWearable && chest.bOpenable && chest.bLockable && chest.bEnterable && chest.bReadable && chest.bContainer);
                // Choosing rbInvisible leaves bVisible false.
                Assert.True(chest.bOpen && chest.bLocked && chest.bWorn && chest.bImportant && !chest.bVisible);
                Select(d, "coin");
                string[] shown = { "cbObjectReadable", "cbObjectContainer", "rbOpen", "rbLocked", "rbWorn", "rbInvisible", "cbImportant" };
                // Selecting coin must clear every flag left on for chest, select rbVisible, and
                // empty the actions tree, so no state leaks between objects.
                Assert.True(!shown.Any(n => On(d, n)) && On(d, "rbVisible") && !coin.bImportant);
                Assert.Empty(actions.Nodes);
                Select(d, "chest");
                // Selecting chest again must bring back all of its settings and its one action.
                Assert.True(shown.All(n => On(d, n)));
                Assert.Equal("Open", actions.Nodes.Cast<TreeNode>().Single().Text);
            }
        }

        [Fact]
        public void ContentsAreAddedRemovedAndDroppedIntoTheContainer()
        {
            using (Designer d = new Designer())
            {
                // Starts a new game, answering the new-game dialog with its second radio button
                // ticked.
                d.Answer(DialogResult.OK, f => ((NewGameFrm)f).radioButton2.Checked = true);
                d.Click("newToolStripMenuItem_Click");
                GameObject chest = Add(d, "chest");
                Add(d, "coin");
                GameObject ring = Add(d, "ring");
                Select(d, "chest");
                Enter(d, "cbObjectContainer");
                // Records what the selection dialog offers: the other objects, not the chest
                // itself.
                string[] offered = null;
                d.Answer(DialogResult.OK, f =>
                {
                    offered = Texts(((SelectObjectsFrm)f).lbObjectsToAdd.Items);
                    ((SelectObjectsFrm)f).lbObjectsToAdd.SetSelected(0, true);
                });
                d.Click("btnAddContainedObjects_Click");
                Assert.Equal(new[] { "coin", "ring" }, offered);
                ListBox contained = d.Get<ListBox>("lbContainedObjects");
                Assert.Equal(new[] { "coin" }, Texts(contained.Items));

                DragEventArgs over = Drag(Point.Empty);
                d.Call("lbContainedObjects_DragOver", null, over);
                Assert.Equal(DragDropEffects.All, over.Effect);
                d.Shown.Clear();
                // Picks the second entry; the asserts below expect it to be ring, with coin
                // already contained.
                d.Answer(DialogResult.OK, f => ((SelectObjectsFrm)f).lbObjectsToAdd.SetSelected(1, true));
                d.Call("lbContainedObjects_DragDrop", null, Drag(Point.Empty));
                // The drop goes through the selection dialog and shows nothing else.
                Assert.Equal(new[] { "SelectObjectsFrm" }, d.Shown);
                Assert.Equal(chest.UniqueIdentifier.ToString(), ring.locationname);
                Assert.NotEqual(GameObject.LocationType.Room, chest.locationtype);
                Assert.Equal(new[] { "coin", "ring" }, Texts(contained.Items));

                // Removing the selected entry takes coin out and leaves ring.
                contained.SetSelected(0, true);
                d.Click("btnRemoveContainedObjects_Click");
                Assert.Equal(new[] { "ring" }, Texts(contained.Items));
            }
        }

        [Fact]
        public void CustomPropertiesStayInStepOnEveryObject()
        {
            using (Designer d = new Designer())
            {
                GameObject hat = Add(d, "hat"), coin = Add(d, "coin");
                // A name that is only whitespace is rejected with a message.
                d.Get<TextBox>("tbObjectPropName").Text = " ";
                d.Click("btnObjectAddProperty_Click");
                Assert.Equal("Please fill in a valid property name before clicking the add button.", d.Shown.Last());
                d.Get<TextBox>("tbObjectPropName").Text = "color";
                d.Get<TextBox>("tbObjectValue").Text = "red";
                d.Click("btnObjectAddProperty_Click");
                // Adding the same name a second time is refused as a duplicate; the first add gave
                // every existing object the property.
                d.Click("btnObjectAddProperty_Click");
                Assert.Equal("Please select a unique property name.  The name color is already in the custom properties list.", d.Shown.Last());
                Assert.All(new[] { hat, coin }, o => Assert.Equal("red", Assert.Single(o.CustomProperties).Value));
                // An object added later also gets the property with its current value.
                Assert.Equal("red", Add(d, "ring").CustomProperties.Single(p => p.Name == "color").Value);

                Select(d, "hat");
                DataGridView grid = d.Get<DataGridView>("dgvObjectProperties");
                grid.Rows[0].Selected = true;
                d.Get<TextBox>("tbObjectValue").Text = "blue";
                // The update changes only the selected object, hat; coin keeps red.
                d.Click("btnObjectUpdateProperty_Click");
                Assert.Equal(new[] { "blue", "red" }, new[] { hat.CustomProperties[0].Value, coin.CustomProperties[0].Value });

                grid.Rows[0].Selected = true;
                // Confirms the delete prompt. The delete removes the property from every object
                // and empties the grid.
                d.Answer(DialogResult.Yes);
                d.Click("btnObjectDeleteProperty_Click");
                Assert.All(Form1.TheGame.ObjectList.Cast<GameObject>(), o => Assert.Empty(o.CustomProperties));
                Assert.Equal(0, grid.Rows.Count);
            }
        }

        [Fact]
        public void ClothingZonesAndZoneLevels()
        {
            using (Designer d = new Designer())
            {
                GameObject hat = Add(d, "hat");
                // The third name differs from the first only in case and is refused, so the
                // duplicate check ignores case.
                d.Name("head").Name("torso").Name("HEAD");
                for (int i = 0; i < 3; i++)
                    d.Click("btnAddZone_Click");
                Assert.Equal("Sorry, there is a zone named HEAD already in the zone list.", d.Shown.Last());
                Assert.Equal(new[] { "head", "torso" }, Texts(d.Get<ListBox>("lbZones").Items));
                d.Get<ListBox>("lbZones").SelectedItem = "torso";
                d.Click("btnRemoveZone_Click");
                // Removing a zone takes it out of the game's zone list, not just the list box.
                Assert.Equal(new[] { "head" }, Texts(Form1.TheGame.LayeredClothingZones));

                d.Get<ComboBox>("cbZone").SelectedItem = "head";
                d.Get<ComboBox>("cbLevel").SelectedItem = "3";
                d.Click("btnAddZoneLevel_Click");
                ListBox levels = d.Get<ListBox>("lbZoneLevel");
                // A level is stored on the object as the zone, a colon and the level, here
                // "head:3".
                Assert.Equal(new[] { "head:3" }, Texts(hat.LayeredZoneLevels));
                levels.SelectedIndex = 0;
                d.Click("btnRemoveZoneLevel_Click");
                Assert.Empty(hat.LayeredZoneLevels);
                Assert.Empty(levels.Items);
            }
        }

        [Fact]
        public void LibraryAddRenameReloadAndInsert()
        {
            // Keeps the shared static library so the finally block can restore it for other tests.
            ArrayList saved = Form1.ObjectLibrary;
            try
            {
                using (Designer d = new Designer())
                {
                    Form1.ObjectLibrary = new ArrayList();
                    GameObject hat = Add(d, "hat");
                    hat.Actions.Add(new Rags.Action("wear"));
                    ((Rags.Action)hat.Actions[0]).Commands.Add(new Command { Part1 = hat.UniqueIdentifier.ToString() });
                    d.Click("addToObjectLibraryMenuItem_Click");
                    Assert.Equal("The hat has been added to the library successfully.", d.Shown.Last());
                    // Adding the same object again asks a question; answering Yes with the name
                    // bonnet stores a second entry under that name.
                    d.Answer(DialogResult.Yes).Name("bonnet");
                    d.Click("addToObjectLibraryMenuItem_Click");
                    Assert.Equal("The bonnet has been added to the library successfully.", d.Shown.Last());
                    // Library entries do not keep the game object's id.
                    Assert.DoesNotContain(hat.UniqueIdentifier, Form1.ObjectLibrary.Cast<GameObject>().Select(o => o.UniqueIdentifier));

                    Form1.ObjectLibrary = new ArrayList();
                    // Constructing a new Form1 refills the emptied library with both stored
                    // entries, in the order they were added.
                    new Form1().Dispose();
                    Assert.Equal(new[] { "hat", "bonnet" }, Form1.ObjectLibrary.Cast<GameObject>().Select(o => o.name));

                    d.Answer(DialogResult.OK, f =>
                    {
                        ((ObjectLibrarySelection)f).lbLibraryItems.SetSelected(1, true);
                        // Picks bonnet and presses the dialog's add button from inside the dialog.
                        Press(f, "Add to game");
                    });
                    d.Click("editObjectLibraryToolStripMenuItem_Click");
                    Assert.Equal(new[] { "hat", "bonnet" }, Form1.TheGame.ObjectList.Cast<GameObject>().Select(o => o.name));
                    Assert.Single(Tree(d).Nodes.Find("bonnet", true));
                    // The clipboard holds the last object added to the library; its paste acts on itself.
                    d.Call("tvItems_KeyDown", null, new KeyEventArgs(Keys.V | Keys.Control));
                    GameObject pasted = (GameObject)Form1.TheGame.ObjectList[2];
                    // The pasted command's reference to its owner now holds the pasted object's
                    // own id.
                    Assert.Equal(pasted.UniqueIdentifier.ToString(), ((Command)((Rags.Action)pasted.Actions[0]).Commands[0]).Part1);
                }
            }
            finally
            {
                Form1.ObjectLibrary = saved;
            }
        }

        [Fact]
        public void GroupsAndEverythingComeBackAfterSaveAndReopen()
        {
            // A unique temp name keeps runs from clashing; the finally block deletes every file
            // whose name starts with it.
            string file = Path.Combine(Path.GetTempPath(), "rags-objects-" + Guid.NewGuid().ToString("N") + ".rag");
            try
            {
                using (Designer d = new Designer())
                {
                    GameObject chest = Add(d, "chest"), coin = Add(d, "coin"), ring = Add(d, "ring");
                    chest.bContainer = chest.bOpenable = chest.bOpen = true;
                    coin.locationtype = GameObject.LocationType.Object;
                    coin.locationname = chest.UniqueIdentifier.ToString();
                    chest.CustomProperties.Add(new CustomProperty("color", "red"));
                    chest.Actions.Add(new Rags.Action("Open"));
                    Form1.TheGame.LayeredClothingZones.Add("head");
                    ring.LayeredZoneLevels.Add("head:2");
                    // Save As behind its file dialog (Mono's dialog thread races a quick answer).
                    d.Set("OpenedFile", file);
                    // The file path is set and the database created here, so the Save click writes
                    // to it directly.
                    Form1.TheGame.CreateDatabase(file);
                    d.Click("saveToolStripMenuItem_Click");

                    d.Name("Treasure").Name("Gems").Name("Junk").Name("Treasure");
                    // With no selection a group goes to the top level; with Treasure selected,
                    // Gems becomes its child. The fourth add reuses the name Treasure and is
                    // refused.
                    foreach (string selected in new[] { null, "Treasure", null, null })
                    {
                        Tree(d).SelectedNode = selected == null ? null : Node(d, selected);
                        d.Click("addGroupMenuItem_Click");
                    }
                    Assert.Equal("Sorry, a group with that name already exists.  Please use a different name.", d.Shown.Last());
                    Assert.Equal("Treasure", Node(d, "Gems").Parent.Text);
                    DragInTree(d, "coin", "Treasure");
                    DragInTree(d, "ring", "Gems");
                    DragInTree(d, "chest", "Junk");
                    // Dropping Treasure onto its own child Gems moves Gems to the top level and
                    // puts Treasure under it.
                    DragInTree(d, "Treasure", "Gems");
                    Assert.Null(Node(d, "Gems").Parent);
                    Assert.Equal("Gems", Node(d, "Treasure").Parent.Text);
                    // Dropping a group on an object places the group inside that object's group,
                    // Junk.
                    DragInTree(d, "Gems", "chest");
                    Assert.Equal("Junk", Node(d, "Gems").Parent.Text);
                    Tree(d).SelectedNode = Node(d, "Junk");
                    d.Answer(DialogResult.Yes);
                    // Removing Junk moves its child group Gems to the top level and clears chest's
                    // group name.
                    d.Click("removeGroupMenuItem_Click");
                    Assert.Empty(Tree(d).Nodes.Find("Junk", true));
                    Assert.Null(Node(d, "Gems").Parent);
                    Assert.Equal("", chest.GroupName);
                    d.Click("saveToolStripMenuItem_Click");
                }
                using (Designer d = new Designer())
                {
                    // A fresh designer opens the saved file, so everything checked below was read
                    // back from disk.
                    d.Call("OpenGame", file);
                    d.Get<TabControl>("tabControl1").SelectedIndex = 3;
                    Assert.Equal(new[] { "Treasure", "Gems", "Gems" }, new[] { "coin", "Treasure", "ring" }.Select(n => Node(d, n).Parent.Text));
                    // Passes only if both chest and Gems are at the top level.
                    Assert.Null(Node(d, "chest").Parent ?? Node(d, "Gems").Parent);
                    Select(d, "ring");
                    Assert.Equal(new[] { "head:2" }, Texts(d.Get<ListBox>("lbZoneLevel").Items));
                    Assert.Equal(new[] { "head" }, Texts(d.Get<ListBox>("lbZones").Items));
                    Select(d, "chest");
                    Assert.True(On(d, "cbObjectContainer") && On(d, "rbOpen"));
                    Assert.Equal(new[] { "coin" }, Texts(d.Get<ListBox>("lbContainedObjects").Items));
                    Assert.Equal("red", d.Get<DataGridView>("dgvObjectProperties").Rows[0].Cells[1].Value);
                    Assert.Equal("Open", d.Get<ActionControl>("ObjectActions").tvActionsConditions.Nodes[0].Text);

                    // A group dropped on a group two levels below it: that group moves up to take its place.
                    Select(d, "Treasure");
                    d.Name("Deep").Click("addGroupMenuItem_Click");
                    DragInTree(d, "Gems", "Deep");
                    // Before the drop the path was Gems\Treasure\Deep; Deep takes Gems' place at
                    // the top, giving Deep\Gems\Treasure.
                    Assert.Equal("Deep\\Gems\\Treasure", Node(d, "Treasure").FullPath);
                }
            }
            finally
            {
                foreach (string f in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(file) + "*"))
                    File.Delete(f);
            }
        }
    }
}
