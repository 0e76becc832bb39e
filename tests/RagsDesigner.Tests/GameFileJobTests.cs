/*
 * Runs whole designer jobs end to end through the Designer harness. Each test builds a Designer
 * with a fresh profile, queues answers in the order the job will open its modal dialogs, runs
 * Form1 handlers by name, and then checks controls, statics, the dialog texts in Shown, and the
 * files written. A file dialog needs its FileName set on Form1's dialog field, plus an answer that
 * presses the dialog's own button, before the click that opens it. Each test instance gets its own
 * temp folder holding castle.rag; Dispose reloads the application settings and deletes that
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    // Start, File menu, Game tab and the Tools that keep the game file and the designer's settings.
    [Collection("Designer statics")]
    public class GameFileJobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so every test gets its own empty folder.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gamefile-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Recomputed on every use, and always castle.rag inside this test's folder.
        /// </summary>
        private string file => Path.Combine(dir, "castle.rag");

        public void Dispose()
        {
            // Settings.Default is saved on exit; drop what the tests changed in it.
            ((ApplicationSettingsBase)typeof(Form1).Assembly.GetType("RagsDesigner.Properties.Settings").GetProperty("Default").GetValue(null)).Reload();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Yields every descendant of c in pre-order, each control followed by its own children.
        /// </summary>
        private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>
        /// First throws when no button has that text, which fails the test inside the harness's
        /// answer.
        /// </summary>
        private static void Press(Form f, string text) => All(f).OfType<Button>().First(b => b.Text == text).PerformClick();

        // Mono's file dialogs are modal forms: the answer puts the path in and presses the dialog's own button.
        private static void FileDialog(Designer d, string field, string path, string button)
        {
            // The path goes into the Form1 field the job will open. The queued answer presses the
            // dialog's button, for example Save or Open, and then sets OK.
            d.Get<FileDialog>(field).FileName = path;
            d.Answer(DialogResult.OK, f => Press(f, button));
        }

        private static void New(Designer d, Func<NewGameFrm, RadioButton> template)
        {
            // Queued before the click because the click opens NewGameFrm modally. In these tests
            // radioButton1 gives an empty game, radioButton2 a two-room game and radioButton3 the
            // four-room game.
            d.Answer(DialogResult.OK, f => template((NewGameFrm)f).Checked = true);
            d.Click("newToolStripMenuItem_Click");
        }

        private static void Type(Designer d, string box, string text, string leave)
        {
            // Sets the text and then runs the box's Leave handler, because the tests rely on that
            // handler to carry the text into the game.
            d.Get<TextBoxBase>(box).Text = text;
            d.Click(leave);
        }

        [Fact]
        public void StartRestoresWindowAndAutoSaveAndShowsTheNewGameDialogWhenAsked()
        {
            using (Designer d = new Designer())
            {
                string config = Path.Combine(d.Profile, "Rags", "RagsConfig.xml");
                File.WriteAllText(config, "<Configuration><DesignerDisplaySettings><Setting Name=\"DesignerLocation\" Value=\"{X=40,Y=30}\" />" +
                    "<Setting Name=\"DesignerSize\" Value=\"{Width=900, Height=640}\" /><Setting Name=\"NewGameMenuStartup\" Value=\"True\" /></DesignerDisplaySettings>" +
                    "<DesignerAutoSaveSettings><Setting Name=\"UseAutoSave\" Value=\"True\" /><Setting Name=\"Minutes\" Value=\"7\" /></DesignerAutoSaveSettings></Configuration>");
                // The config is rewritten after construction, so both loaders read these values
                // rather than the harness's defaults.
                d.Call("LoadWindowSettings");
                d.Call("LoadUserPreferences");
                Assert.Equal(new Point(40, 30), d.Form.Location);
                Assert.Equal(new Size(900, 640), d.Form.Size);
                System.Windows.Forms.Timer autoSave = d.Get<System.Windows.Forms.Timer>("autoSaveTimer");
                Assert.True(autoSave.Enabled);
                // Minutes times 60000 ms: 7 gives an interval of 420000.
                Assert.Equal(7 * 60000, autoSave.Interval);
                ToolStripMenuItem option = d.Get<ToolStripMenuItem>("displayNewGameDialogAtStartupToolStripMenuItem");
                Assert.True(option.Checked);

                d.Answer(DialogResult.OK, f => { ((NewGameFrm)f).radioButton3.Checked = true; ((NewGameFrm)f).checkBox1.Checked = false; });
                // With NewGameMenuStartup True, the Shown handler opens NewGameFrm, which is the
                // only dialog listed.
                d.Click("Form1_Shown");
                Assert.Equal(new[] { "NewGameFrm" }, d.Shown);
                Assert.Equal(4, d.Get<DataGridView>("dgvRoomList").Rows.Count);
                Assert.False(option.Checked);

                // Tools > Reset Window Positions: the next start no longer finds the layout.
                XmlDocument doc = new XmlDocument();
                // Saving before the reset shows the unticked option was written as False.
                d.Call("SaveDisplaySettings");
                doc.Load(config);
                Assert.Equal("False", doc.SelectSingleNode("//Setting[@Name='NewGameMenuStartup']/@Value").Value);
                // After the reset, a save leaves out DesignerLocation and DesignerSize but still
                // writes the auto-save settings.
                d.Click("resetWindowPositionsToolStripMenuItem_Click");
                d.Call("SaveDisplaySettings");
                doc.Load(config);
                Assert.Null(doc.SelectSingleNode("//Setting[@Name='DesignerLocation']"));
                Assert.Null(doc.SelectSingleNode("//Setting[@Name='DesignerSize']"));
                Assert.NotNull(doc.SelectSingleNode("//Setting[@Name='UseAutoSave']"));
            }
        }

        [Fact]
        public void NewBuildsTheFourRoomGameAndABlankGameForgetsTheFile()
        {
            using (Designer d = new Designer())
            {
                New(d, f => f.radioButton3);
                Game game = Form1.TheGame;
                Assert.Equal(new[] { "Beginning room", "Destination room", "Western room", "Eastern room" }, game.RoomList.Cast<Room>().Select(r => r.Name));
                Room hub = (Room)game.RoomList[1];
                // Destination room's west exit leads to Western room, and Eastern room's west exit
                // leads back to Destination room.
                Assert.Equal(((Room)game.RoomList[2]).UniqueID.ToString(), hub.GetExit(Exit.Directions.West).DestinationRoom);
                Assert.Equal(hub.UniqueID.ToString(), ((Room)game.RoomList[3]).GetExit(Exit.Directions.West).DestinationRoom);
                Assert.Same(game.RoomList[0], game.ThePlayer.StartingRoom);
                Assert.Equal(4, d.Get<DataGridView>("dgvRoomList").Rows.Count);
                Assert.Equal("Simple four room game", d.Get<TextBox>("txtGameTitle").Text);

                // The four-room game is first saved to a file, so the blank New after it has an
                // open file to forget.
                FileDialog(d, "saveGameFileDialog", file, "Save");
                d.Click("saveAsToolStripMenuItem_Click");
                New(d, f => f.radioButton1);
                Assert.Empty(Form1.TheGame.RoomList);
                Assert.Equal(0, d.Get<DataGridView>("dgvRoomList").Rows.Count);
                Assert.Equal("", d.Get<TextBox>("txtGameTitle").Text);
                // A blank game clears both the open file path and the database name.
                Assert.Equal("", d.Get<string>("OpenedFile"));
                Assert.Equal("", Game.DBName);
            }
        }

        [Fact]
        public void SaveWritesTheDatabaseKeepsABackupAndTheCompressedFileOpens()
        {
            using (Designer d = new Designer())
            {
                New(d, f => f.radioButton2);
                // First is saved through Save As and Second through plain Save. The .bak beside
                // the file then holds the earlier save, which is why opening file.bak gives First.
                Type(d, "txtGameTitle", "First", "txtGameTitle_Leave");
                FileDialog(d, "saveGameFileDialog", file, "Save");
                d.Click("saveAsToolStripMenuItem_Click");
                Assert.True(File.Exists(file));
                Type(d, "txtGameTitle", "Second", "txtGameTitle_Leave");
                d.Click("saveToolStripMenuItem_Click");
                // Only NewGameFrm and the Save As file dialog were shown; the plain Save opened
                // nothing.
                Assert.Equal(new[] { "NewGameFrm", "DialogForm" }, d.Shown);

                d.Call("OpenGame", file + ".bak");
                Assert.Equal("First", Form1.TheGame.Title);
                d.Call("OpenGame", file);
                Assert.Equal("Second", d.Get<TextBox>("txtGameTitle").Text);

                // The old backup is deleted so that its return proves the compress job writes one.
                File.Delete(file + ".bak");
                d.Click("compressGameFileToolStripMenuItem_Click");
                Assert.True(File.Exists(file + ".bak"));
                d.Call("OpenGame", file);
                Assert.Equal(2, d.Get<DataGridView>("dgvRoomList").Rows.Count);
                Assert.Equal("Second", Form1.TheGame.Title);
                // Still two entries: the opens and the compress showed no dialog.
                Assert.Equal(2, d.Shown.Count);

                // Save As onto the open game's own file saves it there.
                Type(d, "txtGameTitle", "Third", "txtGameTitle_Leave");
                // A fresh dialog with the open game's path preset. The first answer leaves
                // DialogResult None and posts the Save press through BeginInvoke, so the press
                // runs after the harness returns. The dialog it opens is then met on a later tick
                // by the next answer, Yes.
                d.Set("saveGameFileDialog", new SaveFileDialog { FileName = file });
                d.Answer(DialogResult.None, f => f.BeginInvoke((MethodInvoker)(() => Press(f, "Save")))).Answer(DialogResult.Yes);
                d.Click("saveAsToolStripMenuItem_Click");
                // Reading the file with a new Game confirms the title was written to it.
                Assert.Equal("Third", new Game(file).Title);

                // A save that cannot write the game (its file emptied meanwhile) says so and does not mark it saved.
                File.WriteAllText(file, "");
                // The window title is blanked so the assertion below can show that a failed save
                // does not set it again.
                d.Form.Text = "";
                d.Click("saveToolStripMenuItem_Click");
                // The error text begins with the path that could not be written.
                Assert.StartsWith("Error saving file " + file, d.Shown.Last());
                Assert.Equal("", d.Form.Text);
            }
        }

        [Fact]
        public void GameCheckRunsNowAndOnSaveAndTheTrialRefusesToSave()
        {
            using (Designer d = new Designer())
            {
                // The designer starts from an empty game, so the checker reports that there are no
                // rooms.
                d.Click("runGameCheckerNoToolStripMenuItem_Click");
                Assert.Contains("Rooms: You have no rooms in your game.", Assert.Single(d.Shown));
                New(d, f => f.radioButton2);
                d.Shown.Clear();
                d.Click("runGameCheckerNoToolStripMenuItem_Click");
                Assert.Equal("Current errors detected in your rags game:\r\nNo Serious Errors Detected.", Assert.Single(d.Shown));

                // With checking at save turned on and no starting room, Save As shows the
                // checker's report about the player.
                d.Get<ToolStripMenuItem>("runGameCheckerAtSaveToolStripMenuItem").Checked = true;
                Form1.TheGame.ThePlayer.StartingRoom = null;
                d.Shown.Clear();
                FileDialog(d, "saveGameFileDialog", file, "Save");
                d.Click("saveAsToolStripMenuItem_Click");
                Assert.Contains("Player: Your player has not been assigned a starting room.", d.Shown.Last());

                // Four extra rooms on top of the two-room template give six rooms, and the save is
                // then refused.
                for (int i = 0; i < 4; i++)
                {
                    Form1.TheGame.RoomList.Add(new Room { Name = "Extra " + i });
                }
                d.Click("saveToolStripMenuItem_Click");
                Assert.Equal("This game is in read only mode due to trial limitations.  Your changes can not be saved.", d.Shown.Last());
                d.Call("OpenGame", file);
                // The file still holds the two rooms from the earlier Save As, so nothing was
                // written.
                Assert.Equal(2, Form1.TheGame.RoomList.Count);
            }
        }

        [Fact]
        public void PasswordIsAskedThreeTimesAndWrongAnswersOpenNothing()
        {
            using (Designer d = new Designer())
            {
                New(d, f => f.radioButton2);
                d.Get<CheckBox>("cbPasswordProtected").Checked = true;
                // The password reaches the game only through the Leave handler.
                Type(d, "tbGamePassword", "secret", "tbGamePassword_Leave");
                FileDialog(d, "saveGameFileDialog", file, "Save");
                d.Click("saveAsToolStripMenuItem_Click");
            }
            // Mono shows a file dialog's form again on its next use, which the harness answers once: a second designer.
            using (Designer d = new Designer())
            {
                FileDialog(d, "openGameFileDialog", file, "Open");
                // Each wrong password is followed by an OK that dismisses the incorrect-password
                // message. The guesses are guess, Secret (wrong case) and an empty entry, and all
                // three are refused.
                d.Name("guess").Answer(DialogResult.OK).Name("Secret").Answer(DialogResult.OK).Name("").Answer(DialogResult.OK);
                d.Click("loadToolStripMenuItem_Click");
                Assert.Equal(3, d.Shown.Count(s => s == "Incorrect Password.  Please Try Again."));
                // After three failures the designer keeps its empty game.
                Assert.Empty(Form1.TheGame.RoomList);
                // The protected file is not the one a save now writes: Save asks for a file (cancelled here).
                d.Click("saveToolStripMenuItem_Click");
                // No answer is queued, so the file dialog that Save opens is cancelled.
                Assert.Equal("DialogForm", d.Shown.Last());

                // Queued before OpenGame, because opening the protected file asks for the password
                // first.
                d.Name("secret");
                d.Call("OpenGame", file);
                Assert.Equal(2, Form1.TheGame.RoomList.Count);
                Assert.True(d.Get<CheckBox>("cbPasswordProtected").Checked);
                Assert.Equal("secret", d.Get<TextBox>("tbGamePassword").Text);
            }
        }

        [Fact]
        public void OldFormatFileIsUpgradedToTheDatabaseFormat()
        {
            using (Designer d = new Designer())
            {
                // Builds an old-format file: a Game serialized with BinaryFormatter and encrypted
                // with Form1's sOldIV through EncDec.Encrypt.
                Game old = new Game { Title = "Old castle" };
                old.RoomList.Add(new Room { Name = "Keep" });
                MemoryStream data = new MemoryStream();
                new BinaryFormatter().Serialize(data, old);
                EncDec.Encrypt(data, file, d.Get<string>("sOldIV"));

                // OK accepts the upgrade notice that the first open shows.
                d.Answer(DialogResult.OK);
                d.Call("OpenGame", file);
                Assert.StartsWith("This game file must be updated to the new storage system.", Assert.Single(d.Shown));
                // The original file is kept beside the upgraded one with an .old extension.
                Assert.True(File.Exists(file + ".old"));
                d.Shown.Clear();
                // The second open shows nothing, because the file is already in the new format.
                d.Call("OpenGame", file);
                Assert.Empty(d.Shown);
                Assert.Equal("Old castle", d.Get<TextBox>("txtGameTitle").Text);
                Assert.Equal("Keep", d.Get<DataGridView>("dgvRoomList").Rows[0].Cells[0].Value);

                // An unreadable file leaves the open game open: an old-format file holding a type that is no
                // part of a game, or a file of another kind.
                string other = Path.Combine(dir, "other.rag");
                old.RoomGroups.Add(new Version(1, 2));
                data = new MemoryStream();
                new BinaryFormatter().Serialize(data, old);
                EncDec.Encrypt(data, other, d.Get<string>("sOldIV"));
                d.Call("OpenGame", other);
                File.WriteAllText(other, "Not a game");
                d.Call("OpenGame", other);
                Assert.Equal(Enumerable.Repeat("Sorry, This RAGS Game file is unreadable.", 2), d.Shown);
                // Saving after both failed opens still writes castle.rag, so the game opened
                // before them stayed open.
                Type(d, "txtGameTitle", "New castle", "txtGameTitle_Leave");
                d.Click("saveToolStripMenuItem_Click");
                Assert.Equal("New castle", new Game(file).Title);
            }
        }

        [Fact]
        public void GameTabSettingsComeBackAfterSaveAndReopen()
        {
            using (Designer d = new Designer())
            {
                string tune = Path.Combine(dir, "tune.mp3");
                // A three-byte .mp3 is added as a media entry, and LoadMediaList runs before the
                // combo selection below.
                File.WriteAllBytes(tune, new byte[] { 1, 2, 3 });
                // Save As comes first, so the Save at the end writes castle.rag without asking for
                // a path.
                FileDialog(d, "saveGameFileDialog", file, "Save");
                d.Click("saveAsToolStripMenuItem_Click");
                Form1.TheGame.PictureList.Add(new GamePicture("tune.mp3", tune));
                d.Call("LoadMediaList");

                Type(d, "txtGameTitle", "Castle", "txtGameTitle_Leave");
                Type(d, "txtGameOpening", "Welcome in.", "txtGameOpening_Leave");
                Type(d, "tbAuthorName", "Ann", "tbAuthorName_Leave");
                Type(d, "tbGameVersion", "1.2", "tbGameVersion_Leave");
                Type(d, "tbGameInformation", "About it", "tbGameInformation_Leave");
                // The font is preset on the dialog, and OK keeps it. After reopening, tbFont shows
                // it as DejaVu Serif 12.
                d.Get<FontDialog>("fontDialog").Font = new Font("DejaVu Serif", 12f);
                d.Answer(DialogResult.OK);
                d.Click("btnFont_Click");
                d.Get<ComboBox>("cbBackGroundMusic").SelectedItem = "tune.mp3";
                d.Get<CheckBox>("cbLoopMusic").Checked = true;
                // Each of these three check boxes is followed by its Leave handler. Loop music and
                // notifications are only ticked.
                foreach (string box in new[] { "cbHideMainPicDisplay", "cbUseInlineImages", "cbHidePortraitDisplay" })
                {
                    d.Get<CheckBox>(box).Checked = true;
                    d.Click(box + "_Leave");
                }
                d.Get<ComboBox>("cbSortOrderRoomItem").SelectedIndex = 1;
                d.Get<ComboBox>("cbSortOrderInventory").SelectedIndex = 2;
                d.Get<ComboBox>("cbSortOrderCharacters").SelectedIndex = 1;
                d.Get<CheckBox>("cbTurnOffNotifications").Checked = true;
                d.Click("saveToolStripMenuItem_Click");

                // A blank game before reopening, so every value checked below comes from the file.
                New(d, f => f.radioButton1);
                d.Call("OpenGame", file);
                Assert.Equal(new[] { "Castle", "Welcome in.", "Ann", "1.2", "About it", "DejaVu Serif 12" },
                    new[] { "txtGameTitle", "txtGameOpening", "tbAuthorName", "tbGameVersion", "tbGameInformation", "tbFont" }.Select(n => d.Get<TextBoxBase>(n).Text));
                Assert.Equal("tune.mp3", d.Get<ComboBox>("cbBackGroundMusic").SelectedItem);
                Assert.All(new[] { "cbLoopMusic", "cbHideMainPicDisplay", "cbUseInlineImages", "cbHidePortraitDisplay", "cbTurnOffNotifications" },
                    n => Assert.True(d.Get<CheckBox>(n).Checked, n));
                Assert.Equal(new[] { 1, 2, 1 }, new[] { "cbSortOrderRoomItem", "cbSortOrderInventory", "cbSortOrderCharacters" }.Select(n => d.Get<ComboBox>(n).SelectedIndex));
            }
        }

        [Fact]
        public void ExportedSectionsImportIntoABlankGame()
        {
            using (Designer d = new Designer())
            {
                string xml = Path.Combine(dir, "castle.xml");
                New(d, f => f.radioButton3);
                // The export selection dialog is answered with the player section unticked, and
                // then the file dialog opens.
                d.Answer(DialogResult.OK, f => ((ExportXMLSelectionFrm)f).cbPlayer.Checked = false);
                FileDialog(d, "exportXmlFileDialog", xml, "Save");
                d.Click("exportXMLToolStripMenuItem_Click");
                XmlDocument doc = new XmlDocument();
                doc.Load(xml);
                // Four room elements and no Player element are written.
                Assert.Equal(4, doc.SelectNodes("RAGSGAME/Rooms/*").Count);
                Assert.Null(doc.SelectSingleNode("RAGSGAME/Player"));

                New(d, f => f.radioButton1);
                FileDialog(d, "importXmlFileDialog", xml, "Open");
                d.Click("importXMLToolStripMenuItem_Click");
                Assert.Equal(new[] { "Beginning room", "Destination room", "Western room", "Eastern room" },
                    d.Get<DataGridView>("dgvRoomList").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                // The player section was not exported, so the imported game keeps an empty player
                // name.
                Assert.Equal("", Form1.TheGame.ThePlayer.Name);
            }
        }

        [Fact]
        public void AutoSaveTimerSavesTheGameItWasSetFor()
        {
            using (Designer d = new Designer())
            {
                New(d, f => f.radioButton2);
                FileDialog(d, "saveGameFileDialog", file, "Save");
                d.Click("saveAsToolStripMenuItem_Click");
                // The answer fills the auto-save dialog's single check box and single
                // NumericUpDown, then presses its OK itself.
                d.Answer(DialogResult.OK, f =>
                {
                    All(f).OfType<CheckBox>().Single().Checked = true;
                    All(f).OfType<NumericUpDown>().Single().Value = 3;
                    Press(f, "OK");
                });
                d.Click("autoSaveSettingsToolStripMenuItem_Click");
                System.Windows.Forms.Timer autoSave = d.Get<System.Windows.Forms.Timer>("autoSaveTimer");
                Assert.True(autoSave.Enabled);
                Assert.Equal(3 * 60000, autoSave.Interval);

                Type(d, "txtGameTitle", "Saved by the timer", "txtGameTitle_Leave");
                // The tick handler is run directly instead of waiting three minutes.
                d.Click("autoSaveTimer_Tick");
                // A blank game, then a reopen, so the title is read back from the file the tick
                // wrote.
                New(d, f => f.radioButton1);
                d.Call("OpenGame", file);
                Assert.Equal("Saved by the timer", Form1.TheGame.Title);
            }
        }

        [Fact]
        public void UpgradeNotificationIsAskedOnceFromTheTimer()
        {
            using (Designer d = new Designer())
            {
                // The private static flag is set through reflection, as if an update had been
                // found.
                typeof(Form1).GetField("bUpdateAvailable", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
                d.Answer(DialogResult.Yes);
                d.Click("updateCheckTimer_Tick");
                d.Click("updateCheckTimer_Tick");
                // Yes starts a browser; where none can be started the designer says so and stays open.
                Assert.Equal("There is a newer version of the Rags Suite available.  Would you like to update now?", d.Shown[0]);
                // The timer ticks twice but the question appears once. The second entry is the
                // message shown when Yes cannot start a browser.
                Assert.Equal(2, d.Shown.Count);
                Assert.False(d.Form.IsDisposed);
            }
        }

        [Fact]
        public void ExitAsksToSaveAndClosesOnlyWhenNotCancelled()
        {
            using (Designer d = new Designer())
            {
                New(d, f => f.radioButton2);
                FileDialog(d, "saveGameFileDialog", file, "Save");
                d.Click("saveAsToolStripMenuItem_Click");
                Type(d, "txtGameTitle", "Changed", "txtGameTitle_Leave");
                d.Shown.Clear();
                // Cancel to the save question leaves the designer open.
                d.Answer(DialogResult.Cancel);
                d.Click("exitToolStripMenuItem_Click");
                Assert.False(d.Form.IsDisposed);
                // Yes saves and then closes, and the file then holds the changed title.
                d.Answer(DialogResult.Yes);
                d.Click("exitToolStripMenuItem_Click");
                Assert.True(d.Form.IsDisposed);
                // The same question is asked on both exits.
                Assert.Equal(Enumerable.Repeat("Would you like to save any changes before exiting?", 2), d.Shown);
                Assert.Equal("Changed", new Game(file).Title);
            }
        }
    }
}
