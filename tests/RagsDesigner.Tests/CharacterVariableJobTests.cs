/*
 * Tests the designer's character and variable pages. They cover adding and removing characters and
 * variables up to the trial limit, character details, portrait, inventory and custom properties,
 * numbers with limits, text, dates, arrays, grid arrays and variable groups. Each test gets a new
 * Designer and its own temporary folder, and Dispose closes the form and deletes the folder.
 * SaveAs names the file through the save dialog. SaveCloseReopen saves, replaces the Designer and
 * opens the file, so assertions after it read only what came back from disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    [Collection("Designer statics")]
    public class CharacterVariableJobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder under a
        /// fresh Guid.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "rags-jobs-d-" + Guid.NewGuid().ToString("N"), "game.rag");
        private Designer d = new Designer();

        public CharacterVariableJobTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
        }

        public void Dispose()
        {
            d.Dispose();
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        /// <summary>
        /// Reads the static game's list each time, because the Designer replaces that game on New
        /// and Open.
        /// </summary>
        private static IEnumerable<Character> Chars => Form1.TheGame.CharacterList.Cast<Character>();

        /// <summary>
        /// Queues each name for the name prompt, then clicks the add handler once per name.
        /// </summary>
        private void Add(string handler, params string[] names)
        {
            foreach (string name in names)
            {
                d.Name(name);
                d.Click(handler);
            }
        }

        /// <summary>
        /// Selects only the row whose Tag is the character with that name; First throws if there is
        /// none.
        /// </summary>
        private void Pick(string character)
        {
            DataGridView grid = d.Get<DataGridView>("dgvCharacters");
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().First(r => ((Character)r.Tag).Charname == character).Selected = true;
        }

        /// <summary>
        /// Switches to the variables tab (index 5) and selects the node with that name at any
        /// depth. It returns null when the node's Tag is not a variable, as with group nodes.
        /// </summary>
        private GameVariable Var(string name)
        {
            d.Get<TabControl>("tabControl1").SelectedIndex = 5;
            TreeView tree = d.Get<TreeView>("tvVariables");
            tree.SelectedNode = tree.Nodes.Find(name, true)[0];
            return tree.SelectedNode.Tag as GameVariable;
        }

        private T Set<T>(string control, string text) where T : Control
        {
            T c = d.Get<T>(control);
            c.Text = text;
            return c;
        }

        /// <summary>
        /// The form stores a text edit in the box's Leave handler, so that handler is run after
        /// setting Text.
        /// </summary>
        private void Type(string box, string text)
        {
            Set<Control>(box, text);
            d.Click(box + "_Leave");
        }

        /// <summary>
        /// Follows a focus change: Validating may cancel, and only when it does not does Validated
        /// run. Returns whether the text was accepted.
        /// </summary>
        private bool Validate(string box, string text)
        {
            Set<TextBox>(box, text);
            CancelEventArgs e = new CancelEventArgs();
            d.Call(box + "_Validating", null, e);
            if (!e.Cancel) d.Click(box + "_Validated");
            return !e.Cancel;
        }

        /// <summary>
        /// The data carries marker as a string naming the drag's source. The drop point is 2 pixels
        /// in from r's left edge and halfway down, in screen coordinates, so the handler hits the
        /// item at r; with Rectangle.Empty it is the control's corner.
        /// </summary>
        private static DragEventArgs Drop(string marker, Control c, Rectangle r)
        {
            Point p = c.PointToScreen(new Point(r.X + 2, r.Y + r.Height / 2));
            return new DragEventArgs(new DataObject(DataFormats.StringFormat, marker), 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
        }

        /// <summary>
        /// Presets the file name and queues an answer that clicks the dialog's Save button. With
        /// now false, the answer is left queued for a prompt that comes later.
        /// </summary>
        private void SaveAs(bool now = true)
        {
            d.Get<SaveFileDialog>("saveGameFileDialog").FileName = file;
            d.Answer(DialogResult.OK, f => f.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick());
            if (now) d.Click("saveAsToolStripMenuItem_Click");
        }

        private void SaveCloseReopen()
        {
            d.Click("saveToolStripMenuItem_Click");
            d.Dispose();
            d = new Designer();
            // A new Designer opens the saved file, so nothing from the first form's memory carries
            // over.
            d.Call("OpenGame", file);
        }

        [Fact]
        public void CharactersGetUniqueNamesIgnoringCaseUpToTheTrialLimitAndAreRemoved()
        {
            // "BOB" differs from "Bob" only in case and is refused, so five characters are kept.
            // The extra click then hits the limit. Shown[2] is the duplicate message, after the
            // two name prompts.
            Add("bAddCharacter_Click", "Bob", "BOB", "Carl", "Dan", "Eve", "Fay");
            d.Click("bAddCharacter_Click");
            Assert.Equal(new[] { "Bob", "Carl", "Dan", "Eve", "Fay" }, Chars.Select(c => c.Charname));
            Assert.StartsWith("Sorry, you already have a character named BOB.", d.Shown[2]);
            Assert.StartsWith("Sorry, you've reached the trial limit for characters.", d.Shown.Last());

            Pick("Carl");
            // The menu handler goes by the clicked item's text, so a new item with that text
            // stands for the context menu entry.
            d.Call("CharacterMenu_Click", new ToolStripMenuItem("Remove Selected Characters"), EventArgs.Empty);
            Assert.Equal(new[] { "Bob", "Dan", "Eve", "Fay" }, Chars.Select(c => c.Charname));
            // The grid shows exactly the four remaining characters, with no extra row.
            Assert.Equal(4, d.Get<DataGridView>("dgvCharacters").Rows.Count);
        }

        [Fact]
        public void CharacterDetailsPortraitAndInventoryComeBackAfterSaveAndReopen()
        {
            d.Answer(DialogResult.OK, f => ((NewGameFrm)f).radioButton2.Checked = true);
            d.Click("newToolStripMenuItem_Click");
            // The game is saved first so a picture file can sit in the game's folder.
            SaveAs();
            string png = Path.ChangeExtension(file, "png");
            using (Bitmap b = new Bitmap(4, 4)) b.Save(png);
            Form1.TheGame.PictureList.Add(new GamePicture("face.png", png));
            d.Call("LoadMediaList");
            Form1.TheGame.ObjectList.AddRange(new[] { new GameObject { name = "sword" }, new GameObject { name = "shield" } });
            d.Call("RefreshItemsList");
            Add("bAddCharacter_Click", "Bob", "Alice");
            Pick("Alice");
            Type("tbCharacterNameOverride", "Queen Alice");
            Type("txtCharDesc", "A tall woman.");
            d.Get<RadioButton>("rbCharFemale").Checked = true;
            d.Click("gbCharGender_Leave");
            // Index 2 in the initial room combo is stored as the second room's UniqueID, as the
            // assertion after reopening shows.
            d.Get<ComboBox>("cbCharInitialRoom").SelectedIndex = 2;
            d.Click("cbCharInitialRoom_Leave");
            d.Get<CheckBox>("cbCharInventoryInteraction").Checked = true;
            d.Click("cbCharInventoryInteraction_Leave");
            d.Get<ComboBox>("cbCharPortName").SelectedItem = "face.png";

            // A drag from the object tree and the assign button both give the selected object.
            TreeView items = d.Get<TreeView>("tvItems");
            items.SelectedNode = items.Nodes.Find("sword", true)[0];
            // A drag marked "tvItems" is accepted with DragDropEffects.All, and the drop adds the
            // object selected in the tree; the assign button adds the next one.
            DragEventArgs drag = Drop("tvItems", items, Rectangle.Empty);
            d.Call("lbCharacterInventory_DragOver", null, drag);
            Assert.Equal(DragDropEffects.All, drag.Effect);
            d.Call("lbCharacterInventory_DragDrop", null, drag);
            items.SelectedNode = items.Nodes.Find("shield", true)[0];
            d.Click("btnCharAssignObjects_Click");
            ListBox inventory = d.Get<ListBox>("lbCharacterInventory");
            Assert.Equal(new[] { "sword", "shield" }, inventory.Items.Cast<object>().Select(i => i.ToString()));
            inventory.SelectedIndex = 1;
            // Removing the second inventory entry sends that object nowhere, so only the first
            // comes back after reopening.
            d.Click("toolStripMenuItem6_Click");
            Assert.Equal(GameObject.LocationType.Nowhere, ((GameObject)Form1.TheGame.ObjectList[1]).locationtype);

            SaveCloseReopen();
            Character alice = (Character)Form1.TheGame.CharacterList[1];
            Assert.Equal(new object[] { "Queen Alice", "A tall woman.", Player.Gender.Female, ((Room)Form1.TheGame.RoomList[1]).UniqueID.ToString(), true, "face.png" },
                new object[] { alice.CharnameOverride, alice.Description, alice.CharGender, alice.CurrentRoom, alice.bAllowInventoryInteraction, alice.CharPortrait });
            Pick("Alice");
            Assert.Equal("Queen Alice", d.Get<TextBox>("tbCharacterNameOverride").Text);
            Assert.True(d.Get<RadioButton>("rbCharFemale").Checked);
            Assert.Equal("face.png", d.Get<ComboBox>("cbCharPortName").SelectedItem);
            Assert.Equal("sword", d.Get<ListBox>("lbCharacterInventory").Items.Cast<object>().Single().ToString());
        }

        [Fact]
        public void CharacterPropertiesStayInStepAndTheActionEditorFollowsTheSelection()
        {
            Add("bAddCharacter_Click", "Bob", "Alice");
            // The first click has no name and the third repeats "mood", giving the two messages
            // after the two name prompts. The one property added is then held by both characters,
            // each with "happy".
            d.Click("btnCharAddProperty_Click");
            Set<TextBox>("tbCharPropName", "mood");
            Set<TextBox>("tbCharPropValue", "happy");
            d.Click("btnCharAddProperty_Click");
            Set<TextBox>("tbCharPropName", "mood");
            d.Click("btnCharAddProperty_Click");
            Assert.StartsWith("Please fill in a valid property name", d.Shown[2]);
            Assert.StartsWith("Please select a unique property name.", d.Shown[3]);

            Pick("Alice");
            DataGridView props = d.Get<DataGridView>("dgvCharProperties");
            props.Rows[0].Selected = true;
            Set<TextBox>("tbCharPropValue", "grumpy");
            // Updating changes only the selected character's value, while deleting after a Yes
            // removes the property from every character.
            d.Click("btnCharUpdateProperty_Click");
            Assert.Equal(new[] { "happy", "grumpy" }, Chars.Select(c => c.CustomProperties.Single().Value));
            // The grid is filled again with no row selected: the buttons then do nothing.
            d.Click("btnCharUpdateProperty_Click");
            d.Click("btnCharDeleteProperty_Click");
            Assert.Equal(new[] { "happy", "grumpy" }, Chars.Select(c => c.CustomProperties.Single().Value));
            props.Rows[0].Selected = true;
            d.Answer(DialogResult.Yes);
            d.Click("btnCharDeleteProperty_Click");
            Assert.All(Chars, c => Assert.Empty(c.CustomProperties));

            ((Character)Form1.TheGame.CharacterList[0]).Actions.Add(new Rags.Action("Talk"));
            TreeView actions = d.Get<ActionControl>("CharacterActions").tvActionsConditions;
            Pick("Bob");
            Assert.Equal("Talk", actions.Nodes.Cast<TreeNode>().Single().Text);
            Pick("Alice");
            Assert.Empty(actions.Nodes);
        }

        [Fact]
        public void VariablesGetUniqueNamesUpToTheTrialLimitAndAreDeleted()
        {
            // The repeated "score" is refused, so five variables are stored and the extra click
            // hits the limit. Shown[2] is the duplicate message, after two name prompts.
            Add("btnAddVariable_Click", "score", "score", "a", "b", "c", "d");
            d.Click("btnAddVariable_Click");
            Assert.Equal(new[] { "score", "a", "b", "c", "d" }, Form1.TheGame.VariableList.Cast<GameVariable>().Select(v => v.varname));
            Assert.Equal("Sorry, that variable name is already in use.", d.Shown[2]);
            Assert.StartsWith("Sorry, you've reached the trial limit for variables.", d.Shown.Last());

            Var("b");
            d.Click("deleteToolStripMenuItem_Click");
            Assert.Empty(d.Get<TreeView>("tvVariables").Nodes.Find("b", true));
            Assert.Equal(4, Form1.TheGame.VariableList.Count);
        }

        [Fact]
        public void ScalarVariablesWithLimitsCommentsAndPropertiesComeBackAfterSaveAndReopen()
        {
            Add("btnAddVariable_Click", "score", "name", "when");
            SaveAs();
            Var("score");
            d.Get<CheckBox>("cbVarEnforceLimits").Checked = true;
            // "1x" is not a number and "1e999" overflows a double, so both are refused. "0" and
            // "[v:score]" are accepted, giving exactly two messages after the three name prompts
            // and the save dialog.
            Assert.False(Validate("tbMinValue", "1x"));
            Assert.False(Validate("tbMinValue", "1e999"));
            Assert.True(Validate("tbMinValue", "0"));
            Assert.True(Validate("tbInitialValue", "12"));
            Assert.True(Validate("tbMaxValue", "[v:score]"));
            // The initial box accepts "[v:score]", yet after reopening the stored number is still
            // 12.
            Assert.True(Validate("tbInitialValue", "[v:score]"));
            Assert.Equal(Enumerable.Repeat("You must enter a valid numeric value here.", 2), d.Shown.Skip(4));
            Type("tbVarComments", "Points so far.");
            Set<TextBox>("tbVarPropName", "unit");
            Set<TextBox>("tbVarPropValue", "cm");
            // The property is added to all three variables with "cm"; the update then changes only
            // the selected variable's value to "points".
            d.Click("btnVarAddProperty_Click");
            d.Get<DataGridView>("dgvVarProperties").Rows[0].Selected = true;
            Set<TextBox>("tbVarPropValue", "points");
            d.Click("btnVarUpdateProperty_Click");
            Var("name");
            d.Get<RadioButton>("rbVarTextType").Checked = true;
            Type("rtVarInitialVal", "Hero");
            Var("when");
            d.Get<RadioButton>("rbVarDateTime").Checked = true;
            DateTime when = new DateTime(2027, 1, 11, 5, 4, 13);
            // Setting the picker's value and running its Leave handler stores the date on the
            // variable.
            d.Get<DateTimePicker>("dtVarInitialVal").Value = when;
            d.Click("dtVarInitialVal_Leave");

            SaveCloseReopen();
            GameVariable score = Var("score");
            Assert.Equal(new object[] { GameVariable.VarType.Number, 12.0, true, "0", "[v:score]", "Points so far." },
                new object[] { score.vartype, score.dNumType, score.bEnforceRestrictions, score.dMin, score.dMax, score.VarComment });
            Assert.Equal(new[] { "points", "cm", "cm" }, Form1.TheGame.VariableList.Cast<GameVariable>().Select(v => v.CustomProperties.Single().Value));
            Assert.Equal("[v:score]", d.Get<TextBox>("tbMaxValue").Text);
            Assert.Equal(new object[] { GameVariable.VarType.Text, "Hero" }, new object[] { Var("name").vartype, Var("name").sString });
            Assert.Equal(when, Var("when").dtDateTime);
            Assert.True(d.Get<RadioButton>("rbVarDateTime").Checked);
        }

        [Fact]
        public void ArrayItemsAreAddedUpdatedRemovedReorderedAndATypeSwitchAsksFirst()
        {
            Add("btnAddVariable_Click", "items");
            GameVariable items = Var("items");
            d.Get<RadioButton>("rbTextArray").Checked = true;
            foreach (string item in new[] { "lamp", "rope", "key", "junk" })
            {
                Set<RichTextBox>("rtVarInitialVal", item);
                // Each click appends the text box contents, giving lamp, rope, key, junk. "rope"
                // is then replaced and "junk" removed, leaving lamp, long rope, key before the
                // drag.
                d.Click("btnAddArrayItem_Click");
            }
            ListBox list = d.Get<ListBox>("lbArrayItems");
            list.SelectedIndex = 1;
            Set<RichTextBox>("rtVarInitialVal", "long rope");
            d.Click("btnUpdateArrayItem_Click");
            list.SelectedIndex = 3;
            d.Click("btnRemoveArrayItem_Click");
            // Mono moves the selection with the mouse while dragging; the item picked up moves.
            d.Set("iArrayDragIndex", 2);
            list.SelectedIndex = 0;
            d.Call("lbArrayItems_DragDrop", null, Drop("lbVarArray", list, list.GetItemRectangle(0)));
            // Moving "key" from index 2 onto item 0 gives key, lamp, long rope. The list shows
            // each entry as its index padded to three digits, then " : " and the text.
            Assert.Equal(new object[] { "key", "lamp", "long rope" }, items.VarArray.Cast<object>());
            Assert.Equal("000 : key", list.Items[0]);

            // Switching array type asks first. No keeps the text array and its 3 items; Yes
            // switches and clears it. Each switch shows the warning once.
            d.Answer(DialogResult.No);
            d.Get<RadioButton>("rbNumberArray").Checked = true;
            Assert.Equal(new object[] { GameVariable.VarType.TextArray, 3 }, new object[] { items.vartype, items.VarArray.Count });
            d.Answer(DialogResult.Yes);
            d.Get<RadioButton>("rbNumberArray").Checked = true;
            Assert.Equal(new object[] { GameVariable.VarType.NumberArray, 0 }, new object[] { items.vartype, items.VarArray.Count });
            Assert.All(d.Shown.Skip(1), s => Assert.StartsWith("Warning, this will clear out your current array.", s));
        }

        [Fact]
        public void GridArraysTakeTheWidthStoreEditsInsertAndDeleteRowsAndComeBack()
        {
            Add("btnAddVariable_Click", "grid");
            SaveAs();
            GameVariable grid = Var("grid");
            d.Get<RadioButton>("rbNumberArray").Checked = true;
            CheckBox multi = d.Get<CheckBox>("cbVarMultiDimensional");
            // The width dialog is not answered, so the box turns itself off again. The second try
            // is answered with width 2, which sets the grid's two columns.
            multi.Checked = true;
            Assert.False(multi.Checked);
            d.Answer(DialogResult.OK, f => ((GetDimensionWidthFrm)f).udWidth.Value = 2);
            multi.Checked = true;
            DataGridView cells = d.Get<DataGridView>("dgvMultiDimensional");
            Assert.Equal(2, cells.ColumnCount);
            cells[0, 0].Value = "1";
            // "x" in a number grid is refused and defaulted, so the first row is stored as "1,0".
            // The later message in Shown comes from this.
            cells[1, 0].Value = "x";
            // Typed into the first cell of the new row as a user's keystrokes reach the grid.
            cells.CurrentCell = cells[0, 1];
            cells.BeginEdit(false);
            cells.EditingControl.Text = "3";
            cells.EndEdit();
            cells[1, 1].Value = "4";
            Assert.Equal(new[] { "GetDimensionWidthFrm", "GetDimensionWidthFrm", "You have entered an invalid numeric value.  It has been defaulted." }, d.Shown.Skip(2));
            // Joins each stored row's cells with "," and the rows with ";", so an empty row shows
            // as ",".
            Func<string> rows = () => string.Join(";", grid.VarArray.Cast<ArrayList>().Select(r => string.Join(",", r.Cast<string>())));
            Assert.Equal("1,0;3,4", rows());

            // Insert Row from the context menu opened on a cell of the second row.
            cells.ClearSelection();
            cells.CurrentCell = cells[0, 0];
            // The Opening handler uses the cursor to find the row under it. A row inserted there
            // goes before the second row, giving "1,0;,;3,4".
            Cursor.Position = cells.PointToScreen(cells.GetCellDisplayRectangle(0, 1, false).Location + new Size(2, 2));
            d.Call("cmDgvMultiDim_Opening", null, new CancelEventArgs());
            d.Click("insertRowToolStripMenuItem_Click");
            Assert.Equal("1,0;,;3,4", rows());
            // Opened below the rows, the menu leaves no row selected and Insert Row does nothing.
            Cursor.Position = cells.PointToScreen(new Point(2, cells.Height - 2));
            d.Call("cmDgvMultiDim_Opening", null, new CancelEventArgs());
            d.Click("insertRowToolStripMenuItem_Click");
            Assert.Equal("1,0;,;3,4", rows());
            cells.ClearSelection();
            cells.Rows[0].Selected = true;
            // Deleting the first row leaves ",;3,4"; typing "5" into its first cell then gives
            // "5,;3,4", the value expected after reopening.
            d.Click("deleteRowToolStripMenuItem_Click");
            cells[0, 0].Value = "5";

            SaveCloseReopen();
            grid = Var("grid");
            Assert.Equal("5,;3,4", rows());
            Assert.True(d.Get<CheckBox>("cbVarMultiDimensional").Checked);
            Assert.Equal("4", d.Get<DataGridView>("dgvMultiDimensional")[1, 1].Value);
        }

        [Fact]
        public void VariableGroupsAreAddedNestedFilledRemovedAndComeBack()
        {
            Add("btnAddVariable_Click", "score", "name");
            TreeView tree = d.Get<TreeView>("tvVariables");
            // With no node selected, the new group goes at the top level. Its name prompt is
            // answered with "Stats", and the message after it with OK.
            tree.SelectedNode = null;
            d.Answer(DialogResult.OK, f => ((GetNameFrm)f).txtEntry.Text = "Stats").Answer(DialogResult.OK);
            // An unsaved game is saved before a group is added, so the save dialog is queued here
            // to answer that prompt.
            SaveAs(false);
            d.Click("toolStripMenuItem13_Click");
            Add("toolStripMenuItem13_Click", "Inner", "Gone");
            Assert.Equal(new[] { "GetNameFrm", "The game will now be saved to create your item repository.", "DialogForm" }, d.Shown.Skip(2).Take(3));

            foreach (string[] move in new[] { new[] { "Inner", "Stats" }, new[] { "score", "Inner" } })
            {
                // "Inner" is dropped on "Stats" and then "score" on "Inner", nesting the variable
                // two groups deep.
                Var(move[0]);
                d.Call("tvVariables_DragDrop", null, Drop("tvVariables", tree, tree.Nodes.Find(move[1], true)[0].Bounds));
            }
            Var("Gone");
            d.Answer(DialogResult.Yes);
            // Deleting the group "Gone" is confirmed with Yes; the first variable's group is still
            // "Inner".
            d.Click("toolStripMenuItem14_Click");
            Assert.Equal("Inner", ((GameVariable)Form1.TheGame.VariableList[0]).GroupName);

            SaveCloseReopen();
            tree = d.Get<TreeView>("tvVariables");
            // At the top level, only the ungrouped variable and the group "Stats" remain.
            Assert.Equal(new[] { "name", "Stats" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("Stats\\Inner\\score", tree.Nodes.Find("score", true)[0].FullPath);

            // A group dropped on a group two levels below it: that group moves up to take its place.
            Var("Inner");
            Add("toolStripMenuItem13_Click", "Deep");
            // The tree is expanded so the nested node "Deep" has bounds to drop onto.
            tree.ExpandAll();
            Var("Stats");
            d.Call("tvVariables_DragDrop", null, Drop("tvVariables", tree, tree.Nodes.Find("Deep", true)[0].Bounds));
            Assert.Equal("Deep\\Stats\\Inner\\score", tree.Nodes.Find("score", true)[0].FullPath);
        }

        [Fact]
        public void DesignerClosesWithUntouchedNumberBoxesAndAGridShown()
        {
            Add("btnAddVariable_Click", "count", "grid");
            GameVariable grid = Var("grid");
            // The array row is added straight to the variable, so the grid has data to show when
            // the variable is selected again.
            grid.vartype = GameVariable.VarType.NumberArray;
            grid.VarArray.Add(new ArrayList { "1" });
            Var("count");
            Var("grid");
            // The minimum box is emptied, but its validation handlers never run before the form
            // closes.
            Set<TextBox>("tbMinValue", "");
            d.Answer(DialogResult.No);
            // No is the answer to the save question. The form must close and be disposed with only
            // the two name prompts and that question shown.
            d.Form.Close();
            Assert.True(d.Form.IsDisposed);
            Assert.Equal(new[] { "GetNameFrm", "GetNameFrm", "Would you like to save any changes before exiting?" }, d.Shown);
        }
    }
}
