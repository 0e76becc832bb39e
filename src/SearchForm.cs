/*
 * Searches every action in the loaded game for a piece of text and lets the user jump from a hit
 * to the matching place in the main designer window. The Search button serializes each room,
 * player, item, character and timer action to XML and does a case-insensitive substring match
 * against the text. Each hit becomes a row of owner type, owner name and "Action: <name>".
 * Selecting a row switches the main form's tabs, selects the owner, then selects the action node
 * and the first command or condition under it that contains the same search text. Because that
 * final step reads the text box again, editing the term between searching and clicking changes
 * which node gets picked.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Rags;

namespace RagsDesigner
{
    /// <summary>
    /// Small top-most window that holds a reference to the main form and drives that form's tabs,
    /// grids and trees from its own result grid.
    /// </summary>
    public class SearchForm : Form
    {

        /// <summary>
        /// Main form whose tab controls, owner lists and action controls are driven when a result
        /// row is selected.
        /// </summary>
        private Form1 tempparent;
        /// <summary>
        /// Builds the controls first, then keeps the main form so the selection handler can
        /// navigate it.
        /// </summary>
        public SearchForm(Form1 tempparent)
        {
            this.InitializeComponent();
            this.tempparent = tempparent;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Old results are cleared even when the connection check below fails, so a failed
            // search leaves an empty grid.
            this.dgResults.Rows.Clear();
            // When there is no connection nothing is searched and the grid stays empty.
            if (Game.GetDBConnection() != null)
            {
            	// Owners are scanned in a fixed order: rooms, player, items, characters, timers.
            	// Results appear in the grid in that same order.
            	foreach (Rags.Room room in Form1.TheGame.RoomList)
                {
                    foreach (Rags.Action action in room.Actions)
                    {
                        // A fresh builder per action keeps one action's XML from spilling into the
                        // next match test.
                        StringBuilder stringBuilder = new StringBuilder();
                        action.GetXMLData(ref stringBuilder);
                        // The match runs on the whole serialized XML, so text in element names or
                        // values can match, not only the action name. An empty search term matches
                        // every action, because IndexOf of an empty string returns 0. For example,
                        // "door" matches "<Name>Open Door</Name>" because case is ignored.
                        if (stringBuilder.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            xmlDocument.LoadXml(stringBuilder.ToString());
                            // The XPath is relative to the document, so it only finds Name
                            // elements directly under a root Action element. Any other shape
                            // leaves the label as "Unknown", and selecting that row later moves to
                            // the owner but selects no action.
                            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("Action/Name");
                            string resultText = "Unknown";
                            if (xmlNodeList.Count > 0)
                            {
                                resultText = "Action: " + xmlNodeList[0].InnerText;
                            }
                            // Column order is type, owner name, label. The selection handler reads
                            // cells 0, 1 and 2 in exactly that order.
                            this.dgResults.Rows.Add(new object[] { "Room", room.Name, resultText });
                        }
                    }
                }
                // The player has a single action list, so a fixed display name is used. The
                // selection handler never reads the name for Player rows.
                foreach (Rags.Action action in Form1.TheGame.ThePlayer.Actions)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    action.GetXMLData(ref stringBuilder);
                    if (stringBuilder.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(stringBuilder.ToString());
                        XmlNodeList xmlNodeList = xmlDocument.SelectNodes("Action/Name");
                        string resultText = "Unknown";
                        if (xmlNodeList.Count > 0)
                        {
                            resultText = "Action: " + xmlNodeList[0].InnerText;
                        }
                        this.dgResults.Rows.Add(new object[] { "Player", "Player Actions", resultText });
                    }
                }
                foreach (Rags.GameObject gameObject in Form1.TheGame.ObjectList)
                {
                    foreach (Rags.Action action in gameObject.Actions)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        action.GetXMLData(ref stringBuilder);
                        if (stringBuilder.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            xmlDocument.LoadXml(stringBuilder.ToString());
                            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("Action/Name");
                            string resultText = "Unknown";
                            if (xmlNodeList.Count > 0)
                            {
                                resultText = "Action: " + xmlNodeList[0].InnerText;
                            }
                            // Items are labelled "Item"; the selection handler branches on this
                            // exact string.
                            this.dgResults.Rows.Add(new object[] { "Item", gameObject.name, resultText });
                        }
                    }
                }
                foreach (Rags.Character character in Form1.TheGame.CharacterList)
                {
                    foreach (Rags.Action action in character.Actions)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        action.GetXMLData(ref stringBuilder);
                        if (stringBuilder.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            xmlDocument.LoadXml(stringBuilder.ToString());
                            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("Action/Name");
                            string resultText = "Unknown";
                            if (xmlNodeList.Count > 0)
                            {
                                resultText = "Action: " + xmlNodeList[0].InnerText;
                            }
                            this.dgResults.Rows.Add(new object[] { "Character", character.Charname, resultText });
                        }
                    }
                }
                foreach (Rags.Timer timer in Form1.TheGame.TimerList)
                {
                    foreach (Rags.Action action in timer.Actions)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        action.GetXMLData(ref stringBuilder);
                        if (stringBuilder.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            xmlDocument.LoadXml(stringBuilder.ToString());
                            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("Action/Name");
                            string resultText = "Unknown";
                            if (xmlNodeList.Count > 0)
                            {
                                resultText = "Action: " + xmlNodeList[0].InnerText;
                            }
                            this.dgResults.Rows.Add(new object[] { "Timer", timer.Name, resultText });
                        }
                    }
                }
                // Every source has been scanned by this point, so the method ends here.
                return;
            }
        }

        /// <summary>
        /// Fills the grid from a data reader instead of the in-memory game. Each row's "Data"
        /// column is parsed as action XML and labelled the same way as above. The owner name is
        /// taken from the column passed in.
        /// </summary>
        private void AddReaderResults(SqlCeDataReader reader, string objectType, string nameColumn)
        {
            while (reader.Read())
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(reader["Data"].ToString());
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes("Action/Name");
                string resultText = "Unknown";
                if (xmlNodeList.Count > 0)
                {
                    resultText = "Action: " + xmlNodeList[0].InnerText;
                }
                this.dgResults.Rows.Add(new object[] { objectType, reader[nameColumn], resultText });
            }
        }

        private void dgResults_SelectionChanged(object sender, EventArgs e)
        {
            // SelectedRows can be empty while the grid is being cleared or refilled, so the
            // handler exits early then.
            if (this.dgResults.SelectedRows.Count <= 0)
            {
                return;
            }
            int index = this.dgResults.SelectedRows[0].Index;
            if (index < 0)
            {
                return;
            }
            // Rows with no type value are ignored, so a blank row does not navigate anywhere.
            if (this.dgResults.Rows[index].Cells[0].Value != null)
            {
                string ownerType = this.dgResults.Rows[index].Cells[0].Value.ToString();
                string ownerName = this.dgResults.Rows[index].Cells[1].Value.ToString();
                string resultText = this.dgResults.Rows[index].Cells[2].Value.ToString();
                // The type string chooses which main-form tab, subtab, owner list and action
                // control to use. The strings must match the literals written by the search.
                if (ownerType != "Room")
                {
                    if (ownerType != "Item")
                    {
                        if (ownerType != "Character")
                        {
                            if (ownerType != "Player")
                            {
                                if (ownerType == "Timer")
                                {
                                    // Timer names are matched against column 1 of the timer grid,
                                    // whereas rooms and characters match against column 0.
                                    this.tempparent.tabControl1.SelectedIndex = 6;
                                    this.tempparent.tabControl5.SelectedIndex = 2;
                                    this.tempparent.dgvTimers.ClearSelection();
                                     // ClearSelection followed by breaking on the first equal name
                                     // means at most one owner row ends up selected. Duplicate
                                     // names resolve to the first one.
                                     foreach (DataGridViewRow dataGridViewRow in this.tempparent.dgvTimers.Rows)
                                    {
                                        if (dataGridViewRow.Cells[1].Value.ToString() == ownerName)
                                        {
                                            this.tempparent.dgvTimers.Rows[dataGridViewRow.Index].Selected = true;
                                            break;
                                        }
                                    }
                                    this.SelectAction(resultText, this.tempparent.TimerActions);
                                }
                            }
                            else
                            {
                                this.tempparent.tabControl1.SelectedIndex = 2;
                                this.tempparent.tabControl4.SelectedIndex = 2;
                                // The player has no owner list to select, so only the tabs change
                                // before the action is selected.
                                this.SelectAction(resultText, this.tempparent.PlayerActions);
                            }
                        }
                        else
                        {
                            this.tempparent.tabControl1.SelectedIndex = 4;
                            this.tempparent.tabControlCharData.SelectedIndex = 2;
                            this.tempparent.dgvCharacters.ClearSelection();
                            foreach (DataGridViewRow dataGridViewRow2 in this.tempparent.dgvCharacters.Rows)
                            {
                                if (dataGridViewRow2.Cells[0].Value.ToString() == ownerName)
                                {
                                    this.tempparent.dgvCharacters.Rows[dataGridViewRow2.Index].Selected = true;
                                    break;
                                }
                            }
                            this.SelectAction(resultText, this.tempparent.CharacterActions);
                        }
                    }
                    else
                    {
                        this.tempparent.tabControl1.SelectedIndex = 3;
                        this.tempparent.tabControl3.SelectedIndex = 3;
                        // Find with searchAllChildren true compares the key against each node's
                        // Name at every depth, not against its Text.
                        TreeNode[] array = this.tempparent.tvItems.Nodes.Find(ownerName, true);
                        if (array.Length != 0)
                        {
                            this.tempparent.tvItems.SelectedNode = array[0];
                        }
                        else
                        {
                            // When no node has that key, the fallback walks the top-level nodes in
                            // order. It selects the first command or condition node, depth-first,
                            // whose value contains the search text.
                            foreach (TreeNode node in this.tempparent.tvItems.Nodes)
                            {
                                if (this.SelectMatchingItemNode(node, this.tempparent.tvItems, ownerName))
                                {
                                    break;
                                }
                            }
                        }
                        this.SelectAction(resultText, this.tempparent.ObjectActions);
                    }
                }
                else
                {
                    // Rooms use tab 1 and subtab 3, and are matched by the name in column 0 of the
                    // room grid.
                    this.tempparent.tabControl1.SelectedIndex = 1;
                    this.tempparent.tabControl2.SelectedIndex = 3;
                    this.tempparent.dgvRoomList.ClearSelection();
                    foreach (DataGridViewRow dataGridViewRow3 in this.tempparent.dgvRoomList.Rows)
                    {
                        if (dataGridViewRow3.Cells[0].Value.ToString() == ownerName)
                        {
                            this.tempparent.dgvRoomList.Rows[dataGridViewRow3.Index].Selected = true;
                            break;
                        }
                    }
                    this.SelectAction(resultText, this.tempparent.RoomActions);
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search that checks a node before its children and stops at the
        /// first hit. Returning true lets each level above stop scanning its siblings. Nodes whose
        /// Tag is neither a Command nor a Condition are not tested themselves, but their children
        /// still are.
        /// </summary>
        private bool SelectMatchingItemNode(TreeNode treeNode, TreeView treeView, string name)
        {
            bool bFound = false;
            Command command = treeNode.Tag as Command;
            Condition condition = treeNode.Tag as Condition;
            if (command != null)
            {
                // The assignment records the match result, so a non-matching command falls through
                // to searching its children.
                if (bFound = command.ContainsValue(this.textBox1.Text))
                {
                    treeView.SelectedNode = treeNode;
                }
            }
            else if (condition != null)
            {
                if (bFound = condition.ContainsValue(this.textBox1.Text))
                {
                    treeView.SelectedNode = treeNode;
                }
            }
            if (!bFound)
            {
                foreach (TreeNode childNode in treeNode.Nodes)
                {
                    if (bFound = SelectMatchingItemNode(childNode, treeView, name))
                    {
                        break;
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Turns a result label back into an action name and selects it in the given action
        /// control.
        /// </summary>
        private void SelectAction(string resultText, ActionControl actionControl)
        {
            // Splitting into at most two parts keeps colons inside the name. "Action: Look:
            // Closer" gives " Look: Closer", which trims to "Look: Closer". "Unknown" has no
            // colon, so nothing is selected.
            string[] parts = resultText.Split(new string[] { ":" }, 2, StringSplitOptions.None);
            if (parts.Length < 2)
            {
                return;
            }
            string value = parts[1].Trim();
        	// Only top-level nodes are compared, and the comparison is exact and case-sensitive
        	// against the node text.
        	foreach (TreeNode treeNode in actionControl.tvActionsConditions.Nodes)
            {
                if (treeNode.Text == value)
                {
                    // The action node is selected first so it stays selected if no child matches.
                    // ExpandAll makes any deeper matched node visible once it is selected below.
                    actionControl.tvActionsConditions.SelectedNode = treeNode;
                    treeNode.ExpandAll();
                    foreach (TreeNode childTreeNode in treeNode.Nodes)
                    {
                        if (this.SelectMatchingActionNode(childTreeNode, actionControl))
                        {
                            break;
                        }
                    }
                    // Stops after the first action whose text matches, even if later actions share
                    // the same name.
                    break;
                }
            }
        }

        /// <summary>
        /// Same depth-first search as the item tree, but it sets the selection on the action
        /// control's tree. The first child that matches replaces the action node selected by the
        /// caller.
        /// </summary>
        private bool SelectMatchingActionNode(TreeNode treeNode, ActionControl actionControl)
        {
            bool bFound = false;
            Command command = treeNode.Tag as Command;
            Condition condition = treeNode.Tag as Condition;
            if (command != null)
            {
                if (bFound = command.ContainsValue(this.textBox1.Text))
                {
                    actionControl.tvActionsConditions.SelectedNode = treeNode;
                }
            }
            else if (condition != null)
            {
                if (bFound = condition.ContainsValue(this.textBox1.Text))
                {
                    actionControl.tvActionsConditions.SelectedNode = treeNode;
                }
            }
            if (!bFound)
            {
            	foreach (TreeNode childNode in treeNode.Nodes)
                {
                    if (bFound = SelectMatchingActionNode(childNode, actionControl))
                    {
                        break;
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Releases designer-created components only on an explicit dispose, then lets the base
        /// form release its own handles.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private Label label1;
        private TextBox textBox1;
        private Button button1;
        /// <summary>
        /// Three fill columns weighted 25, 25 and 50, so the label column gets half the width.
        /// </summary>
        private DataGridView dgResults;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        /// <summary>
        /// The search button is the AcceptButton, so pressing Enter runs a search. TopMost keeps
        /// this window above the main form while the handler switches that form's tabs. MultiSelect
        /// false with full-row selection means the selection handler only ever sees one row.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager re = new ComponentResourceManager(typeof(SearchForm));
            label1 = new Label();
            textBox1 = new TextBox();
            button1 = new Button();
            dgResults = new DataGridView();
            Column1 = new DataGridViewTextBoxColumn();
            Column2 = new DataGridViewTextBoxColumn();
            Column3 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)dgResults).BeginInit();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(68, 13);
            label1.TabIndex = 0;
            label1.Text = "Search Term";
            textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBox1.Location = new Point(12, 25);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(419, 20);
            textBox1.TabIndex = 1;
            button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button1.Location = new Point(437, 25);
            button1.Name = "button1";
            button1.Size = new Size(75, 23);
            button1.TabIndex = 2;
            button1.Text = "Search...";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            dgResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgResults.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgResults.Columns.AddRange(new DataGridViewColumn[]
            {
                Column1,
                Column2,
                Column3
            });
            dgResults.Location = new Point(12, 51);
            dgResults.MultiSelect = false;
            dgResults.Name = "dgResults";
            dgResults.RowHeadersWidth = 4;
            dgResults.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgResults.Size = new Size(500, 342);
            dgResults.TabIndex = 3;
            dgResults.SelectionChanged += new EventHandler(dgResults_SelectionChanged);
            Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column1.FillWeight = 25f;
            Column1.HeaderText = "Object Type";
            Column1.Name = "Column1";
            Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column2.FillWeight = 25f;
            Column2.HeaderText = "Name";
            Column2.Name = "Column2";
            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Column3.FillWeight = 50f;
            Column3.HeaderText = "Data";
            Column3.Name = "Column3";
            AcceptButton = button1;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(524, 405);
            Controls.Add(dgResults);
            Controls.Add(button1);
            Controls.Add(textBox1);
            Controls.Add(label1);
            Icon = ((Icon)(re.GetObject("$this.Icon")));
            Name = "SearchForm";
            Text = "Search Form";
            TopMost = true;
            ((ISupportInitialize)dgResults).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
