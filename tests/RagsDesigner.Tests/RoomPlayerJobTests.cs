/*
 * Drives the designer's room and player editing through its own event handlers, and checks the
 * results both in the game model and in the texts collected in d.Shown. Each test opens a
 * Designer, seeds the static Form1.TheGame, and then works combo boxes, grids, tree nodes and text
 * fields. The private helpers build rooms and objects, select grid rows or tree nodes, and flatten
 * exits and properties into strings so that one assertion compares one value. The last test saves
 * to a database file and reopens it in a second Designer to check that rooms, exits, objects and
 * the player are restored.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rags;
using Xunit;
using static Rags.Exit;

namespace RagsDesigner.Tests
{
    /// <summary>
    /// These tests share Form1.TheGame and other statics with StandInTests through this collection
    /// name, and xUnit never runs tests from the same collection in parallel.
    /// </summary>
    [Collection("Designer statics")]
    public class RoomPlayerJobTests
    {
        /// <summary>
        /// Dirs[i] is paired with (Directions)i throughout, which holds only while the enum's
        /// values run 0, 1, 2 and so on in declaration order.
        /// </summary>
        private static readonly string[] Dirs = Enum.GetNames(typeof(Directions));

        /// <summary>
        /// The rooms go straight into RoomList, so UpdateUIFromGame must run before the grid and
        /// combos list them; without it Select matches no row and Pick's First throws.
        /// </summary>
        private static Room[] Rooms(Designer d, params string[] names)
        {
            Room[] rooms = names.Select(n => new Room { Name = n }).ToArray();
            Form1.TheGame.RoomList.AddRange(rooms);
            d.Call("UpdateUIFromGame");
            return rooms;
        }

        /// <summary>
        /// Item only adds to ObjectList and refreshes nothing, so every test that uses it calls it
        /// before Rooms, whose UpdateUIFromGame then runs after the objects exist.
        /// </summary>
        private static GameObject Item(string name)
        {
            GameObject o = new GameObject { name = name };
            Form1.TheGame.ObjectList.Add(o);
            return o;
        }

        /// <summary>
        /// Rows are matched through their Tag, which must equal the room's UniqueID. Every row gets
        /// Selected set to true or false, so this replaces the whole selection; a room with no row
        /// selects nothing.
        /// </summary>
        private static void Select(Designer d, params Room[] rooms)
        {
            DataGridView grid = d.Get<DataGridView>("dgvRoomList");
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows)
                row.Selected = rooms.Any(r => r.UniqueID.Equals(row.Tag));
        }

        /// <summary>
        /// Nodes.Find searches all levels by node key, and [0] throws if no node has the object's
        /// name as its key.
        /// </summary>
        private static void SelectItem(Designer d, GameObject o)
        {
            TreeView tree = d.Get<TreeView>("tvItems");
            tree.SelectedNode = tree.Nodes.Find(o.name, true)[0];
        }

        /// <summary>
        /// An item is matched by its ToString text, and First throws if none matches, for example
        /// when the rooms were never pushed to the UI. DoEvents then pumps pending messages before
        /// the test reads the outcome.
        /// </summary>
        private static void Pick(Designer d, string combo, string text)
        {
            ComboBox box = d.Get<ComboBox>(combo);
            box.SelectedItem = box.Items.Cast<object>().First(i => i.ToString() == text);
            Application.DoEvents();
        }

        /// <summary>
        /// Pairs alternate between a control name and a value; for example, (d, "x_Leave", "tbA",
        /// "1", "cbB", true) sets tbA.Text to "1", sets cbB.Checked to true, and then clicks
        /// x_Leave once. A bool sets Checked through reflection, so one path covers check boxes and
        /// radio buttons, and any other value must be a string. With no pairs, only the handler
        /// runs.
        /// </summary>
        private static void Set(Designer d, string handler, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
            {
                Control c = d.Get<Control>((string)pairs[i]);
                if (pairs[i + 1] is bool on) c.GetType().GetProperty("Checked").SetValue(c, on);
                else c.Text = (string)pairs[i + 1];
            }
            d.Click(handler);
        }

        /// <summary>
        /// Gives "destination|active|portal". For example, an active back link without a door reads
        /// "&lt;guid&gt;|True|&lt;None&gt;". A null destination and an empty destination both print
        /// as nothing before the first bar.
        /// </summary>
        private static string Ex(Room r, Directions dir)
        {
            Exit e = r.GetExit(dir);
            return e.DestinationRoom + "|" + e.bActive + "|" + e.PortalObjectName;
        }

        /// <summary>
        /// Gives "name=value" entries joined by commas, or an empty string when the room has no
        /// properties.
        /// </summary>
        private static string Props(Room r)
        {
            return string.Join(",", r.CustomProperties.Select(p => p.Name + "=" + p.Value));
        }

        private static string[] Texts(Designer d, string list)
        {
            return d.Get<ListBox>(list).Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        [Fact]
        public void RoomsAreAddedRenamedAndDeletedAndTheSixthIsRefused()
        {
            using (Designer d = new Designer())
            {
                // The first name serves the button and the blank one serves the menu item, so
                // Assert.Single proves the blank name added no room.
                d.Name("Hall").Name("   ").Click("btnAddRoom_Click");
                d.Click("addToolStripMenuItem3_Click");
                Room hall = (Room)Assert.Single(Form1.TheGame.RoomList);
                // Hall gets a property before the other four rooms exist, and the fifth room then
                // carries smell=dust, so a new room takes on the properties already defined.
                hall.CustomProperties.Add(new CustomProperty("smell", "dust"));
                for (int i = 2; i <= 5; i++)
                    d.Name("Room " + i).Click("btnAddRoom_Click");
                // A sixth add, with no name queued, is refused with the trial-limit message, and
                // the grid keeps the five names in the order they were created.
                d.Click("btnAddRoom_Click");
                Assert.StartsWith("Sorry, you've reached the trial limit for rooms.", d.Shown.Last());
                Assert.Equal(new[] { "Hall", "Room 2", "Room 3", "Room 4", "Room 5" }, d.Get<DataGridView>("dgvRoomList").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                Room last = (Room)Form1.TheGame.RoomList[4];
                Assert.Equal("smell=dust", Props(last));
                Select(d, hall);
                // The rename works on the selected grid row, and that row stays selected under its
                // new name.
                d.Name("Great Hall").Click("renameToolStripMenuItem_Click");
                DataGridView grid = d.Get<DataGridView>("dgvRoomList");
                Assert.Equal("Great Hall", hall.Name);
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[0].Value == "Great Hall" && r.Selected);
                Select(d, last);
                // Deleting the selected last room removes it from both RoomList and the grid,
                // which leaves four rows.
                d.Click("deleteToolStripMenuItem3_Click");
                Assert.DoesNotContain(last, Form1.TheGame.RoomList.Cast<Room>());
                Assert.Equal(4, grid.Rows.Count);
            }
        }

        [Fact]
        public void RoomGroupIsAddedThroughTheComboAndAssignedToEverySelectedRow()
        {
            using (Designer d = new Designer())
            {
                Room[] rooms = Rooms(d, "Hall", "Cellar", "Attic");
                ComboBox groups = d.Get<ComboBox>("cbRoomGroup");
                // Asking for a new group named "<Add New Group>" through the last combo entry adds
                // no group.
                d.Name("<Add New Group>");
                groups.SelectedIndex = groups.Items.Count - 1;
                Assert.Empty(Form1.TheGame.RoomGroups);
                d.Name("Ground");
                // Index 0 is chosen first so that choosing the last index again is a real change
                // that raises the handler. The new group "Ground" then lands on rooms[0], the room
                // selected after Rooms.
                groups.SelectedIndex = 0;
                groups.SelectedIndex = groups.Items.Count - 1;
                Assert.Equal("Ground", rooms[0].Group);
                Select(d, rooms[1], rooms[2]);
                ToolStripMenuItem menu = d.Get<ToolStripMenuItem>("assignRoomGroupToolStripMenuItem");
                // The drop-down item at index 1 applies the existing group to the two selected
                // rows only, so all three rooms end up in Ground.
                d.Call("assignRoomGroupToolStripMenuItem_DropDownItemClicked", null, new ToolStripItemClickedEventArgs(menu.DropDownItems[1]));
                Assert.Equal(new[] { "Ground", "Ground", "Ground" }, rooms.Select(r => r.Group));
                // Item 2, with "Upstairs" queued, moves only the two selected rooms into a new
                // group, while Hall keeps Ground.
                d.Name("Upstairs").Call("assignRoomGroupToolStripMenuItem_DropDownItemClicked", null, new ToolStripItemClickedEventArgs(menu.DropDownItems[2]));
                Assert.Equal(new[] { "Ground", "Upstairs", "Upstairs" }, rooms.Select(r => r.Group));
            }
        }

        [Fact]
        public void EachExitBoxSetsItsOwnDirectionOffersTheBackLinkAndStoresActive()
        {
            using (Designer d = new Designer())
            {
                Room[] rooms = Rooms(d, "Hub", "Far");
                Room hub = rooms[0], far = rooms[1];
                for (int i = 0; i < Dirs.Length; i++)
                {
                    // Even directions answer Yes to the back-link prompt, so Far gets an active
                    // exit to Hub in the opposite direction. Odd directions answer No, which
                    // leaves that exit empty and inactive.
                    d.Answer(i % 2 == 0 ? DialogResult.Yes : DialogResult.No);
                    Pick(d, "cb" + Dirs[i] + "Exit", "Far");
                    Directions dir = (Directions)i;
                    Assert.Equal(i % 2 == 0 ? hub.UniqueID + "|True|<None>" : "|False|<None>", Ex(far, GetOppositeDir(dir)));
                    // The Leave handler of each direction's active check box stores bActive on
                    // Hub's exit, and the destination set by the combo is kept.
                    Set(d, "ActiveExit" + Dirs[i] + "_Leave", "ActiveExit" + Dirs[i], true);
                    Assert.Equal(far.UniqueID + "|True|<None>", Ex(hub, dir));
                }
                // The back-link question is asked exactly once for every direction.
                Assert.Equal(Dirs.Length, d.Shown.Count(s => s == "Would you like the destination room to link back to this room?"));
                // Choosing the empty entry clears the North destination to an empty string.
                Pick(d, "cbNorthExit", string.Empty);
                Assert.Equal(string.Empty, hub.GetExit(Directions.North).DestinationRoom);
                d.Click("mapDesignerToolStripMenuItem_Click");
                Assert.Equal("MapFrm", d.Shown.Last());
            }
        }

        [Fact]
        public void PortalNeedsADestinationIsSharedWithTheFarSideAndSurvivesANewDestination()
        {
            using (Designer d = new Designer())
            {
                GameObject door = Item("door");
                Room[] rooms = Rooms(d, "Hub", "Far", "Third");
                Room hub = rooms[0], far = rooms[1];
                // Every exit except Out gets Far as its destination, so the Out portal can be
                // tried without a destination. Far's own exits are never set here.
                foreach (Directions dir in Enum.GetValues(typeof(Directions)))
                    hub.GetExit(dir).DestinationRoom = far.UniqueID.ToString();
                hub.GetExit(Directions.Out).DestinationRoom = string.Empty;
                string id = door.UniqueIdentifier.ToString();
                // The first eleven directions are covered here; Out, emptied above, is tried after
                // the loop.
                for (int i = 0; i < 11; i++)
                {
                    Pick(d, "cb" + Dirs[i] + "Portal", "door");
                    Directions dir = (Directions)i;
                    // Both Hub's exit and Far's opposite exit hold the door's id even though Far
                    // never linked back, so the portal is written to both sides.
                    Assert.Equal(id + id, hub.GetExit(dir).PortalObjectName + far.GetExit(GetOppositeDir(dir)).PortalObjectName);
                }
                Pick(d, "cbOutPortal", "door");
                // Without a destination the door is refused with a message and is not stored on
                // the Out exit.
                Assert.Equal("Sorry, you must specify a destination room before setting the door/portal object.", d.Shown.Last());
                Assert.NotEqual(id, hub.GetExit(Directions.Out).PortalObjectName);
                // "<None>" clears the portal on both sides at once.
                Pick(d, "cbNorthPortal", "<None>");
                Assert.Equal("<None><None>", hub.GetExit(Directions.North).PortalObjectName + far.GetExit(Directions.South).PortalObjectName);
                d.Answer(DialogResult.No);
                // With No answered, East now points at Third, inactive, with portal text "<None>",
                // and Far's West destination stays null, so nothing is written on Far.
                Pick(d, "cbEastExit", "Third");
                Assert.Equal(rooms[2].UniqueID + "|False|<None>", Ex(hub, Directions.East));
                Assert.Null(far.GetExit(Directions.West).DestinationRoom);
            }
        }

        [Fact]
        public void RoomObjectsAndPlayerInventoryAreFilledFromTheObjectTreeAndEmptied()
        {
            using (Designer d = new Designer())
            {
                GameObject lamp = Item("lamp"), coin = Item("coin");
                Room[] rooms = Rooms(d, "Hall", "Cellar");
                // Cellar is selected; lamp is assigned through the button and coin through the
                // menu item, both from the object tree.
                Select(d, rooms[1]);
                SelectItem(d, lamp);
                d.Click("btnAssignRoomObjects_Click");
                SelectItem(d, coin);
                d.Click("assignSelectedObjectsToolStripMenuItem_Click");
                Assert.Equal(new[] { "lamp", "coin" }, Texts(d, "lbRoomObjects"));
                Select(d, rooms[0]);
                // Selecting Hall shows an empty list, so the list belongs to the selected room.
                Assert.Empty(Texts(d, "lbRoomObjects"));
                Select(d, rooms[1]);
                d.Get<ListBox>("lbRoomObjects").SetSelected(0, true);
                // Removing lamp from the room sets its location to Nowhere.
                d.Click("removeSelectedObjectsToolStripMenuItem_Click");
                Assert.Equal(new[] { "coin" }, Texts(d, "lbRoomObjects"));
                Assert.Equal(GameObject.LocationType.Nowhere, lamp.locationtype);
                // Coin is still the selected tree node, so this moves coin to the player, and lamp
                // follows through the other menu item. The inventory lists lamp before coin even
                // though coin came first, and the room list is left empty.
                d.Click("btnAddInventory_Click");
                SelectItem(d, lamp);
                d.Click("toolStripMenuItem7_Click");
                Assert.Equal(new[] { "lamp", "coin" }, Texts(d, "lbPlayerInventory"));
                Assert.Empty(Texts(d, "lbRoomObjects"));
                // Coin goes out through the button and lamp through the menu item, and both end up
                // Nowhere.
                d.Get<ListBox>("lbPlayerInventory").SetSelected(1, true);
                d.Click("btnRemovePlayerObjects_Click");
                d.Get<ListBox>("lbPlayerInventory").SetSelected(0, true);
                d.Click("toolStripMenuItem8_Click");
                Assert.Empty(Texts(d, "lbPlayerInventory"));
                Assert.Equal(new[] { GameObject.LocationType.Nowhere, GameObject.LocationType.Nowhere }, new[] { lamp.locationtype, coin.locationtype });
            }
        }

        [Fact]
        public void RoomCustomPropertiesStayInStepOnEveryRoom()
        {
            using (Designer d = new Designer())
            {
                Room[] rooms = Rooms(d, "Hall", "Cellar");
                Select(d, rooms[1]);
                // The name and value are entered on Cellar, and the second click with the same
                // name is refused as a duplicate.
                Set(d, "btnRoomAddCustProp_Click", "tbRoomPropName", "light", "tbRoomPropVal", "dim");
                d.Click("btnRoomAddCustProp_Click");
                Assert.StartsWith("Please select a unique property name.", d.Shown.Last());
                // A blank name is refused. Even so, both rooms already hold light=dim, so an added
                // property appears on every room.
                Set(d, "btnRoomAddCustProp_Click", "tbRoomPropName", " ");
                Assert.StartsWith("Please fill in a valid property name", d.Shown.Last());
                Assert.All(rooms, r => Assert.Equal("light=dim", Props(r)));
                DataGridView grid = d.Get<DataGridView>("dgvRoomCustProp");
                grid.Rows[0].Selected = true;
                // The update changes only the selected room, Cellar, so Hall keeps dim.
                Set(d, "btnRoomUpdateCustProp_Click", "tbRoomPropVal", "bright");
                Assert.Equal(new[] { "dim", "bright" }, rooms.Select(r => r.CustomProperties[0].Value));
                grid.Rows[0].Selected = true;
                // Answering No to the confirmation keeps the property; Yes removes it from every
                // room.
                d.Answer(DialogResult.No).Click("btnRoomDeleteCustProp_Click");
                Assert.All(rooms, r => Assert.Single(r.CustomProperties));
                grid.Rows[0].Selected = true;
                d.Answer(DialogResult.Yes).Click("btnRoomDeleteCustProp_Click");
                Assert.All(rooms, r => Assert.Empty(r.CustomProperties));
            }
        }

        [Fact]
        public void PlayerFieldsGenderAndCustomPropertiesAreStoredAndAWeightLimitWithALetterIsRefused()
        {
            using (Designer d = new Designer())
            {
                Room[] rooms = Rooms(d, "Hall", "Cellar");
                Set(d, "txtPlayerName_Leave", "txtPlayerName", "Alice");
                Set(d, "tbPlayerDescription_Leave", "tbPlayerDescription", "A cook.");
                Set(d, "cbPlayerPromptForName_Leave", "cbPlayerPromptForName", true);
                Set(d, "cbPlayerPromptForGender_Leave", "cbPlayerPromptForGender", true);
                Set(d, "cbWeightRestrictions_Leave", "cbWeightRestrictions", true);
                // Picking the start room is not enough by itself; the combo's Leave handler must
                // also run to store it.
                Pick(d, "cbPlayerStartRoom", "Cellar");
                d.Click("cbPlayerStartRoom_Leave");
                // 40 is stored, and "4x" is refused with a message.
                Set(d, "tbWeightLimit_Leave", "tbWeightLimit", "40");
                Set(d, "tbWeightLimit_Leave", "tbWeightLimit", "4x");
                Assert.Equal("Please Enter A Valid Number For Carry Weight Limit.", d.Shown.Last());
                // Leaving the box for another refuses once and puts the kept limit back.
                d.Get<TabControl>("tabControl1").SelectedIndex = 2;
                TextBox limit = d.Get<TextBox>("tbWeightLimit");
                limit.Focus();
                limit.Text = "4y";
                d.Get<TextBox>("txtPlayerName").Focus();
                Application.DoEvents();
                // Shown holds exactly the earlier refusal plus one new refusal, and the box reads
                // "40" again.
                Assert.Equal(new[] { "40", "Please Enter A Valid Number For Carry Weight Limit." }, d.Shown.Skip(1).Prepend(limit.Text));
                Player p = Form1.TheGame.ThePlayer;
                Assert.Equal(new object[] { "Alice", "A cook.", true, true, true, 40.0 }, new object[] { p.Name, p.Description, p.bPromptForName, p.bPromptForGender, p.bEnforceWeight, p.dWeightLimit });
                Assert.Same(rooms[1], p.StartingRoom);
                string[] genders = { "Male", "Female", "Other" };
                // Each radio button goes through radioButton1_Leave: 1 gives Male, 2 gives Female,
                // 3 gives Other.
                for (int i = 0; i < 3; i++)
                {
                    Set(d, "radioButton1_Leave", "radioButton" + (i + 1), true);
                    Assert.Equal(genders[i], p.PlayerGender.ToString());
                    // (i + 1) % 3 + 1 checks another button (i = 0 gives 2, 1 gives 3, 2 gives 1),
                    // and FillPlayerControls must put the stored gender back.
                    d.Get<RadioButton>("radioButton" + ((i + 1) % 3 + 1)).Checked = true;
                    d.Call("FillPlayerControls");
                    Assert.True(d.Get<RadioButton>("radioButton" + (i + 1)).Checked);
                }
                // The second add with the same name "hunger" is refused; the update then replaces
                // 3 with 5 on the selected row.
                Set(d, "btnAddPlayerCustProp_Click", "tbPlayerPropertyName", "hunger", "tbPlayerPropertyValue", "3");
                d.Click("btnAddPlayerCustProp_Click");
                Assert.StartsWith("Please select a unique property name.", d.Shown.Last());
                DataGridView grid = d.Get<DataGridView>("dgvPlayerCustomProperties");
                grid.Rows[0].Selected = true;
                Set(d, "btnUpdatePlayerCustProp_Click", "tbPlayerPropertyValue", "5");
                Assert.Equal("hunger=5", p.CustomProperties.Select(c => c.Name + "=" + c.Value).Single());
                grid.Rows[0].Selected = true;
                d.Click("btnDeletePlayerCustProp_Click");
                Assert.Empty(p.CustomProperties);
            }
        }

        [Fact]
        public void RoomsAndPlayerComeBackAfterSaveAndReopenWithPicturesAndActionsShown()
        {
            // A fresh folder per run holds the database and an 8 by 8 PNG, so the room picture can
            // really be loaded on reopen.
            string dir = Path.Combine(Path.GetTempPath(), "rags-house-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "house.rag"), png = Path.Combine(dir, "face.png");
            Directory.CreateDirectory(dir);
            using (Bitmap bmp = new Bitmap(8, 8))
                bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            try
            {
                Guid hallId, cellarId;
                string doorId;
                using (Designer d = new Designer())
                {
                    // CreateDatabase sets up the file the save writes to. The next line makes
                    // face.png a listed picture.
                    Form1.TheGame.CreateDatabase(file);
                    Form1.TheGame.PictureList.Add(new GamePicture("face.png", png));
                    GameObject door = Item("door"), coin = Item("coin"), lamp = Item("lamp");
                    Room[] rooms = Rooms(d, "Hall", "Cellar", "Attic");
                    // Attic names a picture that is not in PictureList, and after reopening,
                    // selecting Attic must leave that name unchanged.
                    rooms[2].RoomPic = "gone.png";
                    hallId = rooms[0].UniqueID;
                    cellarId = rooms[1].UniqueID;
                    doorId = door.UniqueIdentifier.ToString();
                    // Yes makes Cellar link back to Hall, so after reopening both sides are active
                    // and share the door.
                    d.Answer(DialogResult.Yes);
                    Pick(d, "cbNorthExit", "Cellar");
                    Set(d, "ActiveExitNorth_Leave", "ActiveExitNorth", true);
                    Pick(d, "cbNorthPortal", "door");
                    // Index 1 with "Ground" queued creates the group on Hall. The short and long
                    // descriptions and the picture below also go to Hall.
                    d.Name("Ground").Get<ComboBox>("cbRoomGroup").SelectedIndex = 1;
                    Pick(d, "cbPicList", "face.png");
                    Set(d, "txtRoomSDesc_Leave", "txtRoomSDesc", "Damp");
                    Set(d, "txtRoomDescription_Leave", "txtRoomDescription", "Cold stone.");
                    // Only a name is given, so every room gets "light" with an empty value;
                    // Props(cellar) reads "light=", and TrimEnd('=') turns it into "light".
                    Set(d, "btnRoomAddCustProp_Click", "tbRoomPropName", "light");
                    SelectItem(d, coin);
                    d.Click("btnAssignRoomObjects_Click");
                    SelectItem(d, lamp);
                    d.Click("btnAddInventory_Click");
                    Set(d, "radioButton1_Leave", "radioButton2", true);
                    Pick(d, "cbPlayerStartRoom", "Cellar");
                    d.Click("cbPlayerStartRoom_Leave");
                    Pick(d, "cbPlayerPortrait", "face.png");
                    Set(d, "btnAddPlayerCustProp_Click", "tbPlayerPropertyName", "hunger");
                    // The actions are added straight to the model rather than through the UI, and
                    // they must still show in the action trees after reopening.
                    rooms[1].Actions.Add(new Rags.Action("Sniff"));
                    Form1.TheGame.ThePlayer.Actions.Add(new Rags.Action("Greet"));
                    // OpenedFile is set so that the save handler writes to this file.
                    d.Set("OpenedFile", file);
                    d.Click("saveToolStripMenuItem_Click");
                }
                using (Designer d = new Designer())
                {
                    d.Call("OpenGame", file);
                    Game g = Form1.TheGame;
                    Room hall = g.GetRoomByID(hallId), cellar = g.GetRoomByID(cellarId);
                    Assert.Equal(cellarId + "|True|" + doorId, Ex(hall, Directions.North));
                    Assert.Equal(hallId + "|True|" + doorId, Ex(cellar, Directions.South));
                    Assert.Equal(new[] { "Ground", "face.png", "Damp", "Cold stone.", "light" }, new[] { hall.Group, hall.RoomPic, hall.SDesc, hall.Description, Props(cellar).TrimEnd('=') });
                    Assert.NotNull(d.Get<PictureBox>("picRoom").BackgroundImage);
                    Assert.Contains("Ground", d.Get<ComboBox>("cbRoomGroup").Items.Cast<object>());
                    Assert.Equal(new[] { "coin" }, Texts(d, "lbRoomObjects"));
                    Assert.Equal(new[] { "lamp" }, Texts(d, "lbPlayerInventory"));
                    Player p = g.ThePlayer;
                    Assert.Equal(new object[] { Player.Gender.Female, cellarId, "face.png", "hunger" }, new object[] { p.PlayerGender, p.StartingRoom.UniqueID, p.PlayerPortrait, p.CustomProperties.Single().Name });
                    // The room action tree is fetched once and then read after Cellar is selected,
                    // so selecting a room refills the same tree.
                    TreeView roomActions = d.Get<ActionControl>("RoomActions").tvActionsConditions;
                    Select(d, g.RoomList[2] as Room);
                    Assert.Equal("gone.png", ((Room)g.RoomList[2]).RoomPic);
                    Select(d, cellar);
                    Assert.Equal("Sniff", roomActions.Nodes.Cast<TreeNode>().Single().Text);
                    Assert.Equal("Greet", d.Get<ActionControl>("PlayerActions").tvActionsConditions.Nodes.Cast<TreeNode>().Single().Text);
                }
            }
            finally
            {
                // The static database name is reset before the folder holding the database is
                // deleted along with everything in it.
                Game.DBName = string.Empty;
                Directory.Delete(dir, true);
            }
        }
    }
}
