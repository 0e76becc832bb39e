using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Rags;

[assembly: InternalsVisibleTo("RagsDesigner.Tests")]

namespace RagsDesigner
{
    /// <summary>
    /// Edits the actions of one owner (room, object, character, timer, player or quick command): actions are the
    /// top-level nodes, their conditions and commands the child nodes.
    /// </summary>
    public class ActionControl : UserControl
    {
        public enum PageType { object_, character, room, player, timer, QuickCommand }

        public TreeView tvActionsConditions;
        public ComboBox cbCommandStep1;
        public ComboBox cbConditionStep1;
        internal ComboBox[] cbConditionParts;
        internal ComboBox[] cbCommandParts;
        private ToolTip toolTip;
        private PageType pageType;
        private Game game;
        private string objectName = string.Empty;

        public ActionControl()
        {
            InitializeComponent();
        }

        public void SetPageType(PageType type)
        {
            pageType = type;
        }

        public void SetGame(ref Game theGame)
        {
            game = theGame;
            FillPickers();
        }

        public void SetObjectName(string name)
        {
            objectName = name ?? string.Empty;
        }

        public void RefreshActions()
        {
            FillPickers();
            BuildTree(null);
        }

        private ArrayList GetActions()
        {
            if (game == null)
            {
                return null;
            }
            switch (pageType)
            {
                case PageType.player:
                    return game.ThePlayer.Actions;
                case PageType.room:
                    Guid id;
                    return Guid.TryParse(objectName, out id) ? game.GetRoomByID(id)?.Actions : null;
                case PageType.object_:
                    return game.GetObjectByID(objectName)?.Actions;
                case PageType.character:
                    foreach (Character character in game.CharacterList)
                    {
                        if (character.Charname == objectName) return character.Actions;
                    }
                    break;
                case PageType.timer:
                    foreach (Rags.Timer timer in game.TimerList)
                    {
                        if (timer.Name == objectName) return timer.Actions;
                    }
                    break;
                case PageType.QuickCommand:
                    foreach (QuickMenuItem item in game.QuickCommands)
                    {
                        if (item.UniqueID.ToString() == objectName) return item.Actions;
                    }
                    break;
            }
            return null;
        }

        private void BuildTree(object select)
        {
            tvActionsConditions.BeginUpdate();
            tvActionsConditions.Nodes.Clear();
            ArrayList actions = GetActions();
            if (actions != null)
            {
                foreach (Rags.Action action in actions)
                {
                    TreeNode node = tvActionsConditions.Nodes.Add(action.Name);
                    node.Tag = action;
                    foreach (Condition condition in action.Conditions)
                    {
                        node.Nodes.Add(new TreeNode("Condition: " + condition.CondType + Describe(Condition.PartsOf(condition.CondType), condition.Part1, condition.Part2, condition.Part3)) { Tag = condition });
                    }
                    foreach (Command command in action.Commands)
                    {
                        node.Nodes.Add(new TreeNode("Command: " + command.CmdType + Describe(Command.PartsOf(command.CmdType), command.Part1, command.Part2, command.Part3)) { Tag = command });
                    }
                }
            }
            tvActionsConditions.ExpandAll();
            tvActionsConditions.EndUpdate();
            foreach (TreeNode node in tvActionsConditions.Nodes)
            {
                if (node.Tag == select) tvActionsConditions.SelectedNode = node;
                foreach (TreeNode child in node.Nodes)
                {
                    if (child.Tag == select) tvActionsConditions.SelectedNode = child;
                }
            }
        }

        private string Describe(PartKind[] kinds, params string[] parts)
        {
            string[] shown = new string[kinds.Length];
            for (int i = 0; i < kinds.Length; i++)
            {
                Room room = kinds[i] == PartKind.Room && Guid.TryParse(parts[i], out Guid id) ? game.GetRoomByID(id) : null;
                GameObject gameObject = kinds[i] == PartKind.Object ? game.GetObjectByID(parts[i]) : null;
                shown[i] = room != null ? room.Name : gameObject != null ? gameObject.name : parts[i];
            }
            return kinds.Length == 0 ? string.Empty : " (" + string.Join(", ", shown) + ")";
        }

