/*
 * Checks the game's rule helpers on the Sample game. These cover resolving and validating text
 * tokens, reporting commands and conditions whose rooms, objects, characters or variables were
 * removed, and swapping one id for another inside an action. They also cover pairing and repairing
 * room exits, removing an object from one room, loading quick commands from the profile and
 * restoring the defaults, filling pickers while some types are hidden, searching command parts,
 * and writing JSON for web export. The two tests that touch static lists or the profile file clear
 * them again.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Rags;
using Xunit;

namespace Rags.Tests
{
    public class RuleTests : TestBase
    {
        [Fact]
        public void TextReplacementsResolveDesignTimeTokensAndKeepPlayTimeOnes()
        {
            Game g = Sample();
            Room yard = (Room)g.RoomList[1];
            // The tokens are separated by bars so the result can be checked position by position.
            string text = "[v:n]|[v:scores]|[v:when]|[len(grid)]|[playername]|[male/female]|[boy/girl]|[room.cp:Smell]|[player.cp:mood]|[room.name]|[turns]";
            // Traced for Yard: [v:n] gives 2.5, the number array scores joins as 1.5, 2, and the
            // date variable prints in a long format. [playername] gives Ann, and the female player
            // picks female and girl. Yard's Smell is fresh, and the property Mood answers
            // [player.cp:mood] despite the case. [turns] is a play-time token and stays as
            // written.
            Assert.Equal("2.5|1.5, 2|Thursday, January, 02 2020 03:04:05 PM|10|Ann|female|girl|fresh|calm|Yard|[turns]", g.PerformTextReplacements(text, yard, ""));
            Assert.StartsWith("2.5|1.5, 2|", g.PerformTextReplacements(text, null, ""));
            // With no room given, the room property takes Hall's value dusty, while [room.name] is
            // left unresolved.
            Assert.EndsWith("|dusty|calm|[room.name]|[turns]", g.PerformTextReplacements(text, null, ""));
            g.ThePlayer.PlayerGender = Player.Gender.Other;
            // A player of gender Other gets the male form.
            Assert.Equal("male", g.PerformTextReplacements("[male/female]", null, ""));

            g.bTurnOffNotifications = true;
            // Every token of the sample text, plus [item.id] and [exit.destname], passes
            // validation and gives an empty string.
            Assert.Equal("", g.ValidateText(text + "[item.id][exit.destname]"));
            // Two warnings, one per line: the unknown variable gone, and a character property
            // Smell, which no character in Sample has. [room.cp:Smell] passes.
            string warnings = g.ValidateText("[v:gone] ok [char.cp:Smell] [room.cp:Smell]");
            Assert.Equal(2, warnings.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.Contains("[v:gone]", warnings);
            Assert.Contains("[char.cp:Smell]", warnings);
        }

        [Fact]
        public void CommandAndConditionCheckReportsEachVanishedReference()
        {
            Game g = Sample();
            Rags.Action a = new Rags.Action("check");
            // Part2 is the id of the void room, which is not in RoomList; the reports expect no
            // complaint about it.
            a.Commands.Add(new Command { CmdType = Command.CommandType.MoveCharacterToRoom, Part1 = "Bob", Part2 = Room.VoidRoomGuid.ToString() });
            a.Commands.Add(new Command { CmdType = Command.CommandType.SetVariable, Part1 = "n", Part2 = "Bob" });
            // DisplayText names nothing, so it adds nothing to the report.
            a.Commands.Add(new Command { CmdType = Command.CommandType.DisplayText, Part1 = "nothing to check" });
            a.Conditions.Add(new Condition { CondType = Condition.ConditionType.ObjectInRoom, Part1 = ((GameObject)g.ObjectList[0]).UniqueIdentifier.ToString(), Part2 = ((Room)g.RoomList[1]).UniqueID.ToString() });
            g.ThePlayer.Actions.Add(a);
            // With everything present, the check returns an empty string.
            Assert.Equal("", g.ValidateCommandsAndConditions());

            // Removes Yard, the key, Bob and variable n, which is index 2 of scores, grid, n and
            // when.
            g.RoomList.RemoveAt(1);
            g.ObjectList.Clear();
            g.CharacterList.Clear();
            g.VariableList.RemoveAt(2);
            string report = g.ValidateCommandsAndConditions();
            Assert.EndsWith("\r\n", report);
            // Four lines: the condition loses both its object and its room, the move loses Bob,
            // and SetVariable loses n. Each line names the owner, the action and the part.
            Assert.Equal(4, report.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.Contains("Player, action check, condition ObjectInRoom: the room ", report);
            Assert.Contains("Player, action check, command SetVariable: the variable n no longer exists.", report);
        }

        [Fact]
        public void RefactorActionRepointsOnlyPartsHoldingTheOldId()
        {
            Game g = Sample();
            Guid oldId = Guid.NewGuid(), newId = Guid.NewGuid();
            Rags.Action a = new Rags.Action("a");
            // Part1 holds the old id in upper case and Part2 holds the old id with a suffix. Only
            // whole values are compared, with case ignored, so Part1 is replaced and Part2 is
            // kept.
            a.Commands.Add(new Command { CmdType = Command.CommandType.MoveObjectToRoom, Part1 = oldId.ToString().ToUpper(), Part2 = oldId + "x" });
            a.Conditions.Add(new Condition { CondType = Condition.ConditionType.ObjectOpen, Part1 = oldId.ToString() });
            g.RefactorAction(ref a, oldId.ToString(), newId.ToString());
            Assert.Equal(newId.ToString(), ((Command)a.Commands[0]).Part1);
            Assert.Equal(oldId + "x", ((Command)a.Commands[0]).Part2);
            Assert.Equal(newId.ToString(), ((Condition)a.Conditions[0]).Part1);
        }

        [Fact]
        public void ExitsPairUpAndRepairToTwelve()
        {
            // For every direction, its opposite differs from it, and taking the opposite twice
            // returns the starting direction.
            foreach (Exit.Directions d in Enum.GetValues(typeof(Exit.Directions)))
            {
                Assert.NotEqual(d, Exit.GetOppositeDir(d));
                Assert.Equal(d, Exit.GetOppositeDir(Exit.GetOppositeDir(d)));
            }
            Assert.Equal(Exit.Directions.SouthWest, Exit.GetOppositeDir(Exit.Directions.NorthEast));
            Assert.Equal(Exit.Directions.SouthEast, Exit.GetOppositeDir(Exit.Directions.NorthWest));

            Room room = new Room();
            Exit north = room.GetExit(Exit.Directions.North);
            // The room is left with its original North exit and a duplicate North. FixExits must
            // bring it to 12 exits, keep the first North object, and create the missing exits, Out
            // included, with the right direction.
            room.Exits.Clear();
            room.Exits.Add(north);
            room.Exits.Add(new Exit { Direction = Exit.Directions.North });
            room.FixExits();
            Assert.Equal(12, room.Exits.Count);
            Assert.Same(north, room.GetExit(Exit.Directions.North));
            Assert.Equal(Exit.Directions.Out, room.GetExit(Exit.Directions.Out).Direction);
        }

        [Fact]
        public void RemoveRoomObjectTakesOnlyThatRoomsObject()
        {
            Game g = Sample();
            // A second object also named key, but in Yard; removing key from Hall must not touch
            // it.
            GameObject inYard = new GameObject { name = "key", locationtype = GameObject.LocationType.Room, locationname = ((Room)g.RoomList[1]).UniqueID.ToString() };
            g.ObjectList.Add(inYard);
            g.RemoveRoomObject(Hall(g).UniqueID, "key");
            Assert.Equal(GameObject.LocationType.Nowhere, ((GameObject)g.ObjectList[0]).locationtype);
            Assert.Equal(GameObject.LocationType.Room, inYard.locationtype);
            // A lookup by an id given in upper case still finds the object.
            Assert.Same(inYard, g.GetObjectByID(inYard.UniqueIdentifier.ToString().ToUpper()));
        }

        [Fact]
        public void QuickCommandsComeFromTheProfileAndRestoreInPlace()
        {
            // This folder is under APPDATA, which TestBase redirects, so the real profile is
            // untouched.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "QuickCommands.bin");
            // A profile file with one custom entry, which a new Game loads. The file is deleted
            // right after so that later Games fall back to the defaults.
            using (FileStream fs = new FileStream(file, FileMode.Create))
            {
                new BinaryFormatter().Serialize(fs, new ArrayList { new QuickMenuItem { Name = "Mine" } });
            }
            ArrayList commands = new Game().QuickCommands;
            File.Delete(file);
            Assert.Equal("Mine", ((QuickMenuItem)commands[0]).ToString());

            ArrayList same = commands;
            // RestoreDefaults refills the list it is given: the same instance comes back and the
            // custom entry is gone. The second entry is Take, for carryable objects only, and the
            // count equals what a Game builds without the profile file.
            Game.RestoreDefaults(ref commands);
            Assert.Same(same, commands);
            Assert.DoesNotContain(commands.ToArray(), c => ((QuickMenuItem)c).Name == "Mine");
            QuickMenuItem take = (QuickMenuItem)commands.ToArray()[1];
            Assert.True(take.Name == "Take" && take.bObjects && take.bCarryable && !take.bCharacters);
            Assert.Equal(commands.Count, new Game().QuickCommands.Count);
        }

        [Fact]
        public void PickersHonourTheFilterAndSearchLooksAtUsedParts()
        {
            ComboBox combo = new ComboBox();
            // Hidden is static, so the finally block clears it for the other tests.
            Command.Hidden.Add(Command.CommandType.DisplayText);
            Condition.Hidden.Add(Condition.ConditionType.ExitActive);
            try
            {
                // With the filter on, the hidden DisplayText is left out: 10 items against 11
                // without the filter. The counts show that each call empties the combo before
                // filling it.
                Command.PopulateComboWithCommands(combo, true);
                Assert.DoesNotContain(Command.CommandType.DisplayText, combo.Items.Cast<object>());
                Assert.Equal(10, combo.Items.Count);
                Command.PopulateComboWithCommands(combo, false);
                Assert.Equal(11, combo.Items.Count);
                // With ExitActive hidden, 8 conditions remain and PlayerInRoom comes first.
                Condition.PopulateComboWithConditions(combo, true);
                Assert.Equal(Condition.ConditionType.PlayerInRoom, combo.Items[0]);
                Assert.Equal(8, combo.Items.Count);
            }
            finally
            {
                Command.Hidden.Clear();
                Condition.Hidden.Clear();
            }

            // ContainsValue matches a case-insensitive substring of the parts a type uses. cell
            // finds Cellar, but ghost in Part3, which MovePlayer does not use, is not found, and
            // an empty search matches nothing.
            Command move = new Command { CmdType = Command.CommandType.MovePlayer, Part1 = "Cellar", Part3 = "ghost" };
            Assert.True(move.ContainsValue("cell"));
            Assert.False(move.ContainsValue("ghost"));
            Assert.False(move.ContainsValue(""));
            Assert.True(new Condition { CondType = Condition.ConditionType.VariableEquals, Part2 = "Gold" }.ContainsValue("gold"));
        }

        [Fact]
        public void WebExportDataIsEscapedAndNamesTheStartingRoom()
        {
            Game g = Sample();
            string player = g.ThePlayer.GetJSData();
            // The player JSON starts with Name, then StartingRoom as the Room's id.
            Assert.StartsWith("{\"Name\":\"Ann\",\"StartingRoom\":\"" + Hall(g).UniqueID + "\"", player);
            // Double quotes are escaped with a backslash, while <, > and & pass through unchanged.
            Assert.Contains("\"SDesc\":\"big <hall> & \\\"more\\\"\"", Hall(g).GetJSData());
            // The text array grid comes out as nested JSON arrays, one per row.
            Assert.Contains("\"VarArray\":[[\"a\",\"b\"],[\"c\",\"d\"]]", ((GameVariable)g.VariableList[1]).GetJSData());
            g.ThePlayer.StartingRoom = null;
            // With no starting room, the field is an empty string.
            Assert.Contains("\"StartingRoom\":\"\"", g.ThePlayer.GetJSData());
        }
    }
}
