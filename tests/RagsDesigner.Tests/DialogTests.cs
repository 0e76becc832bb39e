/*
 * Opens single designer dialogs on their own, without Form1. Each test sets the process-wide
 * statics a dialog reads, fills the dialog's controls (found by type or by text), presses a
 * button, and then checks the statics, the config file, the game or the database the dialog
 * changed. Find walks the control tree, and Click shows the form before pressing. Each test that
 * changes Form1.TheGame, Form1.ObjectLibrary, the auto-save statics or Game.DBName saves them
 * first and puts them back in a finally block, so a failing assertion still hands the next test
 * the same state.
 */
using System;
using System.Collections;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    // Form1.TheGame, Game.DBName and %APPDATA% are process-wide: classes that change them share this collection.
    [Collection("Designer statics")]
    public class DialogTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. It moves ApplicationData into a fixed
        /// folder under the temp path, so the config file the auto-save test writes never lands in
        /// the real profile.
        /// </summary>
        static DialogTests()
        {
            // On Mono %APPDATA% is $XDG_CONFIG_HOME, read on every call.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "rags-dialogtests"));
        }

        /// <summary>
        /// Searches depth first and returns the first T in Controls order, checking a control
        /// before its children. A null match accepts any T, and the result is null when nothing
        /// fits. For example, Find&lt;CheckBox&gt;(frm) finds whichever check box comes first, so
        /// callers that pass no match rely on the dialog holding just one.
        /// </summary>
        private static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T;
                if (found != null && (match == null || match(found)))
                    return found;
                // Recurses into every child, not only into the ones that are not T, so a matching
                // control nested inside a non-matching one is still found.
                found = Find(c, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        // PerformClick only clicks a visible button, so the form is shown modeless.
        private static void Click(Form form, string text)
        {
            form.Show();
            // If no button carries that exact text, Find returns null and the call throws
            // NullReferenceException, which fails the test at this point.
            Find<Button>(form, b => b.Text == text).PerformClick();
        }

        [Fact]
        public void AutoSaveOkSetsSettingsAndWritesThemBesideTheDisplaySettings()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");
            // The folder may not exist yet, because the static constructor only points the
            // variable at it.
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "RagsConfig.xml");
            // The display section is written first, with a value the dialog has nothing to do
            // with, so the test can show that saving auto-save settings keeps the rest of the
            // file. Auto-save starts at False and 5.
            File.WriteAllText(file, "<Configuration><DesignerDisplaySettings><Setting Name=\"DesignerWindowState\" Value=\"Maximized\" /></DesignerDisplaySettings>"
                + "<DesignerAutoSaveSettings><Setting Name=\"UseAutoSave\" Value=\"False\" /><Setting Name=\"Minutes\" Value=\"5\" /></DesignerAutoSaveSettings></Configuration>");
            // These are statics, so their values are kept here and restored in the finally block
            // whatever the assertions do.
            bool use = Form1.bUseAutoSave;
            int minutes = Form1.iAutoSaveMinutes;
            try
            {
                Form1.bUseAutoSave = false;
                using (AutoSaveSettingsFrm frm = new AutoSaveSettingsFrm())
                {
                    Find<CheckBox>(frm).Checked = true;
                    Find<NumericUpDown>(frm).Value = 12;
                    Click(frm, "OK");
                    Assert.Equal(DialogResult.OK, frm.DialogResult);
                }
                Assert.True(Form1.bUseAutoSave);
                Assert.Equal(12, Form1.iAutoSaveMinutes);
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                // Single proves that the save replaced the existing DesignerAutoSaveSettings
                // element rather than appending a second one beside it.
                Assert.Single(doc.SelectNodes("Configuration/DesignerAutoSaveSettings").Cast<XmlNode>());
                Assert.True(Convert.ToBoolean(doc.SelectSingleNode("Configuration/DesignerAutoSaveSettings/Setting[@Name='UseAutoSave']/@Value").Value));
                Assert.Equal(12, Convert.ToInt32(doc.SelectSingleNode("Configuration/DesignerAutoSaveSettings/Setting[@Name='Minutes']/@Value").Value));
                // The display setting written before the dialog opened must still be there after
                // the save.
                Assert.Equal("Maximized", doc.SelectSingleNode("Configuration/DesignerDisplaySettings/Setting[@Name='DesignerWindowState']/@Value").Value);
            }
            finally
            {
                Form1.bUseAutoSave = use;
                Form1.iAutoSaveMinutes = minutes;
            }
        }

        /// <summary>
        /// Fills the list box with one RoomComboItem per object, in library order, so list index i
        /// names Form1.ObjectLibrary[i]. The caller owns the form and disposes it.
        /// </summary>
        private static ObjectLibrarySelection OpenLibrary(params GameObject[] library)
        {
            Form1.ObjectLibrary = new ArrayList(library);
            ObjectLibrarySelection frm = new ObjectLibrarySelection();
            foreach (GameObject obj in Form1.ObjectLibrary)
                frm.lbLibraryItems.Items.Add(new RoomComboItem(obj.UniqueIdentifier, obj.name));
            return frm;
        }

        [Fact]
        public void LibraryAddsCopiesWithNewIdsWhoseActionsPointAtTheCopy()
        {
            GameObject lamp = new GameObject { name = "lamp" };
            Rags.Action take = new Rags.Action("take");
            // The command stores the lamp's own id as text, so the test can see whether a copy
            // gets its commands pointed at the copy's new id.
            take.Commands.Add(new Command { CmdType = Command.CommandType.MoveObjectToPlayer, Part1 = lamp.UniqueIdentifier.ToString() });
            lamp.Actions.Add(take);
            GameObject sword = new GameObject { name = "sword" };
            Game saved = Form1.TheGame;
            ArrayList library = Form1.ObjectLibrary;
            try
            {
                // A fresh game, so the Assert.Single below can only find the copy just added.
                Form1.TheGame = new Game();
                using (ObjectLibrarySelection frm = OpenLibrary(lamp, sword))
                {
                    frm.lbLibraryItems.SetSelected(0, true);
                    Click(frm, "Add to game");
                }
                GameObject copy = (GameObject)Assert.Single(Form1.TheGame.ObjectList);
                Assert.Equal("lamp", copy.name);
                Assert.NotEqual(lamp.UniqueIdentifier, copy.UniqueIdentifier);
                // The copied command now holds the copy's id, while the next assertion shows the
                // library lamp's command still holds the old one; the action list was therefore
                // duplicated, not shared.
                Assert.Equal(copy.UniqueIdentifier.ToString(), ((Command)((Rags.Action)copy.Actions[0]).Commands[0]).Part1);
                Assert.Equal(lamp.UniqueIdentifier.ToString(), ((Command)take.Commands[0]).Part1);
                // Adding to the game leaves both library entries in place.
                Assert.Equal(2, Form1.ObjectLibrary.Count);
            }
            finally
            {
                Form1.TheGame = saved;
                Form1.ObjectLibrary = library;
            }
        }

        [Fact]
        public void LibraryDeleteRemovesOnlyTheSelectedEntries()
        {
            GameObject lamp = new GameObject { name = "lamp" }, sword = new GameObject { name = "sword" };
            ArrayList library = Form1.ObjectLibrary;
            try
            {
                using (ObjectLibrarySelection frm = OpenLibrary(lamp, sword))
                {
                    // Index 1 is the sword, because OpenLibrary keeps the order lamp, sword.
                    frm.lbLibraryItems.SetSelected(1, true);
                    Click(frm, "Delete from library");
                    Assert.Equal(new[] { "lamp" }, frm.lbLibraryItems.Items.Cast<object>().Select(i => i.ToString()));
                }
                // Same, not Equal: the entry left behind must be the very lamp instance passed in.
                Assert.Same(lamp, Assert.Single(Form1.ObjectLibrary));
            }
            finally
            {
                Form1.ObjectLibrary = library;
            }
        }

        /// <summary>
        /// Reads the Data column of the Media row with the given name over the game's database
        /// connection, and returns the bytes of the first row the reader yields.
        /// </summary>
        private static byte[] StoredData(string name)
        {
            using (SqlCeCommand cmd = new SqlCeCommand("select Data from Media where Name=@Name", Game.GetDBConnection()))
            {
                cmd.Parameters.AddWithValue("@Name", name);
                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    return (byte[])reader["Data"];
                }
            }
        }

        [Fact]
        public void PictureQualityReencodesTheNamedPictureAsJpegAndStoresIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rags-pictest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string dbName = Game.DBName;
            Game saved = Form1.TheGame;
            try
            {
                Game game = new Game();
                Form1.TheGame = game;
                // The database file sits in the test's temp folder. Game.DBName was saved above
                // and is restored in the finally block.
                game.CreateDatabase(Path.Combine(dir, "game.sdf"));
                foreach (string name in new[] { "a.png", "b.png" })
                {
                    // Two identical 40 by 30 solid PNGs are written to disk and added to the
                    // picture list by name and path. The second one is there only to show that the
                    // dialog rewrites just the picture it was opened for.
                    using (Bitmap bmp = new Bitmap(40, 30))
                    {
                        using (Graphics g = Graphics.FromImage(bmp))
                            g.Clear(Color.SteelBlue);
                        bmp.Save(Path.Combine(dir, name), ImageFormat.Png);
                    }
                    game.PictureList.Add(new GamePicture(name, Path.Combine(dir, name)));
                }
                // A snapshot of b.png's stored bytes, taken before the dialog, to compare with
                // afterwards.
                byte[] before = StoredData("b.png");
                using (PictureAdjustFrm frm = new PictureAdjustFrm(ref game.PictureList, "a.png"))
                {
                    // The first NumericUpDown in the dialog is set to 20 before pressing OK.
                    Find<NumericUpDown>(frm).Value = 20;
                    Click(frm, "OK");
                }
                byte[] after = StoredData("a.png");
                // FF D8 is the JPEG start-of-image marker, so the stored bytes are now a JPEG
                // rather than the original PNG.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, after.Take(2));
                // The in-memory image in the picture list is re-encoded as well, not only the
                // stored row.
                Assert.Equal(ImageFormat.Jpeg.Guid, ((GamePicture)game.PictureList[0]).TheImage.RawFormat.Guid);
                // The other picture is left byte for byte as it was.
                Assert.Equal(before, StoredData("b.png"));
            }
            finally
            {
                Form1.TheGame = saved;
                Game.DBName = dbName;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MapPlacesNeighboursByExitDirectionWithoutOverlap()
        {
            // Five rooms: Hall goes east to Kitchen, Kitchen goes north to Pantry, and Hall goes
            // up to Attic, all active. Hall's west exit to Shed is linked but inactive.
            Game game = new Game();
            Room hall = new Room { Name = "Hall" }, kitchen = new Room { Name = "Kitchen" }, pantry = new Room { Name = "Pantry" };
            Room attic = new Room { Name = "Attic" }, shed = new Room { Name = "Shed" };
            game.RoomList.AddRange(new[] { hall, kitchen, pantry, attic, shed });
            Action<Room, Exit.Directions, Room, bool> link = (from, dir, to, active) =>
            {
                // An exit points at its destination through the room's UniqueID as text.
                from.GetExit(dir).DestinationRoom = to.UniqueID.ToString();
                from.GetExit(dir).bActive = active;
            };
            link(hall, Exit.Directions.East, kitchen, true);
            link(kitchen, Exit.Directions.North, pantry, true);
            link(hall, Exit.Directions.Up, attic, true);
            link(hall, Exit.Directions.West, shed, false);
            using (MapFrm frm = new MapFrm(ref game))
            {
                // Each room is drawn as a Label whose text is the room name, and its Bounds give
                // the room's position on the map.
                Func<string, Rectangle> box = name => Find<Label>(frm, l => l.Text == name).Bounds;
                // Kitchen, east of Hall, shares Hall's row and lies to its right. Pantry, north of
                // Kitchen, shares Kitchen's column and lies above it.
                Assert.Equal(box("Hall").Top, box("Kitchen").Top);
                Assert.True(box("Kitchen").Left > box("Hall").Left);
                Assert.Equal(box("Kitchen").Left, box("Pantry").Left);
                Assert.True(box("Pantry").Top < box("Kitchen").Top);
                // Shed, reached only through the inactive west exit, is still expected below Hall.
                Assert.True(box("Shed").Top > box("Hall").Top);
                Rectangle[] all = game.RoomList.Cast<Room>().Select(r => box(r.Name)).ToArray();
                // Every rectangle intersects itself, so a count above one means a room box
                // overlaps another room's box.
                Assert.DoesNotContain(all, a => all.Count(b => a.IntersectsWith(b)) > 1);
            }
        }
    }
}
