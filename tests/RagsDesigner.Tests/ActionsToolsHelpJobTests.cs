/*
 * Drives the whole designer form through the Designer helper. It covers the five action editors
 * (room, player, object, character, timer), search, the command/condition filter, the quick
 * command editor, Alt+V insertion and the help menu entries. Private handlers are run by name
 * through reflection or the helper's Call and Click. Modal dialogs are answered in advance with
 * Answer or Then, and the tests check d.Shown, which lists the dialogs and messages that appeared.
 * Saved builds and saves one game that the reopen and search tests share, and each of those
 * deletes the file and its .bak afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    // Jobs 14 (the action editors of Form1), 17 (search, command/condition filter, quick commands, Alt+V) and
    // 18 (about, shortcut keys, online help); register and share are in StandInTests beside the stand-in server.
    [Collection("Designer statics")]
    public class ActionsToolsHelpJobTests
    {
        /// <summary>
        /// Covers public and private instance members, so the helpers reach private handlers and
        /// fields as well as public ones.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Runs a handler as a click would, with a null sender and EventArgs.Empty.
        /// </summary>
        private static void Invoke(object target, string handler)
        {
            target.GetType().GetMethod(handler, Members).Invoke(target, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Reads a field by name, public or private, cast to T.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Members).GetValue(target);
        }

        /// <summary>
        /// Steps run by Then execute inside a dialog's message loop, where an exception would not
        /// reach the test; the exception is kept here and tests assert it is null once the dialog
        /// has closed.
        /// </summary>
        private static Exception failed;

        // Answers the next dialog by running steps from its own message loop, so the steps may open dialogs too.
        private static void Then(Designer d, Action<Form> steps, DialogResult result = DialogResult.OK)
        {
            // Answering with None leaves the dialog open. BeginInvoke posts the steps to run once
            // the dialog's loop is going, and setting DialogResult afterwards closes the dialog
            // even if the steps threw.
            d.Answer(DialogResult.None, f => f.BeginInvoke((MethodInvoker)(() =>
            {
                try { steps(f); }
                catch (Exception e) { failed = e; }
                f.DialogResult = result;
            })));
        }

        /// <summary>
        /// With a name, a new action is added first; with null, the step goes into the action
        /// already current, so Add(room, null, DisplayText, "Dusty") adds a second step to "Look".
        /// The enum type of type decides command or condition, and parts fill the part combos by
        /// Text in order.
        /// </summary>
        private static void Add(ActionControl editor, string action, object type, params string[] parts)
        {
            if (action != null) editor.AddAction(action);
            bool command = type is Command.CommandType;
            (command ? editor.cbCommandStep1 : editor.cbConditionStep1).SelectedItem = type;
            for (int i = 0; i < parts.Length; i++) (command ? editor.cbCommandParts : editor.cbConditionParts)[i].Text = parts[i];
            if (command) editor.AddCommand(); else editor.AddCondition();
        }

        private static string Tree(ActionControl editor)
        {
            // Flattens the top-level nodes and their direct children into one "/"-joined string,
            // for example "Look/Condition: PlayerInRoom (Hall)/Command: DisplayText (Dusty)".
            // Deeper nodes are not included.
            return string.Join("/", editor.tvActionsConditions.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).Select(n => n.Text));
        }

        private static void Select(DataGridView grid, int row)
        {
            // Clearing first leaves exactly one selected row. DoEvents then processes pending
            // window messages, so the form reacts to the new selection before the caller goes on.
            grid.ClearSelection();
            grid.Rows[row].Selected = true;
            Application.DoEvents();
        }

        // Points each editor at its owner the way a click in the owner's list does.
        private static void SelectOwners(Designer d)
        {
            Select(d.Get<DataGridView>("dgvRoomList"), 0);
            TreeView items = d.Get<TreeView>("tvItems");
            // The first node tagged with a GameObject is selected, and the AfterSelect handler is
            // then called directly with null arguments.
            items.SelectedNode = items.Nodes.Cast<TreeNode>().First(n => n.Tag is GameObject);
            d.Call("tvItems_AfterSelect", null, null);
            Select(d.Get<DataGridView>("dgvCharacters"), 0);
            Select(d.Get<DataGridView>("dgvTimers"), 0);
        }

        // A game with two rooms, an object, a character and a timer, each with an action, saved to path the way
        // File > Save does once the save dialog has named the file.
        private static Designer Saved(string path)
        {
            Designer d = new Designer();
            // The new Designer's static game is filled in place, and UpdateUIFromGame then loads
            // it into the lists that SelectOwners picks from.
            Game game = Form1.TheGame;
            game.RoomList.Add(new Room { Name = "Hall" });
            game.RoomList.Add(new Room { Name = "Cellar" });
            game.ObjectList.Add(new GameObject { name = "lamp" });
            game.CharacterList.Add(new Character("Bob"));
            game.TimerList.Add(new Rags.Timer { Name = "Tick" });
            d.Call("UpdateUIFromGame");
            SelectOwners(d);
            ActionControl room = d.Form.RoomActions, timer = d.Form.TimerActions;
            Add(room, "Look", Condition.ConditionType.PlayerInRoom, "Hall");
            Add(room, null, Command.CommandType.DisplayText, "Dusty");
            Add(d.Form.PlayerActions, "Sing", Command.CommandType.DisplayText, "La la");
            Add(d.Form.ObjectActions, "Light", Command.CommandType.SetObjectOpen, "lamp", "True");
            Add(d.Form.CharacterActions, "Greet", Command.CommandType.MoveCharacterToRoom, "Bob", "Cellar");
            // The timer gets "Chime" with "Dong" and "Extra". btnDelete_Click removes "Extra", the
            // step just added. "Temp" is added and then removed by btnDeleteAction_Click, so only
            // "Chime/Dong" should come back after reopening.
            Add(timer, "Chime", Command.CommandType.DisplayText, "Dong");
            Add(timer, null, Command.CommandType.DisplayText, "Extra");
            Invoke(timer, "btnDelete_Click");
            Add(timer, "Temp", Command.CommandType.MovePlayer, "Hall");
            Invoke(timer, "btnDeleteAction_Click");
            // Selecting the second room points the room editor at "Cellar", so "Rest" is stored on
            // that room, not on "Hall".
            Select(d.Get<DataGridView>("dgvRoomList"), 1);
            Add(room, "Rest", Command.CommandType.MovePlayer, "Hall");
            // With the database created and OpenedFile set, Save writes to path without asking for
            // a file name.
            game.CreateDatabase(path);
            d.Set("OpenedFile", path);
            d.Click("saveToolStripMenuItem_Click");
            return d;
        }

        private static string TempGame()
        {
            return Path.Combine(Path.GetTempPath(), "rags-actions-" + Guid.NewGuid().ToString("N") + ".rag");
        }

        [Fact]
        public void EachOwnersActionsAreEditedInItsTabAndComeBackAfterSaveAndReopen()
        {
            string path = TempGame();
            try
            {
                using (Designer d = Saved(path))
                {
                    // An empty game and a UI refresh come before OpenGame, so everything asserted
                    // below must have come from the file.
                    Form1.TheGame = new Game();
                    d.Call("UpdateUIFromGame");
                    d.Call("OpenGame", path);
                    // No dialog appeared while the game was built, saved or opened.
                    Assert.Empty(d.Shown);
                    SelectOwners(d);
                    Assert.Equal("Look/Condition: PlayerInRoom (Hall)/Command: DisplayText (Dusty)", Tree(d.Form.RoomActions));
                    Assert.Equal("Sing/Command: DisplayText (La la)", Tree(d.Form.PlayerActions));
                    Assert.Equal("Light/Command: SetObjectOpen (lamp, True)", Tree(d.Form.ObjectActions));
                    Assert.Equal("Greet/Command: MoveCharacterToRoom (Bob, Cellar)", Tree(d.Form.CharacterActions));
                    Assert.Equal("Chime/Command: DisplayText (Dong)", Tree(d.Form.TimerActions));
                    Select(d.Get<DataGridView>("dgvRoomList"), 1);
                    Assert.Equal("Rest/Command: MovePlayer (Hall)", Tree(d.Form.RoomActions));
                }
            }
            finally
            {
                File.Delete(path);
                // The .bak copy next to the game is removed along with the game file.
                File.Delete(path + ".bak");
            }
        }

        [Fact]
        public void SearchRowOpensTheOwnersActionPageAndSelectsTheMatch()
        {
            string path = TempGame();
            try
            {
                using (Designer d = Saved(path))
                {
                    d.Click("searchToolStripMenuItem_Click");
                    // The search menu opens SearchForm without blocking, so the test finds it
                    // among the open forms.
                    using (SearchForm search = Application.OpenForms.OfType<SearchForm>().Single())
                    {
                        Field<TextBox>(search, "textBox1").Text = "o";
                        Invoke(search, "button1_Click");
                        DataGridView results = Field<DataGridView>(search, "dgResults");
                        // Each owner kind maps to the main tab that holds it, its own inner tab
                        // control and the index of its actions page there, plus its editor.
                        var pages = new[] { new { Type = "Room", Tab = 1, Page = "tabControl2", Index = 3, Editor = d.Form.RoomActions },
                            new { Type = "Player", Tab = 2, Page = "tabControl4", Index = 2, Editor = d.Form.PlayerActions },
                            new { Type = "Item", Tab = 3, Page = "tabControl3", Index = 3, Editor = d.Form.ObjectActions },
                            new { Type = "Character", Tab = 4, Page = "tabControlCharData", Index = 2, Editor = d.Form.CharacterActions },
                            new { Type = "Timer", Tab = 6, Page = "tabControl5", Index = 2, Editor = d.Form.TimerActions } };
                        // The single-letter search yields two room rows, then one row for each
                        // other owner kind; the grid's trailing new row is left out.
                        Assert.Equal(new object[] { "Room", "Room", "Player", "Item", "Character", "Timer" }, results.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
                        foreach (var page in pages)
                        {
                            // Going back to the first tab before each row shows that selecting the
                            // row is what switches tabs.
                            d.Form.tabControl1.SelectedIndex = 0;
                            // The last row of each kind is used; for rooms that is the second
                            // room's row.
                            int row = results.Rows.Cast<DataGridViewRow>().Last(r => (string)r.Cells[0].Value == page.Type).Index;
                            Select(results, row);
                            Assert.Equal(page.Tab, d.Form.tabControl1.SelectedIndex);
                            Assert.Equal(page.Index, d.Get<TabControl>(page.Page).SelectedIndex);
                            TreeNode node = page.Editor.tvActionsConditions.SelectedNode;
                            // The selected node is either the action or one of its steps, so the
                            // parent's text is used when there is one. It must equal the row's
                            // label once "Action: " is stripped.
                            Assert.Equal((string)results.Rows[row].Cells[2].Value, "Action: " + (node.Parent ?? node).Text);
                        }
                        // Where the match is in a step, that step is selected; for the second
                        // room, the action node "Rest" itself is selected.
                        Assert.Equal("Command: DisplayText (Dong)", d.Form.TimerActions.tvActionsConditions.SelectedNode.Text);
                        Assert.Equal("Rest", d.Form.RoomActions.tvActionsConditions.SelectedNode.Text);
                        Assert.Equal("Command: MoveCharacterToRoom (Bob, Cellar)", d.Form.CharacterActions.tvActionsConditions.SelectedNode.Text);
                    }
                }
            }
            finally
            {
                File.Delete(path);
                File.Delete(path + ".bak");
            }
        }

        [Fact]
        public void FilterHidesTypesFromAllFiveEditors()
        {
            try
            {
                using (Designer d = new Designer())
                {
                    // The answer is queued before the click. It unchecks DisplayText and
                    // ExitActive in the filter dialog and runs its OK handler.
                    d.Answer(DialogResult.OK, f =>
                    {
                        CommandConditionFilter filter = (CommandConditionFilter)f;
                        filter.clbCommands.SetItemChecked(filter.clbCommands.Items.IndexOf(Command.CommandType.DisplayText), false);
                        filter.clbConditions.SetItemChecked(filter.clbConditions.Items.IndexOf(Condition.ConditionType.ExitActive), false);
                        filter.btnOK_Click(null, null);
                    });
                    d.Click("commandConditionFilter_Click");
                    foreach (ActionControl editor in new[] { d.Form.RoomActions, d.Form.PlayerActions, d.Form.ObjectActions, d.Form.CharacterActions, d.Form.TimerActions })
                    {
                        // Every editor lists all command types except the first enum value; the
                        // assertion thus shows DisplayText is that first value.
                        Assert.Equal(Enum.GetValues(typeof(Command.CommandType)).Cast<object>().Skip(1), editor.cbCommandStep1.Items.Cast<object>());
                        Assert.DoesNotContain(Condition.ConditionType.ExitActive, editor.cbConditionStep1.Items.Cast<object>());
                        Assert.Contains(Condition.ConditionType.PlayerInRoom, editor.cbConditionStep1.Items.Cast<object>());
                    }
                }
            }
            finally
            {
                // Both hidden-type lists are static, so both are cleared for the tests that
                // follow.
                Command.Hidden.Clear();
                Condition.Hidden.Clear();
            }
        }

        [Fact]
        public void QuickCommandEditsAreSavedForTheNextStartAndDefaultsComeBack()
        {
            using (Designer d = new Designer())
            {
                Then(d, f =>
                {
                    QuickMenuitemsFrm frm = (QuickMenuitemsFrm)f;
                    // A new item is added at the end, flagged for lockable objects and renamed
                    // "Shove". The Leave handler commits the name. "Talk To" is deleted, and the
                    // new item is opened for editing.
                    Invoke(frm, "btnAdd_Click");
                    frm.lbMenuItems.SelectedIndex = frm.lbMenuItems.Items.Count - 1;
                    Field<CheckBox>(frm, "cbObjects").Checked = true;
                    Field<CheckBox>(frm, "cbObjectLockable").Checked = true;
                    Field<TextBox>(frm, "tbMenuItemName").Text = "Shove";
                    Invoke(frm, "tbMenuItemName_Leave");
                    frm.lbMenuItems.SelectedItem = frm.lbMenuItems.Items.Cast<QuickMenuItem>().Single(q => q.Name == "Talk To");
                    Invoke(frm, "btnDelete_Click");
                    frm.lbMenuItems.SelectedItem = frm.lbMenuItems.Items.Cast<QuickMenuItem>().Single(q => q.Name == "Shove");
                    Invoke(frm, "btnEdit_Click");
                });
                // Answers are used in the order the dialogs appear: the list form, then a name
                // prompt given "Push", then the command editor. The item was renamed, so "Push" is
                // not kept.
                d.Name("Push");
                // The edit form is closed with Cancel, yet the assertions below show that the
                // action added in it is kept.
                Then(d, f => Add(((QuickCommandEditFrm)f).QuickCommandActionControl, "Shove it", Command.CommandType.DisplayText, "Pushed"), DialogResult.Cancel);
                d.Click("editQuickCommandsToolStripMenuItem_Click");
                Assert.Null(failed);
                Assert.Equal(new[] { "QuickMenuitemsFrm", "GetNameFrm", "QuickCommandEditFrm" }, d.Shown);
                // A new Game reads the quick commands stored for the next start, so this checks
                // what was saved rather than the in-memory list.
                QuickMenuItem[] saved = new Game().QuickCommands.Cast<QuickMenuItem>().ToArray();
                Assert.Equal(new[] { "Examine", "Take", "Drop", "Open", "Close", "Wear", "Read", "Shove" }, saved.Select(q => q.Name));
                QuickMenuItem shove = saved.Last();
                Assert.True(shove.bObjects && shove.bLockable && !shove.bRooms && !shove.bCarryable);
                Rags.Action action = (Rags.Action)Assert.Single(shove.Actions);
                Assert.Equal("Pushed", ((Command)Assert.Single(action.Commands)).Part1);

                // button2 in the list form, confirmed with Yes, brings back the default list. A
                // new game again ends with "Talk To", and the current game holds those 8 defaults.
                Then(d, f => Invoke(f, "button2_Click"));
                d.Answer(DialogResult.Yes);
                d.Click("editQuickCommandsToolStripMenuItem_Click");
                Assert.Equal("Talk To", new Game().QuickCommands.Cast<QuickMenuItem>().Last().Name);
                Assert.Equal(8, Form1.TheGame.QuickCommands.Count);

                // With nothing selected, and then with no command left, the list and the flag boxes change nothing.
                Then(d, f =>
                {
                    QuickMenuitemsFrm frm = (QuickMenuitemsFrm)f;
                    // Nothing is selected, then every item is deleted one at a time; checking a
                    // flag box with an empty list must not throw.
                    frm.lbMenuItems.SelectedIndex = -1;
                    while (frm.lbMenuItems.Items.Count > 0)
                    {
                        frm.lbMenuItems.SelectedIndex = 0;
                        Invoke(frm, "btnDelete_Click");
                    }
                    Field<CheckBox>(frm, "cbRooms").Checked = true;
                });
                d.Click("editQuickCommandsToolStripMenuItem_Click");
                Assert.Null(failed);
                // Emptying the list is saved too, so a new game starts with no quick commands.
                Assert.Empty(new Game().QuickCommands);
            }
        }

        [Fact]
        public void AltVPutsTheChosenTokenAtTheCaretAndCancelLeavesTheText()
        {
            using (Designer d = new Designer())
            {
                Room hall = new Room { Name = "Hall" };
                hall.CustomProperties.Add(new CustomProperty("smell", "smoky"));
                Form1.TheGame.RoomList.Add(hall);
                Form1.TheGame.VariableList.Add(new GameVariable("score"));
                d.Call("UpdateUIFromGame");
                TextBox box = d.Get<TextBox>("txtRoomSDesc");
                box.Text = "Hi !";
                // Sets the caret, queues an InsertVariableFrm answer that picks a tab and an
                // entry, then sends Alt+V to the key handler with the room box as sender.
                Action<int, int, Action<InsertVariableFrm>, DialogResult> altV = (caret, tab, pick, result) =>
                {
                    box.SelectionStart = caret;
                    d.Answer(result, f =>
                    {
                        InsertVariableFrm frm = (InsertVariableFrm)f;
                        frm.tabControl1.SelectedIndex = tab;
                        pick(frm);
                    });
                    d.Call("txtCharDesc_KeyDown", box, new KeyEventArgs(Keys.Alt | Keys.V));
                };
                // Starting from "Hi !": the variable goes in at 3, giving "Hi [v:score]!";
                // [playername] at 0, the room token at the end and ">" at 0 then give the asserted
                // text.
                altV(3, 1, f => f.lbVariables.SelectedIndex = 0, DialogResult.OK);
                altV(0, 0, f => f.lbSysVariables.SelectedItem = "[playername]", DialogResult.OK);
                altV(box.Text.Length, 2, f => f.lbCustProp.SelectedItem = "[room.cp:smell]", DialogResult.OK);
                altV(0, 3, f => f.tbText.Text = ">", DialogResult.OK);
                Assert.Equal(">[playername]Hi [v:score]![room.cp:smell]", box.Text);
                // Cancel, and OK with nothing chosen, both leave the text as it was. The count of
                // 6 shows one dialog for each Alt+V.
                altV(0, 1, f => f.lbVariables.SelectedIndex = 0, DialogResult.Cancel);
                altV(0, 0, f => { }, DialogResult.OK);
                Assert.Equal(">[playername]Hi [v:score]![room.cp:smell]", box.Text);
                Assert.Equal(6, d.Shown.Count);
            }
        }

        [Fact]
        public void AboutShortcutKeysAndOnlineHelpAnswerAndTheDesignerStaysOpen()
        {
            using (Designer d = new Designer())
            {
                string licence = null;
                // Reads the licence label text from the About box when it opens.
                d.Answer(DialogResult.OK, f => licence = Field<Label>(f, "lblLicense").Text);
                d.Click("aboutToolStripMenuItem_Click");
                d.Click("shortCutKeysToolStripMenuItem_Click");
                d.Click("viewOnlineHelpToolStripMenuItem_Click");
                Assert.Equal("Unregistered (trial)", licence);
                Assert.Equal("AboutBox", d.Shown[0]);
                // The shortcut keys entry shows a message that lists the keys, including Alt-V.
                Assert.Contains("Alt-V: Insert a variable", d.Shown[1]);
                // After all three entries, the main form is still shown and not disposed.
                Assert.True(d.Form.Visible && !d.Form.IsDisposed);
            }
        }
    }
}
