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
    public class SearchForm : Form
    {

        private Form1 tempparent;
        public SearchForm(Form1 tempparent)
        {
            this.InitializeComponent();
            this.tempparent = tempparent;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.dgResults.Rows.Clear();
            // Without a database connection nothing is searched, and the grid stays cleared.
            if (Game.GetDBConnection() != null)
            {
            	foreach (Rags.Room room in Form1.TheGame.RoomList)
                {
                    foreach (Rags.Action action in room.Actions)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        action.GetXMLData(ref stringBuilder);
                        // The test runs over the action's serialized XML, not only its visible
                        // text, so a term that appears in element names or other markup also
                        // counts as a match. An empty search box matches every action, because
                        // IndexOf with an empty string returns 0.
                        if (stringBuilder.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            xmlDocument.LoadXml(stringBuilder.ToString());
                            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("Action/Name");
                            // "Unknown" contains no colon, so SelectAction later returns without
                            // selecting anything for this row.
                            string resultText = "Unknown";
                            if (xmlNodeList.Count > 0)
                            {
                                // The "Action: " prefix is the format that SelectAction splits on.
                                // Change both places together.
                                resultText = "Action: " + xmlNodeList[0].InnerText;
                            }
                            this.dgResults.Rows.Add(new object[] { "Room", room.Name, resultText });
                        }
                    }
                }
                foreach (Rags.Action action2 in Form1.TheGame.ThePlayer.Actions)
                {
                    StringBuilder stringBuilder2 = new StringBuilder();
                    action2.GetXMLData(ref stringBuilder2);
                    if (stringBuilder2.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                    {
                        XmlDocument xmlDocument2 = new XmlDocument();
                        xmlDocument2.LoadXml(stringBuilder2.ToString());
                        XmlNodeList xmlNodeList2 = xmlDocument2.SelectNodes("Action/Name");
                        string resultText2 = "Unknown";
                        if (xmlNodeList2.Count > 0)
                        {
                            resultText2 = "Action: " + xmlNodeList2[0].InnerText;
                        }
                        // There is only one player, so no name is needed to find the owner when
                        // navigating.
                        this.dgResults.Rows.Add(new object[] { "Player", "Player Actions", resultText2 });
                    }
                }
                foreach (Rags.GameObject gameObject in Form1.TheGame.ObjectList)
                {
                    foreach (Rags.Action action3 in gameObject.Actions)
                    {
                        StringBuilder stringBuilder3 = new StringBuilder();
                        action3.GetXMLData(ref stringBuilder3);
                        if (stringBuilder3.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            XmlDocument xmlDocument3 = new XmlDocument();
                            xmlDocument3.LoadXml(stringBuilder3.ToString());
                            XmlNodeList xmlNodeList3 = xmlDocument3.SelectNodes("Action/Name");
                            string resultText3 = "Unknown";
                            if (xmlNodeList3.Count > 0)
                            {
                                resultText3 = "Action: " + xmlNodeList3[0].InnerText;
                            }
                            this.dgResults.Rows.Add(new object[] { "Item", gameObject.name, resultText3 });
                        }
                    }
                }
                foreach (Rags.Character character in Form1.TheGame.CharacterList)
                {
                    foreach (Rags.Action action4 in character.Actions)
                    {
                        StringBuilder stringBuilder4 = new StringBuilder();
                        action4.GetXMLData(ref stringBuilder4);
                        if (stringBuilder4.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            XmlDocument xmlDocument4 = new XmlDocument();
                            xmlDocument4.LoadXml(stringBuilder4.ToString());
                            XmlNodeList xmlNodeList4 = xmlDocument4.SelectNodes("Action/Name");
                            string resultText4 = "Unknown";
                            if (xmlNodeList4.Count > 0)
                            {
                                resultText4 = "Action: " + xmlNodeList4[0].InnerText;
                            }
                            this.dgResults.Rows.Add(new object[] { "Character", character.Charname, resultText4 });
                        }
                    }
                }
                foreach (Rags.Timer timer in Form1.TheGame.TimerList)
                {
                    foreach (Rags.Action action5 in timer.Actions)
                    {
                        StringBuilder stringBuilder5 = new StringBuilder();
                        action5.GetXMLData(ref stringBuilder5);
                        if (stringBuilder5.ToString().IndexOf(this.textBox1.Text, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            XmlDocument xmlDocument5 = new XmlDocument();
                            xmlDocument5.LoadXml(stringBuilder5.ToString());
                            XmlNodeList xmlNodeList5 = xmlDocument5.SelectNodes("Action/Name");
                            string resultText5 = "Unknown";
                            if (xmlNodeList5.Count > 0)
                            {
                                resultText5 = "Action: " + xmlNodeList5[0].InnerText;
                            }
                            this.dgResults.Rows.Add(new object[] { "Timer", timer.Name, resultText5 });
                        }
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Expects each reader row to have a "Data" column holding action XML, plus the named
        /// column for the owner's name. Rows are added in the same format as button1_Click.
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
            if (this.dgResults.SelectedRows.Count <= 0)
            {
                return;
            }
            int index = this.dgResults.SelectedRows[0].Index;
            if (index < 0)
            {
                return;
            }
            // The grid's blank new-row placeholder has null cells, so selecting it does nothing.
            if (this.dgResults.Rows[index].Cells[0].Value != null)
            {
                string text = this.dgResults.Rows[index].Cells[0].Value.ToString();
                string text2 = this.dgResults.Rows[index].Cells[1].Value.ToString();
                string text3 = this.dgResults.Rows[index].Cells[2].Value.ToString();
                if (text != "Room")
                {
                    if (text != "Item")
                    {
                        if (text != "Character")
                        {
                            if (text != "Player")
                            {
                                if (text == "Timer")
                                {
                                    // These tab indexes are fixed positions in the main editor's
                                    // tab controls. Reordering those tabs sends navigation to the
                                    // wrong page.
                                    this.tempparent.tabControl1.SelectedIndex = 6;
                                    this.tempparent.tabControl5.SelectedIndex = 2;
                                    this.tempparent.dgvTimers.ClearSelection();
                                     foreach (DataGridViewRow dataGridViewRow in this.tempparent.dgvTimers.Rows)
                                    {
                                        // The timer grid keeps the name in column 1, while the
                                        // room and character grids use column 0. With duplicate
                                        // names, only the first row is selected.
                                        if (dataGridViewRow.Cells[1].Value.ToString() == text2)
                                        {
                                            this.tempparent.dgvTimers.Rows[dataGridViewRow.Index].Selected = true;
                                            break;
                                        }
                                    }
                                    // The action is looked up in the timer action control after
                                    // the row has been selected. The control is expected to show
                                    // the selected timer's actions by then.
                                    this.SelectAction(text3, this.tempparent.TimerActions);
                                }
                            }
                            else
                            {
                                this.tempparent.tabControl1.SelectedIndex = 2;
                                this.tempparent.tabControl4.SelectedIndex = 2;
                                this.SelectAction(text3, this.tempparent.PlayerActions);
                            }
                        }
                        else
                        {
                            this.tempparent.tabControl1.SelectedIndex = 4;
                            this.tempparent.tabControlCharData.SelectedIndex = 2;
                            this.tempparent.dgvCharacters.ClearSelection();
                            foreach (DataGridViewRow dataGridViewRow2 in this.tempparent.dgvCharacters.Rows)
                            {
                                if (dataGridViewRow2.Cells[0].Value.ToString() == text2)
                                {
                                    this.tempparent.dgvCharacters.Rows[dataGridViewRow2.Index].Selected = true;
                                    break;
                                }
                            }
                            this.SelectAction(text3, this.tempparent.CharacterActions);
                        }
                    }
                    else
                    {
                        this.tempparent.tabControl1.SelectedIndex = 3;
                        this.tempparent.tabControl3.SelectedIndex = 3;
                        // TreeNodeCollection.Find matches on each node's Name key, not its
                        // displayed Text, and searches all levels.
                        TreeNode[] array = this.tempparent.tvItems.Nodes.Find(text2, true);
                        if (array.Length != 0)
                        {
                            this.tempparent.tvItems.SelectedNode = array[0];
                        }
                        else
                        {
                            // Fallback: selects the first node, depth-first, whose command or
                            // condition contains the search term.
                            foreach (object node in this.tempparent.tvItems.Nodes)
                            {
                                if (this.SelectMatchingItemNode((TreeNode)node, this.tempparent.tvItems, text2))
                                {
                                    break;
                                }
                            }
                        }
                        this.SelectAction(text3, this.tempparent.ObjectActions);
                    }
                }
                else
                {
                    this.tempparent.tabControl1.SelectedIndex = 1;
                    this.tempparent.tabControl2.SelectedIndex = 3;
                    this.tempparent.dgvRoomList.ClearSelection();
                    foreach (DataGridViewRow dataGridViewRow3 in this.tempparent.dgvRoomList.Rows)
                    {
                        if (dataGridViewRow3.Cells[0].Value.ToString() == text2)
                        {
                            this.tempparent.dgvRoomList.Rows[dataGridViewRow3.Index].Selected = true;
                            break;
                        }
                    }
                    this.SelectAction(text3, this.tempparent.RoomActions);
                }
            }
        }

        /// <summary>
        /// Depth-first search that selects the first Command- or Condition-tagged node containing
        /// the term. Other nodes are only descended into. Returning true stops the search in all
        /// callers up the recursion.
        /// </summary>
        private bool SelectMatchingItemNode(TreeNode treeNode, TreeView treeView, string name)
        {
            bool flag = false;
            Command command = treeNode.Tag as Command;
            Condition condition = treeNode.Tag as Condition;
            if (command != null)
            {
                // The search box is read again at selection time. If the term is edited after
                // searching, navigation uses the new text, not the one that produced the row.
                if (flag = command.ContainsValue(this.textBox1.Text))
                {
                    treeView.SelectedNode = treeNode;
                }
            }
            else if (condition != null)
            {
                if (flag = condition.ContainsValue(this.textBox1.Text))
                {
                    treeView.SelectedNode = treeNode;
                }
            }
            // A matching node's own children are not searched.
            if (!flag)
            {
                foreach (TreeNode childNode in treeNode.Nodes)
                {
                    if (flag = SelectMatchingItemNode(childNode, treeView, name))
                    {
                        break;
                    }
                }
            }
            return flag;
        }

        private void SelectAction(string resultText, ActionControl actionControl)
        {
            // The split is limited to two parts, so an action name that itself contains a colon
            // stays whole. For example, "Action: Open: door" gives the value "Open: door".
            string[] parts = resultText.Split(new string[] { ":" }, 2, StringSplitOptions.None);
            if (parts.Length < 2)
            {
                return;
            }
            string value = parts[1].Trim();
        	// Only top-level nodes are compared, by exact text. The first action with that name
        	// wins.
        	foreach (object node in actionControl.tvActionsConditions.Nodes)
            {
                TreeNode treeNode = (TreeNode)node;
                if (treeNode.Text == value)
                {
                    // The action is selected first, so it stays selected if none of its commands
                    // or conditions match.
                    actionControl.tvActionsConditions.SelectedNode = treeNode;
                    // Expanding keeps a nested match visible once it is selected below.
                    treeNode.ExpandAll();
                    foreach (object childNode in treeNode.Nodes)
                    {
                        TreeNode childTreeNode = (TreeNode)childNode;
                        if (this.SelectMatchingActionNode(childTreeNode, actionControl))
                        {
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Same walk as SelectMatchingItemNode, but it selects inside the action control's tree.
        /// The first match in pre-order is selected, and siblings after it are skipped.
        /// </summary>
        private bool SelectMatchingActionNode(TreeNode treeNode, ActionControl actionControl)
        {
            bool flag = false;
            Command command = treeNode.Tag as Command;
            Condition condition = treeNode.Tag as Condition;
            if (command != null)
            {
                if (flag = command.ContainsValue(this.textBox1.Text))
                {
                    actionControl.tvActionsConditions.SelectedNode = treeNode;
                }
            }
            else if (condition != null)
            {
                if (flag = condition.ContainsValue(this.textBox1.Text))
                {
                    actionControl.tvActionsConditions.SelectedNode = treeNode;
                }
            }
            if (!flag)
            {
            	foreach (TreeNode childNode in treeNode.Nodes)
                {
                    if (flag = SelectMatchingActionNode(childNode, actionControl))
                    {
                        break;
                    }
                }
            }
            return flag;
        }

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
        private DataGridView dgResults;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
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
