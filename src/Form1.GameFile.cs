/*
 * Loads, saves and displays a game in the designer form. Opening first treats the chosen file as a
 * SQL Server Compact database. If that fails, it decrypts the file as the older binary format,
 * deserializes it through a binder that limits the types allowed, and writes it out as a new
 * database after copying the original to .old. A password check may then replace the game with an
 * empty one, and UpdateUIFromGame rebuilds the lists, grids and combos from the static TheGame and
 * passes it to the action controls. Saving backs up to .bak, writes through UpdateDatabase and can
 * run the game checker; TheGame, Game.DBName and OpenedFile are shared state that these paths keep
 * in step.
 */
namespace RagsDesigner;

using Rags;
using RagsDesigner.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

public partial class Form1 : Form
{
    /// <summary>
    /// Windows Forms dialogs and controls need a single-threaded apartment on the UI thread, which
    /// this attribute sets for Main.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.Run(new Form1());
    }

    private void loadToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (this.openGameFileDialog.ShowDialog() == DialogResult.OK)
        {
            this.OpenGame(this.openGameFileDialog.FileName);
        }
    }

    private void OpenGame(string filename)
    {
        // The open game and database name are kept so that a file unreadable in both formats
        // leaves the editor exactly as it was.
        Game previousGame = TheGame;
        string previousDBName = Game.DBName;
        // UpdateUIFromGame copies this FileName into OpenedFile, so it is set here even when the
        // file came from the command line rather than the dialog.
        this.openGameFileDialog.FileName = filename;
        bool bUnreadableAsDatabase = false;
        try
        {
            // Any exception from setting the name, opening the connection, building the Game or
            // the wait loop marks the file as not a database and sends it down the old-format path
            // below.
            Game.DBName = filename;
            Game.GetDBConnection();
            TheGame = new Game(filename);
            // Pumps window messages every half second until Game.bDoneWithWaitDlg is set, so the
            // form keeps responding while loading finishes.
            while (!Game.bDoneWithWaitDlg)
            {
                Application.DoEvents();
                Thread.Sleep(500);
            }
        }
        catch (Exception)
        {
            bUnreadableAsDatabase = true;
        }
        if (bUnreadableAsDatabase)
        {
            // Decrypt takes both streams by ref; the old-format bytes are read back from inStream,
            // and theStream is the crypto stream it leaves for closing.
            MemoryStream inStream = new MemoryStream();
            CryptoStream theStream = null;
            try
            {
                // A decryption error is swallowed here; if inStream then holds no readable game,
                // the deserialization below fails and takes the unreadable-file branch.
                EncDec.Decrypt(filename, ref inStream, ref theStream, sOldIV);
            }
            catch
            {
            }
            // Rewound so deserialization starts at the first byte instead of the position left
            // after writing.
            inStream.Seek(0L, SeekOrigin.Begin);
            TheGame = null;
            try
            {
                // The formatter can create only the types OldGameBinder accepts, so a file naming
                // any other type throws into the catch below.
                BinaryFormatter formatter = new BinaryFormatter {
                    Binder = new OldGameBinder()
                };
                TheGame = (Game) formatter.Deserialize(inStream);
                theStream.Close();
                theStream.Dispose();
                MessageBox.Show("This game file must be updated to the new storage system.  We will rename your current file to " + filename + ".old  Please click OK to continue.");
                // The original is copied, not moved, to filename.old, overwriting an earlier .old,
                // and CreateDatabase is then given the original path, so the upgraded game keeps
                // its file name.
                File.Copy(filename, filename + ".old", true);
                TheGame.CreateDatabase(filename);
                // Each picture of the deserialized game is inserted into the new database first,
                // then UpdateDatabase writes the game itself.
                foreach (GamePicture picture in TheGame.PictureList)
                {
                    picture.InsertToDatabase();
                }
                TheGame.UpdateDatabase();
            }
            catch
            {
                // The game that was open stays open, with its database and file name.
                TheGame = previousGame;
                Game.DBName = previousDBName;
                this.openGameFileDialog.FileName = this.OpenedFile;
                MessageBox.Show("Sorry, This RAGS Game file is unreadable.", "Unreadable game");
                return;
            }
            inStream.Close();
            inStream.Dispose();
        }
        // A game over the trial limits still opens; the save handlers are what refuse to write it.
        if (!this.CanEditGame())
        {
            MessageBox.Show("This game will be in read only mode due to trial limitations.");
        }
        // A game without a font gets a default 8.25-point one, since the font box below reads its
        // name and size.
        if (TheGame.GameFont == null)
        {
            TheGame.GameFont = new Font("Microsoft Sans Serif", 8.25f);
        }
        this.tbFont.Text = TheGame.GameFont.Name + " " + TheGame.GameFont.Size.ToString();
        this.cbLoopMusic.Checked = TheGame.bRepeatbgMusic;
        // Up to three wrong entries are allowed. The first Cancel shows the prompt once more, and
        // a second Cancel replaces the game with an empty one and leaves the loop.
        if (TheGame.bPasswordProtected)
        {
            int attempts = 0;
            bool bPasswordAccepted = false;
            while (attempts < 3)
            {
                GetNameFrm frm = new GetNameFrm("Enter Password:");
                DialogResult result = frm.ShowDialog();
                if (result == DialogResult.Cancel)
                {
                    result = frm.ShowDialog();
                }
                if (result == DialogResult.Cancel)
                {
                    TheGame = new Game();
                    break;
                }
                // An empty CurrentObjectVersionNumber leaves version at 0.0, and the test below
                // then skips the plain-text branch, so the entry is checked against a hash.
                Version version = new Version();
                if (Game.CurrentObjectVersionNumber != string.Empty)
                {
                    version = new Version(Game.CurrentObjectVersionNumber);
                }
                Version version2 = new Version("1.0.9.0");
                if ((Game.CurrentObjectVersionNumber != string.Empty) && (version <= version2))
                {
                    if (frm.txtEntry.Text == TheGame.GamePassword)
                    {
                        bPasswordAccepted = true;
                        // The password box shows what was typed, while the game keeps the hashed
                        // form.
                        this.tbGamePassword.Text = frm.txtEntry.Text;
                        TheGame.GamePassword = EncDec.ComputeHash(frm.txtEntry.Text, "SHA1", null);
                        break;
                    }
                }
                else if (EncDec.VerifyHash(frm.txtEntry.Text, "SHA1", TheGame.GamePassword))
                {
                    bPasswordAccepted = true;
                    this.tbGamePassword.Text = frm.txtEntry.Text;
                    break;
                }
                // Reached after a wrong entry in either branch; the third one ends the loop with
                // the password still not accepted.
                MessageBox.Show("Incorrect Password.  Please Try Again.");
                attempts++;
            }
            // Three wrong entries or two cancels end here. Clearing DBName and the dialog's
            // FileName leaves OpenedFile empty after the UI refresh, so a later Save goes through
            // Save As and CreateDatabase instead of the protected file.
            if (!bPasswordAccepted)
            {
                TheGame = new Game();
                Game.DBName = string.Empty;
                this.openGameFileDialog.FileName = string.Empty;
            }
        }
        // Whichever path loaded the game, the version read from the file is replaced by the
        // program's own version number once loading is done.
        Game.bUpgrading = false;
        Game.CurrentObjectVersionNumber = Game.ObjectVersionNumber;
        this.UpdateUIFromGame();
        if (TheGame != null)
        {
            this.cbBackGroundMusic.SelectedItem = TheGame.bgMusic;
        }
    }

    /// <summary>
    /// A licensed copy returns true at once. Otherwise the game must keep to at most 5 rooms,
    /// timers, characters and variables each and 10 objects and pictures each; for example, 6 rooms
    /// fail, while exactly 5 rooms and 10 pictures pass.
    /// </summary>
    private bool CanEditGame()
    {
        if (LockData.IsLicensed(false, sLicensePieces))
        {
            return true;
        }
        if ((TheGame.RoomList.Count > 5) || (TheGame.TimerList.Count > 5) || (TheGame.CharacterList.Count > 5))
        {
            return false;
        }
        if ((TheGame.ObjectList.Count > 10) || (TheGame.VariableList.Count > 5) || (TheGame.PictureList.Count > 10))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// OpenedFile and the window title are taken from the open dialog's FileName, so callers set
    /// that before calling; a null game only resets the title.
    /// </summary>
    private void UpdateUIFromGame()
    {
        if (TheGame == null)
        {
            this.Text = "Rags Designer";
        }
        else
        {
            this.ClearControls();
            this.FillRoomGroupCombo();
            this._FillClothingZoneLists();
            this.lbStatusBarItems.Items.Clear();
            this.OpenedFile = this.openGameFileDialog.FileName;
            this.Text = "Rags Designer - " + this.OpenedFile;
            // Each action control is handed the current game here, because OpenGame replaces the
            // TheGame object instead of changing it.
            ObjectActions.SetGame(ref TheGame);
            CharacterActions.SetGame(ref TheGame);
            RoomActions.SetGame(ref TheGame);
            PlayerActions.SetGame(ref TheGame);
            TimerActions.SetGame(ref TheGame);
            this.LoadMediaList();
            this.LoadGameData();
            this.UpdateRoomList();
            this.RefreshMedia();
            this.FillPlayerControls();
            this.RefreshItemsView();
            this.RefreshCharacterGrid();
            this.RefreshTimerGrid();
            this.RefreshVariableTree();
            this.RefreshLayeredImages();
            PlayerActions.RefreshActions();
            // The character action control is enabled only when there is at least one character to
            // select; Form1_Load starts it disabled.
            if (this.dgvCharacters.Rows.Count > 0)
            {
                this.dgvCharacters.Rows[0].Selected = true;
                this.CharacterActions.Enabled = true;
            }
            // The first room is selected and scrolled into view only when rebuilding the grid left
            // no row selected.
            if ((this.dgvRoomList.Rows.Count > 0) && (this.dgvRoomList.SelectedRows.Count < 1))
            {
                this.dgvRoomList.Rows[0].Selected = true;
                this.dgvRoomList.FirstDisplayedScrollingRowIndex = 0;
            }
        }
    }

    /// <summary>
    /// Empties the per-item lists, property grids and variable fields so nothing from the previous
    /// game shows while the new one loads.
    /// </summary>
    private void ClearControls()
    {
        this.lbRoomObjects.Items.Clear();
        this.lbPlayerInventory.Items.Clear();
        this.lbCharacterInventory.Items.Clear();
        this.lbContainedObjects.Items.Clear();
        this.lbZoneLevel.Items.Clear();
        this.lbArrayItems.Items.Clear();
        this.dgvRoomCustProp.Rows.Clear();
        this.dgvObjectProperties.Rows.Clear();
        this.dgvCharProperties.Rows.Clear();
        this.dgvVarProperties.Rows.Clear();
        this.dgvTimerProperties.Rows.Clear();
        this.lblCurVarName.Text = "";
        this.rtVarInitialVal.Text = "";
        this.tbVarComments.Text = "";
    }

    /// <summary>
    /// Only empties the layered-image list; nothing is added back here.
    /// </summary>
    private void RefreshLayeredImages()
    {
        this.lbLayeredImages.Items.Clear();
    }

    /// <summary>
    /// Builds the item tree in two passes: group nodes from ItemGroups, then each object under the
    /// first node, at any depth, whose key equals its GroupName. An object with an empty or unknown
    /// group goes to the top level; for example, GroupName Keys lands under a Keys group node,
    /// while GroupName Lost with no such node lands at the root.
    /// </summary>
    private void RefreshItemsList()
    {
        this.tvItems.Nodes.Clear();
        // An unnamed node stands in as root, because RefreshParentGroup treats empty Text as a
        // request for top-level groups; its children are then added to the tree.
        TreeNode parentNode = new TreeNode();
        this.RefreshParentGroup(ref parentNode, "Items");
        foreach (TreeNode node2 in parentNode.Nodes)
        {
            this.tvItems.Nodes.Add(node2);
        }
        for (int i = 0; i < TheGame.ObjectList.Count; i++)
        {
            GameObject tag = TheGame.ObjectList[i] as GameObject;
            if (tag.GroupName == string.Empty)
            {
                this.tvItems.Nodes.Add(tag.name, tag.name).Tag = tag;
                continue;
            }
            TreeNode[] nodeArray = this.tvItems.Nodes.Find(tag.GroupName, true);
            if (nodeArray.Length == 0)
            {
                this.tvItems.Nodes.Add(tag.name, tag.name).Tag = tag;
            }
            else
            {
                nodeArray[0].Nodes.Add(tag.name, tag.name).Tag = tag;
            }
        }
        // Sorts every level by node text, so groups and items end up mixed alphabetically.
        this.tvItems.Sort();
    }

    private void RefreshItemsView()
    {
        this.RefreshItemsList();
        this.tvItems_AfterSelect(null, null);
    }

    /// <summary>
    /// Copies the player's settings into the player tab. A null starting room leaves the combo text
    /// unchanged, and a gender outside the three cases checks no radio button.
    /// </summary>
    private void FillPlayerControls()
    {
        if (TheGame.ThePlayer.StartingRoom != null)
        {
            this.cbPlayerStartRoom.Text = TheGame.ThePlayer.StartingRoom.Name;
        }
        this.cbPlayerPromptForName.Checked = TheGame.ThePlayer.bPromptForName;
        this.cbPlayerPromptForGender.Checked = TheGame.ThePlayer.bPromptForGender;
        Player.Gender playerGender = TheGame.ThePlayer.PlayerGender;
        switch (playerGender)
        {
            case Player.Gender.Male:
                this.radioButton1.Checked = true;
                break;

            case Player.Gender.Female:
                this.radioButton2.Checked = true;
                break;

            case Player.Gender.Other:
                this.radioButton3.Checked = true;
                break;
        }
        this.txtPlayerName.Text = TheGame.ThePlayer.Name;
        this.cbPlayerPortrait.Text = TheGame.ThePlayer.PlayerPortrait;
        // The Tag holds the GamePicture and the background holds its image; the as-cast yields
        // null when the portrait isn't an Image.
        this.PlayerPic.Tag = TheGame.GetGamePictureByName(TheGame.ThePlayer.PlayerPortrait);
        this.PlayerPic.BackgroundImage = TheGame.GetPictureByName(TheGame.ThePlayer.PlayerPortrait) as Image;
        this.tbPlayerDescription.Text = TheGame.ThePlayer.Description;
        this.cbWeightRestrictions.Checked = TheGame.ThePlayer.bEnforceWeight;
        this.tbWeightLimit.Text = TheGame.ThePlayer.dWeightLimit.ToString();
        this.PopulatePlayerCustomProperties();
        this.RefreshPlayerInventory();
    }

    /// <summary>
    /// The database file is copied to OpenedFile.bak, replacing an earlier backup, while its
    /// connection is closed. Afterwards the connection is opened whenever it is closed, even if it
    /// was closed before this call.
    /// </summary>
    private void CreateBackupFile()
    {
        SqlCeConnection theConnection = Game.GetDBConnection();
        if ((theConnection != null) && (theConnection.State == ConnectionState.Open))
        {
            theConnection.Close();
        }
        if (File.Exists(this.OpenedFile))
        {
            File.Copy(this.OpenedFile, this.OpenedFile + ".bak", true);
        }
        if ((theConnection != null) && (theConnection.State == ConnectionState.Closed))
        {
            theConnection.Open();
        }
    }

    private void saveToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Moving focus fires the Leave handler of the box being edited, such as
        // txtGameTitle_Leave, so the last edit reaches TheGame before it is written.
        this.tabControl1.Focus();
        if (!this.CanEditGame())
        {
            MessageBox.Show("This game is in read only mode due to trial limitations.  Your changes can not be saved.");
        }
        else if (this.OpenedFile != "")
        {
            try
            {
                this.CreateBackupFile();
                Cursor.Current = Cursors.WaitCursor;
                // A failed update is shown below, and the title is not marked saved.
                TheGame.UpdateDatabase();
                DateTime now = DateTime.Now;
                // Pumps messages until the wait flag is set, and sets the flag itself once the
                // elapsed time's Seconds part exceeds 30, for example at 31 seconds.
                while (!Game.bDoneWithWaitDlg)
                {
                    Application.DoEvents();
                    if ((DateTime.Now - now).Seconds > 30)
                    {
                        Game.bDoneWithWaitDlg = true;
                    }
                }
                this.Text = "Rags Designer - " + this.OpenedFile;
            }
            catch (Exception exception)
            {
                MessageBox.Show("Error saving file " + this.OpenedFile + ". Please try using save as and use a different name.\r\n" + exception.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            // The checker runs in its own try so that its failure gets a separate message instead
            // of the save error.
            try
            {
                if (this.runGameCheckerAtSaveToolStripMenuItem.Checked)
                {
                    this.StartVerification(false);
                }
            }
            catch
            {
                MessageBox.Show("Game saved successfully.  Error running game validation.");
            }
        }
        else
        {
            this.saveAsToolStripMenuItem_Click(null, null);
        }
    }

    /// <summary>
    /// Points the game at the chosen path. With no database yet, meaning an empty name or a missing
    /// file, a new one is created there; otherwise the current database file is copied over the
    /// target when the names differ and DBName switches to it. UpdateDatabase then writes the game.
    /// </summary>
    private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        this.tabControl1.Focus();
        if (!this.CanEditGame())
        {
            MessageBox.Show("This game is in read only mode due to trial limitations.  Your changes can not be saved.");
        }
        else if (this.saveGameFileDialog.ShowDialog() != DialogResult.Cancel)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // OpenedFile takes the new name before any write, so the title and later plain
                // Saves use it.
                this.OpenedFile = this.saveGameFileDialog.FileName;
                if ((Game.DBName == string.Empty) || !File.Exists(Game.DBName))
                {
                    TheGame.CreateDatabase(this.OpenedFile);
                }
                else
                {
                    // The connection is closed before its file is copied to the new path.
                    Game.TheCon.Close();
                    if (Game.DBName != this.OpenedFile)
                    {
                        File.Copy(Game.DBName, this.OpenedFile, true);
                    }
                    Game.DBName = this.OpenedFile;
                }
                TheGame.UpdateDatabase();
                this.Text = "Rags Designer - " + this.OpenedFile;
                if (this.runGameCheckerAtSaveToolStripMenuItem.Checked)
                {
                    this.StartVerification(false);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }

    /// <summary>
    /// Each change to the title box copies both the title and the opening message text into the
    /// game.
    /// </summary>
    private void txtGameTitle_TextChanged(object sender, EventArgs e)
    {
        TheGame.Title = this.txtGameTitle.Text;
        TheGame.OpeningMessage = this.txtGameOpening.Text;
    }

    /// <summary>
    /// Refills the room grid and room combos from RoomList. Exit combos start with a blank item
    /// carrying Guid.Empty, the character start combo starts with &lt;None&gt; carrying the void
    /// room's ID, and the player start combo has no blank item. A label is the room name plus " - "
    /// and its short description when that isn't empty, e.g. Hall with SDesc Entrance shows as Hall
    /// - Entrance.
    /// </summary>
    private void UpdateRoomList()
    {
        this.dgvRoomList.Rows.Clear();
        this.cbNorthExit.Items.Clear();
        this.cbSouthExit.Items.Clear();
        this.cbEastExit.Items.Clear();
        this.cbWestExit.Items.Clear();
        this.cbUpExit.Items.Clear();
        this.cbDownExit.Items.Clear();
        this.cbNorthEastExit.Items.Clear();
        this.cbNorthWestExit.Items.Clear();
        this.cbSouthWestExit.Items.Clear();
        this.cbSouthEastExit.Items.Clear();
        this.cbInExit.Items.Clear();
        this.cbOutExit.Items.Clear();
        this.cbPlayerStartRoom.Items.Clear();
        this.cbCharInitialRoom.Items.Clear();
        RoomComboItem item = new RoomComboItem {
            UniqueID = Room.VoidRoomGuid,
            RoomName = "<None>"
        };
        this.cbCharInitialRoom.Items.Add(item);
        // One item instance is shared by all twelve exit combos.
        RoomComboItem item2 = new RoomComboItem {
            UniqueID = System.Guid.Empty,
            RoomName = string.Empty
        };
        this.cbNorthExit.Items.Add(item2);
        this.cbSouthExit.Items.Add(item2);
        this.cbEastExit.Items.Add(item2);
        this.cbWestExit.Items.Add(item2);
        this.cbUpExit.Items.Add(item2);
        this.cbDownExit.Items.Add(item2);
        this.cbNorthEastExit.Items.Add(item2);
        this.cbNorthWestExit.Items.Add(item2);
        this.cbSouthWestExit.Items.Add(item2);
        this.cbSouthEastExit.Items.Add(item2);
        this.cbInExit.Items.Add(item2);
        this.cbOutExit.Items.Add(item2);
        foreach (Room room in TheGame.RoomList)
        {
            string s;
            if (room.SDesc == string.Empty)
            {
                s = room.Name;
            }
            else
            {
                s = room.Name + " - " + room.SDesc;
            }
            int index = this.dgvRoomList.Rows.Add(new string[] { s });
            // The row's Tag holds the room's UniqueID next to the label text.
            this.dgvRoomList.Rows[index].Tag = room.UniqueID;
            this.dgvRoomList.Rows[index].Cells[0].Value = s;
            RoomComboItem item3 = new RoomComboItem {
                UniqueID = room.UniqueID,
                RoomName = s
            };
            this.cbPlayerStartRoom.Items.Add(item3);
            this.cbNorthExit.Items.Add(item3);
            this.cbSouthExit.Items.Add(item3);
            this.cbEastExit.Items.Add(item3);
            this.cbWestExit.Items.Add(item3);
            this.cbUpExit.Items.Add(item3);
            this.cbDownExit.Items.Add(item3);
            this.cbNorthEastExit.Items.Add(item3);
            this.cbNorthWestExit.Items.Add(item3);
            this.cbSouthWestExit.Items.Add(item3);
            this.cbSouthEastExit.Items.Add(item3);
            this.cbInExit.Items.Add(item3);
            this.cbOutExit.Items.Add(item3);
            this.cbCharInitialRoom.Items.Add(item3);
        }
        this.dgvRoomList_SelectionChanged(null, null);
        // The start room is matched by UniqueID, not by label; the loop doesn't stop at a match,
        // so with duplicate IDs the last one is selected.
        if (TheGame.ThePlayer.StartingRoom != null)
        {
            foreach (RoomComboItem item4 in this.cbPlayerStartRoom.Items)
            {
                if (item4.UniqueID == TheGame.ThePlayer.StartingRoom.UniqueID)
                {
                    this.cbPlayerStartRoom.SelectedItem = item4;
                }
            }
        }
    }

    /// <summary>
    /// The three sort-order enums are cast straight to combo indexes, so their values must line up
    /// with the order of the combo items.
    /// </summary>
    private void LoadGameData()
    {
        this.lbStatusBarItems.Items.Clear();
        this.txtGameOpening.Text = TheGame.OpeningMessage;
        this.txtGameTitle.Text = TheGame.Title;
        this.cbPasswordProtected.Checked = TheGame.bPasswordProtected;
        this.cbHideMainPicDisplay.Checked = TheGame.bHideMainPicDisplay;
        this.cbUseInlineImages.Checked = TheGame.bUseInlineImages;
        this.cbHidePortraitDisplay.Checked = TheGame.bHidePortrait;
        this.tbGameInformation.Text = TheGame.GameInformation;
        this.tbGameVersion.Text = TheGame.GameVersion;
        this.tbAuthorName.Text = TheGame.AuthorName;
        this.cbTurnOffNotifications.Checked = TheGame.bTurnOffNotifications;
        this.cbLoopMusic.Checked = TheGame.bRepeatbgMusic;
        this.cbSortOrderInventory.SelectedIndex = (int) TheGame.SortOrderInventory;
        this.cbSortOrderCharacters.SelectedIndex = (int) TheGame.SortOrderCharacters;
        this.cbSortOrderRoomItem.SelectedIndex = (int) TheGame.SortOrderRoomObjects;
        this.InitStatusBarList();
    }

    private void RefreshMedia()
    {
        this.LoadMediaList();
    }

    /// <summary>
    /// Prepares the form for the initial game before any file opens: settings, media, default sort
    /// orders, action control setup, license state, the update check and the checker option. The
    /// file named by the first command-line argument is opened last.
    /// </summary>
    private void Form1_Load(object sender, EventArgs e)
    {
        this.LoadWindowSettings();
        this.LoadUserPreferences();
        this.LoadMediaList();
        this.cbSortOrderRoomItem.SelectedIndex = 0;
        this.cbSortOrderInventory.SelectedIndex = 0;
        this.cbSortOrderCharacters.SelectedIndex = 0;
        this.dgvRoomList.Rows.Clear();
        // Both values must be set before the license check below and before OpenGame, which passes
        // them to LockData and EncDec.
        sOldIV = "²µ±±³àòå²²";
        sLicensePieces = "åòçê²µÀÅÒç¹¸»ÍÊÍÊ»»»ÍÊËËÉ\u00A0¢¥";
        this.tbFont.Text = TheGame.GameFont.Name + " " + TheGame.GameFont.Size.ToString();
        this.cbLoopMusic.Checked = TheGame.bRepeatbgMusic;
        this.cbBackGroundMusic.Text = TheGame.bgMusic;
        // Page types are set once here; loading a game later only hands the controls the new game.
        ObjectActions.SetPageType(ActionControl.PageType.object_);
        CharacterActions.SetPageType(ActionControl.PageType.character);
        RoomActions.SetPageType(ActionControl.PageType.room);
        PlayerActions.SetPageType(ActionControl.PageType.player);
        TimerActions.SetPageType(ActionControl.PageType.timer);
        ObjectActions.SetGame(ref TheGame);
        CharacterActions.SetGame(ref TheGame);
        RoomActions.SetGame(ref TheGame);
        PlayerActions.SetGame(ref TheGame);
        TimerActions.SetGame(ref TheGame);
        this.UpdateRoomList();
        // These start disabled; UpdateUIFromGame enables the character control when a character
        // exists.
        this.CharacterActions.Enabled = false;
        this.ObjectActions.Enabled = false;
        this.RoomActions.Enabled = false;
        this.TimerActions.Enabled = false;
        PlayerActions.RefreshActions();
        this.bRegistered = LockData.IsLicensed(true, sLicensePieces);
        if (this.bRegistered)
        {
            this.registerToolStripMenuItem.Enabled = false;
        }
        if (Settings.Default.CheckForUpdates)
        {
            // The update check runs on a pool thread so startup doesn't wait for the update
            // service; it only sets the static bUpdateAvailable flag.
            ThreadPool.QueueUserWorkItem(new WaitCallback(Form1.CheckForUpdates), TheGame);
            this.enableUpgradeNotificationsToolStripMenuItem.Checked = true;
        }
        else
        {
            this.enableUpgradeNotificationsToolStripMenuItem.Checked = false;
        }
        if (Settings.Default.RunGameCheckOnSave)
        {
            this.runGameCheckerAtSaveToolStripMenuItem.Checked = true;
        }
        else
        {
            this.runGameCheckerAtSaveToolStripMenuItem.Checked = false;
        }
        // GetCommandLineArgs puts the program path at index 0, so index 1 is the first user
        // argument, such as a game file opened from the shell.
        if (Environment.GetCommandLineArgs().Length > 1)
        {
            string filename = Environment.GetCommandLineArgs()[1];
            if (filename != null)
            {
                this.OpenGame(filename);
            }
        }
    }

    /// <summary>
    /// Compares the version string from the update service with the program's own; only a strictly
    /// newer remote version sets bUpdateAvailable, an equal one does not. Any failure, such as a
    /// malformed version string, is swallowed and leaves the flag as it was.
    /// </summary>
    private static void CheckForUpdates(object state)
    {
        try
        {
            UpdateService.CheckUpdates checker = new UpdateService.CheckUpdates();
            Version latestVersion = new Version(checker.CheckVersion());
            Version currentVersion = new Version(Game.ObjectVersionNumber);
            if (latestVersion > currentVersion)
            {
                bUpdateAvailable = true;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Stores the title when focus leaves the box and passes the text to ValidateText.
    /// </summary>
    private void txtGameTitle_Leave(object sender, EventArgs e)
    {
        TheGame.Title = this.txtGameTitle.Text;
        TheGame.ValidateText(this.txtGameTitle.Text);
    }

    private void txtGameOpening_Leave(object sender, EventArgs e)
    {
        TheGame.OpeningMessage = this.txtGameOpening.Text;
        TheGame.ValidateText(this.txtGameOpening.Text);
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Adds each chosen file as a GamePicture named by its file name. Unlicensed copies stop at 10
    /// pictures: with 8 present and 5 chosen, two are added and the limit message ends the loop.
    /// With no database yet the game is saved first, and if DBName is still empty afterwards, e.g.
    /// Save As was cancelled, the method returns before adding any file.
    /// </summary>
    private void addToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        if (this.openMediaFileDialog.ShowDialog() == DialogResult.OK)
        {
            bool flag = LockData.IsLicensed(false, sLicensePieces);
            int index = 0;
            while (index < this.openMediaFileDialog.FileNames.Length)
            {
                if (!flag && (TheGame.PictureList.Count >= 10))
                {
                    MessageBox.Show("Sorry, you've reached the trial limit for pictures.  Please register your copy of RAGS.");
                    break;
                }
                if (Game.DBName == string.Empty)
                {
                    MessageBox.Show("The game will now be saved to create your image repository.");
                    while (Game.DBName == string.Empty)
                    {
                        this.saveToolStripMenuItem_Click(null, null);
                        if (Game.DBName == string.Empty)
                        {
                            MessageBox.Show("Image insertion cancelled.");
                            return;
                        }
                    }
                }
                TheGame.PictureList.Add(new GamePicture(Path.GetFileName(this.openMediaFileDialog.FileNames[index]), this.openMediaFileDialog.FileNames[index]));
                index++;
            }
            this.LoadMediaList();
        }
    }

    /// <summary>
    /// Removes the first picture whose name matches the selected node's text, ignoring case, from
    /// PictureList and deletes its rows from Media and MediaLayeredImages right away rather than at
    /// the next save. Group nodes have no Tag and are ignored.
    /// </summary>
    private void deleteToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        if ((this.tvMedia.SelectedNode != null) && (this.tvMedia.SelectedNode.Tag != null))
        {
            string picture = this.tvMedia.SelectedNode.Text;
            int index = 0;
            while (index < TheGame.PictureList.Count)
            {
                if (string.Compare(((GamePicture) TheGame.PictureList[index]).TheName, picture, true) == 0)
                {
                    TheGame.PictureList.Remove(TheGame.PictureList[index]);
                    SqlCeConnection dBConnection = Game.GetDBConnection();
                    SqlCeCommand command = new SqlCeCommand("delete from Media where Name=@name", dBConnection);
                    command.Parameters.AddWithValue("@name", picture);
                    command.ExecuteNonQuery();
                    command.Dispose();
                    command = new SqlCeCommand("delete from MediaLayeredImages where MediaName=@name", dBConnection);
                    command.Parameters.AddWithValue("@name", picture);
                    command.ExecuteNonQuery();
                    command.Dispose();
                    break;
                }
                index++;
            }
            this.LoadMediaList();
        }
    }

    /// <summary>
    /// Recursively adds group nodes below parentNode: Items reads ItemGroups, Variables reads
    /// VariableGroups and any other type MediaGroups. Empty parent Text selects rows whose parent
    /// is null or empty; otherwise rows whose parent is that name, each then filled the same way.
    /// Any exception ends the fill silently, keeping the nodes added so far.
    /// </summary>
    private void RefreshParentGroup(ref TreeNode parentNode, string groupType)
    {
        try
        {
            string cmdText = "MediaGroups";
            if (groupType != "Items")
            {
                if (groupType == "Variables")
                {
                    cmdText = "VariableGroups";
                }
            }
            else
            {
                cmdText = "ItemGroups";
            }
            SqlCeConnection dBConnection = Game.GetDBConnection();
            if (parentNode.Text != string.Empty)
            {
                cmdText = "Select Name from " + cmdText + " where\r\n                        parent=@parent";
            }
            else
            {
                cmdText = "Select Name from " + cmdText + " where\r\n                        parent is null or parent=@parent";
            }
            SqlCeCommand command = new SqlCeCommand(cmdText, dBConnection);
            command.Parameters.AddWithValue("@parent", parentNode.Text);
            SqlCeDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // The group name is both key and text, which lets the Find(GroupName, true) calls
                // place items and pictures under it; image index 3 is used for normal and selected
                // states.
                TreeNode node = parentNode.Nodes.Add(reader["Name"].ToString(), reader["Name"].ToString(), 3, 3);
                this.RefreshParentGroup(ref node, groupType);
            }
            reader.Close();
            command.Dispose();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Uses the same two-pass layout as RefreshItemsList for pictures. Picture nodes get text but
    /// no key, so Find by group name can match only group nodes.
    /// </summary>
    private void LoadMediaTreeView()
    {
        this.tvMedia.Nodes.Clear();
        TreeNode parentNode = new TreeNode();
        this.RefreshParentGroup(ref parentNode, "Media");
        foreach (TreeNode node2 in parentNode.Nodes)
        {
            this.tvMedia.Nodes.Add(node2);
        }
        for (int i = 0; i < TheGame.PictureList.Count; i++)
        {
            GamePicture picture = (GamePicture) TheGame.PictureList[i];
            if (picture.GroupName == string.Empty)
            {
                this.tvMedia.Nodes.Add(picture.TheName).Tag = picture;
                continue;
            }
            TreeNode[] nodeArray = this.tvMedia.Nodes.Find(picture.GroupName, true);
            if (nodeArray.Length == 0)
            {
                this.tvMedia.Nodes.Add(picture.TheName).Tag = picture;
            }
            else
            {
                nodeArray[0].Nodes.Add(picture.TheName).Tag = picture;
            }
        }
        this.tvMedia.Sort();
    }

    /// <summary>
    /// Fills the media tree, grid and four picture combos from PictureList in list order. The
    /// picture combos start with None and the music combo with an empty string, and every picture
    /// name also goes into the music list. The game's music name is reselected after the list is
    /// refilled.
    /// </summary>
    private void LoadMediaList()
    {
        this.LoadMediaTreeView();
        this.dgvMultimedia.Rows.Clear();
        this.cbPicList.Items.Clear();
        this.cbPlayerPortrait.Items.Clear();
        this.cbCharPortName.Items.Clear();
        this.cbBackGroundMusic.Items.Clear();
        this.cbPicList.Items.Add("None");
        this.cbPlayerPortrait.Items.Add("None");
        this.cbCharPortName.Items.Add("None");
        this.cbBackGroundMusic.Items.Add(string.Empty);
        for (int i = 0; i < TheGame.PictureList.Count; i++)
        {
            this.dgvMultimedia.Rows.Add(new object[] { ((GamePicture) TheGame.PictureList[i]).TheName });
            this.cbPicList.Items.Add(((GamePicture) TheGame.PictureList[i]).TheName);
            this.cbPlayerPortrait.Items.Add(((GamePicture) TheGame.PictureList[i]).TheName);
            this.cbCharPortName.Items.Add(((GamePicture) TheGame.PictureList[i]).TheName);
            this.cbBackGroundMusic.Items.Add(((GamePicture) TheGame.PictureList[i]).TheName);
        }
        this.cbBackGroundMusic.SelectedItem = TheGame.bgMusic;
    }

    /// <summary>
    /// Binds the types named in an old-format game file: the game model's own types and the framework
    /// types its fields hold. Any other type makes the file unreadable.
    /// </summary>
    private sealed class OldGameBinder : SerializationBinder
    {
        /// <summary>
        /// Types outside the game model's assembly that an old file may hold; matching is exact, so
        /// List&lt;CustomProperty&gt; passes but any other List&lt;T&gt; does not.
        /// </summary>
        private static readonly Type[] FrameworkTypes = new Type[] {
            typeof(ArrayList), typeof(List<CustomProperty>), typeof(Guid), typeof(Font), typeof(FontStyle), typeof(GraphicsUnit), typeof(Bitmap)
        };

        /// <summary>
        /// Loads the type by its name and assembly name together. A name that doesn't resolve, or a
        /// type that is neither in Game's assembly nor in FrameworkTypes, throws
        /// SerializationException, which OpenGame's catch turns into the unreadable-file message.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if ((type == null) || ((type.Assembly != typeof(Game).Assembly) && (Array.IndexOf(FrameworkTypes, type) < 0)))
            {
                throw new SerializationException("Type " + typeName + " is not part of a game.");
            }
            return type;
        }
    }
}