        private void FillPickers()
        {
            object command = cbCommandStep1.SelectedItem;
            object condition = cbConditionStep1.SelectedItem;
            Command.PopulateComboWithCommands(cbCommandStep1, true);
            Condition.PopulateComboWithConditions(cbConditionStep1, true);
            Select(cbCommandStep1, command);
            Select(cbConditionStep1, condition);
        }

        private static void Select(ComboBox combo, object item)
        {
            int index = item == null ? -1 : combo.Items.IndexOf(item);
            combo.SelectedIndex = index >= 0 ? index : Math.Min(0, combo.Items.Count - 1);
        }

        private void FillParts(ComboBox[] boxes, PartKind[] kinds)
        {
            for (int i = 0; i < boxes.Length; i++)
            {
                ComboBox box = boxes[i];
                box.Items.Clear();
                box.Text = string.Empty;
                bool used = kinds != null && i < kinds.Length;
                box.Visible = used;
                if (!used || game == null)
                {
                    continue;
                }
                toolTip.SetToolTip(box, kinds[i].ToString());
                switch (kinds[i])
                {
                    case PartKind.Room:
                        foreach (Room room in game.RoomList) box.Items.Add(new RoomComboItem(room.UniqueID, room.Name));
                        break;
                    case PartKind.Object:
                        foreach (GameObject gameObject in game.ObjectList) box.Items.Add(new RoomComboItem(gameObject.UniqueIdentifier, gameObject.name));
                        break;
                    case PartKind.Character:
                        foreach (Character character in game.CharacterList) box.Items.Add(character.Charname);
                        break;
                    case PartKind.Variable:
                        foreach (GameVariable variable in game.VariableList) box.Items.Add(variable.varname);
                        break;
                    case PartKind.Direction:
                        box.Items.AddRange(Enum.GetNames(typeof(Exit.Directions)));
                        break;
                    case PartKind.Bool:
                        box.Items.AddRange(new object[] { "True", "False" });
                        break;
                }
                if (box.Items.Count > 0) box.SelectedIndex = 0;
            }
        }

        /// <summary>The stored value: the id of a listed room or object, else the text as typed.</summary>
        private static string PartValue(ComboBox box)
        {
            object item = box.SelectedItem != null && box.SelectedItem.ToString() == box.Text ? box.SelectedItem : null;
            foreach (object candidate in box.Items)
            {
                if (item == null && candidate.ToString() == box.Text) item = candidate;
            }
            RoomComboItem comboItem = item as RoomComboItem;
            return comboItem != null ? comboItem.UniqueID.ToString() : box.Text;
        }

        /// <summary>The values of the used parts, or null while a room, object, character, variable, direction or
        /// true/false part is empty.</summary>
        private static string[] PartValues(ComboBox[] boxes, PartKind[] kinds)
        {
            string[] values = { string.Empty, string.Empty, string.Empty };
            for (int i = 0; i < kinds.Length; i++)
            {
                values[i] = PartValue(boxes[i]);
                if (values[i] == string.Empty && kinds[i] != PartKind.Text && kinds[i] != PartKind.Value) return null;
            }
            return values;
        }

        private Rags.Action SelectedAction()
        {
            TreeNode node = tvActionsConditions.SelectedNode;
            while (node != null && node.Parent != null) node = node.Parent;
            return node?.Tag as Rags.Action;
        }

        private void btnAddAction_Click(object sender, EventArgs e)
        {
            using (GetNameFrm frm = new GetNameFrm("Enter action name:"))
            {
                if (frm.ShowDialog() == DialogResult.OK && frm.txtEntry.Text.Trim() != string.Empty)
                {
                    AddAction(frm.txtEntry.Text.Trim());
                }
            }
        }

        internal void AddAction(string name)
        {
            ArrayList actions = GetActions();
            if (actions == null)
            {
                return;
            }
            Rags.Action action = new Rags.Action(name);
            actions.Add(action);
            BuildTree(action);
        }

