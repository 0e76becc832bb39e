/*
 * Handles several designer actions that share the form's static game state: editing rows of a
 * two-dimensional game variable shown in a grid, compacting the opened game database file,
 * periodic auto-save, and choosing a character portrait. Right-click row selection lives in the
 * grid's MouseDown handler and is run again from the context menu's Opening event. Compaction
 * closes the shared database connection, renames the file to a .bak copy and writes a compacted,
 * encrypted database back under the original name. The static auto-save fields drive the timer,
 * and each tick reuses the Save menu handler.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using AxWMPLib;
using Rags;

namespace RagsDesigner
{
    public partial class Form1 : Form
    {
        private bool bRegistered = false;

        private static bool bUpdateAvailable = false;

        public static bool bUseAutoSave = false;

        /// <summary>
        /// Minutes between auto-saves, converted to milliseconds for the timer; e.g. 5 gives
        /// 300000.
        /// </summary>
        public static int iAutoSaveMinutes = 5;

        /// <summary>
        /// Game being edited, shared statically; auto-save ticks do nothing while it is null.
        /// </summary>
        public static Game TheGame = new Game();

        public static ArrayList ObjectLibrary = new ArrayList();

        private void insertRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only the first selected row is used; with no selection the method does nothing.
            DataGridViewRow DGRow = dgvMultiDimensional.SelectedRows.Count > 0 ? dgvMultiDimensional.SelectedRows[0] : null;
            if (DGRow != null)
            {
                int iRow = DGRow.Index;
                ArrayList ThisArrayList = null;
                // The edited variable is the one tagged on the selected tree node, and its
                // VarArray holds one ArrayList per grid row.
                GameVariable TheVar = tvVariables.SelectedNode.Tag as GameVariable;
                // Inserting at the selected index shifts that row and all later rows down by one,
                // so the new row appears above the selection.
                TheVar.VarArray.Insert(iRow, new ArrayList());
                ThisArrayList = (ArrayList)TheVar.VarArray[iRow];
                // The new row gets one empty string per grid column so its width matches the grid.
                for (int i = 0; i < dgvMultiDimensional.Columns.Count; i++)
                {
                    ThisArrayList.Add("");
                }
                // The "###" format prints no digits for zero, so row 0 gets an empty header while
                // e.g. row 12 gets "12".
                dgvMultiDimensional.Rows[iRow].HeaderCell.Value = dgvMultiDimensional.Rows[iRow].Index.ToString("###");
                RefreshArrayItems();
            }
        }

        private void dgvMultiDimensional_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // All rows are deselected first, so a right-click leaves just the row under the
                // pointer selected, or none when the hit test gives RowIndex -1 (e.g. the column
                // header).
                foreach (DataGridViewRow DGRow in dgvMultiDimensional.Rows)
                {
                    DGRow.Selected = false;
                }
                DataGridView.HitTestInfo DGHT = dgvMultiDimensional.HitTest(e.X, e.Y);
                if (DGHT != null && DGHT.RowIndex != -1)
                {
                    dgvMultiDimensional.Rows[DGHT.RowIndex].Selected = true;
                }
            }
        }

        private void compressGameFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The shared connection is closed first so the file is not held open while it is
                // renamed.
                Game.GetDBConnection().Close();
                // Any earlier backup is removed because File.Move throws when the target already
                // exists.
                if (File.Exists(OpenedFile + ".bak"))
                {
                    File.Delete(OpenedFile + ".bak");
                }
                File.Move(OpenedFile, OpenedFile + ".bak");
                // After the move the .bak file is the compaction source and the original path is
                // free for the output.
                using (var eng = new System.Data.SqlServerCe.SqlCeEngine("DataSource=" + OpenedFile + ".bak;Password=" + EncDec.RagsZone("F1$asDDFHappy")))
                {
                    eng.Compact("DataSource=" + OpenedFile + ";Password=" + EncDec.RagsZone("F1$asDDFHappy") + ";encrypt database=TRUE");
                }
            }
            catch (Exception Ex)
            {
                // The backup is moved back only when no file exists at the original path, so an
                // output already written there is left in place.
                if (!File.Exists(OpenedFile) && File.Exists(OpenedFile + ".bak"))
                {
                    File.Move(OpenedFile + ".bak", OpenedFile);
                }
                MessageBox.Show(Ex.Message);
            }
            finally
            {
                // Restores the cursor whether compaction succeeded or failed.
                Cursor.Current = Cursors.Default;
            }
        }

        private void cmDgvMultiDim_Opening(object sender, CancelEventArgs e)
        {
            // Mono selects the clicked cell after MouseDown, so the row under the mouse is selected again here.
            Point p = dgvMultiDimensional.PointToClient(Cursor.Position);
            dgvMultiDimensional_MouseDown(dgvMultiDimensional, new MouseEventArgs(MouseButtons.Right, 1, p.X, p.Y, 0));
        }

        private void autoSaveSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AutoSaveSettingsFrm AutoSaveSettings = new AutoSaveSettingsFrm();
            if (AutoSaveSettings.ShowDialog() == DialogResult.OK)
            {
                // Settings are applied only when the dialog is accepted with OK.
                ApplyAutoSaveSettings();
            }
        }

        private void ApplyAutoSaveSettings()
        {
            autoSaveTimer.Enabled = bUseAutoSave;
            autoSaveTimer.Interval = iAutoSaveMinutes * 60000;
        }

        private void autoSaveTimer_Tick(object sender, EventArgs e)
        {
            if (TheGame != null)
            {
                // Calls the Save menu handler with null sender and arguments, so a timed save
                // follows the same path as a menu save.
                saveToolStripMenuItem_Click(null, null);
            }
        }

        private void cbCharPortName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // "None" clears the portrait from the picture box and the selected character; any
            // other entry is treated as a picture name.
            if (cbCharPortName.SelectedItem.ToString() == "None")
            {
                pbCharPortrait.Tag = null;
                pbCharPortrait.BackgroundImage = null;
                pbCharPortrait.Invalidate();
                // The character comes from the Tag of the first selected character row; if it is
                // null the method returns with the picture box already cleared.
                Character TheChar3 = (Character)dgvCharacters.SelectedRows[0].Tag;
                if (TheChar3 == null)
                {
                    return;
                }
                TheChar3.CharPortrait = "";
            }
            else
            {
                Character TheChar2 = (Character)dgvCharacters.SelectedRows[0].Tag;
                if (TheChar2 == null)
                {
                    return;
                }
                // The name is stored before the image lookup, so it stays on the character even
                // when no picture of that name is found and the picture box is left unchanged.
                TheChar2.CharPortrait = cbCharPortName.SelectedItem.ToString();
                if (!(TheGame.GetPictureByName(cbCharPortName.SelectedItem.ToString()) is Image TheImage))
                {
                    return;
                }
                pbCharPortrait.Visible = true;
                // Tag keeps the game picture object while BackgroundImage shows its image.
                pbCharPortrait.Tag = TheGame.GetGamePictureByName(cbCharPortName.SelectedItem.ToString());
                pbCharPortrait.BackgroundImage = TheImage;
            }
        }
    }
}
