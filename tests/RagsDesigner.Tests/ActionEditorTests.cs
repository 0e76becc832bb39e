/*
 * Tests ActionControl, the action editor, on its own, without the main form. The first test builds
 * a room action with a condition and two commands. It checks the stored objects and the editor's
 * tree, then checks that SearchForm finds the action and selects the matching step in the editor.
 * The second test checks that command types unchecked in CommandConditionFilter drop out of the
 * editor's picker and stay unchecked when the filter is opened again. The third checks that the
 * variable menu offers exactly the tokens that Game.PerformTextReplacements resolves. Static state
 * each test changes is put back in a finally block.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    /// <summary>
    /// Every test class here is in the "Designer statics" collection, so xUnit runs them one at a
    /// time; they all write the same static game, database name and hidden-type lists.
    /// </summary>
    [Collection("Designer statics")]
    public class ActionEditorTests
    {
        /// <summary>
        /// Selects every item whose ToString equals text, so the last match stays selected, and
        /// then sets Text as well. An entity combo therefore holds a real object, while a free-text
        /// combo still gets the typed value.
        /// </summary>
        private static void Pick(ComboBox combo, string text)
        {
            foreach (object item in combo.Items)
            {
                if (item.ToString() == text) combo.SelectedItem = item;
            }
            combo.Text = text;
        }

        [Fact]
        public void AddsActionWithConditionAndCommandToRoomThatSearchFinds()
        {
            Game game = new Game();
            Room kitchen = new Room { Name = "Kitchen" };
            Room hall = new Room { Name = "Hall" };
            GameObject lamp = new GameObject { name = "lamp" };
            game.RoomList.Add(kitchen);
            game.RoomList.Add(hall);
            game.ObjectList.Add(lamp);
            // The editor is told it edits rooms, and which room by its UniqueID as a string,
            // before it gets the game and loads that room's actions.
            ActionControl editor = new ActionControl();
            editor.SetPageType(ActionControl.PageType.room);
            editor.SetObjectName(kitchen.UniqueID.ToString());
            editor.SetGame(ref game);
            editor.RefreshActions();

            editor.AddAction("Light lamp");
            // Choosing the condition type fills the first part combo with candidates; "lamp" is
            // picked by its name, yet the assertions below expect the stored Part1 to be the
            // object's UniqueIdentifier.
            editor.cbConditionStep1.SelectedItem = Condition.ConditionType.PlayerHasObject;
            Pick(editor.cbConditionParts[0], "lamp");
            editor.AddCondition();
            editor.cbCommandStep1.SelectedItem = Command.CommandType.MoveObjectToRoom;
            Pick(editor.cbCommandParts[0], "lamp");
            Pick(editor.cbCommandParts[1], "Hall");
            editor.AddCommand();
            // DisplayText takes free text, so the part's Text is set directly instead of picking
            // an item.
            editor.cbCommandStep1.SelectedItem = Command.CommandType.DisplayText;
            editor.cbCommandParts[0].Text = "The lamp glows";
            editor.AddCommand();

            // Assert.Single both checks that the room got exactly one action and returns it for
            // the checks that follow.
            Rags.Action action = (Rags.Action)Assert.Single(kitchen.Actions);
            Assert.Equal("Light lamp", action.Name);
            Condition condition = (Condition)Assert.Single(action.Conditions);
            Assert.Equal(Condition.ConditionType.PlayerHasObject, condition.CondType);
            Assert.Equal(lamp.UniqueIdentifier.ToString(), condition.Part1);
            Command move = (Command)action.Commands[0];
            // The move command stores ids for both parts: the object's UniqueIdentifier and the
            // room's UniqueID, each as a string.
            Assert.Equal(new[] { lamp.UniqueIdentifier.ToString(), hall.UniqueID.ToString() }, new[] { move.Part1, move.Part2 });
            Assert.Equal("The lamp glows", ((Command)action.Commands[1]).Part1);
            // The tree holds one action node tagged with the Action itself, with three children:
            // the condition, the move and the display text. The move's node text shows the room
            // name "Hall", not its id.
            TreeNode node = Assert.Single(editor.tvActionsConditions.Nodes.Cast<TreeNode>());
            Assert.Same(action, node.Tag);
            Assert.Equal(3, node.Nodes.Count);
            Assert.Contains("Hall", node.Nodes[1].Text);

            // The search reads the game from the static Form1.TheGame and a database at
            // Game.DBName, so both are swapped for this test's game and a temporary .sdf file and
            // put back in finally.
            Game saved = Form1.TheGame;
            string dbName = Game.DBName;
            string path = Path.Combine(Path.GetTempPath(), "ae_" + System.Guid.NewGuid() + ".sdf");
            try
            {
                Form1.TheGame = game;
                game.CreateDatabase(path);
                Game.DBName = path;
                SearchForm search = new SearchForm(null);
                // The search box and button handler are private, so reflection sets the text and
                // runs the search as a click would.
                BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                ((TextBox)typeof(SearchForm).GetField("textBox1", flags).GetValue(search)).Text = "glows";
                typeof(SearchForm).GetMethod("button1_Click", flags).Invoke(search, new object[] { null, null });
                DataGridView results = (DataGridView)typeof(SearchForm).GetField("dgResults", flags).GetValue(search);
                // The first result row gives the owner's kind, the owner's name and the label of
                // the matching action.
                Assert.Equal(new object[] { "Room", "Kitchen", "Action: Light lamp" }, new[] { results.Rows[0].Cells[0].Value, results.Rows[0].Cells[1].Value, results.Rows[0].Cells[2].Value });
                // Clearing the selection first makes the next assertion show that SelectAction
                // made the choice.
                editor.tvActionsConditions.SelectedNode = null;
                typeof(SearchForm).GetMethod("SelectAction", flags).Invoke(search, new object[] { "Action: Light lamp", editor });
                // The match is in the DisplayText step, so that command's node is selected rather
                // than the action node.
                Assert.Same(action.Commands[1], editor.tvActionsConditions.SelectedNode.Tag);
            }
            finally
            {
                Form1.TheGame = saved;
                Game.DBName = dbName;
                File.Delete(path);
            }
        }

        [Fact]
        public void FilterHidesUncheckedTypeFromPicker()
        {
            Game game = new Game();
            try
            {
                CommandConditionFilter filter = new CommandConditionFilter(ref game);
                // Unchecking SetVariable and running the OK handler stores the choice in the
                // static Command.Hidden list, which finally clears so later tests see every type.
                filter.clbCommands.SetItemChecked(filter.clbCommands.Items.IndexOf(Command.CommandType.SetVariable), false);
                filter.btnOK_Click(null, null);
                ActionControl editor = new ActionControl();
                editor.SetPageType(ActionControl.PageType.player);
                editor.SetGame(ref game);
                editor.RefreshActions();

                // Only the unchecked type leaves the command picker; SetExitActive stays, and no
                // condition was unchecked, so every ConditionType value is still offered.
                Assert.DoesNotContain(Command.CommandType.SetVariable, editor.cbCommandStep1.Items.Cast<object>());
                Assert.Contains(Command.CommandType.SetExitActive, editor.cbCommandStep1.Items.Cast<object>());
                Assert.Equal(System.Enum.GetValues(typeof(Condition.ConditionType)).Length, editor.cbConditionStep1.Items.Count);
                // A newly built filter reads the stored choice back, so SetVariable's box starts
                // unchecked.
                CommandConditionFilter reopened = new CommandConditionFilter(ref game);
                Assert.False(reopened.clbCommands.GetItemChecked(reopened.clbCommands.Items.IndexOf(Command.CommandType.SetVariable)));
            }
            finally
            {
                Command.Hidden.Clear();
            }
        }

        [Fact]
        public void VariableMenuOffersTokensTheGameResolves()
        {
            Game game = new Game();
            // dNumType 7 is the number that [v:score] turns into at the end of the replacement
            // string below.
            GameVariable score = new GameVariable("score") { dNumType = 7 };
            score.CustomProperties.Add(new CustomProperty("unit", "points"));
            game.VariableList.Add(score);
            Room kitchen = new Room { Name = "Kitchen" };
            kitchen.CustomProperties.Add(new CustomProperty("smell", "smoky"));
            // Both rooms use the property name "smell", yet the menu below lists a single
            // [room.cp:smell] token.
            Room hall = new Room { Name = "Hall" };
            hall.CustomProperties.Add(new CustomProperty("smell", "dusty"));
            game.RoomList.Add(kitchen);
            game.RoomList.Add(hall);
            GameObject lamp = new GameObject { name = "lamp" };
            lamp.CustomProperties.Add(new CustomProperty("shine", "bright"));
            game.ObjectList.Add(lamp);
            Character bob = new Character("Bob");
            bob.CustomProperties.Add(new CustomProperty("mood", "calm"));
            game.CharacterList.Add(bob);
            game.ThePlayer.CustomProperties.Add(new CustomProperty("luck", "high"));
            Rags.Timer tick = new Rags.Timer { Name = "tick" };
            tick.CustomProperties.Add(new CustomProperty("phase", "dawn"));
            game.TimerList.Add(tick);

            InsertVariableFrm frm = new InsertVariableFrm(ref game);
            TextHandlers.PopulateVariableMenu(ref frm, ref game);

            // The variables list holds the one game variable. The custom-property list has one
            // token per owner kind, in the order player, room, item, character, timer, variable.
            Assert.Equal(new object[] { "[v:score]" }, frm.lbVariables.Items.Cast<object>());
            string[] tokens = frm.lbCustProp.Items.Cast<string>().ToArray();
            Assert.Equal(new[] { "[player.cp:luck]", "[room.cp:smell]", "[item.cp:shine]", "[char.cp:mood]", "[timer.cp:phase]", "[v.cp:unit]" }, tokens);
            // The six tokens joined by spaces, plus [v:score], become "high smoky bright calm dawn
            // points 7". The room token takes the kitchen's "smoky", not the hall's "dusty".
            Assert.Equal("high smoky bright calm dawn points 7", game.PerformTextReplacements(string.Join(" ", tokens) + " [v:score]", null, ""));
        }
    }
}
