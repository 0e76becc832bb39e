/*
 * Supports the designer's main form in four areas: the character editor, the editor for array game
 * variables, the Alt+V insert-variable dialog, and saving window layout to an XML config file.
 * Character handlers read the Character stored in the Tag of the selected dgvCharacters row. Array
 * handlers read the GameVariable in tvVariables.SelectedNode.Tag and rebuild the list or grid
 * through RefreshArrayItems after each change. The bArrayItemMouseDown and iArrayDragIndex fields
 * carry drag state from MouseDown through MouseMove to DragDrop. bResetWindowPositions, set by the
 * reset menu item, tells SaveDisplaySettings to leave out layout values.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Rags;
using RagsDesigner.Properties;

namespace RagsDesigner
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Unless exactly one row is selected, the editors are only disabled and keep their old
		/// contents. Otherwise the character is loaded into the controls, and then actions,
		/// inventory and custom properties are refreshed.
		/// </summary>
		private void dgvCharacters_SelectionChanged(object sender, EventArgs e)
		{
			if (dgvCharacters.SelectedRows.Count != 1)
			{
				lbCharacterInventory.Enabled = false;
				cbCharPortName.Enabled = false;
				gbCharGender.Enabled = false;
				btnCharAssignObjects.Enabled = false;
				CharacterActions.Enabled = false;
				cbCharInitialRoom.Enabled = false;
				txtCharDesc.Enabled = false;
				cbCharInventoryInteraction.Enabled = false;
			}
			else
			{
				Character character = (Character)dgvCharacters.SelectedRows[0].Tag;
				lblCharName.Text = character.Charname;
				lblCharName2.Text = character.Charname;
				CharacterActions.SetObjectName(character.Charname);
				cbCharInventoryInteraction.Checked = character.bAllowInventoryInteraction;
				if (character != null)
				{
					// The room is matched by comparing the string form of UniqueID with
					// CurrentRoom. If nothing matches, the combo keeps its previous selection.
					foreach (RoomComboItem roomComboItem in cbCharInitialRoom.Items)
					{
						if (roomComboItem.UniqueID.ToString() == character.CurrentRoom)
						{
							cbCharInitialRoom.SelectedItem = roomComboItem;
							break;
						}
					}
				}
				cbCharPortName.Enabled = true;
				// An empty portrait maps to the "None" entry of the combo.
				if (character.CharPortrait == string.Empty)
				{
					cbCharPortName.SelectedItem = "None";
				}
				else
				{
					cbCharPortName.SelectedItem = character.CharPortrait;
				}
				txtCharDesc.Text = character.Description;
				tbCharacterNameOverride.Text = character.CharnameOverride;
				if (character != null)
				{
					// A button is checked only when the gender is Male, Female or Other. For any
					// other value the radio buttons stay as they were.
					Player.Gender charGender = character.CharGender;
					if (charGender != Player.Gender.Male)
					{
						if (charGender != Player.Gender.Female)
						{
							if (charGender == Player.Gender.Other)
							{
								rbCharOther.Checked = true;
							}
						}
						else
						{
							rbCharFemale.Checked = true;
						}
					}
					else
					{
						rbCharMale.Checked = true;
					}
				}
				// The gender group's Leave handler runs here with null sender and args, right
				// after the radio buttons are set.
				gbCharGender_Leave(null, null);
				CharacterActions.Enabled = true;
				lbCharacterInventory.Enabled = true;
				gbCharGender.Enabled = true;
				btnCharAssignObjects.Enabled = true;
				CharacterActions.tvActionsConditions.Enabled = true;
				txtCharDesc.Enabled = true;
				cbCharInitialRoom.Enabled = true;
				cbCharInventoryInteraction.Enabled = true;
				// Runs after SetObjectName and after enabling, so the actions view is rebuilt for
				// this character.
				CharacterActions.RefreshActions();
				RefreshCharacterDetails();
			}
		}

		private void RefreshCharacterDetails()
		{
			DisplayCharInventory();
			PopulateCharCustomProperties();
		}

		/// <summary>
		/// In descending order, characters sort by their position in TheGame.CharacterList,
		/// reversed. Any other case compares the cell text. The test reads column 0's glyph,
		/// whichever column is being sorted.
		/// </summary>
		private void dgvCharacters_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			if (dgvCharacters.Columns[0].HeaderCell.SortGlyphDirection == SortOrder.Descending)
			{
				string strA = e.CellValue1.ToString();
				string strB = e.CellValue2.ToString();
				int indexA = -1;
				int indexB = -1;
				// The scan stops once both names are found. A name that is not found keeps index
				// -1.
				for (int i = 0; i < TheGame.CharacterList.Count; i++)
				{
					Character character = (Character)TheGame.CharacterList[i];
					if (character.Charname == strA)
					{
						indexA = i;
					}
					if (character.Charname == strB)
					{
						indexB = i;
					}
					if (indexA != -1 && indexB != -1)
					{
						break;
					}
				}
				// Example: value1 at index 2 and value2 at index 5 give 5.CompareTo(2) = 1, so the
				// higher index sorts first. Value1 at 3 with value2 missing gives -1.CompareTo(3)
				// = -1, so names that are not found sort last.
				e.SortResult = indexB.CompareTo(indexA);
				e.Handled = true;
			}
			else
			{
				e.SortResult = string.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
				e.Handled = true;
			}
		}

		private void dgvMultimedia_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
		}

		private void btnFont_Click(object sender, EventArgs e)
		{
			if (fontDialog.ShowDialog() == DialogResult.OK)
			{
				TheGame.GameFont = fontDialog.Font;
				// Shows the font name and point size, for example "Arial 12".
				tbFont.Text = TheGame.GameFont.Name + " " + TheGame.GameFont.Size.ToString();
			}
		}

		/// <summary>
		/// An array whose first element is an ArrayList is treated as multi-dimensional and shown
		/// in dgvMultiDimensional. Any other array is listed as "index : value", for example "002 :
		/// hello" for the third element.
		/// </summary>
		private void RefreshArrayItems()
		{
			int selectedIndex = lbArrayItems.SelectedIndex;
			lbArrayItems.Items.Clear();
			GameVariable gameVariable = tvVariables.SelectedNode.Tag as GameVariable;
			if (gameVariable != null)
			{
				ArrayList arrayList = null;
				if (gameVariable.VarArray.Count > 0)
				{
					arrayList = (gameVariable.VarArray[0] as ArrayList);
				}
				if (gameVariable.VarArray.Count == 0 || arrayList == null)
				{
					// The CheckedChanged handler is detached while Checked is set in code, so this
					// refresh does not trigger it.
					cbVarMultiDimensional.CheckedChanged -= cbVarMultiDimensional_CheckedChanged;
					cbVarMultiDimensional.Checked = false;
					cbVarMultiDimensional.CheckedChanged += cbVarMultiDimensional_CheckedChanged;
					dgvMultiDimensional.Visible = false;
					lbArrayItems.Visible = true;
					GameVariable.VarType vartype = gameVariable.vartype;
					// The DateTime branch casts every element to DateTime and formats it with a
					// fixed pattern and Game.myDTFI.
					if (vartype != GameVariable.VarType.DateTimeArray)
					{
						foreach (object obj in gameVariable.VarArray)
						{
							ListBox.ObjectCollection items = lbArrayItems.Items;
							int count = lbArrayItems.Items.Count;
							items.Add(count.ToString("000") + " : " + obj.ToString());
						}
					}
					else
					{
						foreach (DateTime dateTime in gameVariable.VarArray)
						{
							ListBox.ObjectCollection items2 = lbArrayItems.Items;
							int count = lbArrayItems.Items.Count;
							items2.Add(count.ToString("000") + " : " + dateTime.ToString("dddd, MMMM, dd yyyy hh:mm:ss tt", Game.myDTFI));
						}
					}
					// The previous selection is restored and clamped to the last item. Example:
					// index 4 with 4 items left becomes 3. An empty list gives -1, which clears
					// the selection.
					if (selectedIndex != -1)
					{
						if (selectedIndex > lbArrayItems.Items.Count - 1)
						{
							selectedIndex = lbArrayItems.Items.Count - 1;
						}
						lbArrayItems.SelectedIndex = selectedIndex;
					}
				}
				else
				{
					if (arrayList != null)
					{
						dgvMultiDimensional.Visible = true;
						lbArrayItems.Visible = false;
						cbVarMultiDimensional.CheckedChanged -= cbVarMultiDimensional_CheckedChanged;
						cbVarMultiDimensional.Checked = true;
						cbVarMultiDimensional.CheckedChanged += cbVarMultiDimensional_CheckedChanged;
						// RowsRemoved is detached while the grid is cleared and rebuilt, and is
						// reattached once the rebuild is finished.
						dgvMultiDimensional.RowsRemoved -= dgvMultiDimensional_RowsRemoved;
						dgvMultiDimensional.Columns.Clear();
						dgvMultiDimensional.Rows.Clear();
						// The column count comes from the length of the first row. Integer
						// division sets FillWeight, for example 100 / 3 = 33 per column.
						dgvMultiDimensional.ColumnCount = arrayList.Count;
						for (int i = 0; i < arrayList.Count; i++)
						{
							dgvMultiDimensional.Columns[i].HeaderText = i.ToString();
							dgvMultiDimensional.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
							dgvMultiDimensional.Columns[i].FillWeight = 100 / dgvMultiDimensional.ColumnCount;
							dgvMultiDimensional.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
						}
						// The grid gets one row more than the array has. The loop below fills no
						// values into that extra row.
						dgvMultiDimensional.RowCount = gameVariable.VarArray.Count + 1;
						for (int j = 0; j < gameVariable.VarArray.Count; j++)
						{
							arrayList = null;
							dgvMultiDimensional.Rows[j].HeaderCell.Value = j.ToString("000");
							arrayList = (gameVariable.VarArray[j] as ArrayList);
							// A row that is not an ArrayList is replaced in the variable itself by
							// a new ArrayList holding one empty string per column. This means a
							// refresh can change the stored data.
							if (arrayList == null)
							{
								gameVariable.VarArray[j] = new ArrayList();
								arrayList = (gameVariable.VarArray[j] as ArrayList);
								for (int l = 0; l < dgvMultiDimensional.Columns.Count; l++)
								{
									arrayList.Add("");
								}
							}
							for (int k = 0; k < arrayList.Count; k++)
							{
								dgvMultiDimensional[k, j].Value = arrayList[k].ToString();
							}
						}
						dgvMultiDimensional.RowsRemoved += dgvMultiDimensional_RowsRemoved;
					}
				}
			}
		}

		private void btnAddArrayItem_Click(object sender, EventArgs e)
		{
			GameVariable gameVariable = tvVariables.SelectedNode.Tag as GameVariable;
			if (gameVariable != null)
			{
				switch (gameVariable.vartype)
				{
				case GameVariable.VarType.DateTimeArray:
					gameVariable.VarArray.Add(dtVarInitialVal.Value);
					break;
				case GameVariable.VarType.TextArray:
					gameVariable.VarArray.Add(rtVarInitialVal.Text);
					break;
				case GameVariable.VarType.NumberArray:
					gameVariable.VarArray.Add(Convert.ToDouble(TheGame.PerformTextReplacements(tbInitialValue.Text, null, "")));
					break;
				}
				RefreshArrayItems();
				// Selects the new last item, which also loads it into the editor.
				lbArrayItems.SelectedIndex = lbArrayItems.Items.Count - 1;
			}
		}

		private void btnRemoveArrayItem_Click(object sender, EventArgs e)
		{
			if (lbArrayItems.SelectedIndex != -1)
			{
				GameVariable gameVariable = tvVariables.SelectedNode.Tag as GameVariable;
				if (gameVariable != null)
				{
					// The list is built in VarArray order, so the list index is also the element
					// index.
					gameVariable.VarArray.RemoveAt(lbArrayItems.SelectedIndex);
					RefreshArrayItems();
				}
			}
		}

		private void tbObjectPreposition_Leave(object sender, EventArgs e)
		{
			if (tvItems.SelectedNode != null)
			{
				if (tvItems.SelectedNode.Tag != null)
				{
					GameObject gameObject = tvItems.SelectedNode.Tag as GameObject;
					if (gameObject != null)
					{
						gameObject.preposition = tbObjectPreposition.Text;
						// The text is checked after it has already been stored, and ValidateText's
						// return value is not used.
						TheGame.ValidateText(tbObjectPreposition.Text);
					}
				}
			}
		}

		/// <summary>
		/// Alt+V opens the insert-variable dialog and inserts the chosen text at the caret. The
		/// caret position is read before the modal dialog opens. Both TextBox and ComboBox senders
		/// are handled.
		/// </summary>
		private void txtCharDesc_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == (Keys.V | Keys.Alt))
			{
				TextBox textBox = sender as TextBox;
				ComboBox comboBox = sender as ComboBox;
				int selectionStart = 0;
				if (comboBox != null)
				{
					selectionStart = comboBox.SelectionStart;
				}
				if (textBox != null)
				{
					selectionStart = textBox.SelectionStart;
				}
				string text = ShowInsertVariableDialog();
				// An empty result means the dialog was cancelled or nothing was picked, so the
				// text is left unchanged.
				if (text != string.Empty)
				{
					if (textBox != null)
					{
						textBox.Text = textBox.Text.Insert(selectionStart, text);
					}
					else
					{
						if (comboBox != null)
						{
							comboBox.Text = comboBox.Text.Insert(selectionStart, text);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the dialog and fills it with PopulateVariableMenu. Each system token is inserted
		/// at index 0, so they appear in reverse call order with "[exit.destid]" first, ahead of
		/// whatever the populate call added. Cancelling returns an empty string.
		/// </summary>
		public string ShowInsertVariableDialog()
		{
			string result = string.Empty;
			InsertVariableFrm insertVariableFrm = new InsertVariableFrm(ref TheGame);
			TextHandlers.PopulateVariableMenu(ref insertVariableFrm, ref TheGame);
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[playername]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[inputdata]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[maxcarry]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[currentcarry]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[turns]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[man/woman]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[male/female]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[boy/girl]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[len(<variablename>)]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[a/an]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[char.name]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[item.name]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[item.id]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[room.name]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[room.id]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[exit.active]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[exit.direction]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[exit.destname]");
			insertVariableFrm.lbSysVariables.Items.Insert(0, "[exit.destid]");
			if (insertVariableFrm.ShowDialog() == DialogResult.OK)
			{
				// The active tab decides the source: 0 for system variables, 1 for game variables,
				// 2 for custom properties. Any other tab returns the free text in tbText.
				switch (insertVariableFrm.tabControl1.SelectedIndex)
				{
				case 0:
					if (insertVariableFrm.lbSysVariables.SelectedItem != null)
					{
						result = insertVariableFrm.lbSysVariables.SelectedItem.ToString();
					}
					break;
				case 1:
					if (insertVariableFrm.lbVariables.SelectedItem != null)
					{
						result = insertVariableFrm.lbVariables.SelectedItem.ToString();
					}
					break;
				case 2:
					if (insertVariableFrm.lbCustProp.SelectedItem != null)
					{
						result = insertVariableFrm.lbCustProp.SelectedItem.ToString();
					}
					break;
				default:
					result = insertVariableFrm.tbText.Text;
					break;
				}
			}
			// The dialog is disposed after it closes, whatever the result.
			insertVariableFrm.Dispose();
			return result;
		}

		/// <summary>
		/// Same Alt+V insertion as txtCharDesc_KeyDown, for a RichTextBox sender.
		/// </summary>
		private void rtVarInitialVal_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == (Keys.V | Keys.Alt))
			{
				RichTextBox richTextBox = sender as RichTextBox;
				if (richTextBox != null)
				{
					int selectionStart = richTextBox.SelectionStart;
					string text = ShowInsertVariableDialog();
					if (text != string.Empty)
					{
						richTextBox.Text = richTextBox.Text.Insert(selectionStart, text);
					}
				}
			}
		}

		/// <summary>
		/// On leaving the checkbox, its state is written back to the character in the first
		/// selected row.
		/// </summary>
		private void cbCharInventoryInteraction_Leave(object sender, EventArgs e)
		{
			if (dgvCharacters.SelectedRows.Count > 0)
			{
				Character character = (Character)dgvCharacters.SelectedRows[0].Tag;
				if (character != null)
				{
					character.bAllowInventoryInteraction = cbCharInventoryInteraction.Checked;
				}
			}
		}

		/// <summary>
		/// A left click on an item that is already selected reruns the selection handler to reload
		/// the editor. The click also arms the drag, which MouseUp disarms.
		/// </summary>
		private void lbArrayItems_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (lbArrayItems.SelectedIndex != -1)
				{
					lbArrayItems_SelectedIndexChanged(null, null);
				}
				bArrayItemMouseDown = true;
			}
		}

		/// <summary>
		/// The update button is enabled only while an item is selected. DateTime values are read
		/// from VarArray at the selected index. Text and numbers are read from the list text after
		/// its first colon.
		/// </summary>
		private void lbArrayItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			btnUpdateArrayItem.Enabled = false;
			if (lbArrayItems.SelectedItem != null)
			{
				btnUpdateArrayItem.Enabled = true;
				GameVariable gameVariable = tvVariables.SelectedNode.Tag as GameVariable;
				GameVariable.VarType vartype = gameVariable.vartype;
				switch (vartype)
				{
				case GameVariable.VarType.DateTime:
				case GameVariable.VarType.DateTimeArray:
					dtVarInitialVal.Value = (DateTime)gameVariable.VarArray[lbArrayItems.SelectedIndex];
					break;
				case GameVariable.VarType.Text:
				case GameVariable.VarType.TextArray:
				{
					string text = lbArrayItems.SelectedItem.ToString();
					// Example: "002 : a:b" gives "a:b". Only the index prefix is cut, but Trim
					// also removes spaces at the ends of the value itself.
					rtVarInitialVal.Text = text.Substring(text.IndexOf(":") + 1).Trim();
					break;
				}
				case GameVariable.VarType.Number:
				case GameVariable.VarType.NumberArray:
				{
					string text = lbArrayItems.SelectedItem.ToString();
					tbInitialValue.Text = text.Substring(text.IndexOf(":") + 1).Trim();
					break;
				}
				}
			}
		}

		private void lbArrayItems_MouseMove(object sender, MouseEventArgs e)
		{
			// A drag starts only when the button stays down after a MouseDown in this list and an
			// item is selected.
			if (e.Button == MouseButtons.Left && bArrayItemMouseDown && lbArrayItems.SelectedItems.Count > 0)
			{
				// The drag payload is only a marker string. The item being moved is the one selected
				// when the drag starts (Mono moves the selection with the mouse during the drag).
				iArrayDragIndex = lbArrayItems.SelectedIndex;
				DoDragDrop("lbVarArray", DragDropEffects.All);
			}
		}

		private void lbArrayItems_MouseUp(object sender, MouseEventArgs e)
		{
			bArrayItemMouseDown = false;
		}

		private void lbArrayItems_DragOver(object sender, DragEventArgs e)
		{
			// Only drags carrying the "lbVarArray" marker get a drop effect, so other drags show
			// none.
			if (e.Data.GetDataPresent(DataFormats.StringFormat) && (string)e.Data.GetData(DataFormats.StringFormat) == "lbVarArray")
			{
				e.Effect = DragDropEffects.All;
			}
		}

		private void lbArrayItems_DragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				Point point = lbArrayItems.PointToClient(new Point(e.X, e.Y));
				// IndexFromPoint returns -1 for a point below the last item, and in that case
				// nothing is moved.
				int dropIndex = lbArrayItems.IndexFromPoint(point);
				GameVariable gameVariable = tvVariables.SelectedNode.Tag as GameVariable;
				int selectedIndex = iArrayDragIndex;
				// The element is taken from the index recorded when the drag started, not from the
				// current selection.
				object draggedItem = gameVariable.VarArray[selectedIndex];
				if (dropIndex > -1)
				{
					switch (gameVariable.vartype)
					{
					case GameVariable.VarType.DateTimeArray:
					{
						DateTime value = (DateTime)draggedItem;
						// The element is removed and then inserted at the drop index. Example:
						// moving b in [a,b,c,d] to index 3 removes it to give [a,c,d], then
						// inserts it to give [a,c,d,b].
						gameVariable.VarArray.RemoveAt(selectedIndex);
						gameVariable.VarArray.Insert(dropIndex, value);
						break;
					}
					case GameVariable.VarType.NumberArray:
					{
						double value = (double)draggedItem;
						gameVariable.VarArray.RemoveAt(selectedIndex);
						gameVariable.VarArray.Insert(dropIndex, value);
						break;
					}
					case GameVariable.VarType.TextArray:
					{
						string value = draggedItem.ToString();
						gameVariable.VarArray.RemoveAt(selectedIndex);
						gameVariable.VarArray.Insert(dropIndex, value);
						break;
					}
					}
					// Reselects the variable so the whole view reloads in the new order.
					tvVariables_AfterSelect(null, null);
				}
			}
		}

		private void btnUpdateArrayItem_Click(object sender, EventArgs e)
		{
			GameVariable gameVariable = tvVariables.SelectedNode.Tag as GameVariable;
			int index = lbArrayItems.SelectedIndex;
			if (index > -1 && gameVariable != null)
			{
				// The element is replaced in place by removing it and inserting the editor's value
				// at the same index.
				gameVariable.VarArray.RemoveAt(index);
				switch (gameVariable.vartype)
				{
				case GameVariable.VarType.DateTimeArray:
					gameVariable.VarArray.Insert(index, dtVarInitialVal.Value);
					break;
				case GameVariable.VarType.TextArray:
					gameVariable.VarArray.Insert(index, rtVarInitialVal.Text);
					break;
				case GameVariable.VarType.NumberArray:
					gameVariable.VarArray.Insert(index, Convert.ToDouble(TheGame.PerformTextReplacements(tbInitialValue.Text, null, "")));
					break;
				}
				RefreshArrayItems();
			}
		}

		private void cbOutExit_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetExitDestination(Exit.Directions.Out, ((RoomComboItem)cbOutExit.SelectedItem).UniqueID);
		}

		private void cbOutPortal_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Portal combos ignore a null selection, which the exit combos above do not check for.
			if (cbOutPortal.SelectedItem == null) return;
			PortalSelectionChanged(Exit.Directions.Out, ((RoomComboItem)cbOutPortal.SelectedItem).UniqueID.ToString(), ref cbOutPortal);
		}

		private void ActiveExitIn_Leave(object sender, EventArgs e)
		{
			// The first selected room row's Tag holds the room's Guid. The checkbox state becomes
			// the In exit's bActive.
			TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.In).bActive = ActiveExitIn.Checked;
		}

		private void ActiveExitOut_Leave(object sender, EventArgs e)
		{
			TheGame.GetRoomByID((Guid)dgvRoomList.SelectedRows[0].Tag).GetExit(Exit.Directions.Out).bActive = ActiveExitOut.Checked;
		}

		private void cbInExit_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetExitDestination(Exit.Directions.In, ((RoomComboItem)cbInExit.SelectedItem).UniqueID);
		}

		private void cbInPortal_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cbInPortal.SelectedItem == null) return;
			PortalSelectionChanged(Exit.Directions.In, ((RoomComboItem)cbInPortal.SelectedItem).UniqueID.ToString(), ref cbInPortal);
		}

		private void mapDesignerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The map designer is shown modally and disposed when it closes.
			using (MapFrm mapFrm = new MapFrm(ref TheGame))
			{
				mapFrm.ShowDialog();
			}
		}

		private void resetWindowPositionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Zeroes the stored splitter settings. The flag set below keeps SaveDisplaySettings
			// from writing layout values later in this session.
			Settings.Default.Splitcontainer2 = 0;
			Settings.Default.Splitter2Height = 0;
			Settings.Default.Splitter3Height = 0;
			Settings.Default.Splitcontainer4 = 0;
			Settings.Default.Splitcontainer5 = 0;
			Settings.Default.Splitcontainer6 = 0;
			Settings.Default.Splitcontainer7 = 0;
			bResetWindowPositions = true;
			MessageBox.Show("Window positions have been reset.  You will need to restart Rags for the changes to take effect.");
		}

		/// <summary>
		/// Makes sure the Rags folder under the user's application data and RagsConfig.xml exist,
		/// then loads the file and builds a new DesignerDisplaySettings element. That element
		/// replaces the existing one, or is appended under Configuration if there is none.
		/// </summary>
		private void SaveDisplaySettings()
		{
			string configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags");
			if (!Directory.Exists(configFolder))
			{
				Directory.CreateDirectory(configFolder);
			}
			string configFile = Path.Combine(configFolder, "RagsConfig.xml");
			if (!File.Exists(configFile))
			{
				// A new file gets only an empty Configuration root, so the append branch below has
				// a parent node.
				string contents = "<Configuration> </Configuration>";
				File.WriteAllText(configFile, contents);
			}
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(configFile);
			XmlNodeList xmlNodeList = null;
			XmlElement xmlElement = null;
			xmlNodeList = xmlDocument.SelectNodes("Configuration/DesignerDisplaySettings");
			xmlElement = xmlDocument.CreateElement("DesignerDisplaySettings");
			// Location, size, splitters and the startup option are saved only while the window is
			// Normal and no reset is pending. The window state is saved in every case.
			if (WindowState == FormWindowState.Normal && !bResetWindowPositions)
			{
				XmlElement xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerLocation");
				// Point.ToString gives text like "{X=10,Y=20}", and Size.ToString gives
				// "{Width=800, Height=600}".
				xmlElement3.SetAttribute("Value", Location.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerSize");
				xmlElement3.SetAttribute("Value", Size.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerSplitcontainer2");
				xmlElement3.SetAttribute("Value", splitContainer2.SplitterDistance.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerSplitter2Height");
				xmlElement3.SetAttribute("Value", splitter2.SplitPosition.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerSplitter3Height");
				xmlElement3.SetAttribute("Value", splitter3.SplitPosition.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerSplitcontainer4");
				xmlElement3.SetAttribute("Value", splitContainer4.SplitterDistance.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerSplitcontainer5");
				xmlElement3.SetAttribute("Value", splitContainer5.SplitterDistance.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerSplitcontainer6");
				xmlElement3.SetAttribute("Value", splitContainer6.SplitterDistance.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "DesignerSplitcontainer7");
				xmlElement3.SetAttribute("Value", splitContainer7.SplitterDistance.ToString());
				xmlElement.AppendChild(xmlElement3);
				xmlElement3 = xmlDocument.CreateElement("Setting");
				xmlElement3.SetAttribute("Name", "NewGameMenuStartup");
				xmlElement3.SetAttribute("Value", displayNewGameDialogAtStartupToolStripMenuItem.Checked.ToString());
				xmlElement.AppendChild(xmlElement3);
			}
			XmlElement xmlElement2 = xmlDocument.CreateElement("Setting");
			xmlElement2.SetAttribute("Name", "DesignerWindowState");
			xmlElement2.SetAttribute("Value", WindowState.ToString());
			xmlElement.AppendChild(xmlElement2);
			// An XmlNodeList indexer returns null when the index is out of range, so index 0 works
			// as an existence test. If the root is not Configuration, nothing is appended, but the
			// file is still saved.
			if (xmlNodeList[0] != null)
			{
				XmlNode xmlNode = xmlNodeList[0];
				xmlNode.ParentNode.ReplaceChild(xmlElement, xmlNode);
			}
			else
			{
				xmlNodeList = xmlDocument.SelectNodes("Configuration");
				if (xmlNodeList[0] != null)
				{
					xmlNodeList[0].AppendChild(xmlElement);
				}
			}
			xmlDocument.Save(configFile);
		}
	}
}
