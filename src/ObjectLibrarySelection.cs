/*
 * Dialog that lists library objects and either copies the selected ones into the current game or
 * removes them from the library. Add to game turns each selected list item back into its library
 * GameObject and makes an independent copy of it. The copy gets a fresh identifier, and its
 * actions are rewritten to point at that identifier before it joins Form1.TheGame.ObjectList. The
 * dialog then closes with OK. The list box allows multiple selection, so both handlers work on
 * every selected item in turn.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Rags;

namespace RagsDesigner
{
    public class ObjectLibrarySelection : Form
    {
        public ListBox lbLibraryItems;

        private Button btnAdd;

        private Button btnDelete;

        private Button btnClose;

        public ObjectLibrarySelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Linear search of Form1.ObjectLibrary for the first object whose UniqueIdentifier equals
        /// the list item's UniqueID; returns null when none matches.
        /// </summary>
        private static GameObject FindLibraryObject(RoomComboItem item)
        {
            foreach (GameObject obj in Form1.ObjectLibrary)
            {
                if (obj.UniqueIdentifier == item.UniqueID)
                    return obj;
            }
            return null;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            foreach (RoomComboItem item in lbLibraryItems.SelectedItems)
            {
                GameObject source = FindLibraryObject(item);
                // A list item with no matching library object is skipped rather than stopping the
                // whole add.
                if (source == null)
                    continue;
                // Serializing and then deserializing yields a deep copy, so editing the copy in
                // the game never changes the library object; this needs GameObject and everything
                // it holds to be serializable.
                MemoryStream stream = new MemoryStream();
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                GameObject copy = (GameObject)formatter.Deserialize(stream);
                // The copy must not share the library object's identifier, or the game would hold
                // two objects with the same id.
                copy.UniqueIdentifier = Guid.NewGuid();
                for (int i = 0; i < copy.Actions.Count; i++)
                {
                    // The cast gives a reference to the same Action object the copy's list holds,
                    // so RefactorAction's in-place changes to its parts land in the copy.
                    Rags.Action action = (Rags.Action)copy.Actions[i];
                    // Any command or condition part that named the library object's id is pointed
                    // at the copy's new id, so the copy's actions refer to itself.
                    Form1.TheGame.RefactorAction(ref action, source.UniqueIdentifier.ToString(), copy.UniqueIdentifier.ToString());
                }
                Form1.TheGame.ObjectList.Add(copy);
            }
            DialogResult = DialogResult.OK;
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The selection is copied to an array first, because removing items from the list box
            // changes SelectedItems while it would be enumerated.
            object[] selected = new object[lbLibraryItems.SelectedItems.Count];
            lbLibraryItems.SelectedItems.CopyTo(selected, 0);
            foreach (RoomComboItem item in selected)
            {
                Form1.ObjectLibrary.Remove(FindLibraryObject(item));
                lbLibraryItems.Items.Remove(item);
            }
        }

        private void InitializeComponent()
        {
            lbLibraryItems = new ListBox();
            btnAdd = new Button();
            btnDelete = new Button();
            btnClose = new Button();
            SuspendLayout();
            lbLibraryItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbLibraryItems.Location = new Point(12, 12);
            lbLibraryItems.SelectionMode = SelectionMode.MultiExtended;
            lbLibraryItems.Size = new Size(300, 225);
            btnAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnAdd.Location = new Point(12, 246);
            btnAdd.Size = new Size(90, 23);
            btnAdd.Text = "Add to game";
            btnAdd.Click += new EventHandler(btnAdd_Click);
            btnDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnDelete.Location = new Point(108, 246);
            btnDelete.Size = new Size(120, 23);
            btnDelete.Text = "Delete from library";
            btnDelete.Click += new EventHandler(btnDelete_Click);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(237, 246);
            btnClose.Text = "Close";
            CancelButton = btnClose;
            ClientSize = new Size(324, 281);
            Controls.Add(lbLibraryItems);
            Controls.Add(btnAdd);
            Controls.Add(btnDelete);
            Controls.Add(btnClose);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Object Library";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
