/*
 * Drives the designer's network jobs and its web export against a local HTTP server from
 * StandInServer.Server. During each call, WebRequest.DefaultWebProxy points at that server, so the
 * designer's requests go there. Modal dialogs are driven through d.Answer callbacks, which post
 * work onto the dialog's message loop and invoke its private button handlers by reflection before
 * closing it. The export test checks the written files and image links, and it runs the generated
 * scripts under node to compare the game data they rebuild.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    // The jobs that reach the stand-ins: the maker's servers (through the proxy, as http_proxy does for the
    // designer) and the web player files.
    [Collection("Designer statics")]
    public class StandInTests
    {
        /// <summary>
        /// The server runs on a background thread, so a thread left running never keeps the test
        /// process alive. The proxy is swapped in only for this call and is restored in finally
        /// even if the call throws; the server is stopped after that. Callers with no result return
        /// 0.
        /// </summary>
        static T WithServer<T>(string version, Func<T> call)
        {
            var server = new StandInServer.Server(version, 0);
            new Thread(server.Run) { IsBackground = true }.Start();
            IWebProxy saved = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", server.Port);
            try { return call(); }
            finally
            {
                WebRequest.DefaultWebProxy = saved;
                server.Stop();
            }
        }

        // Help > Register with the form's own buttons (run from the dialog's message loop, so their messages can be
        // answered too): Register shows the refusal and writes no lock file; Get A Key, with no browser to start,
        // ends in a message and the designer stays open.
        [Fact]
        public void RegistrationIsRefused()
        {
            using (var d = new Designer())
            {
                // None with a callback lets the form open and then BeginInvokes the button work
                // onto its message loop, so the messages those buttons raise are answered by the
                // three OK answers queued after it. Close runs in finally so the modal dialog
                // always returns.
                d.Answer(DialogResult.None, f => f.BeginInvoke((MethodInvoker)(() =>
                {
                    Func<string, TextBox> box = name => (TextBox)typeof(RegistrationForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                    box("tbEmail").Text = "me@mail.example";
                    box("tbKey").Text = "ABC-123";
                    try
                    {
                        foreach (string button in new[] { "btnRegister_Click", "btnGetAKey_Click" })
                            typeof(RegistrationForm).GetMethod(button, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { null, null });
                    }
                    finally { f.Close(); }
                }))).Answer(DialogResult.OK).Answer(DialogResult.OK).Answer(DialogResult.OK);
                WithServer("2.4.0.0", () => { d.Click("registerToolStripMenuItem_Click"); return 0; });
                // Four entries: the form itself, the refusal, the notice before the browser, and
                // one more message after it.
                Assert.Equal(4, d.Shown.Count);
                Assert.Equal("RegistrationForm", d.Shown[0]);
                Assert.StartsWith("I'm sorry, this key and email combination has not been registered.", d.Shown[1]);
                Assert.StartsWith("You will now be directed to the Rags registration page.", d.Shown[2]);
                // A refused key leaves no lock.lck in the profile's Rags folder.
                Assert.False(File.Exists(Path.Combine(d.Profile, "Rags", "lock.lck")));
            }
        }

        // Help > Rags Share: the game check's message first, then the dialog uploads the saved game.
        [Fact]
        public void ShareRunsTheGameCheckThenUploadsTheSavedGame()
        {
            string path = Path.Combine(Path.GetTempPath(), "share-" + Guid.NewGuid().ToString("N") + ".rag");
            try
            {
                using (var d = new Designer())
                {
                    // UpdateDatabase writes the new game into the file, so there is something on
                    // disk to upload.
                    Form1.TheGame.CreateDatabase(path);
                    Form1.TheGame.UpdateDatabase();
                    string result = null;
                    // OK answers the game-check message; the callback then clicks Share and reads
                    // tbResult before it closes the dialog.
                    d.Answer(DialogResult.OK).Answer(DialogResult.None, f => f.BeginInvoke((MethodInvoker)(() =>
                    {
                        typeof(RagsShare).GetMethod("btnShare_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { null, null });
                        result = ((TextBox)typeof(RagsShare).GetField("tbResult", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f)).Text;
                        f.Close();
                    })));
                    WithServer("2.4.0.0", () => { d.Click("ragsShareToolStripMenuItem_Click"); return 0; });
                    Assert.StartsWith("Current errors detected in your rags game:", d.Shown[0]);
                    Assert.Equal("RagsShare", d.Shown[1]);
                    // The expected text is built from the file's name and its length on disk, for
                    // example "Received share-<id>.rag (N bytes)".
                    Assert.Equal("Received " + Path.GetFileName(path) + " (" + new FileInfo(path).Length + " bytes)", result.Trim());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        // CheckForUpdates is private and static and runs from Form1_Load on a pool thread; the flag is read by
        // a timer that prompts with a MessageBox, so both are reached through reflection.
        [Theory]
        [InlineData("99.0.0.0", true)]
        [InlineData("1.0.0.0", false)]
        [InlineData("2.4.0.0", false)]
        public void UpdateFlagIsSetOnlyForANewerVersion(string announced, bool expected)
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
            FieldInfo flag = typeof(Form1).GetField("bUpdateAvailable", Private);
            // The flag is static and outlives each theory case, so it is reset to false first.
            flag.SetValue(null, false);
            WithServer(announced, () => typeof(Form1).GetMethod("CheckForUpdates", Private).Invoke(null, new object[] { null }));
            Assert.Equal(expected, (bool)flag.GetValue(null));
        }

        /// <summary>
        /// These are base names only; the export test expects them as images/&lt;name&gt;.png and
        /// js/&lt;name&gt;.js.
        /// </summary>
        static readonly string[] Images = "300px-Compass_Rose_UD 300px-Compass_Rose_English_North North South East West NorthWest NorthEast SouthWest SouthEast".Split(' ');
        static readonly string[] Scripts = ("Action Characters Check Command Condition CustomProperty EnhancedInputData Exit jquery-1.5.1.min modernizr-2.0.6 " +
            "objects Player RagsImage Room StatusBarItem testing TextHandler Timer Utilities Variable").Split(' ');

        static string Node(string args)
        {
            // Node has to be on the PATH. Output and error are both redirected and read before
            // WaitForExit.
            var info = new ProcessStartInfo("node", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process node = Process.Start(info))
            {
                string output = node.StandardOutput.ReadToEnd() + node.StandardError.ReadToEnd();
                node.WaitForExit();
                // A nonzero exit code fails the test, with node's combined output as the message;
                // the trimmed output is returned.
                Assert.True(node.ExitCode == 0, output);
                return output.Trim();
            }
        }

        // File > Save To Web Format through Form1's handler; Mono's FolderBrowserDialog is a modal form the harness answers.
        [Fact]
        public void WebExportOfTwoRoomsWritesEveryFileAndAGameScriptNodeRuns()
        {
            string folder = Path.Combine(Path.GetTempPath(), "webexport-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (Designer d = new Designer())
                {
                    Game game = Form1.TheGame;
                    game.Title = "Two Rooms";
                    // Quotes, CRLF, a lone LF, a backslash and apostrophes check how the export
                    // escapes text in the generated scripts.
                    game.OpeningMessage = "Say \"hi\".\r\nIt's dark.";
                    game.GameInformation = "Info line one\nLine 'two'";
                    var hall = new Room { Name = "Hall", SDesc = "a \"grand\" hall", Description = "Dust\\ and\r\nechoes." };
                    game.RoomList.Add(hall);
                    game.RoomList.Add(new Room { Name = "Cellar's end" });
                    game.ThePlayer.Name = "Hero";
                    game.ThePlayer.StartingRoom = hall;
                    Directory.CreateDirectory(folder);
                    // The dialog's path is preset and OK is queued, so the export writes into this
                    // folder.
                    d.Get<System.Windows.Forms.FolderBrowserDialog>("folderBrowserDialog").SelectedPath = folder;
                    d.Answer(System.Windows.Forms.DialogResult.OK);
                    d.Click("saveToWebFormatToolStripMenuItem_Click");
                }
                foreach (string file in Images.Select(n => "images/" + n + ".png").Concat(Scripts.Select(n => "js/" + n + ".js")).Concat(new[] { "css/style.css", "css/html5reset.css" }))
                {
                    // FileInfo.Length throws for a missing file, so an absent file fails with an
                    // exception and an empty one fails the assertion.
                    Assert.True(new FileInfo(Path.Combine(folder, file)).Length > 0, file);
                }
                // Every image the page links is there under that name (file names are case sensitive here).
                foreach (Match link in Regex.Matches(File.ReadAllText(Path.Combine(folder, "Two Rooms.html")), "src=\"(images/[^\"]+)\""))
                {
                    Assert.True(File.Exists(Path.Combine(folder, link.Groups[1].Value)), link.Groups[1].Value);
                }
                string gameJs = Path.Combine(folder, "js", "Game.js");
                // --check only parses Game.js without running it.
                Node("--check \"" + gameJs + "\"");
                string run = Path.Combine(folder, "run.js");
                // The scripts are run in one shared context and in this order, so later ones see
                // what earlier ones declared. SetupGameData then rebuilds the game, and its fields
                // are printed as JSON.
                File.WriteAllText(run, "for (const n of ['Game', 'Room', 'Player', 'RagsImage', 'Characters', 'objects', 'Variable', 'Timer', 'StatusBarItem'])" +
                    " require('vm').runInThisContext(require('fs').readFileSync(__dirname + '/js/' + n + '.js', 'utf8'));" +
                    " const g = SetupGameData(); console.log(JSON.stringify([g.Title, g.OpeningMessage, g.Rooms.map(r => r.Name), g.Player.Name, g.Rooms[0].SDesc, g.Rooms[0].Description, g.GameInformation]));");
                // Line breaks in the opening message and in the game information become <br>,
                // while the room description keeps its CRLF and backslash. Inside this verbatim
                // string, doubled quotes stand for one.
                Assert.Equal(@"[""Two Rooms"",""Say \""hi\"".<br>It's dark."",[""Hall"",""Cellar's end""],""Hero"",""a \""grand\"" hall"",""Dust\\ and\r\nechoes."",""Info line one<br>Line 'two'""]",
                    Node("\"" + run + "\""));
            }
            finally
            {
                // The folder is removed only if it was created, which covers a failure that came
                // before that step.
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
