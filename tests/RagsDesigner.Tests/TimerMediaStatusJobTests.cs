/*
 * Drives Form1's timer, media and status bar panes through the Designer harness, calling handlers
 * by name and checking both the controls and the static lists on Form1.TheGame. Each test instance
 * gets its own temporary folder, created in the constructor and deleted recursively in Dispose,
 * which holds the media files and .rag databases the tests make. Add, Select and Choose prepare
 * names, grid selections and file-dialog answers before a handler is clicked, so each must run
 * before the click it serves. MediaGame sets up a saved game holding one red PNG and one 300-byte
 * .wav. Stored reads the bytes back from that game's Media table.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rags;
using Xunit;
using Timer = Rags.Timer;

namespace RagsDesigner.Tests
{
    // Jobs 11 (timers), 12 (media) and 13 (status bar items).
    [Collection("Designer statics")]
    public class TimerMediaStatusJobTests : IDisposable
    {
        /// <summary>
        /// The "N" Guid format gives 32 hex digits with no hyphens, so parallel or repeated runs
        /// never share a folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "rags-tms-" + Guid.NewGuid().ToString("N"));

        public TimerMediaStatusJobTests() => Directory.CreateDirectory(dir);

        /// <summary>
        /// The recursive delete also removes the .rag databases and media files written during the
        /// test.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        private static Game G => Form1.TheGame;

        private static string[] Timers() => G.TimerList.Cast<Timer>().Select(t => t.Name).ToArray();

        /// <summary>
        /// Sets the name the harness supplies before each click, so one handler call adds one item
        /// with that name, in order.
        /// </summary>
        private static void Add(Designer d, string handler, params string[] names)
        {
            foreach (string name in names)
            {
                d.Name(name);
                d.Click(handler);
            }
        }

        /// <summary>
        /// Clears the grid selection first so only the matching row ends up selected; the name is
        /// read from cell 1 and the Timer from the row's Tag, and First throws if no row has that
        /// name.
        /// </summary>
        private static Timer Select(Designer d, string name)
        {
            DataGridView grid = d.Get<DataGridView>("dgvTimers");
            grid.ClearSelection();
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[1].Value == name);
            row.Selected = true;
            return (Timer)row.Tag;
        }

        [Fact]
        public void TimersAddUpToTheTrialLimitShowTheirOwnActionsAndDeleteTheSelectedOne()
        {
            using Designer d = new Designer();
            Add(d, "btnAddTimer_Click", "A", "B", "C", "D", "E");
            // A sixth add after five timers is refused: the list stays at A to E and the
            // trial-limit message is the last one shown.
            d.Click("btnAddTimer_Click");
            Assert.Equal(new[] { "A", "B", "C", "D", "E" }, Timers());
            Assert.Equal("Sorry, you've reached the trial limit for timers.  Please register your copy of RAGS.", d.Shown.Last());
            ((Timer)G.TimerList[0]).Actions.Add(new Rags.Action("Ring"));
            TreeView actions = d.Get<ActionControl>("TimerActions").tvActionsConditions;
            Select(d, "A");
            Assert.Equal("Ring", Assert.Single(actions.Nodes.Cast<TreeNode>()).Text);
            Select(d, "C");
            Assert.Empty(actions.Nodes);
            // Deletes C, the row selected last, leaving the other four in order.
            d.Click("toolStripMenuItem10_Click");
            Assert.Equal(new[] { "A", "B", "D", "E" }, Timers());
        }

        [Fact]
        public void TimerPaneStoresTypeLengthRestartActiveLiveTimerAndSeconds()
        {
            using Designer d = new Designer();
            Add(d, "btnAddTimer_Click", "Tide", "Bell");
            Timer tide = Select(d, "Tide");
            d.Get<RadioButton>("rbRunLength").Checked = true;
            TextBox length = d.Get<TextBox>("tbTimerLength");
            // "7x" fails to parse, so leaving the box shows the number message and Length keeps
            // its 0.
            length.Text = "7x";
            d.Click("tbTimerLength_Leave");
            Assert.Equal("You must enter a valid number for the timer length.", d.Shown.Last());
            Assert.Equal(0, tide.Length);
            length.Text = "7";
            d.Click("tbTimerLength_Leave");
            d.Get<CheckBox>("cbRestartAutomatically").Checked = true;
            d.Get<CheckBox>("cbTimerInitiallyActive").Checked = true;
            Assert.Equal(new object[] { Timer.TimerType.RunOnDemand, 7, true, true }, new object[] { tide.TType, tide.Length, tide.Restart, tide.Active });

            // Bell is set up as a live timer firing at 30 seconds, then Tide is selected to prove
            // the values stay on Bell and Tide keeps 1.
            Timer bell = Select(d, "Bell");
            d.Get<CheckBox>("cbLiveTimer").Checked = true;
            d.Get<NumericUpDown>("udSecondsToFire").Value = 30;
            Select(d, "Tide");
            Assert.Equal(new object[] { Timer.TimerType.RunAlways, true, 30 }, new object[] { bell.TType, bell.LiveTimer, bell.TimerSeconds });
            Assert.Equal(1, tide.TimerSeconds);
            Select(d, "Bell");
            // Switching a live timer to the run-length type clears LiveTimer.
            d.Get<RadioButton>("rbRunLength").Checked = true;
            Assert.False(bell.LiveTimer);
        }

        [Fact]
        public void OrderSpinnerMovesTheSelectedTimerAndStopsAtTheLast()
        {
            using Designer d = new Designer();
            Add(d, "btnAddTimer_Click", "A", "B", "C");
            Timer c = Select(d, "C");
            NumericUpDown order = d.Get<NumericUpDown>("udTimerOrder");
            // The spinner is 1-based: value 1 moves C to the front (C, A, B), and the selected row
            // still holds the same Timer object.
            order.Value = 1;
            Assert.Equal(new[] { "C", "A", "B" }, Timers());
            DataGridViewRow row = d.Get<DataGridView>("dgvTimers").SelectedRows.Cast<DataGridViewRow>().Single();
            Assert.Same(c, row.Tag);
            // With three timers, 4 is past the end: C goes last (A, B, C) and the spinner is
            // pulled back to 3.
            order.Value = 4;
            Assert.Equal(new[] { "A", "B", "C" }, Timers());
            Assert.Equal(3, order.Value);
        }

        [Fact]
        public void TimerCustomPropertiesAreAddedToEveryTimerUpdatedOnOneAndDeletedFromAll()
        {
            using Designer d = new Designer();
            Add(d, "btnAddTimer_Click", "A", "B");
            Select(d, "A");
            TextBox name = d.Get<TextBox>("tbTimerPropName"), value = d.Get<TextBox>("tbTimerPropVal");
            d.Click("btnTimerAddProp_Click");
            Assert.Equal("Please fill in a valid property name before clicking the add button.", d.Shown.Last());
            name.Text = "color";
            value.Text = "red";
            // Adds color=red to every timer; the second add with the same name is rejected with
            // the uniqueness message.
            d.Click("btnTimerAddProp_Click");
            name.Text = "color";
            d.Click("btnTimerAddProp_Click");
            Assert.Equal("Please select a unique property name.  The name color is already in the custom properties list.", d.Shown.Last());
            DataGridView grid = d.Get<DataGridView>("dgvTimerProperties");
            grid.Rows[0].Selected = true;
            value.Text = "blue";
            // Update changes only the selected timer A, so B keeps red; the timer C added next
            // gets the property with blue.
            d.Click("btnTimerUpdateProp_Click");
            Func<string> values = () => string.Join(",", G.TimerList.Cast<Timer>().Select(t => t.CustomProperties.Single(x => x.Name == "color").Value));
            Assert.Equal("blue,red", values());
            Add(d, "btnAddTimer_Click", "C");
            Assert.Equal("blue,red,blue", values());

            Select(d, "B");
            grid.Rows[0].Selected = true;
            // Confirms the delete prompt with Yes; the property then goes from every timer and the
            // grid is left empty.
            d.Answer(DialogResult.Yes);
            d.Click("btnTimerDeleteProp_Click");
            Assert.All(G.TimerList.Cast<Timer>(), t => Assert.Empty(t.CustomProperties));
            Assert.Equal(0, grid.Rows.Count);
        }

        /// <summary>
        /// With no color, writes 300 zero bytes under the given name; with a color, writes a 40x30
        /// PNG filled with it. Returns the full path.
        /// </summary>
        private string Make(string name, Color? color = null)
        {
            string path = Path.Combine(dir, name);
            if (color == null)
            {
                File.WriteAllBytes(path, new byte[300]);
                return path;
            }
            using Bitmap bmp = new Bitmap(40, 30);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(color.Value);
            bmp.Save(path, ImageFormat.Png);
            return path;
        }

        /// <summary>
        /// Reads the Data column of the named Media row on the game's database connection; the
        /// as-cast turns a missing row into null, which the delete test relies on.
        /// </summary>
        private static byte[] Stored(string name)
        {
            using SqlCeCommand cmd = new SqlCeCommand("select Data from Media where Name=@Name", Game.GetDBConnection());
            cmd.Parameters.AddWithValue("@Name", name);
            return cmd.ExecuteScalar() as byte[];
        }

        /// <summary>
        /// Flattens a control tree depth first, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));

        // Mono's file dialogs are forms: the path is typed, and Open or Save pressed after the harness returns.
        private static void Choose(Designer d, string dialog, string path)
        {
            // The callback types the full path into the dialog's plain editable ComboBox (exact
            // type, DropDown style) and posts a click on Open or Save with BeginInvoke, so the
            // click runs after the callback returns; DialogResult.None leaves the result to that
            // button.
            d.Get<FileDialog>(dialog).InitialDirectory = Path.GetDirectoryName(path);
            d.Answer(DialogResult.None, f =>
            {
                Controls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                f.BeginInvoke((MethodInvoker)Controls(f).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick);
            });
        }

        /// <summary>
        /// Flattens the media tree depth first, each node before its children.
        /// </summary>
        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        /// <summary>
        /// Returns null when no node has that text, which lets tests assert that an item or group
        /// is gone.
        /// </summary>
        private static TreeNode Node(Designer d, string text) => All(d.Get<TreeView>("tvMedia").Nodes).FirstOrDefault(n => n.Text == text);

        private static void Pick(Designer d, string text) => d.Get<TreeView>("tvMedia").SelectedNode = Node(d, text);

        /// <summary>
        /// Points the form's private OpenedFile at media.rag and creates the database there so the
        /// game counts as saved, then adds red.png and bell.wav to PictureList and reloads the
        /// tree. It selects tab 7, pumps pending messages, and returns the game path.
        /// </summary>
        private string MediaGame(Designer d)
        {
            string game = Path.Combine(dir, "media.rag");
            d.Set("OpenedFile", game);
            G.CreateDatabase(game);
            foreach (string name in new[] { "red.png", "bell.wav" })
                G.PictureList.Add(new GamePicture(name, Make(name, name == "red.png" ? Color.Red : (Color?)null)));
            d.Call("LoadMediaList");
            d.Get<TabControl>("tabControl1").SelectedIndex = 7;
            Application.DoEvents();
            return game;
        }

        private static DragEventArgs Drop(Designer d, string at)
        {
            // Aims 2 pixels inside the target node's top-left corner, in screen coordinates,
            // carrying the string "tvNode" as the drag data; the node must exist or Bounds throws.
            Point p = d.Get<TreeView>("tvMedia").PointToScreen(Node(d, at).Bounds.Location + new Size(2, 2));
            return new DragEventArgs(new DataObject(DataFormats.StringFormat, "tvNode"), 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.All);
        }

        [Fact]
        public void AddingMediaToAnUnsavedGameSavesItFirstAndStoresTheBytesUpToTheTrialLimit()
        {
            using Designer d = new Designer();
            string game = Path.Combine(dir, "new.rag"), red = Make("red.png", Color.Red);
            // Three answers are queued in order: the open dialog picks red.png, the save prompt
            // gets OK, and the save dialog picks new.rag.
            Choose(d, "openMediaFileDialog", red);
            d.Answer(DialogResult.OK);
            Choose(d, "saveGameFileDialog", game);
            d.Click("addToolStripMenuItem1_Click");
            Assert.Contains("The game will now be saved to create your image repository.", d.Shown);
            Assert.Equal(game, Game.DBName);
            // The stored bytes must equal the file's bytes exactly, and the picture also appears
            // in the cbPicList combo.
            Assert.Equal(File.ReadAllBytes(red), Stored("red.png"));
            Assert.Contains("red.png", d.Get<ComboBox>("cbPicList").Items.Cast<object>());

            // Red plus files 2 to 10 make ten pictures; adding 11.wav is refused, so the count
            // stays 10.
            for (int i = 2; i <= 10; i++)
                G.PictureList.Add(new GamePicture(i + ".wav", Make(i + ".wav")));
            // The harness answers a form once and a Mono file dialog keeps its form: this add gets a new dialog.
            d.Set("openMediaFileDialog", new OpenFileDialog { Multiselect = true });
            Choose(d, "openMediaFileDialog", Make("11.wav"));
            d.Click("addToolStripMenuItem1_Click");
            Assert.Equal(10, G.PictureList.Count);
            Assert.Equal("Sorry, you've reached the trial limit for pictures.  Please register your copy of RAGS.", d.Shown.Last());
        }

        [Fact]
        public void PreviewDropOnRoomAndPortraitSaveToDiskAndDeleteOfMedia()
        {
            using Designer d = new Designer();
            MediaGame(d);
            PictureBox picture = d.Get<PictureBox>("picPreview");
            // The room is added to the game directly and the grid refreshed; its row is selected
            // so the room drop lands on Hall.
            Room hall = new Room { Name = "Hall" };
            G.RoomList.Add(hall);
            d.Call("UpdateRoomList");
            d.Get<DataGridView>("dgvRoomList").Rows[0].Selected = true;
            Pick(d, "red.png");
            Assert.True(picture.Visible);
            // A pixel inside the 40x30 image reads pure red, so the preview shows the stored
            // picture and not some other image.
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)picture.Image).GetPixel(5, 5).ToArgb());
            // The drop handlers are called directly with a null sender and the drag args from
            // Drop.
            d.Call("PicturePanel_DragDrop", null, Drop(d, "red.png"));
            d.Call("PlayerPortraitPanel_DragDrop", null, Drop(d, "red.png"));
            Assert.Equal("red.png", hall.RoomPic);
            Assert.Equal("red.png", G.ThePlayer.PlayerPortrait);
            Pick(d, "bell.wav");
            AxWMPLib.AxWindowsMediaPlayer player = d.Get<AxWMPLib.AxWindowsMediaPlayer>("axPicPreview");
            // Picking a sound hides the picture box and shows the player, whose URL points to a
            // file holding the stored bytes.
            Assert.True(player.Visible && !picture.Visible);
            byte[] bell = File.ReadAllBytes(Path.Combine(dir, "bell.wav"));
            Assert.EndsWith("bell.wav", player.URL);
            Assert.Equal(bell, File.ReadAllBytes(player.URL));

            string copy = Path.Combine(dir, "copy.wav");
            Choose(d, "saveToDiskFileDialog", copy);
            d.Click("saveToDiskToolStripMenuItem_Click");
            Assert.Equal(bell, File.ReadAllBytes(copy));

            Pick(d, "red.png");
            // Deleting red.png removes it from PictureList, the Media table, the tree and the
            // picture combo.
            d.Click("deleteToolStripMenuItem1_Click");
            Assert.Equal("bell.wav", ((GamePicture)Assert.Single(G.PictureList)).TheName);
            Assert.Null(Stored("red.png"));
            Assert.Null(Node(d, "red.png"));
            Assert.DoesNotContain("red.png", d.Get<ComboBox>("cbPicList").Items.Cast<object>());
        }

        [Fact]
        public void AdjustQualityReencodesTheSelectedPictureOrAllPictures()
        {
            using Designer d = new Designer();
            MediaGame(d);
            G.PictureList.Add(new GamePicture("blue.png", Make("blue.png", Color.Blue)));
            d.Call("LoadMediaList");
            // ok presses the quality form's OK button; jpeg checks for the bytes FF D8 that start
            // every JPEG file.
            Action<Form> ok = f => f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            Func<string, bool> jpeg = n => Stored(n).Take(2).SequenceEqual(new byte[] { 0xFF, 0xD8 });
            Pick(d, "blue.png");
            d.Answer(DialogResult.OK, ok);
            // The first menu item re-encodes only the selected blue.png, and the second re-encodes
            // every picture while bell.wav keeps its original bytes.
            d.Click("adjustQualityToolStripMenuItem_Click");
            Assert.True(jpeg("blue.png") && !jpeg("red.png"));
            d.Answer(DialogResult.OK, ok);
            d.Click("adjustPictureQualityToolStripMenuItem_Click");
            Assert.True(jpeg("red.png"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "bell.wav")), Stored("bell.wav"));
        }

        [Fact]
        public void MediaGroupsAreAddedNestedFilledByDragAndRemoved()
        {
            using Designer d = new Designer();
            // A group added to a game not yet saved asks for a file first.
            string first = Path.Combine(dir, "first.rag");
            // Queues the group name and an OK for the save prompt, then the save dialog picks
            // first.rag.
            d.Name("Sounds").Answer(DialogResult.OK);
            Choose(d, "saveGameFileDialog", first);
            d.Click("addGroupToolStripMenuItem_Click");
            Assert.Equal(first, Game.DBName);
            Assert.NotNull(Node(d, "Sounds"));
            MediaGame(d);
            TreeView tree = d.Get<TreeView>("tvMedia");
            // With nothing selected the group is added at the top level; a second Sounds there is
            // refused with the duplicate-name message.
            tree.SelectedNode = null;
            d.Name("Sounds");
            d.Click("addGroupToolStripMenuItem_Click");
            d.Name("Sounds");
            d.Click("addGroupToolStripMenuItem_Click");
            Assert.Equal("Sorry, a group with that name already exists.  Please use a different name.", d.Shown.Last());
            // With Sounds selected, the new group Chimes is nested under it.
            Pick(d, "Sounds");
            d.Name("Chimes");
            d.Click("addGroupToolStripMenuItem_Click");
            Assert.Equal("Sounds", Node(d, "Chimes").Parent.Text);

            tree.ExpandAll();
            Pick(d, "bell.wav");
            // Dropping the selected bell.wav on Chimes sets its GroupName and moves its node under
            // Chimes.
            d.Call("tvMedia_DragDrop", tree, Drop(d, "Chimes"));
            GamePicture bell = G.GetGamePictureByName("bell.wav");
            Assert.Equal("Chimes", bell.GroupName);
            Assert.Equal("Chimes", Node(d, "bell.wav").Parent.Text);

            // A group dropped on a group two levels below it: that group moves up to take its place.
            Pick(d, "Chimes");
            d.Name("Bells");
            d.Click("addGroupToolStripMenuItem_Click");
            tree.ExpandAll();
            Pick(d, "Sounds");
            // Before the drop the chain is Sounds, Chimes, Bells; after it Bells is at the top
            // with Sounds and then Chimes below it.
            d.Call("tvMedia_DragDrop", tree, Drop(d, "Bells"));
            Assert.Equal("Bells\\Sounds\\Chimes", Node(d, "Chimes").FullPath);

            Pick(d, "Chimes");
            d.Answer(DialogResult.Yes);
            // Removing Chimes after a Yes moves bell.wav up into Sounds, its parent group.
            d.Click("removeGroupToolStripMenuItem_Click");
            Assert.Null(Node(d, "Chimes"));
            Assert.Equal("Sounds", bell.GroupName);
            Assert.Equal("Sounds", Node(d, "bell.wav").Parent.Text);
        }

        private static string[] StatusItems() => G.StatusBarItems.Cast<StatusBarItem>().Select(i => i.Name).ToArray();

        [Fact]
        public void StatusBarItemsAreAddedEditedMovedAndDeleted()
        {
            using Designer d = new Designer();
            Add(d, "button2_Click", "Score", "Health", "Time");
            ListBox list = d.Get<ListBox>("lbStatusBarItems");
            // The edits below land on Time, the last item added, as the final assertions show.
            StatusBarItem time = G.GetStatusBarItemByName("Time");
            d.Get<TextBox>("tbStatusText").Text = "Turn [turns]";
            d.Click("tbStatusText_Leave");
            TextBox width = d.Get<TextBox>("tbStatusWidth");
            width.Text = "wide";
            // "wide" is rejected: the width stays 100 and the box is reset to "100".
            d.Click("tbStatusWidth_Leave");
            Assert.Equal("You must enter a valid number in the status width field.", d.Shown.Last());
            Assert.Equal(new object[] { 100, "100" }, new object[] { time.Width, width.Text });
            width.Text = "150";
            d.Click("tbStatusWidth_Leave");
            d.Get<CheckBox>("cbStatusItemInitiallyVisible").Checked = false;
            Assert.Equal(new object[] { "Turn [turns]", 150, false }, new object[] { time.Text, time.Width, time.bVisisble });

            // Up moves Time above Health; then Down on index 0 swaps Score and Time, and deleting
            // index 2 removes Health.
            d.Click("btnStatusItemUp_Click");
            Assert.Equal(new[] { "Score", "Time", "Health" }, StatusItems());
            list.SelectedIndex = 0;
            d.Click("btnStatusItemDown_Click");
            Assert.Equal(new[] { "Time", "Score", "Health" }, StatusItems());
            list.SelectedIndex = 2;
            d.Click("btnStatusItemDelete_Click");
            Assert.Equal(new[] { "Time", "Score" }, StatusItems());
            // The list box items must match the game's order after every move and delete.
            Assert.Equal(StatusItems(), list.Items.Cast<string>());
        }

        [Fact]
        public void SavedTimersMediaGroupsAndStatusBarItemsComeBackWhenTheGameIsOpened()
        {
            using Designer d = new Designer();
            string game = MediaGame(d);
            TreeView tree = d.Get<TreeView>("tvMedia");
            tree.SelectedNode = null;
            d.Name("Sounds");
            d.Click("addGroupToolStripMenuItem_Click");
            Pick(d, "bell.wav");
            d.Call("tvMedia_DragDrop", tree, Drop(d, "Sounds"));
            Add(d, "btnAddTimer_Click", "A", "B");
            Select(d, "B");
            // Moves B to the front, makes it a live timer at 45 seconds and adds phase=dawn, which
            // goes to both timers.
            d.Get<NumericUpDown>("udTimerOrder").Value = 1;
            d.Get<CheckBox>("cbLiveTimer").Checked = true;
            d.Get<NumericUpDown>("udSecondsToFire").Value = 45;
            d.Get<TextBox>("tbTimerPropName").Text = "phase";
            d.Get<TextBox>("tbTimerPropVal").Text = "dawn";
            d.Click("btnTimerAddProp_Click");
            Add(d, "button2_Click", "Score", "Time");
            d.Click("btnStatusItemUp_Click");
            d.Click("saveToolStripMenuItem_Click");

            // As at a start with the file: Form1_Load opens it before anything else fills the form.
            using Form1 reopened = new Form1();
            const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
            // OpenGame is private, so it is called by reflection on a fresh form; the assertions
            // then read the static game it loaded.
            typeof(Form1).GetMethod("OpenGame", Private).Invoke(reopened, new object[] { game });
            // The saved order B, A comes back, along with B's live settings and A's copy of the
            // property.
            Assert.Equal(new[] { "B", "A" }, Timers());
            Timer b = (Timer)G.TimerList[0];
            Assert.Equal(new object[] { true, 45, "phase", "dawn" }, new object[] { b.LiveTimer, b.TimerSeconds, b.CustomProperties[0].Name, b.CustomProperties[0].Value });
            Assert.Equal("dawn", ((Timer)G.TimerList[1]).CustomProperties[0].Value);
            Assert.Equal(new[] { "Time", "Score" }, StatusItems());
            tree = (TreeView)typeof(Form1).GetField("tvMedia", Private).GetValue(reopened);
            // The string indexer of TreeNodeCollection finds nodes by their Name key, so the
            // reloaded group node is keyed Sounds and holds bell.wav.
            Assert.Equal("bell.wav", tree.Nodes["Sounds"].Nodes[0].Text);
        }
    }
}
