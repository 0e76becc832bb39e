/*
 * Sets up the sandbox that every test class inherits. A static constructor points the profile and
 * temp environment variables at a folder made for this run, each test instance gets its own
 * subfolder and clears Game.DBName, and Dispose releases the static shared connection. Because
 * Game keeps its database name and connection in static fields, the assembly attribute runs the
 * tests one at a time. Sample builds the small game used throughout, and Export turns a game into
 * the XML string that the tests compare for equality.
 */
using System;
using System.Collections;
using System.IO;
using Rags;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rags.Tests
{
    /// <summary>Points %APPDATA% (Mono: XDG_CONFIG_HOME) and the temp folder at a folder of the test run; each test gets its own folder and no database.</summary>
    public abstract class TestBase : IDisposable
    {
        /// <summary>
        /// One folder per test run under the real temp folder. The field initializer runs before
        /// the static constructor body redirects TEMP.
        /// </summary>
        protected static readonly string Root = Path.Combine(Path.GetTempPath(), "rags-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own subfolder.
        /// </summary>
        protected readonly string Dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));

        static TestBase()
        {
            // Both the Mono and the Windows variable names are set, so either runtime finds the
            // redirected folders. Only tmp is created here; tests create config when they need it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("APPDATA", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(Root, "tmp"));
            Environment.SetEnvironmentVariable("TEMP", Path.Combine(Root, "tmp"));
            Directory.CreateDirectory(Path.Combine(Root, "tmp"));
            // The whole run folder is removed when the app domain unloads.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(Root, true);
        }

        protected TestBase()
        {
            Directory.CreateDirectory(Dir);
            // Each test starts with no database named.
            Game.DBName = string.Empty;
        }

        public void Dispose()
        {
            // The shared connection is disposed and dropped after each test, so the next test
            // starts without it.
            Game.TheCon?.Dispose();
            Game.TheCon = null;
            Game.DBName = string.Empty;
        }

        protected static Room Hall(Game g)
        {
            // Sample adds Hall first.
            return (Room)g.RoomList[0];
        }

        /// <summary>Two rooms joined north-south, an object with an action, a character, four kinds of variable, a timer, a status bar item and a player.</summary>
        protected static Game Sample()
        {
            // The password is stored as a hash of pw, which DatabaseTests verifies after loading.
            Game g = new Game { Title = "Test", OpeningMessage = "Hi\r\nthere", bPasswordProtected = true, GamePassword = EncDec.ComputeHash("pw", "SHA1", null), SortOrderInventory = Game.SortOrder.Descending };
            g.LayeredClothingZones.Add("Torso");
            g.RoomGroups.Add("Inside");
            Room hall = new Room { Name = "Hall", SDesc = "big <hall> & \"more\"", Group = "Inside" };
            Room yard = new Room { Name = "Yard" };
            // Only Hall's north exit is made active; Yard's south exit gets a destination but is
            // otherwise left as created.
            hall.GetExit(Exit.Directions.North).DestinationRoom = yard.UniqueID.ToString();
            hall.GetExit(Exit.Directions.North).bActive = true;
            yard.GetExit(Exit.Directions.South).DestinationRoom = hall.UniqueID.ToString();
            // Both rooms have Smell with different values, which the text replacement tests use to
            // tell which room was consulted.
            hall.CustomProperties.Add(new CustomProperty("Smell", "dusty"));
            yard.CustomProperties.Add(new CustomProperty("Smell", "fresh"));
            g.RoomList.AddRange(new[] { hall, yard });
            GameObject key = new GameObject { name = "key", locationtype = GameObject.LocationType.Room, locationname = hall.UniqueID.ToString(), GroupName = "Tools", dWeight = 0.1, bCarryable = true };
            key.LayeredZoneLevels.Add("Torso:1");
            Action use = new Action("Use");
            use.Conditions.Add(new Condition { CondType = Condition.ConditionType.PlayerInRoom, Part1 = hall.UniqueID.ToString() });
            use.Commands.Add(new Command { CmdType = Command.CommandType.MoveObjectToPlayer, Part1 = key.UniqueIdentifier.ToString() });
            key.Actions.Add(use);
            g.ObjectList.Add(key);
            // Bob is placed in Yard by id.
            g.CharacterList.Add(new Character("Bob") { CurrentRoom = yard.UniqueID.ToString(), CharGender = Player.Gender.Other });
            GameVariable scores = new GameVariable("scores") { vartype = GameVariable.VarType.NumberArray, GroupName = "Stats" };
            scores.VarArray.AddRange(new[] { 1.5, 2.0 });
            GameVariable grid = new GameVariable("grid") { vartype = GameVariable.VarType.TextArray };
            grid.VarArray.Add(new ArrayList { "a", "b" });
            grid.VarArray.Add(new ArrayList { "c", "d" });
            // The order matters: the tests reach grid at index 1 and n at index 2.
            g.VariableList.AddRange(new[] { scores, grid, new GameVariable("n") { dNumType = 2.5 }, new GameVariable("when") { vartype = GameVariable.VarType.DateTime, dtDateTime = new DateTime(2020, 1, 2, 15, 4, 5) } });
            g.TimerList.Add(new Timer { Name = "tick", TType = Timer.TimerType.RunOnDemand, Length = 3, LiveTimer = true, TimerSeconds = 7 });
            g.StatusBarItems.Add(new StatusBarItem { Name = "score", Text = "[v:n]", Width = 50 });
            g.ThePlayer.Name = "Ann";
            // StartingRoom holds the Room object itself, and the tests use Assert.Same to check
            // that loading ties it to the loaded Hall.
            g.ThePlayer.StartingRoom = hall;
            g.ThePlayer.PlayerGender = Player.Gender.Female;
            g.ThePlayer.CustomProperties.Add(new CustomProperty("Mood", "calm"));
            return g;
        }

        protected static string Export(Game g)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                StreamWriter sw = new StreamWriter(ms);
                // All eight flags of GetXMLData are true. The writer is flushed before the bytes
                // are read, and the UTF-8 text is what the tests compare.
                g.GetXMLData(ref sw, true, true, true, true, true, true, true, true);
                sw.Flush();
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
