using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    // The jobs that reach the stand-ins: the maker's servers (through the proxy, as http_proxy does for the
    // designer) and the web player files.
    [Collection("Designer statics")]
    public class StandInTests
    {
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

        // RegistrationForm.btnRegister_Click shows a MessageBox on every path, so this makes the form's
        // WebClient call and reads the answer the way the form does.
        [Fact]
        public void RegistrationIsRefused()
        {
            string answer = WithServer("2.4.0.0", () =>
            {
                using (var client = new WebClient())
                    return Encoding.UTF8.GetString(client.UploadValues("http://gamemaker.example/RagsIPN4.php",
                        new NameValueCollection { { "key", "ABC-123" }, { "email", "me@mail.example" }, { "id", "00:11:22:33:44:55" } }));
            });
            string[] colResponse = answer.Split(',');
            Assert.Equal(0, Convert.ToInt32(colResponse[0].Substring(colResponse[0].IndexOf(":") + 1)));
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
            flag.SetValue(null, false);
            WithServer(announced, () => typeof(Form1).GetMethod("CheckForUpdates", Private).Invoke(null, new object[] { null }));
            Assert.Equal(expected, (bool)flag.GetValue(null));
        }

        static readonly string[] Images = "300px-Compass_Rose_UD 300px-Compass_Rose_English_North North South East West NorthWest NorthEast SouthWest SouthEast".Split(' ');
        static readonly string[] Scripts = ("Action Characters Check Command Condition CustomProperty EnhancedInputData Exit jquery-1.5.1.min modernizr-2.0.6 " +
            "objects Player RagsImage Room StatusBarItem testing TextHandler Timer Utilities Variable").Split(' ');

        static string Node(string args)
        {
            var info = new ProcessStartInfo("node", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process node = Process.Start(info))
            {
                string output = node.StandardOutput.ReadToEnd() + node.StandardError.ReadToEnd();
                node.WaitForExit();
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
                    game.OpeningMessage = "Say \"hi\".\r\nIt's dark.";
                    var hall = new Room { Name = "Hall", SDesc = "a \"grand\" hall", Description = "Dust\\ and\r\nechoes." };
                    game.RoomList.Add(hall);
                    game.RoomList.Add(new Room { Name = "Cellar's end" });
                    game.ThePlayer.Name = "Hero";
                    game.ThePlayer.StartingRoom = hall;
                    Directory.CreateDirectory(folder);
                    d.Get<System.Windows.Forms.FolderBrowserDialog>("folderBrowserDialog").SelectedPath = folder;
                    d.Answer(System.Windows.Forms.DialogResult.OK);
                    d.Click("saveToWebFormatToolStripMenuItem_Click");
                }
                foreach (string file in Images.Select(n => "images/" + n + ".png").Concat(Scripts.Select(n => "js/" + n + ".js")).Concat(new[] { "css/style.css", "css/html5reset.css" }))
                {
                    Assert.True(new FileInfo(Path.Combine(folder, file)).Length > 0, file);
                }
                // Every image the page links is there under that name (file names are case sensitive here).
                foreach (Match link in Regex.Matches(File.ReadAllText(Path.Combine(folder, "Two Rooms.html")), "src=\"(images/[^\"]+)\""))
                {
                    Assert.True(File.Exists(Path.Combine(folder, link.Groups[1].Value)), link.Groups[1].Value);
                }
                string gameJs = Path.Combine(folder, "js", "Game.js");
                Node("--check \"" + gameJs + "\"");
                string run = Path.Combine(folder, "run.js");
                File.WriteAllText(run, "for (const n of ['Game', 'Room', 'Player', 'RagsImage', 'Characters', 'objects', 'Variable', 'Timer', 'StatusBarItem'])" +
                    " require('vm').runInThisContext(require('fs').readFileSync(__dirname + '/js/' + n + '.js', 'utf8'));" +
                    " const g = SetupGameData(); console.log(JSON.stringify([g.Title, g.OpeningMessage, g.Rooms.map(r => r.Name), g.Player.Name, g.Rooms[0].SDesc, g.Rooms[0].Description]));");
                Assert.Equal(@"[""Two Rooms"",""Say \""hi\"".<br>It's dark."",[""Hall"",""Cellar's end""],""Hero"",""a \""grand\"" hall"",""Dust\\ and\r\nechoes.""]",
                    Node("\"" + run + "\""));
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
