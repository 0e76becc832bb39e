/*
 * Handles the designer's media tree and its export of a game to HTML. Export copies embedded
 * images, stylesheets and scripts into images, css and js folders under a chosen folder. It also
 * writes each picture's bytes from the Media table, an HTML page named after the title, and a
 * Game.js built from the game's lists turned into JavaScript arrays. In the media tree, nodes with
 * no Tag are groups and tagged nodes are pictures; adding, removing and regrouping write to the
 * MediaGroups and Media tables and then rebuild the tree with LoadMediaTreeView. Drag and drop
 * runs through MouseDown (select and flag), MouseMove (start the drag), DragOver (accept only the
 * tree's own payload) and DragDrop, and selecting an item node fills the object editor.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Web.Services.Discovery;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Copies one embedded resource, looked up as RagsDesigner.Resources plus the given name,
		/// into targetFolder under that same name, replacing any existing file because of
		/// FileMode.Create. The buffer is one byte longer than the resource, but only the
		/// resource's Length bytes are requested and written, so the extra byte never reaches the
		/// file.
		/// </summary>
		private void CopyResourceToFolder(string resourceName, string targetFolder)
		{
			using(Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RagsDesigner.Resources." + resourceName))
			using(FileStream fileStream = new FileStream(Path.Combine(targetFolder, resourceName), FileMode.Create))
			{
				byte[] array = new byte[manifestResourceStream.Length + 1L];
				manifestResourceStream.Read(array, 0, array.Length - 1);
				fileStream.Write(array, 0, array.Length - 1);
				fileStream.Flush();
				fileStream.Close();
			}
		}

		/// <summary>
		/// Exports the game as HTML, CSS and JavaScript files into the chosen folder. The result is
		/// an images folder with the compass and direction images plus each picture found in the
		/// database, a css folder, a js folder with the runtime scripts and a generated Game.js,
		/// and a top-level HTML page. Files with the same names are overwritten, and a cancelled
		/// folder dialog writes nothing.
		/// </summary>
		private void saveToWebFormatToolStripMenuItem_Click(object sender, EventArgs e)
		{
			tabControl1.Focus();
			// CanEditGame decides whether saving is allowed; when it returns false the trial
			// message below is shown.
			if(CanEditGame())
			{
				if(this.folderBrowserDialog.ShowDialog() != DialogResult.Cancel)
				{
					Cursor.Current = Cursors.WaitCursor;
					// There is no catch, so an I/O or database error leaves the export part way
					// done with the files already written in place; the finally block restores the
					// cursor either way.
					try
					{
						// The images folder must exist before the resource copies and the picture
						// loop below write into it.
						if(!Directory.Exists(Path.Combine(this.folderBrowserDialog.SelectedPath, "images")))
						{
							Directory.CreateDirectory(Path.Combine(this.folderBrowserDialog.SelectedPath, "images"));
						}
						string imagesFolder = Path.Combine(this.folderBrowserDialog.SelectedPath, "images");
						CopyResourceToFolder("300px-Compass_Rose_UD.png", imagesFolder);
						CopyResourceToFolder("300px-Compass_Rose_English_North.png", imagesFolder);
						CopyResourceToFolder("North.png", imagesFolder);
						CopyResourceToFolder("South.png", imagesFolder);
						CopyResourceToFolder("East.png", imagesFolder);
						CopyResourceToFolder("West.png", imagesFolder);
						CopyResourceToFolder("NorthWest.png", imagesFolder);
						CopyResourceToFolder("NorthEast.png", imagesFolder);
						CopyResourceToFolder("SouthWest.png", imagesFolder);
						CopyResourceToFolder("SouthEast.png", imagesFolder);
						string cssFolder = Path.Combine(this.folderBrowserDialog.SelectedPath, "css");
						if(!Directory.Exists(cssFolder))
						{
							Directory.CreateDirectory(cssFolder);
						}
						// style.css and html5reset.css are copied inline with the same steps as
						// CopyResourceToFolder.
						Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RagsDesigner.Resources.style.css");
						var fileStream = new FileStream(Path.Combine(cssFolder, "style.css"), FileMode.Create);
						byte[] array = new byte[manifestResourceStream.Length + 1L];
						manifestResourceStream.Read(array, 0, array.Length - 1);
						fileStream.Write(array, 0, array.Length - 1);
						fileStream.Flush();
						fileStream.Close();
						manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RagsDesigner.Resources.html5reset.css");
						fileStream = new FileStream(Path.Combine(cssFolder, "html5reset.css"), FileMode.Create);
						array = new byte[manifestResourceStream.Length + 1L];
						manifestResourceStream.Read(array, 0, array.Length - 1);
						fileStream.Write(array, 0, array.Length - 1);
						fileStream.Flush();
						fileStream.Close();
						string jsFolder = Path.Combine(this.folderBrowserDialog.SelectedPath, "js");
						if(!Directory.Exists(jsFolder))
						{
							Directory.CreateDirectory(jsFolder);
						}
						CopyResourceToFolder("Action.js", jsFolder);
						CopyResourceToFolder("Characters.js", jsFolder);
						CopyResourceToFolder("Check.js", jsFolder);
						CopyResourceToFolder("Command.js", jsFolder);
						CopyResourceToFolder("Condition.js", jsFolder);
						CopyResourceToFolder("CustomProperty.js", jsFolder);
						CopyResourceToFolder("EnhancedInputData.js", jsFolder);
						CopyResourceToFolder("Exit.js", jsFolder);
						CopyResourceToFolder("jquery-1.5.1.min.js", jsFolder);
						CopyResourceToFolder("modernizr-2.0.6.js", jsFolder);
						CopyResourceToFolder("objects.js", jsFolder);
						CopyResourceToFolder("Player.js", jsFolder);
						CopyResourceToFolder("RagsImage.js", jsFolder);
						CopyResourceToFolder("Room.js", jsFolder);
						CopyResourceToFolder("StatusBarItem.js", jsFolder);
						CopyResourceToFolder("testing.js", jsFolder);
						CopyResourceToFolder("TextHandler.js", jsFolder);
						CopyResourceToFolder("Timer.js", jsFolder);
						CopyResourceToFolder("Utilities.js", jsFolder);
						CopyResourceToFolder("Variable.js", jsFolder);
						byte[] pictureData = null;
						// Every JSON array here is built the same way: a comma goes before each
						// element except the first, so three pictures give [p1,p2,p3] and an empty
						// list gives []. Each element is the item's GetJSData text.
						string picturesJson = "[";
						// One connection serves the whole picture loop and is disposed when the
						// loop ends.
						using(SqlCeConnection dbconnection = Rags.Game.GetDBConnection())
						{
							int pictureCount = 0;
							foreach(GamePicture entry in TheGame.PictureList)
							{
								if(pictureCount > 0)
								{
									picturesJson += ",";
								}
								pictureCount++;
								picturesJson = picturesJson + entry.GetJSData();
					    		// The bytes are looked up by the picture's TheName, and the file
					    		// in images takes the same name.
					    		var sqlCeCommand = new SqlCeCommand("select Data from Media where \r\n                            Name=@Name", dbconnection);
								sqlCeCommand.Parameters.AddWithValue("@Name", entry.TheName);
								var sqlCeDataReader = sqlCeCommand.ExecuteReader();
								// A picture with no row in the Media table gets no file.
								if(sqlCeDataReader.Read())
								{
									pictureData = (byte[])sqlCeDataReader["Data"];
									File.WriteAllBytes(Path.Combine(imagesFolder, entry.TheName), pictureData);
								}
								// The reader and command are closed on each pass before the next
								// picture's query runs.
								sqlCeDataReader.Close();
								sqlCeDataReader.Dispose();
								sqlCeCommand.Dispose();
							}
						}
						picturesJson += "]";
						// The file name drops every character that Path.GetInvalidFileNameChars
						// reports, so a title My:Game? gives MyGame.html, while the page content
						// still receives the unaltered title.
						string safeTitle = TheGame.Title;
						foreach(char c in Path.GetInvalidFileNameChars())
						{
							safeTitle = safeTitle.Replace(c.ToString(), "");
						}
						// HtmlExportTemplates.HtmlPage is a format template and receives the title as {0}.
						File.WriteAllText(Path.Combine(this.folderBrowserDialog.SelectedPath, safeTitle + ".html"), string.Format(HtmlExportTemplates.HtmlPage, TheGame.Title));
						// count is shared by the array builders below and reset to 0 before each
						// one.
						int count = 0;
						string roomsJson = "[";
						foreach(Room room in TheGame.RoomList)
						{
							if(count > 0)
							{
								roomsJson += ",";
							}
							count++;
							roomsJson += room.GetJSData();
						}
						roomsJson += "]";
						// The player is a single object, so it gets no surrounding brackets.
						string playerJson = TheGame.ThePlayer.GetJSData();
						count = 0;
						string charactersJson = "[";
						foreach(Character character in TheGame.CharacterList)
						{
							if(count > 0)
							{
								charactersJson += ",";
							}
							count++;
							charactersJson += character.GetJSData();
						}
						charactersJson += "]";
						count = 0;
						string objectsJson = "[";
						foreach(GameObject gameObject in TheGame.ObjectList)
						{
							if(count > 0)
							{
								objectsJson += ",";
							}
							count++;
							objectsJson += gameObject.GetJSData();
						}
						objectsJson += "]";
						count = 0;
						string variablesJson = "[";
						foreach(GameVariable variable in TheGame.VariableList)
						{
							if(count > 0)
							{
								variablesJson += ",";
							}
							count++;
							variablesJson += variable.GetJSData();
						}
						variablesJson += "]";
						count = 0;
						string timersJson = "[";
						foreach(Rags.Timer timer in TheGame.TimerList)
						{
							if(count > 0)
							{
								timersJson += ",";
							}
							count++;
							timersJson += timer.GetJSData();
						}
						timersJson += "]";
						count = 0;
						string statusBarJson = "[";
						foreach(StatusBarItem statusBarItem in TheGame.StatusBarItems)
						{
							if(count > 0)
							{
								statusBarJson += ",";
							}
							count++;
							statusBarJson += statusBarItem.GetJSData();
						}
						statusBarJson += "]";
						count = 0;
						string clothingZonesJson = "[";
						// Backslashes are doubled before quotes are escaped; in the other order
						// the backslash put in front of each quote would be doubled as well. A
						// zone named a"b becomes "a\"b".
						foreach(string zone in TheGame.LayeredClothingZones)
						{
							if(count > 0)
							{
								clothingZonesJson += ",";
							}
							count++;
							// Clothing zone names are wrapped in double quotes, with backslashes
							// and quotes in the name escaped.
							clothingZonesJson = clothingZonesJson + "\"" + zone.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
						}
						// The message texts replace \r\n before \n, so a Windows line break
						// becomes one <br> rather than a leftover \r followed by <br>. The flags
						// pass through ToString().ToLower() to give the JavaScript literals true
						// and false.
						clothingZonesJson += "]";
						// Game.js is GameScriptHeader, then GameDataFormat with the 19 arguments below
						// in this exact order, then GameScriptFooter. Reordering the arguments changes
						// which template slot each value lands in. Quotes in the opening message and the
						// game information are backslash-escaped and line breaks become <br>; the
						// opening message and the game information also convert a bare "\n".
						File.WriteAllText(Path.Combine(jsFolder, "Game.js"), HtmlExportTemplates.GameScriptHeader + string.Format(HtmlExportTemplates.GameDataFormat, new object[]
						{
							TheGame.Title, TheGame.OpeningMessage.Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r\n", "<br>").Replace("\n", "<br>"), TheGame.bHideMainPicDisplay.ToString().ToLower(), TheGame.bUseInlineImages.ToString().ToLower(), TheGame.bHidePortrait.ToString().ToLower(), TheGame.AuthorName, TheGame.GameVersion, TheGame.GameInformation.Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r\n", "<br>").Replace("\n", "<br>"), TheGame.bgMusic, TheGame.bRepeatbgMusic.ToString().ToLower(), picturesJson, roomsJson, playerJson, charactersJson, objectsJson, variablesJson, timersJson, statusBarJson, clothingZonesJson
						}) + HtmlExportTemplates.GameScriptFooter);
					}
					finally
					{
						Cursor.Current = Cursors.Default;
					}
				}
			}
			else
			{
				MessageBox.Show("This game is in read only mode due to trial limitations.  Your changes can not be saved.");
			}
		}

		/// <summary>
		/// Adds a media group named by the user. If MediaGroups already holds that name, a message
		/// is shown and nothing changes. The parent is the selected group, or the group that holds
		/// a selected picture; it stays empty (top level) when nothing is selected or the selected
		/// picture sits at the top level.
		/// </summary>
		private void addGroupToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var frm = new GetNameFrm("Enter Group Name:");
			if(frm.ShowDialog() == DialogResult.OK)
			{
				string groupName = string.Empty;
				string parentName = string.Empty;
				groupName = frm.txtEntry.Text;
				// With no database yet, GetDBConnection gives null; the command is still built but
				// never run, so the name counts as new.
				SqlCeConnection dbconnection = Rags.Game.GetDBConnection();
				SqlCeCommand sqlCeCommand = new SqlCeCommand("select Name from MediaGroups\r\n                    where Name=@name", dbconnection);
				sqlCeCommand.Parameters.AddWithValue("@name", groupName);
				// Before the game has a database there are no groups to look up.
				var sqlCeDataReader = dbconnection == null ? null : sqlCeCommand.ExecuteReader();
				bool groupExists = sqlCeDataReader != null && sqlCeDataReader.Read();
				sqlCeDataReader?.Close();
				sqlCeCommand.Dispose();
				if(!groupExists)
				{
					// The temporary node goes under the group the selection belongs to, and
					// parentName records that group's text for the insert.
					var selectedNode = tvMedia.SelectedNode;
					if(selectedNode != null)
					{
						if(selectedNode.Tag == null)
						{
							selectedNode.Nodes.Add(frm.txtEntry.Text, frm.txtEntry.Text, 3, 3);
							parentName = selectedNode.Text;
						}
						else
						{
							var parentNode = selectedNode.Parent;
							if(parentNode != null)
							{
								parentNode.Nodes.Add(frm.txtEntry.Text, frm.txtEntry.Text, 3, 3);
								parentName = parentNode.Text;
							}
							else
							{
								tvMedia.Nodes.Add(frm.txtEntry.Text, frm.txtEntry.Text, 3, 3);
							}
						}
					}
					else
					{
						tvMedia.Nodes.Add(frm.txtEntry.Text, frm.txtEntry.Text, 3, 3);
					}
					// When there is still no database, the user is sent through a save first; only
					// a save that creates one lets the insert go ahead.
					dbconnection = Rags.Game.GetDBConnection();
					if(dbconnection == null)
					{
						MessageBox.Show("The game must be created before we can proceed.  Please select a filename.");
						this.saveToolStripMenuItem_Click(null, null);
						dbconnection = Rags.Game.GetDBConnection();
						// A cancelled save leaves no database, so the group is not added.
						if(dbconnection == null)
						{
							LoadMediaTreeView();
							return;
						}
					}
					// An empty parent string stores the group at the top level.
					var sqlCeCommand2 = new SqlCeCommand("insert into MediaGroups (Name,Parent)\r\n                            values (@name,@parent)", dbconnection);
					sqlCeCommand2.Parameters.AddWithValue("@name", groupName);
					sqlCeCommand2.Parameters.AddWithValue("@parent", parentName);
					sqlCeCommand2.ExecuteNonQuery();
					// LoadMediaTreeView rebuilds the tree from the database, so the node added
					// above is only temporary.
					LoadMediaTreeView();
					return;
				}
				MessageBox.Show("Sorry, a group with that name already exists.  Please use a different name.");
			}
		}

		/// <summary>
		/// Removes the selected group after confirmation; only nodes with a null Tag qualify, so
		/// pictures are never removed here. Its child groups and its pictures move to the removed
		/// group's parent (empty at the top level) before its row is deleted. With A &gt; B &gt; C,
		/// removing B makes C a child of A and moves B's pictures into A.
		/// </summary>
		private void removeGroupToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(this.tvMedia.SelectedNode != null && this.tvMedia.SelectedNode.Tag == null && MessageBox.Show("Are you sure you want to remove group " + this.tvMedia.SelectedNode.Text + "?", "Delete Group Confirmation", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				SqlCeConnection dbconnection = Rags.Game.GetDBConnection();
				SqlCeCommand sqlCeCommand = new SqlCeCommand("update MediaGroups set Parent=@newparent\r\n                        where Parent=@curparent", dbconnection);
				string newParent = string.Empty;
				if(this.tvMedia.SelectedNode.Parent != null)
				{
					newParent = this.tvMedia.SelectedNode.Parent.Text;
				}
				sqlCeCommand.Parameters.AddWithValue("@newparent", newParent);
				sqlCeCommand.Parameters.AddWithValue("@curparent", this.tvMedia.SelectedNode.Text);
				sqlCeCommand.ExecuteNonQuery();
				var sqlCeCommand2 = new SqlCeCommand("update Media set GroupName=@newparent\r\n                        where GroupName=@curparent", dbconnection);
				sqlCeCommand2.Parameters.AddWithValue("@newparent", newParent);
				sqlCeCommand2.Parameters.AddWithValue("@curparent", this.tvMedia.SelectedNode.Text);
				sqlCeCommand2.ExecuteNonQuery();
				var sqlCeCommand3 = new SqlCeCommand("delete from MediaGroups where name=@curparent", dbconnection);
				sqlCeCommand3.Parameters.AddWithValue("@curparent", this.tvMedia.SelectedNode.Text);
				sqlCeCommand3.ExecuteNonQuery();
				// UpdatePictureGroup is called on each picture only after all three database
				// changes.
				foreach(GamePicture gamePicture in TheGame.PictureList)
				{
					gamePicture.UpdatePictureGroup();
				}
				LoadMediaTreeView();
			}
		}

		/// <summary>
		/// Handles a drop onto the media tree. The dragged item is the tree's selected node, set on
		/// mouse down. The target is the node under the pointer, or that node's parent when it is a
		/// picture. treeNode is therefore a group, or null when a top-level picture was hit, which
		/// means the top level.
		/// </summary>
		private void tvMedia_DragDrop(object sender, DragEventArgs e)
		{
			if(e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				// DragOver allows a drop only over a node, so this hit test finds one.
				var treeViewHitTestInfo = this.tvMedia.HitTest(this.tvMedia.PointToClient(new System.Drawing.Point(e.X, e.Y)));
				var treeNode = treeViewHitTestInfo.Node;
				if(treeNode.Tag != null)
				{
					treeNode = treeNode.Parent;
				}
				// A null picture means a group is being dragged.
				var picture = this.tvMedia.SelectedNode.Tag as GamePicture;
				if(picture == null)
				{
					if(treeNode != null && treeNode.Text == this.tvMedia.SelectedNode.Text)
					{
						return;
					}
					if(treeNode != null)
					{
						// The target's own parent is read first to start the walk that checks
						// whether the target lies inside the dragged group.
						var sqlCeConnection = Rags.Game.GetDBConnection();
						var sqlCeCommand = new SqlCeCommand("select Parent from MediaGroups where Name=@name", sqlCeConnection);
						sqlCeCommand.Parameters.AddWithValue("@name", treeNode.Text);
						var sqlCeDataReader = sqlCeCommand.ExecuteReader();
						string targetParent = string.Empty;
						if(sqlCeDataReader.Read())
						{
							targetParent = sqlCeDataReader.GetString(0);
						}
						sqlCeDataReader.Close();
						// The target's parents are followed up to the top level, so a target
						// anywhere below the dragged group is found, not only a direct child.
						while(targetParent != string.Empty && !targetParent.Equals(this.tvMedia.SelectedNode.Text))
						{
							sqlCeCommand = new SqlCeCommand("select Parent from MediaGroups where Name=@name", sqlCeConnection);
							sqlCeCommand.Parameters.AddWithValue("@name", targetParent);
							sqlCeDataReader = sqlCeCommand.ExecuteReader();
							targetParent = sqlCeDataReader.Read() ? sqlCeDataReader.GetString(0) : string.Empty;
							sqlCeDataReader.Close();
						}
						// If the target is currently below the dragged group, the target first
						// takes the dragged group's parent. Without this, the groups would end up
						// in a loop of parents and would drop out of the tree.
						if(targetParent.Equals(this.tvMedia.SelectedNode.Text))
						{
							// With A > B > C, dragging A onto C finds A on the way up from C. C
							// first takes A's parent (empty), and A is then placed under C, giving
							// C > A > B.
							sqlCeCommand = new SqlCeCommand("select Parent from MediaGroups where Name=@name", sqlCeConnection);
							sqlCeCommand.Parameters.AddWithValue("@name", this.tvMedia.SelectedNode.Text);
							sqlCeDataReader = sqlCeCommand.ExecuteReader();
							string selectedParent = string.Empty;
							if(sqlCeDataReader.Read())
							{
								selectedParent = sqlCeDataReader.GetString(0);
							}
							sqlCeDataReader.Close();
							var sqlCeCommand4 = new SqlCeCommand("update MediaGroups set Parent=@Parent\r\n                            where Name=@name", sqlCeConnection);
							sqlCeCommand4.Parameters.AddWithValue("@parent", selectedParent);
							sqlCeCommand4.Parameters.AddWithValue("@name", treeNode.Text);
							sqlCeCommand4.ExecuteNonQuery();
						}
						// This update matches only a target row whose parent is still the dragged
						// group and gives it an empty parent; the update after it makes the target
						// the dragged group's parent.
						sqlCeConnection = Rags.Game.GetDBConnection();
						var sqlCeCommand2 = new SqlCeCommand("update MediaGroups set Parent=@newparent where Parent=@name\r\n                            and Name=@Parent", sqlCeConnection);
						sqlCeCommand2.Parameters.AddWithValue("@newparent", string.Empty);
						sqlCeCommand2.Parameters.AddWithValue("@parent", treeNode.Text);
						sqlCeCommand2.Parameters.AddWithValue("@name", this.tvMedia.SelectedNode.Text);
						sqlCeCommand2.ExecuteNonQuery();
						var sqlCeCommand3 = new SqlCeCommand("update MediaGroups set Parent=@Parent\r\n                            where Name=@name", sqlCeConnection);
						sqlCeCommand3.Parameters.AddWithValue("@parent", treeNode.Text);
						sqlCeCommand3.Parameters.AddWithValue("@name", this.tvMedia.SelectedNode.Text);
						sqlCeCommand3.ExecuteNonQuery();
					}
					else
					{
						// With no target group, the dragged group moves to the top level.
						var sqlCeConnection = Rags.Game.GetDBConnection();
						var sqlCeCommand = new SqlCeCommand("update MediaGroups set Parent=@Parent\r\n                            where Name=@name", sqlCeConnection);
						sqlCeCommand.Parameters.AddWithValue("@Parent", string.Empty);
						sqlCeCommand.Parameters.AddWithValue("@name", this.tvMedia.SelectedNode.Text);
						sqlCeCommand.ExecuteNonQuery();
					}
					LoadMediaTreeView();
				}
				else
				{
					// Dropping a picture onto its own node does nothing.
					if(treeViewHitTestInfo.Node.Text == this.tvMedia.SelectedNode.Text)
					{
						return;
					}
					// A picture's Media row and its in-memory GroupName are both updated, so they
					// agree when the tree is rebuilt; a null target clears the group.
					if(treeNode == null)
					{
						var sqlCeConnection2 = Rags.Game.GetDBConnection();
						var sqlCeCommand5 = new SqlCeCommand("update media set GroupName=@Groupname\r\n                            where Name=@name", sqlCeConnection2);
						sqlCeCommand5.Parameters.AddWithValue("@Groupname", string.Empty);
						sqlCeCommand5.Parameters.AddWithValue("@name", picture.TheName);
						sqlCeCommand5.ExecuteNonQuery();
						picture.GroupName = string.Empty;
					}
					else
					{
						var sqlCeConnection2 = Rags.Game.GetDBConnection();
						var sqlCeCommand5 = new SqlCeCommand("update media set GroupName=@Groupname\r\n                            where Name=@name", sqlCeConnection2);
						sqlCeCommand5.Parameters.AddWithValue("@Groupname", treeNode.Text);
						sqlCeCommand5.Parameters.AddWithValue("@name", picture.TheName);
						sqlCeCommand5.ExecuteNonQuery();
						picture.GroupName = treeNode.Text;
					}
					LoadMediaTreeView();
				}
				// After the rebuild, the target group is found again by key at every level, and
				// the first match is selected and expanded.
				if(treeNode != null)
				{
					TreeNode[] foundNodes = this.tvMedia.Nodes.Find(treeNode.Text, true);
					if(foundNodes.Length != 0)
					{
						this.tvMedia.SelectedNode = foundNodes[0];
						this.tvMedia.SelectedNode.Expand();
					}
				}
			}
		}

		/// <summary>
		/// Selects the node under the pointer on a left press, because both the drag and the drop
		/// act on the selected node.
		/// </summary>
		private void tvMedia_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				TreeViewHitTestInfo treeViewHitTestInfo = this.tvMedia.HitTest(e.X, e.Y);
				if(treeViewHitTestInfo.Node != null)
				{
					this.tvMedia.SelectedNode = treeViewHitTestInfo.Node;
				}
				// bMediaDragging marks that a left press began on the tree; MouseMove starts a drag
				// only while it is set.
				bMediaDragging = true;
			}
		}

		/// <summary>
		/// Once a left press on the tree has set the flag and a node is selected, holding the
		/// button while moving starts a drag whose payload is the string tvNode. DoDragDrop does
		/// not return until the drag ends.
		/// </summary>
		private void tvMedia_MouseMove(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left && bMediaDragging && this.tvMedia.SelectedNode != null)
			{
				DoDragDrop("tvNode", DragDropEffects.All);
			}
		}

		/// <summary>
		/// Refuses by default and accepts only the tvNode string over a node, with the pointer
		/// converted from screen to tree coordinates. DragDrop checks just for string data, so this
		/// is what refuses text dragged in from elsewhere.
		/// </summary>
		private void tvMedia_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if(e.Data.GetDataPresent(DataFormats.StringFormat) && (string)e.Data.GetData(DataFormats.StringFormat) == "tvNode" && this.tvMedia.HitTest(this.tvMedia.PointToClient(new System.Drawing.Point(e.X, e.Y))).Node != null)
			{
				e.Effect = DragDropEffects.All;
			}
		}

		/// <summary>
		/// Shows a preview for a picture node and leaves the preview as it was for group nodes. An
		/// Image result goes to picPreview; any other result is cast with as string, giving null
		/// when it is not a string, and becomes axPicPreview's URL. Only one of the two controls is
		/// visible at a time.
		/// </summary>
		private void tvMedia_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if(this.tvMedia.SelectedNode != null && this.tvMedia.SelectedNode.Tag != null)
			{
				object pictureByName = TheGame.GetPictureByName(this.tvMedia.SelectedNode.Text);
				var image = pictureByName as System.Drawing.Image;
				if(image == null)
				{
					this.axPicPreview.Visible = true;
					this.picPreview.Visible = false;
					this.axPicPreview.URL = (pictureByName as string);
					return;
				}
				this.axPicPreview.Visible = false;
				this.picPreview.Visible = true;
				this.picPreview.Image = image;
			}
		}

		/// <summary>
		/// Loads the selected GameObject into the object editor. Any tagged node enables
		/// ObjectActions, but only a GameObject tag fills the fields. No selection, or an untagged
		/// node, disables the editors instead.
		/// </summary>
		private void tvItems_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if(this.tvItems.SelectedNode != null && this.tvItems.SelectedNode.Tag != null)
			{
				GameObject gameObject = this.tvItems.SelectedNode.Tag as GameObject;
				this.ObjectActions.Enabled = true;
				if(gameObject != null)
				{
					this.lblObjectName.Text = gameObject.name;
					this.lblObjectName2.Text = gameObject.name;
					this.tbObjectID.Text = gameObject.UniqueIdentifier.ToString();
					// ObjectActions receives the object's UniqueIdentifier as text, not its name.
					this.ObjectActions.SetObjectName(gameObject.UniqueIdentifier.ToString());
					this.txtObjectName.Text = gameObject.name;
					this.txtObjectDescription.Text = gameObject.description;
					this.txtObjectSDesc.Text = gameObject.sdesc;
					this.tbObjectPreposition.Text = gameObject.preposition;
					this.cbObjectCarryable.Checked = gameObject.bCarryable;
					this.cbObjectContainer.Checked = gameObject.bContainer;
					this.cbObjectWearable.Checked = gameObject.bWearable;
					this.cbObjectOpenable.Checked = gameObject.bOpenable;
					this.lbContainedObjects.Enabled = gameObject.bContainer;
					this.cbObjectLockable.Checked = gameObject.bLockable;
					this.cbObjectEnterable.Checked = gameObject.bEnterable;
					this.cbObjectReadable.Checked = gameObject.bReadable;
					this.txtWeight.Text = gameObject.dWeight.ToString();
					RefreshCharData();
					LoadZoneLevels();
					this.PanelLayeredClothing.Enabled = true;
					if(!gameObject.bVisible)
					{
						this.rbInvisible.Checked = true;
					}
					else
					{
						this.rbVisible.Checked = true;
					}
					if(!gameObject.bOpen)
					{
						this.rbClosed.Checked = true;
					}
					else
					{
						this.rbOpen.Checked = true;
					}
					if(!gameObject.bLocked)
					{
						this.rbUnlocked.Checked = true;
					}
					else
					{
						this.rbLocked.Checked = true;
					}
					if(!gameObject.bWorn)
					{
						this.rbRemoved.Checked = true;
					}
					else
					{
						this.rbWorn.Checked = true;
					}
					this.cbImportant.Checked = gameObject.bImportant;
					this.txtObjectDescription.Enabled = true;
					this.txtObjectName.Enabled = true;
					this.txtObjectSDesc.Enabled = true;
					this.ObjectActions.RefreshActions();
					PopulateObjectCustomProperties();
					return;
				}
			}
			else
			{
				this.PanelLayeredClothing.Enabled = false;
				this.txtObjectDescription.Enabled = false;
				this.txtObjectName.Enabled = false;
				this.txtObjectSDesc.Enabled = false;
				this.ObjectActions.Enabled = false;
			}
		}
	}
}
