using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner.Tests
{
    /// <summary>
    /// The real Form1, shown under Xvfb with a fresh profile (%APPDATA% is $XDG_CONFIG_HOME on Mono), for job
    /// tests. Modal dialogs a job opens are answered in turn by the answers queued with Answer; a dialog with
    /// no answer left is cancelled, so no test waits on one. Shown lists what each dialog said.
    /// </summary>
    public sealed class Designer : IDisposable
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly Queue<KeyValuePair<DialogResult, Action<Form>>> answers = new Queue<KeyValuePair<DialogResult, Action<Form>>>();
        private readonly HashSet<Form> answered = new HashSet<Form>();
        public readonly List<string> Shown = new List<string>();
        public readonly string Profile = Path.Combine(Path.GetTempPath(), "rags-designer-" + Guid.NewGuid().ToString("N"));
        public readonly Form1 Form;

        public Designer()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Profile);
            Directory.CreateDirectory(Path.Combine(Profile, "Rags"));
            File.WriteAllText(Path.Combine(Profile, "Rags", "RagsConfig.xml"),
                "<Configuration><DesignerAutoSaveSettings><Setting Name=\"UseAutoSave\" Value=\"False\" /><Setting Name=\"Minutes\" Value=\"5\" /></DesignerAutoSaveSettings>" +
                "<DesignerDisplaySettings><Setting Name=\"NewGameMenuStartup\" Value=\"False\" /></DesignerDisplaySettings></Configuration>");
            Form1.TheGame = new Game();
            Game.DBName = string.Empty;
            timer.Tick += (s, e) => AnswerOpenDialogs();
            timer.Start();
            Form = new Form1();
            Form.Show();
            Application.DoEvents();
            // Form1_Load opens the first command-line argument as a game; under the test runner that is the test
            // assembly, which the designer refuses as unreadable. Start again from an empty game.
            Shown.Clear();
            Form1.TheGame = new Game();
            Game.DBName = string.Empty;
            Get<OpenFileDialog>("openGameFileDialog").FileName = string.Empty;
            Set("OpenedFile", string.Empty);
            Call("UpdateUIFromGame");
        }

        /// <summary>Queues the answer to the next modal dialog: fill runs on the dialog, then it closes with result.</summary>
        public Designer Answer(DialogResult result, Action<Form> fill = null)
        {
            answers.Enqueue(new KeyValuePair<DialogResult, Action<Form>>(result, fill));
            return this;
        }

        /// <summary>Queues an answer to a GetNameFrm: types text and presses OK.</summary>
        public Designer Name(string text)
        {
            return Answer(DialogResult.OK, f => ((GetNameFrm)f).txtEntry.Text = text);
        }

        public object Call(string method, params object[] args)
        {
            object result = typeof(Form1).GetMethods(Members).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(Form, args);
            Application.DoEvents();
            return result;
        }

        /// <summary>Runs an event handler of Form1 the way its control raises it.</summary>
        public void Click(string handler)
        {
            Call(handler, null, EventArgs.Empty);
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Form1).GetField(field, Members).GetValue(Form);
        }

        public void Set(string field, object value)
        {
            typeof(Form1).GetField(field, Members).SetValue(Form, value);
        }

        private void AnswerOpenDialogs()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal && !answered.Contains(x)).ToList())
            {
                answered.Add(f);
                FieldInfo text = f.GetType().GetField("msgbox_text", Members);
                Shown.Add(text != null ? (string)text.GetValue(f) : f.GetType().Name);
                KeyValuePair<DialogResult, Action<Form>> answer = answers.Count > 0 ? answers.Dequeue() : new KeyValuePair<DialogResult, Action<Form>>(DialogResult.Cancel, null);
                answer.Value?.Invoke(f);
                f.DialogResult = answer.Key;
            }
        }

        public void Dispose()
        {
            timer.Dispose();
            Form.Dispose();
            Game.DBName = string.Empty;
            if (Game.TheCon != null)
            {
                Game.TheCon.Dispose();
                Game.TheCon = null;
            }
            Directory.Delete(Profile, true);
        }
    }
}