        private void btnDeleteAction_Click(object sender, EventArgs e)
        {
            ArrayList actions = GetActions();
            Rags.Action action = SelectedAction();
            if (actions != null && action != null)
            {
                actions.Remove(action);
                BuildTree(null);
            }
        }

        internal void AddCondition()
        {
            Rags.Action action = SelectedAction();
            if (action == null || !(cbConditionStep1.SelectedItem is Condition.ConditionType))
            {
                return;
            }
            Condition condition = new Condition { CondType = (Condition.ConditionType)cbConditionStep1.SelectedItem };
            string[] values = PartValues(cbConditionParts, Condition.PartsOf(condition.CondType));
            if (values == null)
            {
                return;
            }
            condition.Part1 = values[0];
            condition.Part2 = values[1];
            condition.Part3 = values[2];
            action.Conditions.Add(condition);
            BuildTree(condition);
        }

        internal void AddCommand()
        {
            Rags.Action action = SelectedAction();
            if (action == null || !(cbCommandStep1.SelectedItem is Command.CommandType))
            {
                return;
            }
            Command command = new Command { CmdType = (Command.CommandType)cbCommandStep1.SelectedItem };
            string[] values = PartValues(cbCommandParts, Command.PartsOf(command.CmdType));
            if (values == null)
            {
                return;
            }
            command.Part1 = values[0];
            command.Part2 = values[1];
            command.Part3 = values[2];
            action.Commands.Add(command);
            BuildTree(command);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            TreeNode node = tvActionsConditions.SelectedNode;
            Rags.Action action = SelectedAction();
            if (node == null || action == null || node.Tag == action)
            {
                return;
            }
            action.Conditions.Remove(node.Tag);
            action.Commands.Remove(node.Tag);
            BuildTree(action);
        }

        private void InitializeComponent()
        {
            toolTip = new ToolTip();
            tvActionsConditions = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            cbConditionStep1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
            cbCommandStep1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
            cbConditionParts = new ComboBox[3];
            cbCommandParts = new ComboBox[3];
            for (int i = 0; i < 3; i++)
            {
                cbConditionParts[i] = new ComboBox { Width = 120, Visible = false };
                cbCommandParts[i] = new ComboBox { Width = 120, Visible = false };
            }
            cbConditionStep1.SelectedIndexChanged += (s, e) => FillParts(cbConditionParts, cbConditionStep1.SelectedItem is Condition.ConditionType ? Condition.PartsOf((Condition.ConditionType)cbConditionStep1.SelectedItem) : null);
            cbCommandStep1.SelectedIndexChanged += (s, e) => FillParts(cbCommandParts, cbCommandStep1.SelectedItem is Command.CommandType ? Command.PartsOf((Command.CommandType)cbCommandStep1.SelectedItem) : null);
            Button btnAddCondition = NewButton("Add Condition", (s, e) => AddCondition());
            Button btnAddCommand = NewButton("Add Command", (s, e) => AddCommand());
            Button btnDelete = NewButton("Delete Condition/Command", btnDelete_Click);
            Panel panel = new Panel { Dock = DockStyle.Bottom, Height = 96 };
            panel.Controls.Add(NewRow(btnAddCommand, cbCommandStep1, cbCommandParts));
            panel.Controls.Add(NewRow(btnAddCondition, cbConditionStep1, cbConditionParts));
            panel.Controls.Add(NewRow(NewButton("Add Action", btnAddAction_Click), NewButton("Delete Action", btnDeleteAction_Click), new Control[] { btnDelete }));
            Controls.Add(tvActionsConditions);
            Controls.Add(panel);
            Size = new System.Drawing.Size(640, 300);
        }

        private static FlowLayoutPanel NewRow(Control first, Control second, Control[] rest)
        {
            FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32, WrapContents = false };
            row.Controls.Add(first);
            row.Controls.Add(second);
            row.Controls.AddRange(rest);
            return row;
        }

        private static Button NewButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true, MinimumSize = new System.Drawing.Size(100, 0) };
            button.Click += click;
            return button;
        }
    }
}
