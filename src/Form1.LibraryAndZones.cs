/*
 * Loads designer preferences and window layout from RagsConfig.xml in a "Rags" folder under the
 * user's application data. It also exports and imports game data as XML, copies and pastes game
 * objects, and keeps an object library and the quick commands in binary files in that folder. It
 * edits two-dimensional variable arrays through a grid, adjusts picture quality and edits layered
 * clothing zones. Copies of game objects are deep copies made by a BinaryFormatter round trip
 * through a MemoryStream, and currentGameObject holds the copy used as the clipboard. The grid
 * handlers keep the selected GameVariable's VarArray, a list of ArrayList rows, in step with the
 * grid rows, and zone levels are stored on objects as "zone:level" strings.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Cryptography;
using System.Resources;
using System.Drawing.Imaging;
using System.Web.Services.Protocols;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using Rags;



namespace RagsDesigner
{
    public partial class Form1 : System.Windows.Forms.Form
    {

        /// <summary>
        /// Reads the auto save settings from the first DesignerAutoSaveSettings element into
        /// bUseAutoSave and iAutoSaveMinutes. When that element is absent, it asks the user to
        /// configure them through AutoSaveSettingsFrm. ApplyAutoSaveSettings runs after a dialog
        /// that ends with OK, and again at the end whenever bUseAutoSave is true.
        /// </summary>
        void LoadUserPreferences()
        {

            // The folder is created first because File.WriteAllText below does not create missing
            // directories.
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");

            if (!Directory.Exists(appDataPath))
                Directory.CreateDirectory(appDataPath);

            string userAppDataPath = Path.Combine(appDataPath, "RagsConfig.xml");
            // A missing file is seeded with an empty Configuration root. doc.Load then gets a well
            // formed document, and the query below matches nothing, which leads to the
            // configuration prompt.
            if (!File.Exists(userAppDataPath))
            {
                string sTemp = "<Configuration> </Configuration>";
                File.WriteAllText(userAppDataPath, sTemp);
            }

       

    
            XmlDocument doc = new XmlDocument();
            doc.Load(userAppDataPath);
           

            XmlNodeList list = null;
            // SelectNodes returns an empty list, not null, when nothing matches, so list.Count can
            // be read directly. Only list[0] is used if the element appears more than once.
            list = doc.SelectNodes("Configuration/DesignerAutoSaveSettings");

      

            if (list.Count > 0)                     
            {

                // Every child must be an element with Name and Value attributes; otherwise the
                // attribute lookup throws out of this method. Children with other names are
                // skipped.
                foreach (XmlNode node in list[0].ChildNodes)
                {
                    

                   
                    string sSettingName = node.Attributes["Name"].Value;

                    if (sSettingName == "UseAutoSave")
                    {
                            string sSettingValue = node.Attributes["Value"].Value;

                             // Convert.ToBoolean accepts "True" or "False" in any letter case.
                             // Other text, such as "yes", throws FormatException and turns auto
                             // save off.
                             try
                            {
                                bUseAutoSave = Convert.ToBoolean(sSettingValue);
                            }
                            catch (Exception e)
                            {
                                bUseAutoSave = false;
                            }

                    }

                    if (sSettingName == "Minutes")
                    {
                        string sSettingValue = node.Attributes["Value"].Value;
                        // Text that is not an integer, or that is beyond the Int32 range, such as
                        // "abc", falls back to 5 minutes.
                        try
                        {
                            iAutoSaveMinutes = Convert.ToInt32(sSettingValue);
                        }
                        catch(Exception e)
                        {
                            iAutoSaveMinutes = 5;
                        }


                    }

                    
                }

            }
            else
            {
                //No settings configured yet.
                 System.Windows.Forms.MessageBox.Show("It appears your auto save settings have not been configured.  You will now be prompted to configure them.");
                 // ApplyAutoSaveSettings is called here only when the dialog ends with OK; Cancel
                 // leaves the values as they were before the prompt.
                 AutoSaveSettingsFrm asfrm = new AutoSaveSettingsFrm();
                 if(asfrm.ShowDialog() == DialogResult.OK)
                 {
                     ApplyAutoSaveSettings();
                 }
                 
                

            }

            // Runs after either branch, so settings read from the file take effect on startup.
            if (bUseAutoSave)
            {
                ApplyAutoSaveSettings();
            }
        }
        /// <summary>
        /// Restores the designer's position, size, window state and the new-game-at-startup menu
        /// check from the first DesignerDisplaySettings element. Settings with unknown names are
        /// ignored. No exceptions are caught here, so a malformed value stops the loop at that
        /// setting.
        /// </summary>
        void LoadWindowSettings()
        {

            // WinForms uses an assigned Location only when StartPosition is Manual; otherwise the
            // default placement would override the restored position.
            this.StartPosition = FormStartPosition.Manual;

            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");

            if (!Directory.Exists(appDataPath))
                Directory.CreateDirectory(appDataPath);

            string userAppDataPath = Path.Combine(appDataPath, "RagsConfig.xml");
            if (!File.Exists(userAppDataPath))
            {
                string sTemp = "<Configuration> </Configuration>";
                File.WriteAllText(userAppDataPath, sTemp);
            }


            XmlDocument doc = new XmlDocument();
            doc.Load(userAppDataPath);


            XmlNodeList list = null;
            list = doc.SelectNodes("Configuration/DesignerDisplaySettings");



            if (list.Count > 0)
            {

                
                foreach (XmlNode node in list[0].ChildNodes)
                {
                    string sSettingName = node.Attributes["Name"].Value;
                    if (sSettingName == "DesignerLocation")
                    {
                        string sSettingValue = node.Attributes["Value"].Value;
                        // Values are in the text form of Point.ToString. For "{X=10,Y=20}" the
                        // split gives "{X=10" and "Y=20}", and Substring(3) yields "10".
                        string[] sXYCoord = sSettingValue.Split(',');

                        // A value without exactly one comma is skipped rather than parsed.
                        if (sXYCoord.Length != 2)
                                continue;

                        int x1 = Convert.ToInt32(sXYCoord[0].Substring(3));
                        // For "Y=20}", length 5, Substring(2, 2) drops the "Y=" prefix and the
                        // closing brace, yielding "20".
                        int y1 = Convert.ToInt32(sXYCoord[1].Substring(2, sXYCoord[1].Length - 3));

                        this.Location = new Point(x1, y1);
                    }

                    if (sSettingName == "DesignerSize")
                    {
                        string sSettingValue = node.Attributes["Value"].Value;
                        // Values are in the text form of Size.ToString, for example "{Width=800,
                        // Height=600}". The split gives "{Width=800" and " Height=600}", with the
                        // leading space.
                        string[] sXYCoord = sSettingValue.Split(',');

                        if(sXYCoord.Length != 2)
                            continue;

                        // Substring(7) drops "{Width=" and leaves "800".
                        int x1 = Convert.ToInt32(sXYCoord[0].Substring(7));
                        // " Height=600}" is 12 characters long, so Substring(8, 3) skips the
                        // 8-character " Height=" prefix and the closing brace, yielding "600".
                        int y1 = Convert.ToInt32(sXYCoord[1].Substring(8, sXYCoord[1].Length - 9));

                        this.Size = new Size(x1, y1);
                    }
                    if (sSettingName == "NewGameMenuStartup")
                    {
                        string sSettingValue = node.Attributes["Value"].Value;
                        // Unlike the auto save loader, text other than True or False throws here
                        // instead of falling back.
                        displayNewGameDialogAtStartupToolStripMenuItem.Checked = Convert.ToBoolean(sSettingValue);
                    }

                    if (sSettingName == "DesignerWindowState")
                    {
                        // Enum.Parse needs a FormWindowState member name such as "Maximized" or
                        // "Normal"; any other text throws.
                        this.WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), node.Attributes["Value"].Value);
                    }




                }

            }
           
        }

        #region Save/Load XML
        private void exportXMLToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Export is allowed only when CanEditGame returns true; otherwise the user sees a
            // message and nothing is written.
            if (CanEditGame())
            {

                // The user first picks which sections to include, then the target file. Cancelling
                // either dialog writes nothing.
                ExportXMLSelectionFrm xmlSelectionFrm = new ExportXMLSelectionFrm();
                if (xmlSelectionFrm.ShowDialog() == DialogResult.OK)
                {

                    if (exportXmlFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        // StreamWriter creates the file or overwrites it. GetXMLData writes only
                        // the sections whose boxes are checked, and Close flushes the buffered
                        // text to disk.
                        StreamWriter sw = new StreamWriter(exportXmlFileDialog.FileName);
                        TheGame.GetXMLData
                            (   ref sw,xmlSelectionFrm.cbRooms.Checked,
                                xmlSelectionFrm.cbCharacters.Checked,
                                xmlSelectionFrm.cbObjects.Checked, 
                                xmlSelectionFrm.cbVariables.Checked, 
                                xmlSelectionFrm.cbTimers.Checked, 
                                xmlSelectionFrm.cbStatusBarItems.Checked,
                                xmlSelectionFrm.cbPlayer.Checked, 
                                xmlSelectionFrm.cbImages.Checked );

                        sw.Close();
                    }
                }
            }
            else
                MessageBox.Show("This game is in read only mode due to trial limitations.  It can not be exported.");

        }

        private void importXMLToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (importXmlFileDialog.ShowDialog() == DialogResult.OK)
            {
                XmlDocument xmlDoc = new XmlDocument(); 
                // A null XmlResolver stops the document from fetching external DTDs or entities
                // that the imported file refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(File.ReadAllText(importXmlFileDialog.FileName));
                // The path is relative to the document node, so it matches only a root element
                // named RAGSGAME. Files with any other root load nothing into the game.
                XmlNodeList nodes =  xmlDoc.SelectNodes("RAGSGAME");

                if (nodes.Count > 0)
                {
                    XmlNode rootNode = nodes[0];
                    // The whole root node is handed to SetXMLData. The read-only notice is shown
                    // after the data is loaded, because the data itself is still imported.
                    TheGame.SetXMLData(ref rootNode);

                    if (!CanEditGame())
                        MessageBox.Show("This game will be in read only mode due to trial limitations.");
                }

                // UpdateUIFromGame runs even when no RAGSGAME root was found.
                UpdateUIFromGame();
            }
        }
        #endregion
            
        private void objectContextMenu_Popup(object sender, System.EventArgs e){}
          
        private void pasteObjectMenuItem_Click(object sender, System.EventArgs e)
        {
            // currentGameObject acts as the clipboard. It is filled by copy or by the
            // add-to-library handler.
            if (currentGameObject == null)
                return;

            // The round trip through BinaryFormatter makes a deep copy. The pasted object shares
            // no references with the clipboard object, so the clipboard can be pasted again.
            BinaryFormatter binFormatter = new BinaryFormatter();

            MemoryStream mStream = new MemoryStream();
            binFormatter.Serialize(mStream, currentGameObject);
            mStream.Seek(0, SeekOrigin.Begin);

            GameObject tempObject = (GameObject)binFormatter.Deserialize(mStream);

            // The paste gets a new identifier so it does not collide with the object it was copied
            // from.
            tempObject.UniqueIdentifier = Guid.NewGuid();

            bool bFound = false;
            foreach (GameObject obj in TheGame.ObjectList)
            {
                if (obj.UniqueIdentifier == tempObject.UniqueIdentifier)
                {
                    bFound = true;
                    break;
                }
            }

            if (!bFound)
            {
                // The object is added first, and then each of its actions is rewritten.
                TheGame.ObjectList.Add(tempObject);

                //Find old refs and repalce them with the new ones.
                for (int i = 0; i < tempObject.Actions.Count; i++)
                {
                    Rags.Action atemp = (Rags.Action)tempObject.Actions[i];
                    // Identifiers are passed as strings. Actions that point at the clipboard
                    // object's identifier are made to point at the pasted object.
                    TheGame.RefactorAction(ref atemp, currentGameObject.UniqueIdentifier.ToString(), tempObject.UniqueIdentifier.ToString());                   
                }
            }
            else
            {
                // In this branch the user may rename the object. The name is set before the list
                // is searched again, and nothing is added unless the name dialog ends with OK.
                DialogResult result = MessageBox.Show("There is already an object named " + currentGameObject.name + ".  Would you like to rename this object?", "Duplicate Name", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {

                    GetNameFrm namefrm = new GetNameFrm("Please Enter Object Name:");
                    if (namefrm.ShowDialog() == DialogResult.OK)
                    {
                        bFound = false;
                        tempObject.name = namefrm.txtEntry.Text;

                        foreach (GameObject obj in TheGame.ObjectList)
                        {
                            if (obj.UniqueIdentifier == tempObject.UniqueIdentifier)
                            {
                                bFound = true;
                                break;
                            }
                        }

                        if (bFound)
                        {
                            MessageBox.Show("Sorry, that object already exists.");
                            return;
                        }
                        else
                        {
                            TheGame.ObjectList.Add(tempObject);
                        }

                       

                        RefreshItemsList();
                    }
                }

                // Returns early, so the RefreshItemsList call below runs only for the direct add
                // path.
                return;
            }

            RefreshItemsList();
        }

        /// <summary>
        /// Stores a deep copy of the object on the selected tree node in currentGameObject. It does
        /// nothing when no node is selected or its Tag is not a GameObject. The copy keeps the
        /// original's UniqueIdentifier, which paste uses as the old identifier when it rewrites
        /// actions. Later edits to the selected object do not change the clipboard.
        /// </summary>
        private void copyObjectMenuItem_Click(object sender, System.EventArgs e)
        {
            if (tvItems.SelectedNode != null)
                if (tvItems.SelectedNode.Tag != null)
                {
                    GameObject tempObject = tvItems.SelectedNode.Tag as GameObject;
                    if (tempObject != null)
                    {
                        BinaryFormatter binFormatter = new BinaryFormatter();

                        MemoryStream mStream = new MemoryStream();
                        binFormatter.Serialize(mStream, tempObject);
                        mStream.Seek(0, SeekOrigin.Begin);

                        currentGameObject = (GameObject)binFormatter.Deserialize(mStream);
                    }
                }
        }
        private void tvItems_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {

            // KeyData must equal exactly Ctrl plus the key, so combinations with Shift or Alt do
            // not match. The handlers ignore their arguments, which is why null is passed.
            if (e.KeyData == (Keys.V | Keys.Control))
            {
                // paste
                pasteObjectMenuItem_Click(null, null);


            }

            if (e.KeyData == (Keys.C | Keys.Control))
            {
                // copy
                copyObjectMenuItem_Click(null, null);
            }
        }

        private void shortCutKeysToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Static help text only; these keys are handled elsewhere.
            System.Windows.Forms.MessageBox.Show("There are a variety of shortcut keys to speed up your development of RAGS games.\r\nAlt-V: Insert a variable\r\nCtrl-C: Copy an Object, Action, Condition, or Command\r\nCtrl-V: Paste an Object, Action, Condition, or Command\r\nCtrl-X: Cut an Action, Condition, or Command\r\nCtrl-Shift-[0-9]: Copy an Action, Condition, or Command into a Macro slot\r\nCtrl-[0-9]: Paste an Action, Condition, or Command from a Macro slot\r\n");
        }

        
        /// <summary>
        /// Switches the selected variable between the one-dimensional list box and the
        /// two-dimensional grid. Either switch clears VarArray. Cancelling either switch restores
        /// the checkbox without changing the data. A variable node must be selected, because its
        /// Tag is used without a check.
        /// </summary>
        private void cbVarMultiDimensional_CheckedChanged(object sender, EventArgs e)
        {
            //Set up data grid view with correct column width.

            if (cbVarMultiDimensional.Checked == false)
            {
                GameVariable v = tvVariables.SelectedNode.Tag as GameVariable;
                // An ArrayList as the first element means the array already holds grid rows, so
                // clearing it loses data and needs confirmation.
                if (v.VarArray.Count > 0 && v.VarArray[0] is ArrayList)
                {



                    DialogResult result = MessageBox.Show("Warning, this may result in loss of data.  Do you wish to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        lbArrayItems.Visible = true;
                        dgvMultiDimensional.Visible = false;
                        v.VarArray.Clear();
                        // Calling the selection handler again rebuilds the editors from the now
                        // empty array.
                        tvVariables_AfterSelect(null, null);
                    }
                    else
                    {
                        // The handler is detached while Checked is reset. Setting Checked in code
                        // would otherwise raise this handler again and run the switch logic a
                        // second time.
                        cbVarMultiDimensional.CheckedChanged -= new System.EventHandler(cbVarMultiDimensional_CheckedChanged);
                        cbVarMultiDimensional.Checked = true;
                        cbVarMultiDimensional.CheckedChanged += new System.EventHandler(cbVarMultiDimensional_CheckedChanged);
                    }

                  
                }
                else
                {
                    lbArrayItems.Visible = true;
                    dgvMultiDimensional.Visible = false;
                    v.VarArray.Clear();
                    tvVariables_AfterSelect(null, null);
                }
            }
            else
            {
                GetDimensionWidthFrm frm = new GetDimensionWidthFrm();

                GameVariable v = tvVariables.SelectedNode.Tag as GameVariable;
                // When the array already holds rows, checking the box keeps them and shows no
                // dialog.
                if (v.VarArray.Count > 0)
                {
                    if (v.VarArray[0] is ArrayList)
                    {
                        return;
                    }
                }


                if (frm.ShowDialog() == DialogResult.OK)
                {

                    // RowsRemoved is detached while the grid is cleared, so Rows.Clear does not
                    // run dgvMultiDimensional_RowsRemoved against VarArray. It is attached again
                    // after the first row is added.
                    dgvMultiDimensional.RowsRemoved -= new DataGridViewRowsRemovedEventHandler(dgvMultiDimensional_RowsRemoved);
                    dgvMultiDimensional.Columns.Clear();
                    dgvMultiDimensional.Rows.Clear();

                   



                    // One-dimensional values are discarded. Rows are created in VarArray only as
                    // cells are edited, in dgvMultiDimensional_CellValueChanged.
                    v.VarArray.Clear();

                    dgvMultiDimensional.Visible = true;
                    lbArrayItems.Visible = false;

                    // The chosen width becomes the column count. Column headers are the indexes,
                    // starting at 0.
                    dgvMultiDimensional.ColumnCount = Convert.ToInt32(frm.udWidth.Value);

                    for (int i = 0; i < dgvMultiDimensional.ColumnCount; i++)
                    {
                        dgvMultiDimensional.Columns[i].HeaderText = i.ToString();
                        dgvMultiDimensional.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        // Integer division gives every column the same weight, for example 33 each
                        // for width 3, so the columns share the grid width equally.
                        dgvMultiDimensional.Columns[i].FillWeight = 100 / dgvMultiDimensional.ColumnCount;
                        // Sorting is disabled because it would reorder grid rows while VarArray
                        // keeps its own row order.
                        dgvMultiDimensional.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                    }

                   
              
                    dgvMultiDimensional.Rows.Add();
                    dgvMultiDimensional.RowsRemoved +=new DataGridViewRowsRemovedEventHandler(dgvMultiDimensional_RowsRemoved);
                    
                    
                    


                }
                else
                {
                    cbVarMultiDimensional.CheckedChanged -= new System.EventHandler(cbVarMultiDimensional_CheckedChanged);
                    cbVarMultiDimensional.Checked = false;
                    cbVarMultiDimensional.CheckedChanged += new System.EventHandler(cbVarMultiDimensional_CheckedChanged);
                }

            }
        }

        /// <summary>
        /// Mirrors each edited cell into VarArray[row][column], creating row ArrayLists on demand.
        /// For a first edit at row 0, column 1 of a 3-column grid, the method adds ["", "", ""],
        /// labels row 0 "0", and stores the text at [0][1].
        /// </summary>
        private void dgvMultiDimensional_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Events for header rows carry index -1 and change nothing.
            if (e.RowIndex <= -1)
                return;

            ArrayList temparr = null;

            GameVariable temp = tvVariables.SelectedNode.Tag as GameVariable;
            if (temp.VarArray.Count == 0)
            {
                //add the first row to the array
                temp.VarArray.Add(new ArrayList());
                temparr = (ArrayList)temp.VarArray[0];
                for (int i = 0; i < dgvMultiDimensional.Columns.Count; i++)
                {
                    temparr.Add("");
                }

                dgvMultiDimensional.Rows[0].HeaderCell.Value = dgvMultiDimensional.Rows[0].Index.ToString();
            }

            // Only one row is appended per call. This relies on the edited row being at most one
            // past the last stored row.
            if (e.RowIndex + 1 > temp.VarArray.Count)
            {
                //add a new row to the array
                temp.VarArray.Add(new ArrayList());
                temparr = (ArrayList)temp.VarArray[e.RowIndex];
                for (int i = 0; i < dgvMultiDimensional.Columns.Count; i++)
                {
                    temparr.Add("");
                }

                dgvMultiDimensional.Rows[e.RowIndex].HeaderCell.Value = dgvMultiDimensional.Rows[e.RowIndex].Index.ToString();
            }

            // add an element to the variable array
            if (e.ColumnIndex != -1)
            {
                // Row header cells report column -1 and store nothing. Variable types without a
                // case below store nothing either.
                temparr = (ArrayList)temp.VarArray[e.RowIndex];



                // An emptied cell (null value) is stored as blank text in every branch. Mono gives null
                // for the first value typed into the new row too; dgvMultiDimensional_UserAddedRow stores it.
                if (temp != null)
                    switch (temp.vartype)
                    {
                        case GameVariable.VarType.DateTimeArray:
                            {
                                try
                                {
                                    // A blank cell is allowed. Non-blank text must parse as a date
                                    // in the current culture, or it is replaced with the current
                                    // date and time.
                                    if (Convert.ToString(dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value).Trim() != "")
                                        Convert.ToDateTime(dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value.ToString());
                                }
                                catch
                                {
                                    MessageBox.Show("You have entered an invalid date time value.  It has been defaulted.");
                                    // Assigning the cell value raises CellValueChanged again, so
                                    // the replacement is stored by the nested call and then once
                                    // more by the line below.
                                    dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value = DateTime.Now.ToString();
                                }

                                temparr[e.ColumnIndex] = Convert.ToString(dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value);
                                break;
                            }
                        case GameVariable.VarType.NumberArray:
                            {
                                try
                                {
                                    if (Convert.ToString(dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value).Trim() != "")
                                        Convert.ToDouble(dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value.ToString());
                                }
                                catch
                                {
                                    MessageBox.Show("You have entered an invalid numeric value.  It has been defaulted.");
                                    dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value = 0;
                                }

                                temparr[e.ColumnIndex] = Convert.ToString(dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value);
                                break;
                            }
                        case GameVariable.VarType.TextArray:
                            {
                                if (e.ColumnIndex > -1)
                                {
                                    if (dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value != null)
                                    {
                                        temparr[e.ColumnIndex] = dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value.ToString();
                                        // ValidateText is called after the text is stored, and its
                                        // result is not used here.
                                        TheGame.ValidateText(dgvMultiDimensional[e.ColumnIndex, e.RowIndex].Value.ToString());
                                    }
                                    else
                                        temparr[e.ColumnIndex] = string.Empty;
                                }
                                break;
                            }
                    }
            }
        }

        
        /// <summary>
        /// Mono commits the first value typed into the new row while that row still reads empty, then adds the
        /// next new row and enters it: the cell above can be read now and is stored again.
        /// </summary>
        private void dgvMultiDimensional_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            // The column comes from CurrentCell, so only the cell the user typed into is stored
            // again.
            dgvMultiDimensional_CellValueChanged(sender, new DataGridViewCellEventArgs(dgvMultiDimensional.CurrentCell.ColumnIndex, e.Row.Index - 1));
        }

        private void dgvMultiDimensional_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // The grid also clears its rows when the window is disposed; those delete nothing.
            GameVariable temp = Disposing ? null : tvVariables.SelectedNode.Tag as GameVariable;

            for (int i = 0; temp != null && i < e.RowCount && e.RowIndex < temp.VarArray.Count; i++)
            {
                // The same index is removed RowCount times because each removal shifts the
                // following rows down. Removing rows 2 to 4 takes out index 2 three times. A row
                // not edited yet has no entry, so there is nothing to remove for it.
                temp.VarArray.RemoveAt(e.RowIndex);
            }
        }

        private void dgvMultiDimensional_RowsRemoved_1(object sender, DataGridViewRowsRemovedEventArgs e)
        {

        }

        private void editQuickCommandsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog edits TheGame.QuickCommands through the reference. The list is saved
            // after every close of the dialog, whatever button ended it.
            QuickMenuitemsFrm frm = new QuickMenuitemsFrm(ref TheGame.QuickCommands);
            frm.ShowDialog();
            frm.Dispose();


            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");

            if (!Directory.Exists(appDataPath))
                Directory.CreateDirectory(appDataPath);

            string userAppDataPath = Path.Combine(appDataPath, "QuickCommands.bin");
            BinaryFormatter serializeObj = new BinaryFormatter();
            FileStream fs = null;

            try
            {
                // FileMode.Create creates QuickCommands.bin or truncates an existing one, so the
                // file holds only the current list.
                fs = new FileStream(userAppDataPath, FileMode.Create);
                serializeObj.Serialize(fs, TheGame.QuickCommands);
                fs.Flush(); fs.Close(); fs.Dispose();
                // fs is cleared after a normal close so the finally block does not close it again.
                // That block only cleans up when Serialize throws, and the exception still
                // propagates.
                fs = null;

            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }

        #region ObjectLibrary stuff

        void LoadObjectLibrary()
        {

        }

        private void addToObjectLibraryMenuItem_Click(object sender, EventArgs e)
        {
            if (tvItems.SelectedNode == null)
                return;

            if (tvItems.SelectedNode.Tag == null)
                return;

            //Make a copy of the object
            GameObject selectedObject = tvItems.SelectedNode.Tag as GameObject;
            // Like copy, this deep copies the selected object by a BinaryFormatter round trip. A
            // selected node whose Tag is not a GameObject makes the serialization throw.
            BinaryFormatter binFormatter = new BinaryFormatter();

            MemoryStream mStream = new MemoryStream();
            binFormatter.Serialize(mStream, selectedObject);
            mStream.Seek(0, SeekOrigin.Begin);

            currentGameObject = (GameObject)binFormatter.Deserialize(mStream);
            // The clipboard copy gets a fresh identifier, so a later paste starts from this copy
            // rather than from the selected object. Its actions are redirected to that identifier
            // too, so the paste redirects them to the pasted object.
            currentGameObject.UniqueIdentifier = Guid.NewGuid();
            for (int i = 0; i < currentGameObject.Actions.Count; i++)
            {
                Rags.Action atemp = (Rags.Action)currentGameObject.Actions[i];
                TheGame.RefactorAction(ref atemp, selectedObject.UniqueIdentifier.ToString(), currentGameObject.UniqueIdentifier.ToString());
            }


            // The library stores tempObject, a separate copy with its own new identifier.
            // currentGameObject stays as the clipboard.
            BinaryFormatter serializeObj = new BinaryFormatter();
            serializeObj.Serialize(mStream, currentGameObject);
            mStream.Seek(0, SeekOrigin.Begin);

            GameObject tempObject = (GameObject)serializeObj.Deserialize(mStream);
            tempObject.UniqueIdentifier = Guid.NewGuid();

            //Find old refs and repalce them with the new ones.
            for (int i = 0; i < tempObject.Actions.Count; i++)
            {
                Rags.Action atemp = (Rags.Action)tempObject.Actions[i];

                // Actions that point at the selected object's identifier are rewritten to point at
                // the library entry's own identifier.
                TheGame.RefactorAction(ref atemp, selectedObject.UniqueIdentifier.ToString(), tempObject.UniqueIdentifier.ToString());
            }

            // CheckObjectLibraryItems returns true only when no library object has this name,
            // ignoring case.
            if (CheckObjectLibraryItems(currentGameObject.name))
            {
                // The whole library is written to disk after each successful add.
                ObjectLibrary.Add(tempObject);

                this.WriteObjectLibrary();
                MessageBox.Show("The " + tempObject.name + " has been added to the library successfully.");
            }
            else
            {
                DialogResult result = MessageBox.Show("There is already an object named " + currentGameObject.name + " in the object library.  Would you like to rename this object?", "Duplicate Name", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    GetNameFrm namefrm = new GetNameFrm("Please Enter Object Name:");
                    if (namefrm.ShowDialog() == DialogResult.OK)
                    {
                        // The new name is applied before the check. If it also clashes, nothing is
                        // added and the copy is dropped.
                        tempObject.name = namefrm.txtEntry.Text;

                        if (CheckObjectLibraryItems(namefrm.txtEntry.Text))
                        {
                            ObjectLibrary.Add(tempObject);
                            this.WriteObjectLibrary();

                            MessageBox.Show("The " + tempObject.name + " has been added to the library successfully.");
                            return;
                        }
                        else
                        {
                            MessageBox.Show("Sorry, that object already exists.");
                            return;
                        }

                    }
                }



            }



        }

        /// <summary>
        /// Re-encodes the picture as JPEG at the given quality and replaces TheImage with the
        /// decoded result. Each call loses detail again. The MemoryStream is left open because GDI+
        /// needs the stream of an image from Image.FromStream for the whole lifetime of that image.
        /// </summary>
        private void AdjustImageQuality(ref GamePicture gamePicture, int iQuality)
        {


            EncoderParameter qualityParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, ((long)(iQuality)));

            // Jpeg image codec 
            ImageCodecInfo jpegCodec = GetEncoderInfo("image/jpeg");

            EncoderParameters encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = qualityParameter;


           
            MemoryStream stream = new MemoryStream();
            gamePicture.TheImage.Save(stream, jpegCodec, encoderParams);
            stream.Seek(0, SeekOrigin.Begin);
            gamePicture.TheImage = Image.FromStream(stream);

        }

        /// <summary>
        /// Finds an installed image encoder by an exact, case-sensitive MIME type match. It returns
        /// null when no encoder has that type.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(String mimeType)
        {

            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;

        }
        /// <summary>
        /// Returns true when the name is free. The comparison ignores case, so "Sword" and "sword"
        /// clash.
        /// </summary>
        private bool CheckObjectLibraryItems(string NewItem)
        {
            foreach(GameObject go in ObjectLibrary)
            {
                if(String.Compare(go.name ,NewItem, true) ==0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the whole static Form1.ObjectLibrary to ObjectLibrary.bin, replacing the previous
        /// file.
        /// </summary>
        private void WriteObjectLibrary()
        {
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");

            if (!Directory.Exists(appDataPath))
                Directory.CreateDirectory(appDataPath);

            string userAppDataPath = Path.Combine(appDataPath, "ObjectLibrary.bin");
            BinaryFormatter serializeObj = new BinaryFormatter();
            FileStream fs = null;

            try
            {
                fs = new FileStream(userAppDataPath, FileMode.Create);
             
                serializeObj.Serialize(fs, Form1.ObjectLibrary);
            }
            finally
            {
                // If the FileStream constructor throws, fs is still null here and the original
                // error goes on.
                fs?.Flush(); fs?.Close(); fs?.Dispose();
                fs = null;
            }
        }

        #endregion

        private void objectLibraryMenuItem_Click(object sender, EventArgs e)
        {
            
            ObjectLibrarySelection frm = new ObjectLibrarySelection();
            foreach(GameObject obj in Form1.ObjectLibrary)
            {
                // Each list entry carries the library object's identifier and name.
                frm.lbLibraryItems.Items.Add(new RoomComboItem(obj.UniqueIdentifier,obj.name));
            }


            // Whatever state Form1.ObjectLibrary is in after the dialog closes is written back to
            // disk, and the items tree is refreshed first.
            frm.ShowDialog();
            RefreshItemsList();
            frm.Dispose();

            this.WriteObjectLibrary();
        }

       

        private void cntxPictureMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }


     

        private void adjustQualityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Adjust image quality for a specific image.
            if (tvMedia.SelectedNode != null)
            {
                // The picture list goes by reference, and the selected media node's text names the
                // picture to adjust.
                PictureAdjustFrm frm = new PictureAdjustFrm(ref TheGame.PictureList, tvMedia.SelectedNode.Text);
                frm.ShowDialog();
                frm.Dispose();
            }
        }

        private void adjustPictureQualityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Adjust image quality for all images.
          
                PictureAdjustFrm frm = new PictureAdjustFrm(ref TheGame.PictureList, "all");
                frm.ShowDialog();
                frm.Dispose();

        }

        private void editObjectLibraryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both menu entries open the same library dialog.
            objectLibraryMenuItem_Click(null,null);
        }

        private void tbVarComments_Leave(object sender, System.EventArgs e)
        {
            // The comment is stored only when focus leaves the box, so typed text is not saved
            // until then. A variable node must be selected.
            GameVariable temp = tvVariables.SelectedNode.Tag as GameVariable;
            if (temp != null)
            {
                temp.VarComment = tbVarComments.Text;
            }
        }

        private void label58_Click(object sender, EventArgs e)
        {

        }

        private void cbLevel_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Adds a clothing zone after a duplicate check that ignores case. The name is stored
        /// exactly as typed. Both zone lists are refilled afterwards.
        /// </summary>
        private void btnAddZone_Click(object sender, EventArgs e)
        {
            GetNameFrm frm = new GetNameFrm("Name Of The New Zone:");


            if (frm.ShowDialog() == DialogResult.OK)
            {

                bool bFound = false;
                foreach (string s in TheGame.LayeredClothingZones)
                {
                    if (String.Compare(s, frm.txtEntry.Text, true) == 0)
                    {
                        bFound = true;
                        break;
                    }
                }

                if (!bFound)
                {
                    TheGame.LayeredClothingZones.Add(frm.txtEntry.Text);
                    this._FillClothingZoneLists();
                    
                }
                else
                {
                    MessageBox.Show("Sorry, there is a zone named " + frm.txtEntry.Text + " already in the zone list.");
                }


            }
        }

        private void btnRemoveZone_Click(object sender, EventArgs e)
        {
            if (lbZones.SelectedItem != null)
            {
                // Removing a zone does not change the "zone:level" entries already stored on
                // objects.
                TheGame.LayeredClothingZones.Remove(lbZones.SelectedItem.ToString());
                this._FillClothingZoneLists();
            }
        }

        /// <summary>
        /// Stores the pair as "zone:level"; for example, zone "Torso" with level "1" gives
        /// "Torso:1". cbLevel must also have a selection, because only cbZone is checked.
        /// </summary>
        private void btnAddZoneLevel_Click(object sender, EventArgs e)
        {
            if (cbZone.SelectedItem != null)
            {
                GameObject tempObject = tvItems.SelectedNode.Tag as GameObject;
                if (tempObject != null)
                {
                    tempObject.LayeredZoneLevels.Add(cbZone.SelectedItem.ToString() + ":" + cbLevel.SelectedItem.ToString());
                    LoadZoneLevels();
                }
            }
        }

        /// <summary>
        /// Rebuilds the zone level list box from the selected object's stored strings. The list is
        /// left empty when the node's Tag is not a GameObject.
        /// </summary>
        private void LoadZoneLevels()
        {
            lbZoneLevel.Items.Clear();

            GameObject tempObject = tvItems.SelectedNode.Tag as GameObject;
            if (tempObject != null)
            {
                foreach (string s in tempObject.LayeredZoneLevels)
                {
                    lbZoneLevel.Items.Add(s);
                }
            }
        }

        private void btnRemoveZoneLevel_Click(object sender, EventArgs e)
        {
            if (lbZoneLevel.SelectedItem != null)
            {
                GameObject tempObject = tvItems.SelectedNode.Tag as GameObject;
                if (tempObject != null)
                {
                    // Removal matches the whole "zone:level" string shown in the list box.
                    tempObject.LayeredZoneLevels.Remove(lbZoneLevel.SelectedItem.ToString());
                    LoadZoneLevels();
                }
            }
        }

    }
}
